/*
 * Resource description for downloads. It adds download state, a data id and a cookie flag, derives
 * the compression type from the path, defaults the task type to HTTP download, and takes a new id
 * from IdWorker on construction.
 */
namespace ObdaZa
{
    /// <summary>
    /// 资源信息
    /// </summary>
    public class ResInfo : InfoBase
    {
        /// <summary>
        /// 下载状态
        /// </summary>
        public ResState state;
        public string dataid;
        public bool isCookiesEnable;
        /// <summary>
        /// 压缩类型
        /// </summary>


        public ZipType compressType
        {
            get
            {
                // This is a substring test, so any path containing .zip or .7z counts as LZMA,
                // e.g. "a.7z"; a null path throws.
                if (path.Contains(".zip")||path.Contains(".7z"))
                {
                    return ZipType.lzma;
                }
                else
                {
                    return ZipType.none;
                }
            }
        }

        TaskType _tasktype = TaskType.HttpDownTask;

        public TaskType taskType
        {
            get
            {
                return _tasktype;
            }
            set
            {
                _tasktype = value;
            }
        }

        public ResInfo()
        {
            id = new IdWorker().nextId();
        }

        #region 文件路径处理

        public static string[] GetPathList(string pathname)
        {
            // Backslashes become slashes first, so "a\\b/c.txt" splits into a, b and c.txt.
            pathname = pathname.Replace('\\', '/');
            string[] pathlist = pathname.Split('/');
            return pathlist;
        }

        #endregion
    }
}
