using UnityEngine;

/// <summary>
/// A message with an OK button, built in code; rewards add an image and info popups a title.
/// </summary>
public class AlertPopup : Popup
{
	public PPTextMesh textMesh;
	public PPTextMesh titleMesh;
	public PPSprite image;
	public PPButtonBase okButton;

	/// <summary>
	/// z is the popup's world depth. Children are parented to it, so they move and fade with it.
	/// </summary>
	public static AlertPopup Create(int z, string text)
	{
		var go = new GameObject("AlertPopup");
		go.transform.position = new Vector3(0f, 0f, z);
		var popup = go.AddComponent<AlertPopup>();
		popup.opacityController = go.AddComponent<PPOpacityController>();
		popup.textMesh = popup.AddChild<PPTextMesh>("Text");
		popup.textMesh.text = text;
		popup.okButton = popup.AddChild<PPButtonBase>("OK");
		popup.okButton.Tap = popup.OnOkTap;
		return popup;
	}

	public void SetImage(PPTextureBundleBase bundle, string sprite)
	{
		image = AddChild<PPSprite>("Image");
		// Shares the popup's opacity controller so that the image fades with the popup.
		image.opacityController = opacityController;
		image.ChangeBundle(bundle);
		image.Play(sprite);
	}

	public void SetTitle(string title)
	{
		titleMesh = AddChild<PPTextMesh>("Title");
		titleMesh.text = title;
	}

	private T AddChild<T>(string name) where T : Component
	{
		var child = new GameObject(name);
		child.transform.parent = transform;
		return child.AddComponent<T>();
	}

	private void OnOkTap(PPButtonBase button)
	{
		// Taps during the fade-in, or after Close has begun, do nothing.
		if (isReady)
		{
			Close(button);
		}
	}
}
