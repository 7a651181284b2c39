using UnityEngine;

public class Shop : MonoBehaviour
{
	public Popup MakeUnitInfoPopup(CreatureMetadata creature)
	{
		throw new System.NotImplementedException();
	}
}
