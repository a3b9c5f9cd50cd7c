/*
 * Base for resources whose payload is a CustomDataTemplate; subclasses supply the load, save and
 * unload steps.
 */
using BraraRo.IV.ResourceTree;
using BraraRo.IV.RuntimeData;

namespace BraraRo.IV.ResourceTree
{
    public abstract class CustomDataTemplateResource : ResourceNode
    {

        protected CustomDataTemplate customdatatemplate;

        protected CustomDataTemplateResource()
        {
        }

        public virtual CustomDataTemplate CustomDataTemplate
        {
            get
            {
                return customdatatemplate;
            }
            set
            {
                customdatatemplate = value;
            }
        }

        public override bool Initialized
        {
            get
            {
                // A resource counts as initialized exactly when a template is held, so assigning
                // null makes Load in the subclasses willing to run again.
                return customdatatemplate != null;
            }
        }
    }
}
