/*
 * Holds project-wide settings and CustomData entries. FixDataByTemplates reconciles the entries
 * with a template list in three passes. First it drops entries whose template is missing or not in
 * the list, unless preserveObsolete is set. Then it runs Check on each remaining entry, and
 * finally it creates an entry for every template that has none.
 */
using System;

namespace BraraRo.IV.RuntimeData
{
  public class ProjectData
  {
    private string unitScale = "1=m";
    private string editorVersion = string.Empty;
    private BraraRo.IV.Common.ObservableList<CustomData> customDataList = new BraraRo.IV.Common.ObservableList<CustomData>();

    public string UnitScale
    {
      get
      {
        return this.unitScale;
      }
      set
      {
        this.unitScale = value;
      }
    }

    public string EditorVersion
    {
      get
      {
        return this.editorVersion;
      }
      set
      {
        this.editorVersion = value;
      }
    }

    public BraraRo.IV.Common.ObservableList<CustomData> CustomDataList
    {
      get
      {
        return this.customDataList;
      }
    }

    /// <summary>
    /// Resets the unit scale and the entries; EditorVersion keeps its value.
    /// </summary>
    public void Clear()
    {
      this.unitScale = "1=m";
      this.customDataList.Clear();
    }

    public void FixDataByTemplates(BraraRo.IV.Common.ObservableList<CustomDataTemplate> templates, bool preserveObsolete = false)
    {
      if (!preserveObsolete)
      {
        for (int index = this.customDataList.Count - 1; index >= 0; --index)
        {
          if (this.customDataList[index].Template == null || !templates.Contains(this.customDataList[index].Template))
            this.customDataList.RemoveAt(index);
        }
      }
      // Check always runs with preserveObsolete false, so fields no longer defined are dropped
      // whatever this method was given.
      this.customDataList.ForEach((Action<CustomData>) (x => x.Check(false)));
      templates.ForEach((Action<CustomDataTemplate>) (x =>
      {
        CustomData customData = (CustomData) null;
        for (int index = 0; index < this.customDataList.Count; ++index)
        {
          // Templates are matched by reference, as are the Contains checks above.
          if (this.customDataList[index].Template == x)
          {
            customData = this.customDataList[index];
            break;
          }
        }
        if (customData != null)
          return;
        this.customDataList.Add(x.CreateCustomData());
      }));
    }
  }
}
