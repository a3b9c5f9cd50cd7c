/*
 * Describes one remote file download and decides at construction whether to resume: an existing
 * file at the save path is deleted when the resource is marked to use the remote copy, or its
 * length becomes the resume offset while the resource is downloading or updating.
 */
using System.IO;
namespace ObdaZa{
	/// <summary>
	/// 远程文件下载任务
	/// </summary>
	public class HttpDownTask:DownResTask{
        
		public ErrorPriority errorpriority;
		public int rangeStartindex = 0;
		public HttpDownTask(ResInfo resinfo){
            type = TaskType.HttpDownTask;
			url = resinfo.url;
			tag = resinfo.dataid;
			id = new IdWorker().nextId();
            resid = resinfo.id;
            savepath = resinfo.savepath;
            
            // Example: a 4096-byte partial file in the InDown state gives rangeStartindex 4096,
            // the first byte still missing.
            if (File.Exists(resinfo.savepath))
            {
                switch (resinfo.state)
                {
                    case ResState.ResState_UseRemote:
                        File.Delete(savepath);
                        break;
                    case ResState.ResState_InDown:
                    case ResState.ResState_InUpdate:
                        FileInfo oldFiles = new FileInfo(resinfo.savepath);
                        rangeStartindex = (int)oldFiles.Length;
                        UnityEngine.Debug.LogWarning("rangeStartindex" + rangeStartindex);
                        break;
                    default:
                        break;
                }
            }
			resinfoname = resinfo.path;
            size = resinfo.size;
		}

        public bool isSupportRange
        {
            get
            {
                // True only for files bigger than one range chunk of STREAM_RES_MINSIZE bytes.
                return size > WebConfig.STREAM_RES_MINSIZE;
            }
            set
            {

            }
        }

	}
}// end of namespace
