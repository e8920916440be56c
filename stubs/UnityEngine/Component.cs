// Stand-in for the Unity engine (not Unity itself): Component, Transform, Behaviour, MonoBehaviour and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }

		public override string name
		{
			get { return go != null ? go.name : base.name; }
			set { if (go != null) go.name = value; else base.name = value; }
		}

		public T GetComponent<T>() { return go.GetComponent<T>(); }

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T found = t.gameObject.GetComponent<T>();
				if (found != null)
					return found;
			}
			return default(T);
		}

		public bool CompareTag(string t) { return go.tag == t; }
	}

	public class Transform : Component
	{
		Transform parent_;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		internal Vector3 localEulerAngles;

		public Transform parent
		{
			get { return parent_; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			Vector3 world = position;
			parent_?.children.Remove(this);
			parent_ = newParent;
			newParent?.children.Add(this);
			if (worldPositionStays)
				position = world;
			Scene.Refresh(go);
		}

		internal Transform Root
		{
			get
			{
				Transform t = this;
				while (t.parent_ != null)
					t = t.parent_;
				return t;
			}
		}

		internal Vector3 lossyScale
		{
			get { return parent_ == null ? localScale : Vector3.Scale(parent_.lossyScale, localScale); }
		}

		public Vector3 position
		{
			// World position here is the parent's position plus the local position scaled per axis
			// by the parent's lossyScale, with rotation ignored; Unity also turns that offset by
			// the parent's rotation, so the two agree only while parents are unrotated.
			get { return parent_ == null ? localPosition : parent_.position + Vector3.Scale(parent_.lossyScale, localPosition); }
			set
			{
				if (parent_ == null)
				{
					localPosition = value;
					return;
				}
				Vector3 scale = parent_.lossyScale, offset = value - parent_.position;
				localPosition = new Vector3(
					scale.x != 0 ? offset.x / scale.x : localPosition.x,
					scale.y != 0 ? offset.y / scale.y : localPosition.y,
					scale.z != 0 ? offset.z / scale.z : localPosition.z);
			}
		}

		public Vector3 eulerAngles
		{
			// Angles are added or subtracted per axis, whereas Unity composes rotations; they
			// agree, up to Unity's wrap into 0 to 360 degrees, only when every turn is about one
			// axis.
			get { return parent_ == null ? localEulerAngles : parent_.eulerAngles + localEulerAngles; }
			set { localEulerAngles = parent_ == null ? value : value - parent_.eulerAngles; }
		}

		/// <summary>
		/// Adds straight onto the local angles, while Unity's Rotate composes the turn about the
		/// object's own axes, which matches only for a turn about one axis.
		/// </summary>
		public void Rotate(Vector3 eulers) { localEulerAngles += eulers; }

		internal IEnumerable<Transform> SelfAndDescendants()
		{
			yield return this;
			foreach (Transform c in children.ToList())
				foreach (Transform d in c.SelfAndDescendants())
					yield return d;
		}
	}

	public class Behaviour : Component
	{
		internal bool enabled_ = true;

		public bool enabled
		{
			get { return enabled_; }
			set
			{
				if (enabled_ == value)
					return;
				enabled_ = value;
				if (this is MonoBehaviour && go != null)
					Scene.Refresh(go);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, live;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutines.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = Messages.Find(GetType(), methodName);
			if (m == null)
				throw new ArgumentException("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name);
			return Coroutines.Start(this, (IEnumerator)m.Invoke(this, null), methodName);
		}

		public void StopCoroutine(string methodName)
		{
			Coroutines.Stop(c => c.owner == this && c.methodName == methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Coroutines.Stop(c => c.owner == this && c.root == routine);
		}

		public void StopAllCoroutines()
		{
			Coroutines.Stop(c => c.owner == this);
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>A running routine: a stack of enumerators (nested IEnumerators run inside it) and what it waits for.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingFor;
		internal float resumeAt;
		internal int yieldFrame;
		internal bool finished;
	}

	static class Coroutines
	{
		internal static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var co = new Coroutine { owner = owner, root = routine, methodName = methodName };
			// On an inactive object this returns an already finished Coroutine, where Unity logs
			// an error that the coroutine couldn't be started because the object is inactive and
			// returns null.
			if (routine == null || !owner.go.activeInHierarchy)
			{
				co.finished = true;
				return co;
			}
			co.stack.Push(routine);
			running.Add(co);
			Advance(co);
			return co;
		}

		internal static void Stop(Predicate<Coroutine> which)
		{
			foreach (Coroutine co in running.Where(c => which(c)).ToList())
				Finish(co);
		}

		static void Finish(Coroutine co)
		{
			co.finished = true;
			co.stack.Clear();
			running.Remove(co);
		}

		/// <summary>Runs the routine until it yields something to wait for, or ends.</summary>
		static void Advance(Coroutine co)
		{
			co.waitingFor = null;
			while (!co.finished)
			{
				if (co.stack.Count == 0)
				{
					Finish(co);
					return;
				}
				IEnumerator top = co.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Messages.Report(e);
					Finish(co);
					return;
				}
				if (!more)
				{
					if (co.stack.Count > 0 && co.stack.Peek() == top)
						co.stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					co.stack.Push(nested);
					continue;
				}
				if (current is WaitForSeconds w)
					co.resumeAt = Time.time + w.seconds;
				co.waitingFor = current ?? co;
				co.yieldFrame = Time.frame;
				return;
			}
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.waitingFor;
			if (w is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame || Time.frame <= co.yieldFrame)
				return false;
			if (w is WaitForSeconds)
				return Time.time >= co.resumeAt - 1e-5f;
			if (w is Coroutine other && other != co)
				return other.finished;
			return true;
		}

		/// <summary>One pass over the routines that were running at its start.</summary>
		internal static void Step(bool endOfFrame)
		{
			foreach (Coroutine co in running.ToList())
			{
				if (co.finished)
					continue;
				if (co.owner.destroyed || !co.owner.go.activeInHierarchy)
				{
					Finish(co);
					continue;
				}
				if (Ready(co, endOfFrame))
					Advance(co);
			}
		}
	}
}
