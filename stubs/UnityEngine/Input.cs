// Stand-in for the Unity engine (not Unity itself): keyboard and mouse state set by the driver each frame, time and cursor.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		internal static readonly bool[] button = new bool[3], buttonDown = new bool[3], buttonUp = new bool[3];
		internal static Vector3 pointer, pointerDelta;

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool anyKeyDown { get { return down.Count > 0 || buttonDown[0] || buttonDown[1] || buttonDown[2]; } }
		public static bool GetMouseButtonDown(int b) { return buttonDown[b]; }
		public static Vector3 mousePosition { get { return pointer; } }

		/// <summary>"Mouse X": the pointer's horizontal move this frame, scaled as Unity's default sensitivity (0.1 per pixel).</summary>
		public static float GetAxis(string axisName)
		{
			// Every other name gives 0 here, even "Mouse Y" or "Horizontal", where Unity reads
			// those axes and throws for a name its input settings don't define.
			return axisName == "Mouse X" ? pointerDelta.x * 0.1f : 0f;
		}
	}

	public static class Time
	{
		internal static float step = 1f / 60f;
		internal static float now;
		internal static int frame;

		public static float deltaTime { get { return step; } }
		public static float smoothDeltaTime { get { return step; } }
		public static float time { get { return now; } }
	}

	public enum CursorLockMode { None, Locked, Confined }

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }
	}
}
