using System;
using BraraRo.IV.RuntimeData;

namespace BraraRo.IV.Common
{
    /// <summary>
    /// A value type a custom field may hold, with its stored name, and the factory of its fields
    /// and templates.
    /// </summary>
    public interface IDataTypeDescription
    {
        string name { get; }
        bool isList { get; }
        Type Type { get; }
        ICustomField GetCustomField();
        ICustomFieldTemplate GetCustomFieldTemplate();
    }
}
