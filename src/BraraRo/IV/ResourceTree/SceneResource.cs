/*
 * Holds a SceneData for a resource node and moves it in and out of memory through strategies from
 * ResourceStrategyFactory. After a load finishes, the first entry in the scene's timeline list, if
 * any, is applied before Loaded is raised. Unload destroys the scene's root object at once and
 * drops the data. Save follows the same guard and completion pattern as Load.
 */
using BraraRo.IV.Common;
using BraraRo.IV.ResourceTree.IO;
using BraraRo.IV.RuntimeData;
using System;
using UnityEngine;

namespace BraraRo.IV.ResourceTree
{
    public class SceneResource : ResourceNode
    {
        SceneData scenedata;

        public SceneResource()
        {
        }

        public SceneData SceneData
        {
            get
            {
                return scenedata;
            }

            set
            {
                scenedata = value;
            }
        }

        public override bool Initialized
        {
            get
            {
                return SceneData != null;
            }
        }
        
        public override void Load(ContainerNode root = null)
        {
            Prepare( (Result o) => {

                if (Initialized || loadStrategy != null)
                    return;

                if (loadStrategy == null || (saveStrategy == null && deleteStrategy == null))
                {
                    loadStrategy = ResourceStrategyFactory.GetLoadStrategy(this);

                    if (loadStrategy == null)
                        return;

                    loadStrategy.OnLoaded += () => 
                    {
                        loadStrategy = null;

                        // The count check keeps an empty timeline list from throwing on index 0;
                        // with one or more entries only the first is applied.
                        if (scenedata.TimelineData.SceneTimelineData.Count > 0)                            
                            scenedata.TimelineData.ApplyTimeline(scenedata.TimelineData.SceneTimelineData[0]);

                        Loaded();
                    };

                    loadStrategy.Load(this, root);
                }
            });


        }

        public override void Unload()
        {
            if (SceneData != null)
            {
                // DestroyImmediate removes the root within this call rather than at frame end, and
                // clearing the field makes Initialized false; with no data loaded the method does
                // nothing.
                UnityEngine.Object.DestroyImmediate(SceneData.Root);
                scenedata = null;
            }
        }

        public override void Save(ContainerNode root = null)
        {
            if (!Initialized || saveStrategy != null || loadStrategy != null || deleteStrategy != null)
                return;

            saveStrategy = ResourceStrategyFactory.GetSaveStrategy(this);

            if(saveStrategy != null)
            {
                saveStrategy.onSaved += () =>
                {
                    saveStrategy = null;
                    Saved();
                };

                saveStrategy.Save(this, root);
            }
        }
    }
}
