// Settings of the start, read from the command line and the environment (see README.md).
namespace GameStart
{
	public static class StartSettings
	{
		// The game server's API address (SocialManager.APIURL) and the ad config address (AdRotatorConfig.ConfigURL).
		public static string ApiUrl = "";
		public static string ConfigUrl = "";
		// Where Facebook profile pictures are read (SocialManager.GraphURL): the game server stand-in, else nowhere.
		public static string GraphUrl = "";
	}
}
