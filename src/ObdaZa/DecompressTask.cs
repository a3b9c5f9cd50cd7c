/*
 * Holds the inputs of one archive extraction, copied from a Zipinfo in the constructor, together
 * with a fresh id and the source resource id.
 */
using System;
namespace ObdaZa{
	/// <summary>
	/// 解压缩
	/// </summary>
	public class DecompressTask: ResTask {
		public Action<string> onFinish;
		public string inpath{get;set;}
		public string outpath{get;set;}
		public bool isAsync{get;set;}
		public ZipType ziptype{get;set;}
		public bool once{get;set;}
		/// <summary>
		/// One-element array, so anyone holding this reference sees writes to its single slot.
		/// </summary>
		public int[] zipprogress = new int[1];
		public DecompressTask(Zipinfo info){
			type = TaskType.DecompressTask;
			id = new IdWorker().nextId();
            resid = info.id;
			inpath = info.path;
			outpath = info.savepath;
			isAsync = info.isAsync;
			ziptype = info.ziptype;
			once=info.once;
		}

	}
        



}// end of namespace
