/*
 * Contracts for reading, writing and deleting one stored resource at a Uri. Each strategy raises
 * its event when it is done, and the generic forms add typed Load and Save overloads beside the
 * ones that take any IResourceNode.
 */
using System;

namespace BraraRo.IV.ResourceTree.IO
{
    public interface ILoadStrategy
    {
        Uri Uri { get; }
        event Action OnLoaded;
        void Load(IResourceNode resource, ContainerNode root);
    }

    public interface ILoadStrategy<T> : ILoadStrategy where T : IResourceNode
    {
        void Load(T resource, ContainerNode root);
    }

    public interface ISaveStrategy
    {
        Uri Uri { get; }
        event Action onSaved;
        void Save(IResourceNode resource, ContainerNode root = null);
    }

    public interface ISaveStrategy<T> : ISaveStrategy where T : IResourceNode
    {
        void Save(T resource, ContainerNode root);
    }

    public interface IDeleteStrategy
    {
        Uri Uri { get; }
        event Action onDeleted;
        void DeleteFile();
    }
}
