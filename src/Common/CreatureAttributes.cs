public class CreatureAttributes
{
	public int maxHitPoints;
	public int speed;
	public int initiative;
	public int physicalDefense;
	public int magicalDefense;
}
