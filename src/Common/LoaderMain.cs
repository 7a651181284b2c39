/*
 * Passes the camera's orthographic size to a background hook that is empty here.
 */
using UnityEngine;

public class LoaderMain : MonoBehaviour
{
	public Camera camera;
	public PPBackground background;

	private void Start()
	{
		ConfigureBackground(camera.orthographicSize);
	}

	protected virtual void ConfigureBackground(float newSize)
	{
	}
}
