/*
 * Holds a named list of typed fields tied to a CustomDataTemplate, with lookup by name, cloning,
 * and a Check that brings the fields back in line with the template. Check drops fields the
 * template no longer defines unless preserveObsolete is set. It then takes the template's name,
 * adds fields for new definitions and replaces fields whose type changed, keeping their position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BraraRo.IV.RuntimeData
{
  public class CustomData
  {
    protected string name = string.Empty;
    protected BraraRo.IV.Common.ObservableList<ICustomField> fields = new BraraRo.IV.Common.ObservableList<ICustomField>();
    protected CustomDataTemplate template;

    public string Name
    {
      get
      {
        return this.name;
      }
      set
      {
        this.name = value;
      }
    }

    public BraraRo.IV.Common.ObservableList<ICustomField> Fields
    {
      get
      {
        return this.fields;
      }
    }

    public CustomDataTemplate Template
    {
      get
      {
        return this.template;
      }
      set
      {
        this.template = value;
      }
    }

    /// <summary>
    /// Returns the first field with the name, or null when none matches.
    /// </summary>
    public ICustomField GetCustomField(string name)
    {
      for (int index = 0; index < this.fields.Count; ++index)
      {
        if (this.fields[index].Name == name)
          return this.fields[index];
      }
      return (ICustomField) null;
    }

    public CustomField<T> GetCustomField<T>(string name)
    {
      for (int index = 0; index < this.fields.Count; ++index)
      {
        // A field with the right name but another value type is passed over, so the result is null
        // if only that one exists.
        if (this.fields[index] is CustomField<T> && this.fields[index].Name == name)
          return this.fields[index] as CustomField<T>;
      }
      return (CustomField<T>) null;
    }

    public CustomData Clone()
    {
      CustomData customData = new CustomData();
      customData.Name = this.name;
      // The template is shared by reference while each field is cloned, so the copy's field values
      // can change independently.
      customData.Template = this.Template;
      customData.Fields.AddRange(this.Fields.Select<ICustomField, ICustomField>((Func<ICustomField, ICustomField>) (x => x.Clone())));
      return customData;
    }

    public void Check(bool preserveObsolete = false)
    {
      // Without a template nothing is checked or changed.
      if (this.Template == null)
        return;
      if (!preserveObsolete)
      {
        for (int index = this.Fields.Count - 1; index >= 0; --index)
        {
          if (this.Template.GetCustomField(this.Fields[index].Name) == null)
            this.Fields.RemoveAt(index);
        }
      }
      this.Name = this.Template.Name;
      this.Template.Defines.ForEach((Action<ICustomFieldTemplate>) (x =>
      {
        ICustomField customField = this.GetCustomField(x.Define.Name);
        if (customField == null)
        {
          this.Fields.Add(x.CreateCustomField());
        }
        else
        {
          // Equal types keep the existing field and its value. Example: a field "size" holding a
          // string, whose definition now holds an int, gets a fresh int field from the template at
          // the same index, and its old value is lost.
          if (!(customField.Type != x.Define.Type))
            return;
          int index = this.Fields.IndexOf(customField);
          this.Fields.Insert(index, x.CreateCustomField());
          this.Fields.Remove(customField);
        }
      }));
    }
  }
}
