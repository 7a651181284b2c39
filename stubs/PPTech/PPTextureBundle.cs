// Stands in for the studio framework's texture bundles and their shared materials.
using UnityEngine;

public class PPTextureBundleBase : MonoBehaviour
{
	public Material material;

	// How many PPMaterials are acquired and not yet released.
	public int holders { get; private set; }

	public PPMaterial AcquireMaterial()
	{
		holders++;
		return new PPMaterial(this);
	}

	internal void ReleaseMaterial()
	{
		holders--;
	}
}

public class PPMaterial
{
	private readonly PPTextureBundleBase _bundle;

	internal PPMaterial(PPTextureBundleBase bundle)
	{
		_bundle = bundle;
	}

	public Material material
	{
		get { return _bundle.material; }
	}

	public void Release()
	{
		_bundle.ReleaseMaterial();
	}
}
