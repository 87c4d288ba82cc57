using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

namespace GameTests
{
	public class RateTests : GameTest
	{
		// Wins the level on the board: the score of a few matches, then the last step of GameManager's win (the
		// LevelCleared slide-out), since playing a whole level out takes long.
		internal static void Win()
		{
			for (int i = 0; i < 3; i++) HeaderScore.current.AddScore(100, Vector3.zero);
			GameManager.current.GameMode = GameManager.GameModes.LevelCleared;
			GameManager.current.SlideOut();
		}

		static bool NextShown { get { return Object.FindObjectsOfType<Collider2D>().Any(c => c.name == "Next" && c.gameObject.activeInHierarchy); } }

		// RateUs and Leaderboards: a win on newest level 10 submits the total score and opens the rating prompt; the
		// level-end window waits for it, and "Later" closes the prompt without rating.
		[Fact]
		public void WinningLevel10OpensTheRatingPromptAndTheWindowWaits()
		{
			ReachLevel(10);
			PlayLevel(10);
			Win();
			Do("wait 8");
			Assert.True(RateUs.IsRateActive);
			Assert.Equal(300, ScoreManager.instance().GetTotalScore());
			Assert.Equal(new KeyValuePair<string, long>("totalscore", 300), GameService.ReportedScores.Last());
			Assert.False(NextShown);
			Do("tap Later", "wait 3");
			Assert.False(RateUs.IsRateActive);
			Assert.Equal("GameLevel", Scene);
			Do("wait 3");
			Assert.True(NextShown);
			Assert.False(RateUs.IsRated());
		}

		// RateUs: "Rate" opens the store page and keeps the prompt from opening again (at newest level 120, a prompt level too).
		[Fact]
		public void RatingOnceKeepsThePromptAway()
		{
			ReachLevel(40);
			PlayLevel(40);
			Win();
			Do("wait 8");
			Assert.True(RateUs.IsRateActive);
			Assert.Contains("OpenURL:", Do("tap Rate", "wait 3"));
			Assert.False(RateUs.IsRateActive);
			ReachLevel(120);
			PlayLevel(120);
			Win();
			Do("wait 12");
			Assert.False(RateUs.IsRateActive);
			Assert.True(NextShown);
		}
	}
}
