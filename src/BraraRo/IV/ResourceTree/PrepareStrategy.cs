/*
 * Base for strategies that inspect a resource before it is loaded and report a Result through the
 * Prepared delegate, which Finish invokes.
 */
using System;
using BraraRo.IV.Common;

namespace BraraRo.IV.ResourceTree
{
    /// <summary>
    /// 资源节点准备策略基类
    /// </summary>
    public class PrepareStrategy
    {
        /// <summary>
        /// Empty by default so Finish can always invoke it; the Prepare overrides add callbacks to
        /// it.
        /// </summary>
        public Action<Result> Prepared = (result) => { };

        /// <summary>
        /// 设置资源链接后进行准备
        /// </summary>
        /// <param name="uri">资源链接</param>
        public void Prepare(ResourceNode resource, Uri uri, Action<Result> callback = null)
        {
            resource.Uri = uri;
            // Uri is set first so that the overload below, and any override of it, reads the new
            // address.
            Prepare(resource, callback);
        }

        /// <summary>
        /// The base does nothing and never calls Finish, so a callback passed to it is never
        /// invoked.
        /// </summary>
        public virtual void Prepare(ResourceNode resource, Action<Result> callback = null)
        { }

        /// <summary>
        /// 准备完成，通知回调
        /// </summary>
        /// <param name="result"></param>
        protected void Finish(Result result)
        {
            Prepared(result);
        }
    }
}
