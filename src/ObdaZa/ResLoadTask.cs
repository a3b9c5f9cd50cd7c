/*
 * Load task that adds a byte buffer for loaded data, filled by runners such as FrameTaskRunner.
 */
namespace ObdaZa{
	/// <summary>
	/// AssetsBundle加载任务
	/// </summary>
	public class ResLoadTask:ResTask
    {
		public byte[] data;
        public ResLoadTask()
		{
        }
    }
}
