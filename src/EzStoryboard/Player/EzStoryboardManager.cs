namespace EzStoryboard.Player
{
	/// <summary>
	/// Process-wide holder of the user root folder read by players whose root is UserPath.
	/// </summary>
	public sealed class EzStoryboardManager
	{
		private static EzStoryboardManager instance;

		public static EzStoryboardManager Instance
		{
			get { return instance ?? (instance = new EzStoryboardManager()); }
		}

		public string UserRootPath { get; set; } = string.Empty;
	}
}
