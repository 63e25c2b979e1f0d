/*
 * Attaches one read-only description string to a field, set once through the constructor and read
 * back through Description.
 */
namespace GameLib
{
    [System.AttributeUsageAttribute(System.AttributeTargets.Field, AllowMultiple = false)]
    public sealed class EnumDescriptionAttribute : System.Attribute
    {
        private string description;
        public string Description { get { return description; } }

        public EnumDescriptionAttribute(string description)
        {
            // Stored as given; a null argument is kept, and Description then returns null.
            this.description = description;
        }
    }
}
