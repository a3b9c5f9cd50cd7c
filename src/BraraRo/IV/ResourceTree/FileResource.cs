/*
 * Wraps an arbitrary data object as a resource node. It counts as loaded whenever Data is
 * non-null, and Unload simply drops the reference. Load and Save hand the node to strategies from
 * ResourceStrategyFactory and clear the matching strategy field when that strategy's completion
 * event fires.
 */
using BraraRo.IV.Common;
using BraraRo.IV.ResourceTree.IO;

namespace BraraRo.IV.ResourceTree
{
    public class FileResource : ResourceNode
    {
        /* -----数据域，加载或存储的数据对象----- */
        private object data;
        //数据域提供外部访问修改
        public object Data
        {
            get { return data; }
            set { data = value; }
        }

        /* -----构造方法----- */
        public FileResource() { }
        public override bool Initialized
        {
            get
            {
                // Loaded means data is held.
                return data != null;
            }
        }

        /* -----卸载方法----- */
        public override void Unload()
        {
            // Only the reference is dropped; nothing is disposed, and Initialized turns false at
            // once.
            data = null;
        }

        /* -----加载与保存方法----- */
        /// <summary>
        /// 加载
        /// </summary>
        public override void Load(ContainerNode root = null)
        {
            Prepare((result) =>
            {
                // A non-null Data makes the load return early, so a value set by hand is not
                // replaced by a load.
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
                        // Clearing the field before Loaded lets another load start later.
                        loadStrategy = null;
                        Loaded();
                    };
                    loadStrategy.Load(this, root);
                }
            }, false);
        }
        /// <summary>
        /// 保存
        /// </summary>
        public override void Save(ContainerNode root = null)
        {
            // Saving needs Data to be present and no load, save or delete strategy to be in
            // flight.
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
