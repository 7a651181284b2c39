// Stands in for the Unity engine: rendering pieces that only hold state (Mesh, Material, Renderer, Camera, TextMesh, Gizmos, Animator).
using System;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		[SerializeField] Vector3[] _vertices = new Vector3[0];
		[SerializeField] bool _readable = true;

		public bool isReadable => _readable;

		public Vector3[] vertices
		{
			get
			{
				if (!_readable)
				{
					Debug.LogError("Not allowed to access vertices on mesh '" + name + "' (isReadable is false)");
				}
				return (Vector3[])_vertices.Clone();
			}
			set => _vertices = (Vector3[])value.Clone();
		}

		// Marking it no longer readable drops the CPU copy.
		public void UploadMeshData(bool markNoLongerReadable)
		{
			// Nothing reaches the GPU here, unlike Unity, which uploads the mesh; only the flag
			// and vertex copy change.
			if (markNoLongerReadable)
			{
				_readable = false;
				_vertices = new Vector3[0];
			}
		}
	}

	public class Material : Object
	{
	}

	public class Renderer : Component
	{
		public Material sharedMaterial;
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
	}

	public class Camera : Behaviour
	{
		public float aspect = 1f;
		public float orthographicSize = 5f;
	}

	public sealed class TextMesh : Component
	{
		public string text;
	}

	public static class Gizmos
	{
		public static Color color { get; set; }

		/// <summary>
		/// This stub draws nothing, unlike Unity, which draws a solid sphere in the scene view.
		/// </summary>
		public static void DrawSphere(Vector3 center, float radius)
		{
		}
	}

	public struct AnimatorStateInfo
	{
		public int nameHash { get; internal set; }
	}

	public class Animator : Behaviour
	{
		// Stand-in only: "From>To" entries; state From becomes To after one frame.
		public string[] transitions;
		string _state;
		int _since;

		public void Play(string stateName)
		{
			_state = stateName;
			_since = Time.frameCount;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			for (string next; _since < Time.frameCount && (next = Next()) != null; _since++)
			{
				_state = next;
			}
			return new AnimatorStateInfo { nameHash = StringToHash("Base." + _state) };
		}

		string Next()
		{
			foreach (var t in transitions ?? Array.Empty<string>())
			{
				var parts = t.Split('>');
				if (parts[0] == _state)
				{
					return parts[1];
				}
			}
			return null;
		}

		// FNV-1a: fixed and deterministic.
		public static int StringToHash(string name)
		{
			var hash = 2166136261u;
			foreach (var ch in name)
			{
				hash = (hash ^ ch) * 16777619u;
			}
			return (int)hash;
		}
	}
}
