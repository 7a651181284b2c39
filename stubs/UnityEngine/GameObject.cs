// Stands in for the Unity engine: GameObject and its activation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeFlag = true;
		internal bool asset;
		internal bool keep;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		// An asset (a loaded resource) is never active and belongs to no scene.
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			this.asset = asset;
			transform = new Transform { go = this };
			components.Add(transform);
			if (!asset)
			{
				Host.objects.Add(this);
			}
		}

		public Transform transform { get; }

		public bool activeSelf => activeFlag;

		public bool activeInHierarchy => !asset && activeFlag && (transform.parentT is null || transform.parentT.go.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (activeFlag == value)
			{
				return;
			}
			var was = activeInHierarchy;
			activeFlag = value;
			if (was != activeInHierarchy)
			{
				Activate(this, value);
			}
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType)
		{
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.go = this;
			components.Add(c);
			if (activeInHierarchy && c is MonoBehaviour m)
			{
				m.Wake();
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components)
			{
				if (c is T found)
				{
					return found;
				}
			}
			return default;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (var c in components)
			{
				if (c is T found)
				{
					list.Add(found);
				}
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			var all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject g, bool includeInactive, List<T> list)
		{
			if (includeInactive || g.activeInHierarchy)
			{
				list.AddRange(g.GetComponents<T>());
			}
			foreach (var t in g.transform.children)
			{
				Collect(t.go, includeInactive, list);
			}
		}

		// Awake/OnEnable (on) or OnDisable and coroutine stop (off) through the subtree that follows g.
		internal static void Activate(GameObject g, bool on)
		{
			foreach (var c in g.components.ToArray())
			{
				if (g.activeInHierarchy != on || !(c is MonoBehaviour m) || m.dying)
				{
					continue;
				}
				if (on)
				{
					m.Wake();
				}
				else
				{
					m.Sleep();
					m.StopAllCoroutines();
				}
			}
			foreach (var t in g.transform.children.ToArray())
			{
				if (t.go.activeFlag)
				{
					Activate(t.go, on);
				}
			}
		}

		// OnDisable of the whole tree first, then OnDestroy, then everything tests null.
		internal void Kill()
		{
			var all = new List<GameObject>();
			Gather(this, all);
			foreach (var g in all)
			{
				foreach (var c in g.components.ToArray())
				{
					if (c is MonoBehaviour m)
					{
						m.Sleep();
						m.StopAllCoroutines();
					}
				}
			}
			foreach (var g in all)
			{
				foreach (var c in g.components.ToArray())
				{
					if (c is MonoBehaviour m && m.awakened && !m.dying)
					{
						m.dying = true;
						m.Send("OnDestroy");
					}
				}
			}
			transform.parentT?.children.Remove(transform);
			foreach (var g in all)
			{
				foreach (var c in g.components)
				{
					c.dying = c.destroyed = true;
				}
				g.destroyed = true;
				Host.objects.Remove(g);
			}
		}

		static void Gather(GameObject g, List<GameObject> all)
		{
			g.dying = true;
			all.Add(g);
			foreach (var t in g.transform.children)
			{
				Gather(t.go, all);
			}
		}
	}
}
