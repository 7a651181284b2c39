/*
 * A popup that fades its opacity from 0 to 1 over 0.2 seconds on its first frame, then fades out
 * and destroys its object when closed. Subclasses hook OnConfigure and OnOpen before the fade-in,
 * OnAppear after it, and OnClose before the fade-out; isReady holds from the end of the fade-in
 * until Close.
 */
using System.Collections;
using UnityEngine;

public class Popup : MonoBehaviour
{
	private const float FadeTime = 0.2f;

	public PPOpacityController opacityController;
	public PPTouchLayer touchLayer;

	private bool _closing;

	public bool isReady { get; set; }
	public bool isVisible { get; private set; }

	/// <summary>
	/// Configures and opens on the first frame, fades in, then turns ready and visible.
	/// </summary>
	private IEnumerator Start()
	{
		if (!opacityController)
		{
			opacityController = GetComponent<PPOpacityController>();
		}
		if (!touchLayer)
		{
			touchLayer = GetComponent<PPTouchLayer>();
		}
		opacityController.opacity = 0f;
		OnConfigure();
		OnOpen();
		yield return Fade(0f, 1f);
		isVisible = true;
		isReady = true;
		OnAppear();
	}

	public void Close(PPButtonBase button = null)
	{
		// Later calls are ignored, so only one fade-out runs.
		if (_closing)
		{
			return;
		}
		_closing = true;
		isReady = false;
		StartCoroutine(Closing());
	}

	private IEnumerator Closing()
	{
		OnClose();
		yield return Fade(opacityController.opacity, 0f);
		isVisible = false;
		Destroy(gameObject);
	}

	private IEnumerator Fade(float from, float to)
	{
		// Each frame moves by the elapsed share, e.g. 0.05 seconds in is 25% of the way.
		for (float time = 0f; time < FadeTime; time += Time.deltaTime)
		{
			opacityController.opacity = Mathf.Lerp(from, to, time / FadeTime);
			yield return null;
		}
		// The loop ends short of the target, so the exact end value is set here.
		opacityController.opacity = to;
	}

	protected virtual void OnConfigure()
	{
	}

	protected virtual void OnOpen()
	{
	}

	protected virtual void OnAppear()
	{
	}

	protected virtual void OnClose()
	{
	}

	protected virtual void OnDestroy()
	{
	}
}
