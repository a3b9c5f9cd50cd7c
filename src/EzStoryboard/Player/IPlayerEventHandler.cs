namespace EzStoryboard.Player
{
	/// <summary>
	/// Player → node notifications: initialised (after all links exist), play and stop.
	/// </summary>
	public interface IPlayerEventHandler
	{
		void OnInitialized(EzStoryboardPlayer player);
		void OnStoryboardPlay();
		void OnStoryboardStop();
	}
}
