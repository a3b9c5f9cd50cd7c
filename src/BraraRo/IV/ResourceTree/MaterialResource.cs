/*
 * Holds a Unity Material as a resource node and keeps the material's name equal to the node's
 * Name, raising Changed whenever either one is set. The Initialized setter creates a fresh
 * material on the Standard shader or destroys the current one, and Unload destroys it. Load and
 * Save use the same strategy pattern as the other resources: a strategy from
 * ResourceStrategyFactory is stored while it runs and cleared when its completion event fires.
 */
using UnityEngine;
using BraraRo.IV.Common;
using BraraRo.IV.ResourceTree.IO;

namespace BraraRo.IV.ResourceTree
{
    public class MaterialResource : ResourceNode
    {
        /* -----内存加载的材质----- */
        protected Material material;
        
        /* -----构造方法----- */
        public MaterialResource() { }

        /* -----材质对象及其属性get与set----- */
        public Material Material
        {
            get { return material; }
            set
            {
                material = value;
                // The value must be non-null because its name is overwritten at once; for example,
                // a node named Floor renames any material assigned to it to Floor.
                material.name = Name;
                Changed();
            }
        }
        public override string Name
        {
            get { return name; }
            set
            {
                name = value;
                // Before a material exists, only the node name changes; the Material setter copies
                // the name over later.
                if (material != null)
                {
                    material.name = value;
                }
                Changed();
            }
        }

        /* -----初始化与卸载方法----- */
        public override bool Initialized
        {
            get
            {
                return material != null;
            }
            set
            {
                if (value != (material != null))
                {
                    if (value == true)
                    {
                        // Shader.Find looks up Unity's built-in Standard shader by name at run
                        // time.
                        material = new Material(Shader.Find("Standard"));
                    }
                    else
                    {
                        UnityEngine.Object.Destroy(material);
                    }
                }
            }
        }
        public override void Unload()
        {
            // Unity destroys the object at the end of the frame. The field keeps the reference,
            // but Initialized reads false afterwards through Unity's null comparison.
            UnityEngine.Object.Destroy(material);
        }

        /* -----加载与保存方法----- */
        public override void Load(ContainerNode root = null)
        {
            Prepare((result) =>
            {
                if (Initialized == true || loadStrategy != null)
                {
                    return;
                }
                if (loadStrategy == null || (saveStrategy == null && deleteStrategy == null))
                {
                    loadStrategy = ResourceStrategyFactory.GetLoadStrategy(this);
                    if (loadStrategy == null)
                    {
                        return;
                    }
                    loadStrategy.OnLoaded += () => {
                        loadStrategy = null;
                        // Loaded runs after the strategy reference is released, so its handlers
                        // can begin a new load.
                        Loaded();
                    };
                    loadStrategy.Load(this, root);
                }
            }, false);
        }
        public override void Save(ContainerNode root = null)
        {
            // Nothing is saved without a material or while any strategy is running.
            if (Initialized == false || saveStrategy != null || loadStrategy != null || deleteStrategy != null)
            {
                return;
            }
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
