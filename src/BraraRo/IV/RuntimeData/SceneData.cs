/*
 * Component on a scene root that holds scene-level CustomData, the scene timeline, and a cached
 * list of the custom data found on ObjectData objects below it. Its Check methods reconcile each
 * of these with a template list. Scene entries are pruned, checked and filled in with one entry
 * per template. Custom animations and object entries are only pruned and checked, with no entries
 * added for unused templates.
 */
using System.Collections;
using System.Collections.Generic;
using BraraRo.IV.Common;
using UnityEngine;

namespace BraraRo.IV.RuntimeData
{
  public class SceneData : MonoBehaviour
  {
    private BraraRo.IV.Common.ObservableList<CustomData> customDataList = new BraraRo.IV.Common.ObservableList<CustomData>();
    private TimelineData timelineData = new TimelineData();
    private List<CustomData> objectCustomDataList = new List<CustomData>();

    public TimelineData TimelineData
    {
      get
      {
        return this.timelineData;
      }
    }

    public GameObject Root
    {
      get
      {
        return this.gameObject;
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
    /// Returns the cached list as is unless needUpdate is set, so the first call should pass true.
    /// A rebuild gathers the lists of every ObjectData found by GetComponentsInChildren, which
    /// includes the root itself and, by default, only active objects.
    /// </summary>
    public List<CustomData> GetObjectCustomDatas(bool needUpdate = false)
    {
      if (needUpdate)
      {
        this.objectCustomDataList.Clear();
        foreach (ObjectData componentsInChild in this.Root.GetComponentsInChildren<ObjectData>())
          this.objectCustomDataList.AddRange((IEnumerable<CustomData>) componentsInChild.CustomDataList);
      }
      return this.objectCustomDataList;
    }

    public void CheckSceneCustomData(BraraRo.IV.Common.ObservableList<CustomDataTemplate> templates, bool preserveObsolete = false)
    {
      if (!preserveObsolete)
      {
        // Same three passes as in ProjectData.FixDataByTemplates: prune unless preserveObsolete is
        // set, Check each entry with obsolete fields dropped, then add one entry for each template
        // without one.
        for (int index = this.customDataList.Count - 1; index >= 0; --index)
        {
          if (this.customDataList[index].Template == null || !templates.Contains(this.customDataList[index].Template))
            this.customDataList.RemoveAt(index);
        }
      }
      this.customDataList.ForEach((System.Action<CustomData>) (x => x.Check(false)));
      templates.ForEach((System.Action<CustomDataTemplate>) (x =>
      {
        CustomData customData = (CustomData) null;
        for (int index = 0; index < this.customDataList.Count; ++index)
        {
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

    public void CheckTimelineCustomData(BraraRo.IV.Common.ObservableList<CustomDataTemplate> templates, bool preserveObsolete = false)
    {
      this.TimelineData.SceneTimelineData.ForEach((System.Action<AnimationStepData>) (x => x.CheckCustomData(templates)));
    }

    public void CheckAnimationCustomData(BraraRo.IV.Common.ObservableList<CustomDataTemplate> templates)
    {
      this.TimelineData.SceneTimelineData.ForEach((System.Action<AnimationStepData>) (timeline => timeline.Groups.ForEach((System.Action<AnimationGroupData>) (group =>
      {
        // Walks backwards so removals do not skip items. A custom animation whose template is
        // absent from the list is removed from its group; the others are checked against their
        // template.
        for (int index = group.Animations.Count - 1; index >= 0; --index)
        {
          AnimationItemData animation = group.Animations[index];
          if (animation is CustomAnimationItemData)
          {
            if ((animation as CustomAnimationItemData).AnimationCustomData.Template == null || !templates.Contains((animation as CustomAnimationItemData).AnimationCustomData.Template))
              group.Animations.Remove(animation);
            else
              (animation as CustomAnimationItemData).AnimationCustomData.Check(false);
          }
        }
      }))));
    }

    public void CheckObjectCustomData(BraraRo.IV.Common.ObservableList<CustomDataTemplate> templates)
    {
      this.Root.transform.GetComponentsInChildren<ObjectData>().ForEach((System.Action<ObjectData>) (x =>
      {
        // Entries are pruned or checked, but an object gets no new entry for a template it lacks.
        for (int index = x.CustomDataList.Count - 1; index >= 0; --index)
        {
          if (x.CustomDataList[index].Template == null || !templates.Contains(x.CustomDataList[index].Template))
            x.CustomDataList.RemoveAt(index);
          else
            x.CustomDataList[index].Check(false);
        }
      }));
    }
  }
}
