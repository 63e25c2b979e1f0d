/*
 * Attribute for enum fields, at most one per field, holding extra text fixed at construction that
 * EnumHandler.GetExDescription reads back by reflection.
 */
using System;

namespace GameLib
{
    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = false)]
    public sealed class EnumExDescriptionAttribute : Attribute
    {
        /// <summary>
        /// ExDescription
        /// </summary>
        private string exdescription;
        public string ExDescription
        {
            get { return exdescription; }
        }
        public EnumExDescriptionAttribute(string description)
        {
            exdescription = description;
        }
    }
}
