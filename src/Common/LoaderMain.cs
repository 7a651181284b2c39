using UnityEngine;

public class LoaderMain : MonoBehaviour
{
	[SerializeField] protected Camera camera;
	[SerializeField] protected PPBackground background;

	private void Start()
	{
		ConfigureBackground(camera.orthographicSize);
	}

	protected virtual void ConfigureBackground(float newSize)
	{
	}
}
