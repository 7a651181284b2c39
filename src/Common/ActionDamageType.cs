public enum ActionDamageType
{
	Physical,
	Magical
}
