/*
 * Defines an item that carries hero attribute bonuses. FillAttributeIcons adds, after the base
 * icons, one icon per bonus showing the attribute's icon and a signed value. ModifyHero applies
 * the same bonuses to a hero's attributes and damage range. A null or empty bonus array adds no
 * icons and changes nothing.
 */
using System.Collections.Generic;
using Braveland.Book3.GameData;

namespace Braveland.Book3
{
    public class HeroPirateItem : Item
    {
        public int tier;
        
        public HeroPirateItemAttributeBonus[] heroAttributeBonuses;

	    public override void FillAttributeIcons(List<ItemAttributeIcon> target)
        {
            base.FillAttributeIcons(target);

            if (heroAttributeBonuses == null || heroAttributeBonuses.Length == 0)
            {
                return;
            }
            
            for (int i = 0; i < heroAttributeBonuses.Length; i++)
            {
                // The icon is found by using the attribute's enum value as an index into
                // Tables.HeroAttributes. Positive values get an explicit plus sign: 5 shows "+5",
                // while 0 shows "0" and -3 shows "-3".
                ItemAttributeIcon att = new ItemAttributeIcon
                {
                    icon = Tables.HeroAttributes[(int) heroAttributeBonuses[i].attribute].Icon,
                    value = heroAttributeBonuses[i].value <= 0
                        ? heroAttributeBonuses[i].value.ToString()
                        : "+" + heroAttributeBonuses[i].value
                };
                // HitPoints icons get an extra offset of 40, Initiative and Speed keep the default
                // offset, and every other attribute gets 25.
                if (heroAttributeBonuses[i].attribute == HeroAttribute.HitPoints)
                {
                    att.extraOffset = 40f;
                }
                else if (heroAttributeBonuses[i].attribute != HeroAttribute.Initiative &&
                         heroAttributeBonuses[i].attribute != HeroAttribute.Speed)
                {
                    att.extraOffset = 25f;
                }

                target.Add(att);
            }
        }
        
        /// <summary>
        /// Adds each bonus to its matching attribute, so several bonuses for the same attribute add
        /// up. Attributes outside the six cases are ignored. damage is passed by ref, so its change
        /// reaches the caller's value.
        /// </summary>
        public void ModifyHero(CreatureAttributes attributes, ref ActionDamage damage)
        {
            if (heroAttributeBonuses != null && heroAttributeBonuses.Length > 0)
            {
                for (int i = 0; i < heroAttributeBonuses.Length; i++)
                {
                    var bonus = heroAttributeBonuses[i];

                    switch (bonus.attribute)
                    {
                        case HeroAttribute.HitPoints:
                            attributes.maxHitPoints += bonus.value;
                            break;
                        // A damage bonus shifts both ends of the range: 3-5 with a bonus of 2
                        // becomes 5-7, and a negative bonus lowers both ends.
                        case HeroAttribute.Damage:
                            damage.minValue += bonus.value;
                            damage.maxValue += bonus.value;
                            break;
                        case HeroAttribute.Speed:
                            attributes.speed += bonus.value;
                            break;
                        case HeroAttribute.Initiative:
                            attributes.initiative += bonus.value;
                            break;
                        case HeroAttribute.PhysicalDefense:
                            attributes.physicalDefense += bonus.value;
                            break;
                        case HeroAttribute.MagicalDefense:
                            attributes.magicalDefense += bonus.value;
                            break;
                    }
                }
            }
        }
    }
}
