// Stand-ins for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects, outside code):
// TiltShift and NoiseAndScratches. Nothing is rendered; they hold the values the scripts set.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class TiltShift : MonoBehaviour
	{
		public float blurArea = 1f;
	}

	/// <summary>
	/// Only its enabled flag is used.
	/// </summary>
	public class NoiseAndScratches : MonoBehaviour
	{
	}
}
