using UnityEngine;

public class Tooltip : MonoBehaviour
{
	[SerializeField] protected PPTextMesh textMesh;
	[SerializeField] protected string text;

	/// <summary>
	/// Configured on its first frame, then flipped toward the screen's middle.
	/// </summary>
	private void Start()
	{
		Configure();
		var pos = transform.position;
		Invert(pos.x > 0f, pos.y > 0f);
	}

	public void Close()
	{
		Cleanup();
		Destroy(gameObject);
	}

	protected virtual void Configure()
	{
	}

	protected virtual void Cleanup()
	{
	}

	/// <summary>
	/// Mirrors the sprite around the local origin (scale and offset), then the content.
	/// </summary>
	protected virtual void Invert(bool invertX, bool invertY)
	{
		var sprite = GetComponent<PPSprite>();
		var scale = sprite.scale;
		var offset = sprite.offset;
		if (invertX)
		{
			scale.x = -scale.x;
			offset.x = -offset.x;
		}
		if (invertY)
		{
			scale.y = -scale.y;
			offset.y = -offset.y;
		}
		sprite.scale = scale;
		sprite.offset = offset;
		InvertContent(invertX, invertY);
	}

	protected virtual void InvertContent(bool invertX, bool invertY)
	{
	}
}
