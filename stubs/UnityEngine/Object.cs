// Stands in for the Unity engine: Object, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	public class Object
	{
		string _name;
		internal bool dying;
		internal bool destroyed;

		public string name
		{
			get => this is Component c ? c.go.name : _name;
			set
			{
				if (this is Component c)
				{
					c.go.name = value;
				}
				else
				{
					_name = value;
				}
			}
		}

		public static implicit operator bool(Object exists) => !(exists is null) && !exists.destroyed;

		// Destroyed objects equal null, as in Unity.
		public static bool operator ==(Object x, Object y)
		{
			if (!x || !y)
			{
				return !x && !y;
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) => !(x == y);

		public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;

		public override int GetHashCode() => base.GetHashCode();

		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null);

		/// <summary>
		/// Unity applies the rotation to the clone, but this stub ignores it. The position becomes
		/// the local position of the new root, and since that root has no parent, this is also its
		/// world position.
		/// </summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, position);

		/// <summary>
		/// Unity's Destroy defers destruction to the end of the frame. This stub destroys at once,
		/// as DestroyImmediate does.
		/// </summary>
		public static void Destroy(Object obj) => DestroyImmediate(obj);

		public static void DestroyImmediate(Object obj)
		{
			if (!obj || obj.dying)
			{
				return;
			}
			if (obj is GameObject g)
			{
				g.Kill();
			}
			else if (obj is Component c)
			{
				c.Kill();
			}
			else
			{
				obj.destroyed = true;
			}
		}

		// The first live active component of type T, as in Unity.
		public static T FindObjectOfType<T>() where T : Component
		{
			foreach (var g in Host.objects)
			{
				var c = g.activeInHierarchy ? g.GetComponent<T>() : null;
				if (c)
				{
					return c;
				}
			}
			return null;
		}

		// Scene loads keep the object's root (Host.Reset does not).
		public static void DontDestroyOnLoad(Object target)
		{
			var g = target as GameObject ?? ((Component)target).gameObject;
			while (!(g.transform.parentT is null))
			{
				g = g.transform.parentT.go;
			}
			g.keep = true;
		}

		static Object Clone(Object original, Vector3? position)
		{
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var src = original is Component oc ? oc.go : original as GameObject;
			if (src is null)
			{
				var asset = (Object)Activator.CreateInstance(original.GetType(), true);
				asset.name = original.name + "(Clone)";
				map[original] = asset;
				CopyFields(original, asset, map);
				return asset;
			}
			var root = CloneTree(src, null, map);
			root.name = src.name + "(Clone)";
			root.transform.localPosition = position ?? src.transform.position;
			foreach (var pair in new List<KeyValuePair<object, object>>(map))
			{
				if (pair.Key is Component c && !(c is Transform))
				{
					CopyFields(c, pair.Value, map);
				}
			}
			if (root.activeSelf)
			{
				GameObject.Activate(root, true);
			}
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject g, Transform parent, Dictionary<object, object> map)
		{
			var copy = new GameObject(g.name);
			copy.activeFlag = g.activeFlag;
			map[g] = copy;
			map[g.transform] = copy.transform;
			copy.transform.localPosition = g.transform.localPosition;
			copy.transform.localScale = g.transform.localScale;
			if (!(parent is null))
			{
				copy.transform.parentT = parent;
				parent.children.Add(copy.transform);
			}
			foreach (var c in g.components)
			{
				if (c is Transform)
				{
					continue;
				}
				var k = (Component)Activator.CreateInstance(c.GetType(), true);
				k.go = copy;
				copy.components.Add(k);
				if (c is Behaviour b)
				{
					((Behaviour)k).enabledFlag = b.enabledFlag;
				}
				map[c] = k;
			}
			foreach (var t in g.transform.children)
			{
				CloneTree(t.go, copy.transform, map);
			}
			return copy;
		}

		// Unity's rule: public or [SerializeField], not [NonSerialized], readonly, delegates or
		// types Unity cannot serialize.
		internal static bool Serialized(FieldInfo f) =>
			(f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Serializable(f.FieldType);

		static bool Serializable(Type t)
		{
			if (t.IsArray)
			{
				return Serializable(t.GetElementType());
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Serializable(t.GetGenericArguments()[0]);
			}
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) ||
				(t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t));
		}

		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (var t = type; t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (Serialized(f))
					{
						yield return f;
					}
				}
			}
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (var f in SerializedFields(src.GetType()))
			{
				f.SetValue(dst, CopyValue(f.GetValue(src), map));
			}
		}

		// Values are copied deeply; references into the copied tree point to the copies.
		static object CopyValue(object v, Dictionary<object, object> map)
		{
			switch (v)
			{
				case null:
					return null;
				case Object o:
					return map.TryGetValue(o, out var m) ? m : o;
				case string _:
					return v;
				case Array a:
					var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (var i = 0; i < a.Length; i++)
					{
						array.SetValue(CopyValue(a.GetValue(i), map), i);
					}
					return array;
				case IList l:
					var list = (IList)Activator.CreateInstance(v.GetType());
					foreach (var e in l)
					{
						list.Add(CopyValue(e, map));
					}
					return list;
			}
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum)
			{
				return v;
			}
			var copy = Activator.CreateInstance(t, true);
			CopyFields(v, copy, map);
			return copy;
		}
	}
}
