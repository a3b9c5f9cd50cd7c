/*
 * Describes a kind of CustomData: a name, a description and an ordered list of field definitions.
 * CreateCustomData builds a new CustomData with one fresh field per definition, in that order.
 * ResetCustomData puts an existing one's fields back to the defined defaults.
 */
namespace BraraRo.IV.RuntimeData
{
  public class CustomDataTemplate
  {
    protected string description = string.Empty;
    protected string name = string.Empty;
    protected BraraRo.IV.Common.ObservableList<ICustomFieldTemplate> defines = new BraraRo.IV.Common.ObservableList<ICustomFieldTemplate>();

    public virtual string Description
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

    public virtual string Name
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

    public virtual BraraRo.IV.Common.ObservableList<ICustomFieldTemplate> Defines
    {
      get
      {
        return this.defines;
      }
    }

    /// <summary>
    /// Returns the first definition whose field name matches, or null.
    /// </summary>
    public ICustomFieldTemplate GetCustomField(string name)
    {
      for (int index = 0; index < this.Defines.Count; ++index)
      {
        if (this.Defines[index].Define.Name == name)
          return this.Defines[index];
      }
      return (ICustomFieldTemplate) null;
    }

    public virtual CustomData CreateCustomData()
    {
      CustomData data = new CustomData();
      data.Template = this;
      data.Name = this.Name;
      this.defines.ForEach((System.Action<ICustomFieldTemplate>) (x => data.Fields.Add(x.CreateCustomField())));
      return data;
    }

    /// <summary>
    /// Fields with a definition are reset and missing ones are appended. Fields without a
    /// definition are left in place, and neither the data's name nor its template is changed.
    /// </summary>
    public virtual void ResetCustomData(CustomData data)
    {
      this.defines.ForEach((System.Action<ICustomFieldTemplate>) (x =>
      {
        ICustomField customField = data.GetCustomField(x.Define.Name);
        if (customField != null)
          x.ResetCustomField(customField);
        else
          data.Fields.Add(x.CreateCustomField());
      }));
    }
  }
}
