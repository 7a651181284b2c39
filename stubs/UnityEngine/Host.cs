// Stands in for the Unity engine: the frame loop (Host), Time, coroutines, scenes, Application, Debug, Random.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	// Stand-in only: the host runs the engine's frames.
	public static class Host
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<MonoBehaviour> starts = new List<MonoBehaviour>();
		internal static bool inFrame;
		internal static int frameId;

		public static event Action FrameEnded;

		// Pending Starts, one step of each coroutine running before the frame, time, FrameEnded, then a pending scene load.
		public static void RunFrame()
		{
			// No Update, LateUpdate or FixedUpdate is sent here, unlike Unity's player loop.
			inFrame = true;
			frameId++;
			try
			{
				var running = coroutines.ToArray();
				while (starts.Count > 0)
				{
					var batch = starts.ToArray();
					starts.Clear();
					foreach (var m in batch)
					{
						m.RunStart();
					}
				}
				foreach (var c in running)
				{
					if (c.frame != frameId)
					{
						c.Step();
					}
				}
				coroutines.RemoveAll(c => c.done);
				Time.frameCount++;
				Time.now = Time.frameCount * (double)Time.deltaTime;
				FrameEnded?.Invoke();
			}
			finally
			{
				inFrame = false;
			}
			if (SceneManager.pending != null)
			{
				var scene = SceneManager.pending;
				SceneManager.pending = null;
				SceneManager.Load(scene);
			}
		}

		public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
		{
			for (var i = 0; i < maxFrames && !condition(); i++)
			{
				RunFrame();
			}
			return condition();
		}

		public static void Reset()
		{
			foreach (var g in objects.ToArray())
			{
				if (!g.dying && g.transform.parentT is null)
				{
					g.Kill();
				}
			}
			objects.Clear();
			coroutines.Clear();
			starts.Clear();
			SceneManager.pending = null;
			SceneManager.active = "";
			Time.frameCount = 0;
			Time.now = 0;
			Resources.cache.Clear();
		}
	}

	public static class Time
	{
		internal static double now;

		/// <summary>
		/// Fixed, unlike Unity's, which follows each frame's real duration.
		/// </summary>
		public static float deltaTime => 1f / 30f;

		public static float time => (float)now;

		public static int frameCount { get; internal set; }
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal bool done;
		internal int frame = -1;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		double until;
		Coroutine waitFor;

		// Runs up to the next yield that waits; a yielded IEnumerator runs nested first.
		internal void Step()
		{
			if (!owner || !owner.go.activeInHierarchy)
			{
				done = true;
			}
			if (done || Time.now < until - 1e-6 || (waitFor != null && !waitFor.done))
			{
				return;
			}
			waitFor = null;
			frame = Host.frameId;
			while (true)
			{
				var top = stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch
				{
					// The exception reaches whoever stepped the coroutine; Unity logs it and goes
					// on.
					done = true;
					throw;
				}
				if (done)
				{
					return;
				}
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0)
					{
						done = true;
						// Who waits for this one goes on in the same frame, as in Unity.
						foreach (var c in Host.coroutines.ToArray())
						{
							if (c.waitFor == this)
							{
								c.Step();
							}
						}
						return;
					}
					continue;
				}
				switch (top.Current)
				{
					case IEnumerator nested:
						stack.Push(nested);
						continue;
					case WaitForSeconds wait:
						until = Time.now + wait.seconds;
						return;
					case Coroutine other:
						if (other.done)
						{
							continue;
						}
						waitFor = other;
						return;
					default:
						// Any other yielded value waits one frame; Unity waits for an
						// AsyncOperation to finish.
						return;
				}
			}
		}
	}

	public static class Application
	{
		static string _persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".book3");

		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(_persistentDataPath);
				return _persistentDataPath;
			}
			// Settable here; in Unity this path is read-only and set per platform.
			set => _persistentDataPath = value;
		}
	}

	public static class Debug
	{
		public static void LogError(object message) => Console.Error.WriteLine(message);
	}

	public static class Random
	{
		static System.Random random = new System.Random();

		/// <summary>
		/// System.Random gives other numbers for a seed than Unity's generator.
		/// </summary>
		public static void InitState(int seed) => random = new System.Random(seed);

		// 0..1 with both ends included.
		public static float value => (float)(random.Next() / (double)(int.MaxValue - 1));

		public static int Range(int minInclusive, int maxExclusive) => minInclusive >= maxExclusive ? minInclusive : random.Next(minInclusive, maxExclusive);

		public static float Range(float minInclusive, float maxInclusive) => minInclusive + value * (maxInclusive - minInclusive);
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		internal static string active = "";
		internal static string pending;

		// Stand-in only: the host builds each scene in code.
		public static void Register(string name, Action build) => builders[name] = build;

		public static Scene GetActiveScene() => new Scene { name = active };

		// Inside a frame the load happens at the end of that frame.
		public static void LoadScene(string name)
		{
			if (!builders.ContainsKey(name))
			{
				throw new ArgumentException("Scene '" + name + "' is not registered.");
			}
			if (Host.inFrame)
			{
				pending = name;
			}
			else
			{
				// Immediate here; Unity's LoadScene always completes in a later frame.
				Load(name);
			}
		}

		internal static void Load(string name)
		{
			foreach (var g in Host.objects.ToArray())
			{
				if (!g.dying && !g.keep && g.transform.parentT is null)
				{
					g.Kill();
				}
			}
			active = name;
			builders[name]();
		}
	}
}
