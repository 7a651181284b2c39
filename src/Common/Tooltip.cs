using UnityEngine;

public class Tooltip : MonoBehaviour
{
	[SerializeField] protected PPTextMesh textMesh;
	[SerializeField] protected string text;

	public void Close()
	{
		throw new System.NotImplementedException();
	}

	protected virtual void Configure()
	{
	}

	protected virtual void Cleanup()
	{
	}

	protected virtual void Invert(bool invertX, bool invertY)
	{
		throw new System.NotImplementedException();
	}

	protected virtual void InvertContent(bool invertX, bool invertY)
	{
	}
}
