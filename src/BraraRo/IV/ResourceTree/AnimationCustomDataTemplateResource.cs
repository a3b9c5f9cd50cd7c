/*
 * Loads, saves and unloads a CustomDataTemplate held by a resource node, through load and save
 * strategies that ResourceStrategyFactory picks for this node. Each strategy field is set only
 * while its operation runs and is cleared in its completion handler, and the guards in Load and
 * Save test those fields.
 */
using BraraRo.IV.Common;
using BraraRo.IV.ResourceTree.IO;
using BraraRo.IV.RuntimeData;

namespace BraraRo.IV.ResourceTree
{
    public class AnimationCustomDataTemplateResource : CustomDataTemplateResource
    {

        public AnimationCustomDataTemplateResource()
        {

        }

        public override void Load(ContainerNode root = null)
        {
            Prepare((Result o) => {

                // Nothing to do if a template is already present or a load is already running.
                if (Initialized || loadStrategy != null)
                    return;

                if (loadStrategy == null || (saveStrategy == null && deleteStrategy == null))
                {
                    loadStrategy = ResourceStrategyFactory.GetLoadStrategy(this);

                    if (loadStrategy == null)
                        return;

                    loadStrategy.OnLoaded += () =>
                    {
                        // Cleared before Loaded so handlers of that call already see no load
                        // running, which lets them call Save.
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

        public override void Unload()
        {
            CustomDataTemplate = null;
        }
    }
}
