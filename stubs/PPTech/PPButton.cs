// Stands in for the studio framework's buttons.
using System;
using UnityEngine;

public class PPButtonBase : MonoBehaviour
{
	public Action<PPButtonBase> Tap;
	public bool IsEnabled = true;
	public bool ShouldReceiveInput = true;
	public Component ComponentReference;
	public GameObject ObjectReference;

	// Stand-in only: a user's tap.
	public void UserTap()
	{
		if (IsEnabled && ShouldReceiveInput && gameObject.activeInHierarchy && Tap != null)
		{
			Tap(this);
		}
	}
}

public class PPSpriteButton : PPButtonBase
{
	public PPOpacityController OpacityController
	{
		get { return GetComponent<PPOpacityController>(); }
	}
}
