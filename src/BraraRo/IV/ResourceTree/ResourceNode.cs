using System;
using System.Collections.Generic;
using BraraRo.IV.Common;
using BraraRo.IV.ResourceTree.IO;
using UnityEngine;

namespace BraraRo.IV.ResourceTree
{
    public interface INode
    {
        Guid Guid { get; set; }
        string Name { get; set; }
    }

    public interface IResourceNode : INode
    {
        Uri Uri { get; }
        ResourceInfo Info { get; }
    }

    public enum ResourceState
    {
        Unknown,
        Unexist,
        Available
    }

    /// <summary>
    /// A node of the resource tree backed by a file at Uri. Load/Save/Delete run one strategy at
    /// a time, chosen by ResourceStrategyFactory after Prepare has read the file header into Info;
    /// WaitResource reports the end of the running operation, or at once when none is running.
    /// </summary>
    public abstract class ResourceNode : Node, IResourceNode
    {
        protected ILoadStrategy loadStrategy;
        protected ISaveStrategy saveStrategy;
        protected IDeleteStrategy deleteStrategy;

        int preparing;
        readonly List<Action<Result>> waiting = new List<Action<Result>>();

        public Uri Uri { get; set; }
        public ResourceInfo Info { get; set; } = new ResourceInfo { state = ResourceState.Unknown };

        public virtual bool Initialized
        {
            get { return false; }
            set { }
        }

        public abstract void Load(ContainerNode root = null);
        public abstract void Save(ContainerNode root = null);
        public abstract void Unload();

        public virtual void Delete()
        {
            if (saveStrategy != null || loadStrategy != null || deleteStrategy != null)
                return;
            deleteStrategy = ResourceStrategyFactory.GetDeleteStrategy(this);
            if (deleteStrategy == null)
                return;
            deleteStrategy.onDeleted += () => deleteStrategy = null;
            deleteStrategy.DeleteFile();
        }

        /// <summary>
        /// Reads the file header into Info (by the prepare strategy that fits the Uri scheme), then
        /// runs callback; a failed prepare skips callback and fails the waiting callers.
        /// </summary>
        protected void Prepare(Action<Result> callback, bool flag = false)
        {
            PrepareStrategy strategy = Uri == null ? null
                : PrepareStrategy_Local.Match(this) ? new PrepareStrategy_Local()
                : PrepareStrategy_Android.Match(this) ? new PrepareStrategy_Android()
                : PrepareStrategy_Web.Match(this) ? new PrepareStrategy_Web()
                : PrepareStrategy_Webgl.Match(this) ? (PrepareStrategy)new PrepareStrategy_Webgl()
                : null;
            preparing++;
            Action<Result> prepared = result =>
            {
                preparing--;
                if (result.success)
                {
                    try
                    {
                        callback(result);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError(ex);
                        loadStrategy = null;
                        saveStrategy = null;
                    }
                }
                if (Idle)
                    Complete(Initialized ? Result.Success() : Result.Fail());
            };
            if (strategy == null)
                prepared(Result.Success());
            else
                strategy.Prepare(this, prepared);
        }

        protected void Loaded()
        {
            Complete(Result.Success());
        }

        protected void Saved()
        {
            Complete(Result.Success());
        }

        /// <summary>
        /// Calls back once the running prepare/load/save ends: success when it finished, failure
        /// when the prepare failed or no strategy fitted. With nothing running, calls back at once.
        /// </summary>
        public void WaitResource(Action<Result> callback)
        {
            if (Idle)
                callback(Initialized ? Result.Success() : Result.Fail());
            else
                waiting.Add(callback);
        }

        bool Idle
        {
            get { return preparing == 0 && loadStrategy == null && saveStrategy == null; }
        }

        void Complete(Result result)
        {
            var callbacks = waiting.ToArray();
            waiting.Clear();
            foreach (var callback in callbacks)
                callback(result);
        }
    }
}
