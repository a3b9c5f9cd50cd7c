/*
 * Delete strategies bound to one resource Uri, raising onDeleted once a delete has been attempted.
 * The base DeleteFile does nothing and raises nothing. DefaultDeleteStrategy turns the Uri into a
 * local path, deletes the file if it exists, and raises the event either way.
 */
using System;
using System.IO;
using BraraRo.IV.Common;

namespace BraraRo.IV.ResourceTree.IO
{
    public class DeleteStrategy : IDeleteStrategy
    {
        public event Action onDeleted = delegate { };
        protected Uri uri;

        public DeleteStrategy(Uri uri)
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

        public virtual void DeleteFile()
        {
        }

        protected void Deleted()
        {
            onDeleted();
        }
    }
    public class DefaultDeleteStrategy : DeleteStrategy
    {
        public DefaultDeleteStrategy(Uri uri) : base(uri)
        {
        }

        public override void DeleteFile()
        {
            if (uri.Params().ContainsKey("type"))
            {
                string deletePath = Uri.UnescapeDataString(uri.AbsolutePath);
                if (File.Exists(deletePath))
                {
                    File.Delete(deletePath);
                }
            }
            else
            {
                string path = Uri.UnescapeDataString(uri.ToString()).Replace("file:///",string.Empty);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            // Raised even when no file existed at the path.
            Deleted();
        }
    }
}
