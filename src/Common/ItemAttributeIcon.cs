/// <summary>
/// Display data for one item bonus: attribute name, signed value text, extra offset.
/// </summary>
public class ItemAttributeIcon
{
	public string icon;
	public string value;
	public float extraOffset;
}
