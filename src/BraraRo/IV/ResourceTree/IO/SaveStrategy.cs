/*
 * Base for typed save strategies: the untyped Save forwards to the typed Save only for resources
 * assignable to T. Subclasses call Saved to raise onSaved after writing.
 */
using System;

using UnityEngine;

namespace BraraRo.IV.ResourceTree.IO
{

    public abstract class SaveStrategy<T> : ISaveStrategy<T> where T : IResourceNode
    {
		/// <summary>
		/// Starts with an empty handler so Saved can raise it without a null check.
		/// </summary>
		public event Action onSaved = () => { };

		protected Uri uri;
        public SaveStrategy(Uri uri)
        {
            this.uri = uri;
        }

		public Uri Uri
		{
			get { return uri; }
		}
		public virtual void Save(IResourceNode resource, ContainerNode root)
        {
            if (resource == null)
                return;
            if (typeof(T).IsAssignableFrom(resource.GetType()))
            {
                T res = (T)Convert.ChangeType(resource, typeof(T));
                Save(res, root);
            }
        }
		public abstract void Save(T resource, ContainerNode root);
		protected void Saved()
		{
			onSaved();
		}
    }
}
