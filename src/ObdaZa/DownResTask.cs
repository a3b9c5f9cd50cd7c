/*
 * Adds download settings to ResTask: source URL, save path, two flags and the last download error
 * kind.
 */
namespace ObdaZa{
	public class DownResTask:ResTask{
		public string url;
		public string savepath=string.Empty;
		public bool isvalidate=true;
		public bool IsCookiesEnabled;
		public DownloaderErrorID errorid;
	}
}
