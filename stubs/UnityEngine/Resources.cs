// Stands in for the Unity engine: Resources, reading JSON files as prefab assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace UnityEngine
{
	public static class Resources
	{
		// Stand-in only: where the resource folders are.
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
		internal static readonly Dictionary<string, Array> cache = new Dictionary<string, Array>();

		// Each <root>/<path>/*.json becomes a GameObject named after the file carrying a T set from it.
		public static T[] LoadAll<T>(string path) where T : Object
		{
			var key = path + "|" + typeof(T).FullName;
			if (!cache.TryGetValue(key, out var found))
			{
				var list = new List<T>();
				var dir = Path.Combine(root, path);
				if (Directory.Exists(dir))
				{
					var files = Directory.GetFiles(dir, "*.json");
					Array.Sort(files, StringComparer.Ordinal);
					foreach (var file in files)
					{
						var go = new GameObject(Path.GetFileNameWithoutExtension(file), true);
						var c = go.AddComponent(typeof(T));
						Fill(c, JsonMapper.ToObject(File.ReadAllText(file)));
						list.Add((T)(Object)c);
					}
				}
				cache[key] = found = list.ToArray();
			}
			return (T[])found.Clone();
		}

		static void Fill(object target, JsonData data)
		{
			foreach (var f in Object.SerializedFields(target.GetType()))
			{
				if (data.ContainsKey(f.Name))
				{
					var value = Read(data[f.Name], f.FieldType);
					if (value != null)
					{
						f.SetValue(target, value);
					}
				}
			}
		}

		static object Read(JsonData j, Type t)
		{
			// Fields holding Unity objects are left unset, unlike a prefab loaded in Unity, which
			// keeps such references.
			if (j == null || typeof(Object).IsAssignableFrom(t))
			{
				return null;
			}
			if (t == typeof(string))
			{
				return (string)j;
			}
			if (t.IsEnum)
			{
				return Enum.Parse(t, (string)j);
			}
			if (t == typeof(bool))
			{
				return (bool)j;
			}
			if (t.IsPrimitive)
			{
				return Convert.ChangeType(j.IsDouble ? (double)j : j.IsLong ? (long)j : (int)j, t);
			}
			if (t.IsArray || t.IsGenericType)
			{
				var e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				var items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(e));
				for (var i = 0; i < j.Count; i++)
				{
					items.Add(Read(j[i], e));
				}
				if (!t.IsArray)
				{
					return items;
				}
				var array = Array.CreateInstance(e, items.Count);
				items.CopyTo(array, 0);
				return array;
			}
			var o = Activator.CreateInstance(t, true);
			Fill(o, j);
			return o;
		}
	}
}
