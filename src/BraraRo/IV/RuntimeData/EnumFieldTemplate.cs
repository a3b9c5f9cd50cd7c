/*
 * Defines a field whose template also carries a list of allowed option fields of the same type.
 * Like CustomFieldTemplate, it hands out clones of its definition. Resetting here restores only
 * the value and leaves the field's name as it is.
 */
using System;
using UnityEngine;

namespace BraraRo.IV.RuntimeData
{
  public class EnumFieldTemplate<T> : IEnumCustomFieldTemplate, ICustomFieldTemplate
  {
    protected string description;
    protected CustomField<T> define;
    protected BraraRo.IV.Common.ObservableList<CustomField<T>> options = new BraraRo.IV.Common.ObservableList<CustomField<T>>();

    public EnumFieldTemplate(string description = "", string name = "", T value = default (T))
    {
      this.description = description;
      this.define = new CustomField<T>(name, value);
    }

    public string Description
    {
      get
      {
        return this.description;
      }
      set
      {
        this.description = value;
      }
    }

    public CustomField<T> Define
    {
      get
      {
        return this.define;
      }
    }

    ICustomField ICustomFieldTemplate.Define
    {
      get
      {
        return (ICustomField) this.define;
      }
    }

    public ICustomField[] GetOptions()
    {
      return this.options.ToArray();
    }

    public void SetOptions(ICustomField[] optionArray)
    {
      // Appends to the existing options rather than replacing them; an entry of another type is
      // skipped with a warning. An empty array adds nothing.
      for (int index = 0; index < optionArray.Length; ++index)
      {
        if (optionArray[index] is CustomField<T>)
          this.options.Add(optionArray[index] as CustomField<T>);
        else
          Debug.LogWarning((object) "Incorrect generic type in Array");
      }
    }

    ICustomField ICustomFieldTemplate.CreateCustomField()
    {
      return (ICustomField) this.CreateCustomField();
    }

    protected CustomField<T> CreateCustomField()
    {
      return this.Define.Clone() as CustomField<T>;
    }

    void ICustomFieldTemplate.ResetCustomField(ICustomField field)
    {
      // Goes through the untyped Value setter, so a field whose type cannot take this value keeps
      // its current value.
      field.Value = (object) this.define.Value;
    }

    public void ResetCustomField(CustomField<T> field)
    {
      field.Value = this.define.Value;
    }
  }
}
