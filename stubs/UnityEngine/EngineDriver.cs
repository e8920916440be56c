// Stand-in for the Unity engine. NOT PART OF UNITY: the driver that the start and the tests use to build scenes,
// set input and run frames.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class EngineDriver
	{
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<KeyCode> pendingDown = new List<KeyCode>(), pendingUp = new List<KeyCode>();
		static readonly bool[] pendingButton = new bool[3];
		static Vector3 pendingPointer;
		static Collider2D hovered, pressed;
		internal static readonly List<Exception> exceptions = new List<Exception>();
		internal static string pendingScene;

		public static string DataPath { get; set; } = "save";
		public static float DeltaTime { get { return Time.step; } set { Time.step = value; } }
		public static bool QuitRequested { get; internal set; }
		public static string ActiveSceneName { get { return Scene.activeName; } }
		public static Action<string> Output { get; set; } = Console.WriteLine;

		/// <summary>When set, every sound played is printed ("Sound: SOURCE plays CLIP via GROUP").</summary>
		public static bool LogSounds { get; set; }

		/// <summary>Exceptions thrown by scripts (each was printed and the frame went on, as in Unity).</summary>
		public static IReadOnlyList<Exception> Exceptions { get { return exceptions; } }

		public static IEnumerable<GameObject> SceneObjects { get { return Scene.objects.Where(o => !o.IsTemplate).ToList(); } }

		internal static void Print(string line) { Output?.Invoke(line); }

		/// <summary>Forgets every object, scene, routine, input, the clock and the preferences cache.</summary>
		public static void Reset()
		{
			foreach (GameObject o in Scene.objects.Where(o => o.transform.parent == null).ToList())
				Scene.DestroyNow(o);
			Scene.objects.Clear();
			Scene.activeName = "";
			Coroutines.running.Clear();
			scenes.Clear();
			pendingDown.Clear();
			pendingUp.Clear();
			Input.held.Clear();
			Input.down.Clear();
			Input.up.Clear();
			Array.Clear(Input.button, 0, 3);
			Array.Clear(Input.buttonDown, 0, 3);
			Array.Clear(Input.buttonUp, 0, 3);
			Array.Clear(pendingButton, 0, 3);
			Input.pointer = pendingPointer = Input.pointerDelta = Vector3.zero;
			hovered = pressed = null;
			Physics2D.Forget();
			PlayerPrefs.Forget();
			Time.now = 0;
			Time.frame = 0;
			Time.step = 1f / 60f;
			pendingScene = null;
			QuitRequested = false;
			exceptions.Clear();
		}

		public static void Seed(int seed) { Random.generator = new System.Random(seed); }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		/// <summary>Builds the scene now: no messages while it is built, then Awake and OnEnable for every active object;
		/// prints "Scene loaded: NAME".</summary>
		public static void LoadScene(string name)
		{
			if (!scenes.TryGetValue(name, out Action build))
				throw new ArgumentException("Scene '" + name + "' is not registered");
			foreach (GameObject o in Scene.objects.Where(o => o.transform.parent == null && !o.keepOnLoad && !o.IsTemplate).ToList())
				Scene.DestroyNow(o);
			hovered = pressed = null;
			Physics2D.Forget();
			Scene.activeName = name;
			Scene.building = true;
			var before = new HashSet<GameObject>(Scene.objects);
			try
			{
				build();
			}
			finally
			{
				Scene.building = false;
			}
			foreach (GameObject o in Scene.objects.Where(o => !before.Contains(o)).ToList())
				Scene.Refresh(o);
			Print("Scene loaded: " + name);
		}

		/// <summary>A template: it and all under it belong to no scene and get no messages until instantiated.</summary>
		public static GameObject CreatePrefab(string name)
		{
			var go = new GameObject(name);
			go.templateRoot = true;
			return go;
		}

		public static void PressKey(KeyCode key) { pendingDown.Add(key); }
		public static void ReleaseKey(KeyCode key) { pendingUp.Add(key); }
		public static void SetMouseButton(int button, bool down) { pendingButton[button] = down; }

		/// <summary>Moves the pointer to a world point, through Camera.main, on the next frame.</summary>
		public static void SetMouseWorld(float x, float y)
		{
			Camera cam = Camera.main;
			pendingPointer = cam != null ? cam.WorldToScreenPoint(new Vector3(x, y, 0)) : new Vector3(x, y, 0);
			pendingPointer.z = 0;
		}

		public static void RunSeconds(float seconds)
		{
			float end = Time.now + seconds - Time.step / 2f;
			while (Time.now < end && !QuitRequested)
				Frame();
		}

		/// <summary>One frame: input, Start, triggers, mouse messages, Update, routines, end of frame, scene load.</summary>
		public static void Frame()
		{
			Time.frame++;
			Time.now += Time.step;
			ApplyInput();

			foreach (MonoBehaviour b in Behaviours().Where(b => !b.started))
			{
				if (b.started || !b.live)
					continue;
				b.started = true;
				Messages.Send(b, "Start");
			}

			Physics2D.CheckTriggers();
			MouseMessages();

			foreach (MonoBehaviour b in Behaviours())
				if (b.started && b.live && !b.destroyed)
					Messages.Send(b, "Update");

			Coroutines.Step(false);
			Coroutines.Step(true);

			if (pendingScene != null)
			{
				string next = pendingScene;
				pendingScene = null;
				LoadScene(next);
			}
		}

		static List<MonoBehaviour> Behaviours()
		{
			return Scene.Live.SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.live).ToList();
		}

		static void ApplyInput()
		{
			Input.down.Clear();
			Input.up.Clear();
			foreach (KeyCode k in pendingDown)
				if (Input.held.Add(k))
					Input.down.Add(k);
			foreach (KeyCode k in pendingUp)
				if (Input.held.Remove(k))
					Input.up.Add(k);
			pendingDown.Clear();
			pendingUp.Clear();
			for (int i = 0; i < 3; i++)
			{
				Input.buttonDown[i] = pendingButton[i] && !Input.button[i];
				Input.buttonUp[i] = !pendingButton[i] && Input.button[i];
				Input.button[i] = pendingButton[i];
			}
			Input.pointerDelta = pendingPointer - Input.pointer;
			Input.pointer = pendingPointer;
		}

		/// <summary>OnMouseEnter/Over/Exit to the collider under the pointer; Down, Drag and Up to the pressed one.</summary>
		static void MouseMessages()
		{
			Camera cam = Camera.main;
			Collider2D under = null;
			if (cam != null)
			{
				Vector3 p = cam.ScreenToWorldPoint(Input.pointer);
				under = Physics2D.Colliders.Where(c => c.Contains(p))
					.OrderBy(c => c.transform.position.z).ThenByDescending(c => Scene.objects.IndexOf(c.gameObject)).FirstOrDefault();
			}
			if (hovered != under)
			{
				if (hovered)
					Messages.SendToObject(hovered.gameObject, "OnMouseExit");
				hovered = under;
				if (under)
					Messages.SendToObject(under.gameObject, "OnMouseEnter");
			}
			if (hovered && hovered.Usable)
				Messages.SendToObject(hovered.gameObject, "OnMouseOver");
			if (Input.buttonDown[0] && hovered && hovered.Usable)
			{
				pressed = hovered;
				Messages.SendToObject(pressed.gameObject, "OnMouseDown");
			}
			else if (Input.button[0] && pressed)
				Messages.SendToObject(pressed.gameObject, "OnMouseDrag");
			if (Input.buttonUp[0] && pressed)
			{
				Collider2D released = pressed;
				pressed = null;
				Messages.SendToObject(released.gameObject, "OnMouseUp");
			}
		}
	}
}
