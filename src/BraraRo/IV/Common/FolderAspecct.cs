namespace BraraRo.IV.Common
{
    /// <summary>
    /// Folder name fragments with a slash on each side, ready to join between path parts.
    /// </summary>
    public static class FolderAspecct
    {
        /// <summary>
        /// 资源文件夹
        /// </summary>
        public static string Resources = "/Resources/";

        /// <summary>
        /// 文件夹
        /// </summary>
        public static string Files = "/Files/";
    }
}
