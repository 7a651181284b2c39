public struct ActionDamage
{
	public int minValue;
	public int maxValue;
	public ActionDamageType type;
	public int criticalPercent;
}
