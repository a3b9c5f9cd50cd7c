/*
 * Defines string constants that tag a sub-app's source (local or cloud) and its download, update
 * and unzip states. Code compares against these by value.
 */
namespace ObdaZa
{
    public class TAG
    {
        //子应用来源标记 
        public static string LOCAL = "local";
        public static string CLOUD = "cloud";


        //子应用下载状态标记
        public static string INDOWN = "indown";
        public static string PENDINGDOWN = "penginddown";

        //子应用更新状态标记
        public static string INUPDATE = "inupdate";

        //解压的状态
        public static string INZIP = "inzip";

        public static string PENDINGZIP = "pengindzip";
    }
}
