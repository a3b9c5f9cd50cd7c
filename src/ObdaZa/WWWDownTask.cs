namespace ObdaZa{
	/// <summary>
	/// 远程文件下载任务  为streamdata保存数据类型做的对比实验任务 用unitywww 下载
	/// </summary>
	public class WWWDownTask:DownResTask{
		/// <summary>
		/// Same fields as HttpDownTask, but without resume: no range offset, and an existing file
		/// is left alone.
		/// </summary>
		public WWWDownTask(ResInfo resinfo){
            type = TaskType.WWWDownTask;
			url = resinfo.url;
			tag = resinfo.dataid;
			id = new IdWorker().nextId();
            resid = resinfo.id;
            savepath = resinfo.savepath;
			resinfoname = resinfo.path;
            size = resinfo.size;
		}

	}
}// end of namespace
