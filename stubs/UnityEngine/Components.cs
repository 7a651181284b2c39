// Stands in for the Unity engine: Component, Behaviour, MonoBehaviour (messages, coroutines), Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject => go;

		public Transform transform => go.transform;

		public T GetComponent<T>() => go.GetComponent<T>();

		public T[] GetComponents<T>() => go.GetComponents<T>();

		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);

		internal void Kill()
		{
			if (this is Transform)
			{
				return;
			}
			dying = true;
			if (this is MonoBehaviour m)
			{
				m.Sleep();
				m.StopAllCoroutines();
				if (m.awakened)
				{
					m.Send("OnDestroy");
				}
			}
			go.components.Remove(this);
			destroyed = true;
		}
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		public bool enabled
		{
			get => enabledFlag;
			set
			{
				if (enabledFlag == value)
				{
					return;
				}
				enabledFlag = value;
				if (this is MonoBehaviour m && go.activeInHierarchy)
				{
					if (value)
					{
						m.Wake();
					}
					else
					{
						m.Sleep();
					}
				}
			}
		}

		public bool isActiveAndEnabled => enabledFlag && go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal bool awakened;
		internal bool onEnabled;
		internal bool started;
		internal bool startQueued;

		// A message or coroutine method by name, whatever its access; the most derived one.
		static MethodInfo Find(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var found))
			{
				return found;
			}
			for (var t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name)
					{
						found = m;
						break;
					}
				}
			}
			return methods[(type, name)] = found;
		}

		/// <summary>
		/// An exception in a message reaches the caller here; Unity logs it and goes on.
		/// </summary>
		internal object Send(string message, object[] args = null) =>
			Find(GetType(), message)?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);

		internal void Wake()
		{
			if (!awakened)
			{
				awakened = true;
				Send("Awake");
			}
			if (enabledFlag && !onEnabled && !dying && go.activeInHierarchy)
			{
				onEnabled = true;
				Send("OnEnable");
				if (!started && !startQueued && Find(GetType(), "Start") != null)
				{
					startQueued = true;
					Host.starts.Add(this);
				}
			}
		}

		internal void Sleep()
		{
			if (onEnabled)
			{
				onEnabled = false;
				Send("OnDisable");
			}
		}

		internal void RunStart()
		{
			startQueued = false;
			if (dying || started || !isActiveAndEnabled)
			{
				return;
			}
			started = true;
			if (Send("Start") is IEnumerator routine)
			{
				StartCoroutine(routine);
			}
		}

		public Coroutine StartCoroutine(IEnumerator routine) => Run(routine, null);

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			// A name that is not found throws NullReferenceException below; Unity logs an error
			// instead.
			var m = Find(GetType(), methodName);
			return Run((IEnumerator)Send(methodName, m.GetParameters().Length == 0 ? null : new[] { value }), methodName);
		}

		Coroutine Run(IEnumerator routine, string method)
		{
			if (!go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = this, routine = routine, method = method };
			c.stack.Push(routine);
			Host.coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(IEnumerator routine) => Stop(c => c.routine == routine);

		public void StopCoroutine(string methodName) => Stop(c => c.method == methodName);

		public void StopCoroutine(Coroutine routine) => Stop(c => c == routine);

		public void StopAllCoroutines() => Stop(c => true);

		void Stop(Predicate<Coroutine> match)
		{
			foreach (var c in Host.coroutines)
			{
				if (ReferenceEquals(c.owner, this) && match(c))
				{
					c.done = true;
				}
			}
		}
	}

	public class Transform : Component
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }

		public Vector3 localScale { get; set; } = Vector3.one;

		// No rotation: world = parent's position + parent's lossyScale * local.
		public Vector3 position
		{
			get => parentT is null ? localPosition : parentT.position + Vector3.Scale(parentT.lossyScale, localPosition);
			set => localPosition = parentT is null ? value : Divide(value - parentT.position, parentT.lossyScale);
		}

		public Vector3 lossyScale => parentT is null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

		public Transform parent
		{
			get => parentT;
			set => SetParent(value);
		}

		public int childCount => children.Count;

		public Transform GetChild(int index) => children[index];

		public void SetParent(Transform parent, bool worldPositionStays = true)
		{
			var pos = position;
			var scale = lossyScale;
			var was = go.activeInHierarchy;
			parentT?.children.Remove(this);
			parentT = parent;
			parent?.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				localScale = parent is null ? scale : Divide(scale, parent.lossyScale);
			}
			if (was != go.activeInHierarchy)
			{
				GameObject.Activate(go, !was);
			}
		}

		public void Translate(float x, float y, float z) => position += new Vector3(x, y, z);

		static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
	}
}
