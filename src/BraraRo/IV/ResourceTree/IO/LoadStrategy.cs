/*
 * Generic base for loaders of one resource type T, holding the source Uri and an OnLoaded event.
 * The IResourceNode overload checks the runtime type against T and forwards to the abstract typed
 * Load. Null or mismatched resources are ignored and raise no OnLoaded.
 */
using System;

namespace BraraRo.IV.ResourceTree.IO
{
    public abstract class LoadStrategy<T> : ILoadStrategy<T> where T : IResourceNode
    {
        protected Uri uri;
        public event Action OnLoaded = delegate { };

        public LoadStrategy(Uri uri)
        {
            this.uri = uri;
        }

        public Uri Uri
        {
            get
            {
                return uri;
            }
        }

        /// <summary>
        /// A static field of a generic class is separate for each closed type; derived loaders
        /// declare their own Match, which callers must read from the concrete class.
        /// </summary>
        public static Predicate<IResourceNode> Match;

        public virtual void Load(IResourceNode resource, ContainerNode root)
        {
            if (resource == null)
                return;

            if (typeof(T).IsAssignableFrom(resource.GetType()))
            {
                T actualResource = (T)Convert.ChangeType(resource, typeof(T));
                Load(actualResource, root);
            }
        }
        public abstract void Load(T resource, ContainerNode root);

        protected void Loaded()
        {
            OnLoaded();
        }
    }
}
