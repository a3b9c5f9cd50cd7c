namespace ObdaZa
{
    using System;

    /// <summary>
    /// To Mark Target as Injectable.
    /// Target can be a Property or a Field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ImportAttribute : Attribute
    {
        public string InjectKey { get; private set; }
        /// <summary>
        /// HasKey is true only for a non-empty key; the parameterless constructor leaves InjectKey
        /// null.
        /// </summary>
        public bool HasKey { get { return !string.IsNullOrEmpty(InjectKey); } }

        public ImportAttribute()
        {
        }

        public ImportAttribute(string key)
        {
            InjectKey = key;
        }
    }
}
