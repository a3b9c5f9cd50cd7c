 /*
  * A sealed class that can only be constructed from inside itself.
  */
 namespace EzStoryboard.Player 
{    
	public sealed class EzStoryboardHelper
	{
		// construct
		private EzStoryboardHelper () {

		}

		private void EzStoryboardHe (string escJSON) {

		}
	}
}
