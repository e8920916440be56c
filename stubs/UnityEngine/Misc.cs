// Stand-in for the Unity engine (not Unity itself): Debug, Application, PlayerPrefs, attributes, scene loading and the UI namespace.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { EngineDriver.Print("Log: " + message); }
		/// <summary>
		/// The context argument is ignored here; in Unity it ties the message to that object in the
		/// Console.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { EngineDriver.Print("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { EngineDriver.Print("Error: " + message); }
	}

	public static class Application
	{
		public static string dataPath { get { return EngineDriver.DataPath; } }

		public static void Quit()
		{
			EngineDriver.Print("Application.Quit");
			EngineDriver.QuitRequested = true;
		}
	}

	/// <summary>Preferences kept in PlayerPrefs.json in the data folder, so they survive from one run to the next.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string loadedFrom;

		static Dictionary<string, object> Values
		{
			get
			{
				string file = Path.Combine(EngineDriver.DataPath, "PlayerPrefs.json");
				if (values == null || loadedFrom != file)
				{
					loadedFrom = file;
					values = File.Exists(file)
						? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file))
						: new Dictionary<string, object>();
				}
				return values;
			}
		}

		internal static void Forget() { values = null; }

		static void Set(string key, object value)
		{
			Values[key] = value;
			// Each Set writes the file at once here, as DeleteKey does below; Unity keeps changes
			// in memory until Save is called or the application quits.
			Save();
		}

		public static void SetInt(string key, int value) { Set(key, (long)value); }
		public static void SetFloat(string key, float value) { Set(key, (double)value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is long l ? (int)l : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out object v) && v is double d ? (float)d : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }

		public static void Save()
		{
			Directory.CreateDirectory(EngineDriver.DataPath);
			File.WriteAllText(Path.Combine(EngineDriver.DataPath, "PlayerPrefs.json"), JsonConvert.SerializeObject(Values, Formatting.Indented));
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HeaderAttribute : Attribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SpaceAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public readonly float min, max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}

	/// <summary>Declared without AttributeUsage, as in Unity, so it is accepted on methods too.</summary>
	public sealed class ExecuteInEditMode : Attribute { }
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { EngineDriver.pendingScene = sceneName; }
		public static Scene GetActiveScene() { return new Scene { name = EngineDriver.ActiveSceneName }; }
	}
}

namespace UnityEngine.UI
{
	/// <summary>The game's scripts import this namespace but use nothing from it.</summary>
	public abstract class Graphic : Behaviour { }
}
