/*
 * Holds one unit's combat stats as an integer slot per BasePropertyType, and turns stat types and
 * values into a power score and into display text. Instances fill slots through
 * setPropertyNumByType or proValueUp, merge another instance in with compareTo, and sum their
 * slots into a single power number through getZhanLiByPropertyType. The static helpers need no
 * instance: GetPropertyName maps a type to a text key, GetPropertyValue formats a raw value as a
 * flat number or as a percentage of RATE, and the two ProTypeToDes overloads combine the two into
 * a string or into a pair of UI Text labels.
 */
using System.Collections.Generic;
using HonorCore.Config;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class FightProperty
    {
        /// <summary>
        /// One slot per enum name plus one, indexed by the enum's int value; getSize and getPower
        /// read slots 1 to N, where N is the number of BasePropertyType names, and a type whose int
        /// value is above N throws IndexOutOfRangeException.
        /// </summary>
        private int[] property = new int[System.Enum.GetNames(typeof(BasePropertyType)).Length + 1];

        /// <summary>
        /// Scale for percentage stats: a raw value of RATE means 100%, so GetPropertyValue divides
        /// by it before multiplying by 100.
        /// </summary>
        public static float RATE = 10000;

        public FightProperty(int pcsid)
        {
        }

        /// <summary>
        /// Returns the indices, not the values, of every non-zero slot from 1 upward, in ascending
        /// order; ToString uses it to print only the stats that are set.
        /// </summary>
        public List<int> getSize()
        {
            List<int> resultList = new List<int>();
            for (var i = 1; i < property.Length; i++)
            {
                if (property[i] != 0)
                {
                    resultList.Add(i);
                }
            }
            return resultList;
        }

        public FightProperty()
        {

        }

        /// <summary>
        /// Replaces the array with a fresh zeroed one of the same length instead of zeroing in
        /// place, so the slot count never changes.
        /// </summary>
        public void Clear()
        {
            property = new int[property.Length];
        }

        /// <summary>
        /// Zeroes only the listed types; an empty argument list changes nothing, and a repeated
        /// type is just zeroed twice.
        /// </summary>
        public void Clear(params BasePropertyType[] types)
        {
            for (int i = 0; i < types.Length; i++)
            {
                property[(int)types[i]] = 0;
            }
        }

        /// <summary>
        /// Adds the other instance's slots into this one element by element, including slot 0; the
        /// other instance is left unchanged, and a null argument throws NullReferenceException.
        /// </summary>
        public void compareTo(FightProperty other)
        {
            for (int i = 0; i < property.Length; i++)
            {
                property[i] = property[i] + other.property[i];
            }
             
        }

        /// <summary>
        /// Sums the per-slot power from getZhanLiByPropertyType over slots 1 to N; types with no
        /// formula there add 0.
        /// </summary>
        public int getPower()
        {
            int power = 0;

            for (int i = 1; i < property.Length; i++)
            {
                int teamPower = getZhanLiByPropertyType((BasePropertyType)i, property[i]);
                power += teamPower;
            }
            return power;
        }

        public void setPropertyNumByType(BasePropertyType type, int value)
        {
            property[(int) type] = value;
        }

        public int getPropertyNumByType(BasePropertyType type)
        {
            return property[(int) type];
        }

        /// <summary>
        /// Takes a raw int index rather than the enum and adds to the current value, so repeated
        /// calls accumulate; an index outside 0 to N throws.
        /// </summary>
        public void proValueUp(int type, int value)
        {
            property[type] += value;
        }

        /// <summary>
        /// Starts from the text for key FightProperty_1 and appends "name:value" for each non-zero
        /// slot, with four spaces after each pair.
        /// </summary>
        public override string ToString()
        {
            string str = Lang.get("FightProperty_1");
            List<int> sizeList = getSize();
            for (int i = 0; i < sizeList.Count; i++)
            {
                str +=((BasePropertyType) sizeList[i])+":"+ property[sizeList[i]]+"    ";
            }

            return str;
        }

        /// <summary>
        /// Converts one stat value into power with integer arithmetic, so each result is truncated
        /// toward zero; any type not given a formula, including those listed with an empty case,
        /// yields 0.
        /// </summary>
        public static int getZhanLiByPropertyType(BasePropertyType type, int value)
        {
            int result = 0;
            switch (type)
            {
                case BasePropertyType.hp:
                    // Multiplication runs before division, so hp 1000 gives 5000 / 10 = 500, and
                    // hp 1 gives 5 / 10 = 0.
                    result = (value * 5/10);
                    break;
                case BasePropertyType.attack:
                    result = (value*5);
                    break;
                case BasePropertyType.per_Crit:
                    // Percentage-style stats share the factor 65/1000: a value of 1500 gives 97500
                    // / 1000 = 97, with the .5 dropped.
                    result = (value * 65 / 1000);
                    break;
                case BasePropertyType.per_Hit:
                    result = (value*65/1000);
                    break;
                case BasePropertyType.per_Dodge:
                    result = (value*65/1000);
                    break;
                case BasePropertyType.per_antiCrit:
                    result  = (value*65/1000);
                    break;
                case BasePropertyType.hurt_Reduce:
                    result = (value*10);
                    break;
                case BasePropertyType.per_antiHurt:
                    result = (value);
                    break;
                case BasePropertyType.per_AddHurt:
                    result = ( value);
                    break;
                // These types are handled but leave result at 0, so they never add to getPower.
                case BasePropertyType.max_Hp:
                    break;
                case BasePropertyType.anger:
                    break;
                case BasePropertyType.per_Hp:
                    break;
                case BasePropertyType.per_HurtCrit:
                    break;
                case BasePropertyType.per_antiCritHurt:
                    break;
            }

            return result;
        }

        /// <summary>
        /// tagType 1 gives value + name, with a localized suffix added to a non-percent value.
        /// tagType 2 gives "name+value", 3 gives the name only, and 4 gives name + separator + value +
        /// suffix. Any other tagType gives value + name with no suffix.
        /// </summary>
        public static string ProTypeToDes(BasePropertyType type, float value, int tagType, string separator = "",string suffix = "")
        {
            string propertyName = GetPropertyName(type);
            string propertyValue = GetPropertyValue(type, value);

            // Only tagType 1 gets the property_Dot suffix, and only for flat values; percentage
            // values from GetPropertyValue already end in "%", so they are skipped, as is a case
            // where the name or the value is empty.
            if (!propertyValue.EndsWith("%") && 1 == tagType && !string.IsNullOrEmpty(propertyName) && !string.IsNullOrEmpty(propertyValue))
            {
                propertyValue += Lang.get("property_Dot");
            }

            if (2 == tagType)
            {
                return propertyName + "+" + propertyValue;
            }
            else if (3 == tagType)
            {
                return propertyName;
            }
            else if (4 == tagType)
            {
                return propertyName + separator + propertyValue + suffix;
            }

            // Reached for tagType 1 and for any tagType other than 2, 3 or 4; for example hp 300
            // with tagType 1 gives "300", then the suffix, then the name.
            return propertyValue + propertyName;
        }

        /// <summary>
        /// Same formatting rules as the string overload, but it writes the name and the value into
        /// two separate labels. tagType 3 also fills the value label here, where the string
        /// overload returns the name alone; both labels must be non-null.
        /// </summary>
        public static void ProTypeToDes(BasePropertyType propertyType, float value , int tagType, Text nameLabel, Text valueLabel)
        {
            string propertyName = GetPropertyName(propertyType);
            string propertyValue = GetPropertyValue(propertyType, value);

            if (!propertyValue.EndsWith("%") && 1 == tagType && !string.IsNullOrEmpty(propertyName) && !string.IsNullOrEmpty(propertyValue))
            {
                propertyValue += Lang.get("property_Dot");
            }

            if (2 == tagType)
            {
                // With tagType 2 the plus sign goes at the front of the value label; the name
                // label is left unchanged.
                propertyValue = "+" + propertyValue;
            }

            if (4 == tagType)
            {
                // With tagType 4 a colon goes after the name; the separator and suffix of the
                // string overload do not exist here.
                propertyName = propertyName +":";
            }

            nameLabel.text = propertyName;
            valueLabel.text = propertyValue;
        }

        /// <summary>
        /// Maps each type to a text key through Lang.get. The base, team and formation variants of
        /// one stat share a key, so they show the same name.
        /// </summary>
        public static string GetPropertyName(BasePropertyType type)
        {
            string result = null;

            switch (type)
            {
                case BasePropertyType.anger:
                    result = Lang.get("property_anger");
                    break;
                case BasePropertyType.hp:
                case BasePropertyType.per_Hp:
                case BasePropertyType.team_hp:
                case BasePropertyType.team_per_hp:
                case BasePropertyType.formation_hp:
                case BasePropertyType.formation_per_hp:
                    result = Lang.get("property_hp");
                    break;
                // The team_eva variants get their own keys, so they are the only group named apart
                // from the base stat.
                case BasePropertyType.team_eva_hp:
                case BasePropertyType.team_eva_per_hp:
                    result = Lang.get("property_team_eva_hp");
                    break;
                case BasePropertyType.attack:
                case BasePropertyType.per_attack:
                case BasePropertyType.team_attack:
                case BasePropertyType.team_per_attack:
                case BasePropertyType.formation_attack:
                case BasePropertyType.formation_per_attack:
                    result = Lang.get("property_attack");
                    break;
                case BasePropertyType.team_eva_attack:
                case BasePropertyType.team_eva_per_attack:
                    result = Lang.get("property_team_eva_attack");
                    break;
                case BasePropertyType.hurt_Reduce:
                case BasePropertyType.per_reduce_hurt:
                case BasePropertyType.team_reduce_hurt:
                case BasePropertyType.team_per_reduce_hurt:
                case BasePropertyType.formation_reduce_hurt:
                case BasePropertyType.formation_per_reduce_hurt:
                    result = Lang.get("property_hurtDodge");
                    break;
                case BasePropertyType.team_eva_reduce_hurt:
                case BasePropertyType.team_eva_per_reduce_hurt:
                    result = Lang.get("property_team_eva_hurtDodge");
                    break;
                case BasePropertyType.per_Hit:
                case BasePropertyType.team_rate_hit:
                case BasePropertyType.formation_rate_hit:
                    result = Lang.get("property_hit");
                    break;
                case BasePropertyType.team_eva_rate_hit:
                    result = Lang.get("property_team_eva_hit");
                    break;
                case BasePropertyType.per_Dodge:
                case BasePropertyType.team_rate_dodge:
                case BasePropertyType.formation_rate_dodge:
                    result = Lang.get("property_dodge");
                    break;
                case BasePropertyType.team_eva_rate_dodge:
                    result = Lang.get("property_team_eva_dodge");
                    break;
                case BasePropertyType.per_Crit:
                case BasePropertyType.team_rate_crit:
                case BasePropertyType.formation_rate_crit:
                    result = Lang.get("property_crit");
                    break;
                case BasePropertyType.team_eva_rate_crit:
                    result = Lang.get("property_team_eva_crit");
                    break;
                case BasePropertyType.per_antiCrit:
                case BasePropertyType.team_rate_anticrit:
                case BasePropertyType.formation_rate_anticrit:
                    result = Lang.get("property_resistCrit");
                    break;
                case BasePropertyType.team_eva_rate_anticrit:
                    result = Lang.get("property_team_eva_resistCrit");
                    break;
                case BasePropertyType.per_antiHurt:
                case BasePropertyType.team_per_AntiHurt:
                case BasePropertyType.formation_per_AntiHurt:
                    result = Lang.get("property_hurtReduce");
                    break;
                case BasePropertyType.team_eva_per_AntiHurt:
                    result = Lang.get("property_team_eva_hurtReduce");
                    break;
                case BasePropertyType.per_AddHurt:
                case BasePropertyType.team_per_AddHurt:
                case BasePropertyType.formation_per_AddHurt:
                    result = Lang.get("property_hurtAdd");
                    break;
                case BasePropertyType.team_eva_per_AddHurt:
                    result = Lang.get("property_team_eva_hurtAdd");
                    break;
                case BasePropertyType.per_all:
                    result = Lang.get("property_per_all");
                    break;
                // Any type not listed, for example max_Hp, gets the property_unFind text rather
                // than null.
                default:
                    result = Lang.get("property_unFind");
                    break;
            }

            return result;
        }

        /// <summary>
        /// Formats a raw value: flat stats print the float as is, percentage stats are scaled by
        /// RATE and end in "%", and any other type prints "0" whatever the value.
        /// </summary>
        public static string GetPropertyValue(BasePropertyType type, float value)
        {
            string result = null;
            switch (type)
            {
                case BasePropertyType.hp:
                case BasePropertyType.attack:
                case BasePropertyType.anger:
                case BasePropertyType.hurt_Reduce:
                case BasePropertyType.team_attack:
                case BasePropertyType.team_reduce_hurt:
                case BasePropertyType.team_hp:
                case BasePropertyType.formation_attack:
                case BasePropertyType.formation_reduce_hurt:
                case BasePropertyType.formation_hp:
                case BasePropertyType.team_eva_attack:
                case BasePropertyType.team_eva_reduce_hurt:
                case BasePropertyType.team_eva_hp:
                    result = value.ToString();
                    break;
                case BasePropertyType.per_Hp:
                case BasePropertyType.per_Hit:
                case BasePropertyType.per_Dodge:
                case BasePropertyType.per_Crit:
                case BasePropertyType.per_antiCrit:
                case BasePropertyType.per_antiHurt:
                case BasePropertyType.per_AddHurt:
                case BasePropertyType.per_attack:
                case BasePropertyType.per_reduce_hurt:
                case BasePropertyType.per_all:

                case BasePropertyType.team_rate_hit:
                case BasePropertyType.team_rate_dodge:
                case BasePropertyType.team_rate_crit:
                case BasePropertyType.team_rate_anticrit:
                case BasePropertyType.team_per_attack:
                case BasePropertyType.team_per_reduce_hurt:
                case BasePropertyType.team_per_hp:

                case BasePropertyType.formation_rate_hit:
                case BasePropertyType.formation_rate_dodge:
                case BasePropertyType.formation_rate_crit:
                case BasePropertyType.formation_rate_anticrit:
                case BasePropertyType.team_per_AddHurt:
                case BasePropertyType.formation_per_AddHurt:
                case BasePropertyType.team_per_AntiHurt:
                case BasePropertyType.formation_per_AntiHurt:
                case BasePropertyType.formation_per_attack:
                case BasePropertyType.formation_per_reduce_hurt:
                case BasePropertyType.formation_per_hp:

                case BasePropertyType.team_eva_rate_hit:
                case BasePropertyType.team_eva_rate_dodge:
                case BasePropertyType.team_eva_rate_crit:
                case BasePropertyType.team_eva_rate_anticrit:
                case BasePropertyType.team_eva_per_attack:
                case BasePropertyType.team_eva_per_reduce_hurt:
                case BasePropertyType.team_eva_per_hp:
                case BasePropertyType.team_eva_per_AddHurt:
                case BasePropertyType.team_eva_per_AntiHurt:
                    // Example: per_Crit 2500 gives 2500 / 10000 = 0.25, times 100 = 25, so "25%".
                    result = (((value) / RATE) * 100) + "%";
                    break;
                default:
                    // Unlisted types such as max_Hp print "0" even for a non-zero value.
                    result = "0";
                    break;
            }

            return result;
        }
    }
}
