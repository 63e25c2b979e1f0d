/*
 * Looks up text attached to enum members. Each value is turned into its member name, the field
 * with that name is found by reflection, and the text of the first EnumExDescriptionAttribute or
 * EnumDescriptionAttribute on it is returned, or an empty string when the field has none. The
 * Type-and-string overloads parse the name first and then delegate to the Enum overloads.
 */
using System;
using System.Reflection;


namespace GameLib
{
    public class EnumHandler
    {
        public static string GetExDescription(Type type, string value)
        {
            // Enum.Parse ignores case here, so "volcano" matches a member named Volcano; an
            // unknown name or a non-enum type makes it throw before any lookup.
            return GetExDescription((Enum)Enum.Parse(type, value, true));
        }
        #region GetExDescription
        public static string GetExDescription(Enum value)
        {
            // A null value throws ArgumentException naming the parameter.
            if (value == null)
                throw new ArgumentException("value");
            string description = value.ToString();
            // The lookup needs value to be a single defined member: ToString gives that member's
            // name, and GetField finds the field by it. An undefined number or a combination of
            // flags gives a name with no matching field.
            FieldInfo fieldInfo = value.GetType().GetField(description);
            EnumExDescriptionAttribute[] attributes = (EnumExDescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(EnumExDescriptionAttribute), false);

            // Only the first attribute is read, and AllowMultiple is false, so at most one exists.
            // A member without the attribute yields an empty string, not its name.
            if (attributes != null && attributes.Length > 0)
            {
                description = attributes[0].ExDescription;
            }
            else
            {
                description = "";
            }
            return description;
        }
        #endregion


        #region GetDescription
        public static string GetDescription(Enum value)
        {
            if (value == null)
                throw new ArgumentException("value");
            string description = value.ToString();
            FieldInfo fieldInfo = value.GetType().GetField(description);
            // Same steps as GetExDescription, but reading EnumDescriptionAttribute.Description.
            EnumDescriptionAttribute[] attributes = (EnumDescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(EnumDescriptionAttribute), false);

            if (attributes != null && attributes.Length > 0)
            {
                description = attributes[0].Description;
            }
            else
            {
                description = "";
            }
            return description;
        }

        public static string GetDescription(Type type, string value)
        {
            return GetDescription((Enum)Enum.Parse(type, value, true));
        }
        #endregion
    }
}
