using UnityEngine;
using Xunit;

namespace GameTests
{
	public class LevelDataTests : GameTest
	{
		// Level data: every level keeps the rules the board relies on.
		[Fact]
		public void EveryLevelKeepsTheRules()
		{
			for (int n = 1; n <= LevelFactory.TotalLevels; n++)
			{
				Level l = LevelFactory.GetLevel(n);
				Assert.Equal(n, l.LevelNumber);
				Assert.InRange(l.Columns, 1, 10);
				Assert.InRange(l.Rows, 1, 10);
				Assert.True(l.MaxMoves > 0 || l.TimeLimit > 0, "level " + n + " has neither moves nor time");
				Assert.True(l.Score2Star < l.Score3Star, "level " + n + " stars");
				Assert.NotSame(l.Map, LevelFactory.GetLevel(n).Map);
			}
		}

		// Level data: the board the start builds holds the map's items (crates, chained crates, chain-locked jewels, jewels).
		[Fact]
		public void BoardHoldsTheMapsItems()
		{
			ReachLevel(24);
			PlayLevel(24);
			Level data = LevelFactory.GetLevel(24), level = GameManager.current.getLevel();
			for (int c = 0; c < data.Columns; c++)
				for (int r = 0; r < data.Rows; r++)
				{
					Block block = level.GetBlockAtLocation(c, r);
					Jewel jewel = level.GetJewel(c, r);
					switch (data.Map[c, r])
					{
						case 20: case 21: case 22: Assert.Equal("Crate", ((Crate)block).name.Replace("(Clone)", "")); Assert.Null(jewel); break;
						case 11: Assert.Equal("ChainLock", ((Crate)block).name.Replace("(Clone)", "")); Assert.True(jewel.IsLocked()); break;
						default: Assert.Null(block); Assert.NotNull(jewel); break;
					}
				}
		}

		// Level data: level 7's scripted tutorial accepts only the moves it asks for and hands the board over.
		[Fact]
		public void TutorialRunsToItsEnd()
		{
			ReachLevel(7);
			PlayLevel(7);
			Assert.Equal(GameManager.GameModes.Hint, GameManager.current.GameMode);
			Do("wait 3", "swipe 0 0 1 0", "wait 3");
			Assert.Equal(22, HeaderMoves.current.GetMovesLeft());
			Do("swipe 3 6 3 5", "wait 5", "swipe 3 5 2 5", "wait 6");
			Assert.Equal(GameManager.GameModes.Play, GameManager.current.GameMode);
			Assert.Null(Object.FindObjectOfType<HintManager>());
			Assert.Equal(20, HeaderMoves.current.GetMovesLeft());
		}
	}
}
