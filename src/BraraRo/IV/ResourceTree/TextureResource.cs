/*
 * Wraps a Unity Texture2D as a resource node that loads and saves through strategies from
 * ResourceStrategyFactory. Assigning the texture raises Changed. Initialized reports whether a
 * texture is present, which gates both Load, which runs only without one, and Save, which runs
 * only with one.
 */
using BraraRo.IV.Common;
using BraraRo.IV.ResourceTree.IO;
using BraraRo.IV.RuntimeData;
using System;
using UnityEngine;

namespace BraraRo.IV.ResourceTree
{
    public class TextureResource : ResourceNode
    {

        protected Texture2D texture2D;

        public TextureResource()
        {

        }

        public Texture2D Texture2D
        {
            get
            {
                return texture2D;
            }

            set
            {
                texture2D = value;
                // Changed fires on every assignment, including null or the same texture again.
                Changed();
            }
        }

        public override bool Initialized
        {
            get
            {
                return texture2D != null;
            }
        }
        
        public override void Unload()
        {
            // Object.Destroy defers destruction to the end of the current frame and the field
            // keeps its reference. Initialized relies on Unity's overloaded null comparison, so it
            // reads true until the texture is actually destroyed.
            UnityEngine.Object.Destroy(texture2D);
        }

        public override void Load(ContainerNode root = null)
        {
            Prepare((Result o) => {

                if (Initialized || loadStrategy != null)
                    return;

                if (loadStrategy == null || (saveStrategy == null && deleteStrategy == null))
                {
                    loadStrategy = ResourceStrategyFactory.GetLoadStrategy(this);

                    if (loadStrategy == null)
                        return;

                    loadStrategy.OnLoaded += () =>
                    {
                        // Cleared first so code reacting to Loaded sees no load pending.
                        loadStrategy = null;
                        Loaded();
                    };

                    loadStrategy.Load(this, root);
                }
            });


        }
        
        public override void Save(ContainerNode root = null)
        {
            if (!Initialized || saveStrategy != null || loadStrategy != null || deleteStrategy != null)
                return;

            saveStrategy = ResourceStrategyFactory.GetSaveStrategy(this);

            if (saveStrategy != null)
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
