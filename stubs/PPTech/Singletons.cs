// Stands in for the studio framework's singleton components and its global managers.
using UnityEngine;

// One live instance per scene: set when it wakes, cleared when it is destroyed.
public class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
{
	public static T current { get; private set; }

	protected virtual void Awake()
	{
		current = (T)this;
	}

	protected virtual void OnDestroy()
	{
		if (current == this)
		{
			current = null;
		}
	}
}

// Made on first use (a new object carrying T, kept across scene loads), made again once the old one is destroyed.
public class GlobalSingleton<T> : MonoBehaviour where T : GlobalSingleton<T>
{
	private static T _current;

	public static T current
	{
		get
		{
			if (!_current)
			{
				_current = new GameObject(typeof(T).Name).AddComponent<T>();
				DontDestroyOnLoad(_current.gameObject);
			}
			return _current;
		}
	}
}

public class PPGraphicsCore : GlobalSingleton<PPGraphicsCore>
{
	public Camera camera;
}

public class PPTextureManager : GlobalSingleton<PPTextureManager>
{
	public bool isLoading;
}

public class PPSoundManager : GlobalSingleton<PPSoundManager>
{
	public bool isLoading;
}
