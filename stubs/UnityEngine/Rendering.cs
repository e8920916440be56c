// Stand-in for the Unity engine (not Unity itself): renderers, sprites, materials, camera, particles and animator as plain state holders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Sprite : Object
	{
		/// <summary>Not part of Unity: the start makes blank named sprites.</summary>
		public Sprite(string name) { this.name = name; }
	}

	[Serializable]
	public class Material
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<int, float> floats = new Dictionary<int, float>();

		public void SetColor(string property, Color color) { colors[property] = color; }
		public void SetFloat(int id, float value) { floats[id] = value; }
		public float GetFloat(int id) { return floats.TryGetValue(id, out float v) ? v : 0f; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public int sortingOrder;
		Material material_;

		public Material material
		{
			get { return material_ ?? (material_ = new Material()); }
			set { material_ = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX, flipY;
	}

	public class Camera : Behaviour
	{
		/// <summary>Not part of Unity: the fixed screen the start pretends to have.</summary>
		public const float ScreenWidth = 1920f, ScreenHeight = 1080f;

		public float orthographicSize = 5f;
		public bool orthographic = true;

		public static Camera main
		{
			get
			{
				foreach (GameObject o in Scene.objects)
					if (o.tag == "MainCamera" && o.activeInHierarchy)
					{
						var c = o.GetComponent<Camera>();
						if (c != null && c.enabled)
							return c;
					}
				return null;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 screen)
		{
			Vector3 p = transform.position;
			float aspect = ScreenWidth / ScreenHeight;
			// Always orthographic on a fixed 1920 by 1080 screen, with z added to the camera's;
			// Unity uses the real screen size and projection.
			return new Vector3(
				p.x + (screen.x / ScreenWidth - 0.5f) * 2f * orthographicSize * aspect,
				p.y + (screen.y / ScreenHeight - 0.5f) * 2f * orthographicSize,
				p.z + screen.z);
		}

		/// <summary>The driver uses it to place the pointer.</summary>
		internal Vector3 WorldToScreenPoint(Vector3 world)
		{
			Vector3 p = transform.position;
			float aspect = ScreenWidth / ScreenHeight;
			return new Vector3(
				((world.x - p.x) / (2f * orthographicSize * aspect) + 0.5f) * ScreenWidth,
				((world.y - p.y) / (2f * orthographicSize) + 0.5f) * ScreenHeight,
				world.z - p.z);
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		/// <summary>
		/// Draws nothing here; Unity draws the ray in the Scene view.
		/// </summary>
		public static void DrawRay(Vector3 from, Vector3 direction) { }
	}

	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 velocity { get; set; }
		}

		Particle[] particles = new Particle[0];

		public bool isPlaying { get; private set; }
		public int particleCount { get { return particles.Length; } }

		/// <summary>
		/// Play only sets the flag and emits nothing; particleCount changes only through
		/// SetParticles.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }

		public int GetParticles(Particle[] into)
		{
			int n = Math.Min(into.Length, particles.Length);
			Array.Copy(particles, into, n);
			return n;
		}

		public void SetParticles(Particle[] from, int size) { particles = from.Take(size).ToArray(); }
	}

	public class Animator : Behaviour
	{
		readonly HashSet<string> triggers = new HashSet<string>();
		public float speed = 1f;

		public void SetTrigger(string name) { triggers.Add(name); }
		public void ResetTrigger(string name) { triggers.Remove(name); }
	}
}
