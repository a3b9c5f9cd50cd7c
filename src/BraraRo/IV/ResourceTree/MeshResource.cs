/*
 * Holds a Unity Mesh as a resource node. It counts as initialized while the mesh is non-null,
 * setting Mesh raises Changed, and Unload destroys the mesh through Unity. Load and Save keep the
 * strategy from ResourceStrategyFactory in a field while it runs and clear it when its completion
 * event fires.
 */
using BraraRo.IV.Common;
using BraraRo.IV.ResourceTree.IO;
using UnityEngine;

namespace BraraRo.IV.ResourceTree
{
    /// <summary>
    /// 网格资源节点
    /// </summary>
    public class MeshResource : ResourceNode
    {
        /* -----内存加载的网格，网格处理存储对象，网格包装----- */
        protected Mesh mesh;
        public Mesh Mesh
        {
            get { return mesh; }
            set
            {
                // The previous mesh is not destroyed here; only the reference is replaced.
                mesh = value;
                Changed();
            }
        }

        /* -----构造方法----- */
        public MeshResource() { }

        /* -----初始化与卸载方法----- */
        public override bool Initialized
        {
            get
            {
                return mesh != null;
            }
        }
        public override void Unload()
        {
            // The reference stays in the field, but Unity's null comparison makes Initialized
            // false once the destruction takes effect.
            UnityEngine.Object.Destroy(mesh);
        }

        /* -----加载与保存方法----- */
        public override void Load(ContainerNode root = null)
        {
            Prepare((result) =>
            {
                // A mesh that is already present, or a load still waiting for OnLoaded, ends the
                // call.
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
                        Loaded();
                    };
                    loadStrategy.Load(this, root);
                }
            }, false);
        }
        public override void Save(ContainerNode root = null)
        {
            // Saving requires a mesh and no load, save or delete strategy in flight.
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
