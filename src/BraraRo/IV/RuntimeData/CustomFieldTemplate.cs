/*
 * Defines one field of a template as a typed CustomField<T> that serves as both prototype and
 * default. New fields are clones of that definition, and resetting copies its name and value onto
 * an existing field.
 */
namespace BraraRo.IV.RuntimeData
{
  public class CustomFieldTemplate<T> : ICustomFieldTemplate
  {
    protected string description;
    protected CustomField<T> define;

    public CustomFieldTemplate(string description = "", string name = "", T value = default (T))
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
      // A field of another value type is left untouched.
      CustomField<T> typedField = field as CustomField<T>;
      if (typedField != null)
        this.ResetCustomField(typedField);
    }

    public void ResetCustomField(CustomField<T> field)
    {
      field.Name = this.define.Name;
      // The value is assigned, not cloned, so a reference-type default ends up shared with the
      // definition.
      field.Value = this.define.Value;
    }
  }
}
