namespace ObdaZa
{
    using System;

    /// <summary>
    /// To Export Injectable.
    /// Target must be a Property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ExportAttribute : Attribute
    {
        public string InjectKey { get; private set; }
        /// <summary>
        /// A null or empty key gives HasKey false, and the parameterless constructor leaves it
        /// null.
        /// </summary>
        public bool HasKey { get { return !string.IsNullOrEmpty(InjectKey); } }

        public ExportAttribute()
        {
        }

        public ExportAttribute(string key)
        {
            InjectKey = key;
        }
    }
}
