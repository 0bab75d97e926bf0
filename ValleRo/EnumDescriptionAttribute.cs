/*
 * Attribute that attaches one fixed description string to an enum field; only fields can carry it,
 * once each.
 */
using System;


namespace ValleRo
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class EnumDescriptionAttribute : Attribute
    {
        private readonly string description;

        public string Description
        {
            get { return description; }
        }

        public EnumDescriptionAttribute(string description)
        {
            this.description = description;
        }
    }

}
