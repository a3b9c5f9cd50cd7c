namespace EzStoryboard.Player
{
	/// <summary>
	/// Unity lifecycle calls that the player passes on to nodes while playing.
	/// </summary>
	public interface IMonoEventHandler
	{
		void Start();
		void Update();
		void LateUpdate();
		void FixedUpdate();
		void OnEnable();
		void OnDisable();
	}
}
