// Stand-in for the Unity engine (not Unity itself): the scene's objects, life-cycle messages and Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Finds and sends Unity messages (Awake, Update, OnMouseDown, ...) by name, private methods included.</summary>
	static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type type, string name)
		{
			if (cache.TryGetValue((type, name), out MethodInfo m))
				return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name);
			cache[(type, name)] = m;
			return m;
		}

		internal static void Send(MonoBehaviour b, string name, params object[] args)
		{
			MethodInfo m = Find(b.GetType(), name);
			if (m == null)
				return;
			try
			{
				object result = m.Invoke(b, m.GetParameters().Length == 0 ? null : args);
				if (result is IEnumerator routine)
					b.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
			}
		}

		/// <summary>As in Unity, an exception in a script is logged and the frame goes on.</summary>
		internal static void Report(Exception e)
		{
			EngineDriver.exceptions.Add(e);
			EngineDriver.Print("Exception: " + e);
		}

		internal static void SendToObject(GameObject go, string name, params object[] args)
		{
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
				if (!b.destroyed && go.activeInHierarchy)
					Send(b, name, args);
		}
	}

	static class Scene
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static bool building;
		internal static string activeName = "";

		internal static IEnumerable<GameObject> Live { get { return objects.Where(o => o.activeInHierarchy).ToList(); } }

		internal static IEnumerable<Object> FindAll(Type type)
		{
			foreach (GameObject o in Live)
			{
				if (type.IsInstanceOfType(o))
					yield return o;
				foreach (Component c in o.components)
					if (type.IsInstanceOfType(c) && !c.destroyed)
						yield return c;
			}
		}

		/// <summary>Brings every behaviour under go in line with its object's active state: Awake, OnEnable, OnDisable.</summary>
		internal static void Refresh(GameObject go)
		{
			if (building || go.destroyed)
				return;
			foreach (Transform t in go.transform.SelfAndDescendants())
				RefreshOne(t.gameObject);
		}

		static void RefreshOne(GameObject o)
		{
			foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().ToList())
			{
				if (b.destroyed)
					continue;
				bool active = o.activeInHierarchy;
				if (active && !b.awoken)
				{
					b.awoken = true;
					Messages.Send(b, "Awake");
				}
				bool shouldBeLive = o.activeInHierarchy && b.enabled_ && !b.destroyed;
				if (shouldBeLive && !b.live)
				{
					b.live = true;
					Messages.Send(b, "OnEnable");
				}
				else if (!shouldBeLive && b.live)
				{
					b.live = false;
					Messages.Send(b, "OnDisable");
				}
				if (!o.activeInHierarchy)
					Coroutines.Stop(c => c.owner == b);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj)
				return;
			if (obj is GameObject go)
			{
				foreach (Transform t in go.transform.SelfAndDescendants().Reverse().ToList())
				{
					GameObject o = t.gameObject;
					foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>())
						Retire(b);
					foreach (Component c in o.components)
						c.destroyed = true;
					o.destroyed = true;
					objects.Remove(o);
				}
				go.transform.parent?.children.Remove(go.transform);
			}
			else if (obj is Component c && !(c is Transform))
			{
				if (c is MonoBehaviour b)
					Retire(b);
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else
				obj.destroyed = true;
		}

		static void Retire(MonoBehaviour b)
		{
			if (b.live)
			{
				b.live = false;
				Messages.Send(b, "OnDisable");
			}
			Coroutines.Stop(c => c.owner == b);
		}
	}

	/// <summary>Instantiate: copies a whole hierarchy and points references that lead inside it at the copies.</summary>
	static class Cloner
	{
		static readonly HashSet<Type> engineBases = new HashSet<Type>
			{ typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

		internal static Object Instantiate(Object original)
		{
			if (!original)
				throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is ScriptableObject)
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				var m = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
				CopyFields(original, copy, m);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			bool wasBuilding = Scene.building;
			Scene.building = true;
			GameObject root;
			try
			{
				root = CloneTree(source.transform, null, map);
				root.name = source.name + "(Clone)";
				foreach (var pair in map.ToList())
					if (pair.Key is Component c && !(c is Transform))
						CopyFields(c, pair.Value, map);
			}
			finally
			{
				Scene.building = wasBuilding;
			}
			Scene.Refresh(root);
			return (Object)map[original];
		}

		static GameObject CloneTree(Transform source, Transform parent, Dictionary<object, object> map)
		{
			var copy = new GameObject(source.name);
			copy.tag = source.gameObject.tag;
			copy.layer = source.gameObject.layer;
			// The root copy is always made active here; in Unity a clone of an inactive object
			// stays inactive.
			copy.activeSelf_ = source.gameObject.activeSelf_ || parent == null;
			map[source.gameObject] = copy;
			map[source] = copy.transform;
			copy.transform.localPosition = source.localPosition;
			copy.transform.localScale = source.localScale;
			copy.transform.localEulerAngles = source.localEulerAngles;
			if (parent != null)
				copy.transform.SetParent(parent, false);
			foreach (Component c in source.gameObject.components)
			{
				if (c is Transform)
					continue;
				var cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.go = copy;
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.children)
				CloneTree(child, copy.transform, map);
			return copy;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			// Every field is copied, private ones without SerializeField included; Unity's
			// Instantiate copies only serialized fields and leaves the rest as the constructor set
			// them.
			for (Type t = from.GetType(); t != null && !engineBases.Contains(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(to, CopyValue(f.GetValue(from), map));
			if (from is Behaviour b)
				((Behaviour)to).enabled_ = b.enabled_;
		}

		static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || value is Delegate)
				return value;
			if (value is Object o)
				return map.TryGetValue(o, out object mapped) ? mapped : o;
			Type type = value.GetType();
			if (type.IsValueType)
				return value;
			if (map.TryGetValue(value, out object done))
				return done;
			if (value is Array array)
			{
				var copy = Array.CreateInstance(type.GetElementType(), array.Length);
				map[value] = copy;
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				map[value] = list;
				foreach (object item in (IList)value)
					list.Add(CopyValue(item, map));
				return list;
			}
			if (type.IsSerializable || type.GetCustomAttribute<SerializableAttribute>() != null)
			{
				object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				map[value] = copy;
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(copy, CopyValue(f.GetValue(value), map));
				return copy;
			}
			// Any other class instance, a Dictionary for one, is shared with the original here;
			// Unity does not serialize such fields, so its clone does not share them.
			return value;
		}
	}
}
