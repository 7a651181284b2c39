// Stands in for the studio framework's sprite, text mesh, opacity controller and background.
using System.Collections.Generic;
using PPTech;
using UnityEngine;

public class PPOpacityController : MonoBehaviour
{
	public float opacity = 1f;
	// The parent controller: its opacity multiplies this one's.
	public PPOpacityController opacityController;

	public float effectiveOpacity
	{
		get { return opacityController ? opacity * opacityController.effectiveOpacity : opacity; }
	}

	// Public so callers can link a controller made at run time at once; nothing to prepare here.
	public void Start()
	{
	}
}

public class PPSprite : MonoBehaviour
{
	// The sprite shown; null hides the sprite.
	public string spriteName;
	public PPTextureBundleBase bundle;
	public PPOpacityController opacityController;
	public float opacity = 1f;
	public Vector2 scale = Vector2.one;
	public Vector2 offset;
	public Vector2 size;

	private readonly Stack<Material> _materials = new Stack<Material>();

	public float effectiveOpacity
	{
		get { return opacityController ? opacity * opacityController.effectiveOpacity : opacity; }
	}

	// The pushed material on top, or null for the bundle's own.
	public Material material
	{
		get { return _materials.Count > 0 ? _materials.Peek() : null; }
	}

	public void Play(string name)
	{
		spriteName = name;
	}

	public void ChangeBundle(PPTextureBundleBase bundle)
	{
		this.bundle = bundle;
	}

	// The sprite's rectangle in local space, centred on its offset.
	public Rect GetSpriteArea()
	{
		return new Rect(offset.x - size.x / 2f, offset.y - size.y / 2f, size.x, size.y);
	}

	public void PushMaterial(Material material, bool flag)
	{
		_materials.Push(material);
	}

	public void PopMaterial()
	{
		_materials.Pop();
	}
}

public class PPTextMesh : MonoBehaviour
{
	public string text;

	public void SetLocalizedText(string key, int wrapWidth)
	{
		text = PPText.Wrap(Localization.GetMessage(key), wrapWidth);
	}
}

public class PPBackground : MonoBehaviour
{
	// The picture's size, set by the host.
	public Vector2 size;
	public Rect uvArea;
	public Vector2 backgroundSize;
}
