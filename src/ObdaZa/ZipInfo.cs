namespace ObdaZa
{
    /// <summary>
    /// 压缩包数据信息
    /// </summary>
    public class Zipinfo : ResInfo
    {
        /// <summary>
        /// 压缩类型
        /// </summary>
        public ZipType ziptype { get; set; }
        public int filecount { get; set; }
        public bool isAsync { get; set; }

        /// <summary>
        /// 是否仅有一个文件
        /// </summary>
        public bool once { get; set; }

        /// <summary>
        /// 解压信息 解压对应资源信息对象
        /// </summary>
        public ResInfo decompressinfo;


        public Zipinfo()
        {

        }

        /// <summary>
        ///  default 
        ///  inpath abstractpath
        ///  outpath savepath abstractpath
        /// </summary>
        /// <param name="type"></param>
        public Zipinfo(ZipType type, string inpath, string outpath) : base()
        {
            this.type = InfoType.ZipInfo;
            this.taskType = TaskType.DecompressTask;
            ziptype = type;
            savepath = outpath;
            path = inpath;
            once = true;
            Tag += "@zip";
        }
    }
}
