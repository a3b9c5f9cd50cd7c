/*
 * Attaches an id and a list of CustomData to a scene object so the data can be found and checked
 * against templates.
 */
using System;
using UnityEngine;

namespace BraraRo.IV.RuntimeData
{
  public class ObjectData : MonoBehaviour
  {
    public bool markDestory = false;
    protected Guid guid = Guid.Empty;
    protected BraraRo.IV.Common.ObservableList<CustomData> customDataList = new BraraRo.IV.Common.ObservableList<CustomData>();

    public Guid Guid
    {
      get
      {
        return this.guid;
      }
      set
      {
        this.guid = value;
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
    /// Returns the first entry whose Name matches, or null; names are not required to be unique.
    /// </summary>
    public CustomData this[string name]
    {
      get
      {
        foreach (CustomData data in (BraraRo.IV.Common.ObservableList<CustomData>) this.customDataList)
        {
          if (data.Name == name)
            return data;
        }
        return (CustomData) null;
      }
    }
  }
}
