using Xunit;

namespace GameTests
{
	public class StartTests : GameTest
	{
		// The start's whole path: menu, map, a level's Objectives, its board, a matching swipe that scores, back to the map.
		[Fact]
		public void MenuToMapToBoardAndBack()
		{
			Boot();
			Assert.Contains("tappable: Play", Do("show"));
			Do("tap Play", "wait 2");
			Assert.Equal("LevelMap", Scene);
			Assert.Contains("tappable: Foot", Do("tap SkipButton", "wait 3", "show"));
			Do("tap Foot", "wait 5");
			Assert.True(Objectives.IsActive);
			Do("tap Play", "wait 8");
			Assert.False(Objectives.IsActive);
			Do("swipe 3 3 3 4", "wait 5");
			Assert.Equal(90, HeaderScore.current.GetScore());
			// The level 1 tutorial asks for two more swaps, then the pause menu leads back to the map.
			Do("swipe 5 2 4 2", "wait 5", "swipe 0 1 1 1", "wait 5", "key escape", "wait 1", "tap Back", "wait 4");
			Assert.Equal("LevelMap", Scene);
		}
	}
}
