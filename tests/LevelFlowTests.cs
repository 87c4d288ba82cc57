// A level from start to end: boosters, hints, tutorials, reshuffle, score and stars, limits, extra moves, the level-end
// window and the pause menu (jobs 6-13 and 31).
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace GameTests
{
	public class LevelFlowTests : GameTest
	{
		// Swipes the move the game's own hint finds.
		string SwipeHint()
		{
			Match h = GameManager.current.getLevel().GetHint();
			return Do(FormattableString.Invariant($"swipe {h.jewels[0].column} {h.jewels[0].row} {h.jewels[1].column} {h.jewels[1].row}"), "wait 3");
		}

		static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

		// Level 2 (goal: a score) is won: its best score and stars are saved, the next level opens, "Next" leads to the map.
		[Fact]
		public void WinSavesStarsAndBestScore()
		{
			ReachLevel(2);
			PlayLevel(2);
			SwipeHint();
			SwipeHint();
			Assert.Equal(20, HeaderMoves.current.GetMovesLeft());
			Assert.Equal(GameManager.GameModes.Play, GameManager.current.GameMode);
			// The rest of the target score at once instead of a dozen more swipes; GameManager's own check ends the level.
			HeaderScore.current.AddScore(1300, Vector3.zero, true);
			Do("wait 1");
			Assert.Equal(GameManager.GameModes.LevelCleared, GameManager.current.GameMode);
			Assert.True(HeaderScore.current.Stars[0].activeSelf);
			Do("wait 20");
			LevelEndWindow end = Find<LevelEndWindow>();
			Assert.True(end.LevelClearedObj.activeSelf);
			int score = HeaderScore.current.GetScore();
			Level level = GameManager.current.getLevel();
			int stars = score >= level.Score3Star ? 3 : score >= level.Score2Star ? 2 : 1;
			Assert.True(score > 1300 + 100 * 20);
			Assert.Equal(stars, ScoreManager.instance().GetLevelStars(2));
			Assert.True(end.Stars[stars - 1].activeSelf);
			Do("tap Next", "wait 4");
			Assert.Equal("LevelMap", Scene);
			Boot();
			Assert.Equal(score, ScoreManager.instance().GetBestScore(2));
			Assert.Equal(stars, ScoreManager.instance().GetLevelStars(2));
			Assert.Equal(3, ScoreManager.instance().GetLastUnlockedLevel());
		}
	
		// Out of moves on level 2: "play on" opens the shop without 40 coins and gives 5 moves with them, the video (shown
		// by Chartboost) gives 3 once a level, giving up right after it shows the failed window with no interstitial, as
		// videos and interstitials share their spacing; its "Retry" starts the level again.
		[Fact]
		public void OutOfMovesExtraMovesAndGiveUp()
		{
			ReachLevel(2);
			PlayLevel(2);
			// One move left instead of playing 21 swipes.
			HeaderMoves.current.SetMoves(1);
			SwipeHint();
			Assert.Equal(0, HeaderMoves.current.GetMovesLeft());
			Assert.Equal(GameManager.GameModes.Paused, GameManager.current.GameMode);
			LoadingBoard board = Find<LoadingBoard>();
			Assert.True(board.Boards[9].activeSelf && board.WatchVideoAd.activeSelf);
			Do("tap PlayOnButton", "wait 1");
			Assert.True(Shop.IsShopActive);
			Do("tap CloseShop", "wait 2");
			ShopManager.current.AddCoins(50);
			Do("tap PlayOnButton", "wait 2");
			Assert.Equal(10, ShopManager.current.GetCoins());
			Assert.Equal(5, HeaderMoves.current.GetMovesLeft());
			Assert.Equal(GameManager.GameModes.Play, GameManager.current.GameMode);
			Assert.Null(Find<LoadingBoard>());

			HeaderMoves.current.SetMoves(1);
			SwipeHint();
			Assert.Contains("[ad] chartboost video shown", Do("tap VideoAd", "wait 3"));
			Assert.Equal(3, HeaderMoves.current.GetMovesLeft());
			Assert.Equal(GameManager.GameModes.Play, GameManager.current.GameMode);

			HeaderMoves.current.SetMoves(1);
			SwipeHint();
			board = Find<LoadingBoard>();
			Assert.False(board.WatchVideoAd.activeSelf);
			Assert.DoesNotContain("interstitial shown", Do("tap CloseLoadingBoard", "wait 6"));
			Assert.Equal(GameManager.GameModes.OutOfMoves, GameManager.current.GameMode);
			LevelEndWindow end = Find<LevelEndWindow>();
			Assert.True(end.MissionFailedObj.activeSelf && end.OutOfMovesMessage.activeSelf);
			Assert.Equal(0, ScoreManager.instance().GetLevelStars(2));
			GameManager old = GameManager.current;
			Do("tap Retry", "wait 4");
			Assert.Equal("GameLevel", Scene);
			Assert.NotSame(old, GameManager.current);
			Assert.True(Objectives.IsActive);
		}
	
		// Boosters on level 10: gold is still locked, lightning with none in stock opens the Inventory, a silver in stock is
		// spent on the tapped jewel and the count saved.
		[Fact]
		public void BoostersLockedSpentOrInventory()
		{
			ReachLevel(10);
			PlayLevel(10);
			Do("tap GoldBooster", "wait 1");
			Assert.Null(Find<Inventory>());
			Assert.Equal("", Header.current.ActiveBooster);
			Do("tap Lightening", "wait 1");
			Assert.True(Inventory.IsActive);
			Do("tap CloseInventory", "wait 2");
			Assert.Equal(GameManager.GameModes.Play, GameManager.current.GameMode);
			// One silver in stock, as a daily-spin prize gives it.
			ScoreManager.instance().AddBooster(1, 1);
			Do("tap SilverBooster");
			Assert.Equal("SilverBooster", Header.current.ActiveBooster);
			Do("tap 4 4");
			Assert.Equal(1, GameManager.current.getLevel().GetJewel(4, 4).PowerUp);
			Assert.Equal("", Header.current.ActiveBooster);
			Assert.Equal(0, ScoreManager.instance().GetBoosterCount(1));
			Assert.Equal(0, JMUtil.DecryptInt(PlayerPrefs.GetString("booster1"), -1));
		}

		// The idle hint hand comes after 10 s of a settled board, over the move the level finds, for a second.
		[Fact]
		public void IdleHintHandAfterTenSeconds()
		{
			ReachLevel(2);
			PlayLevel(2);
			SwipeHint();
			Do("wait 7");
			Assert.False(GameManager.current.HintHandObj.activeSelf);
			Do("wait 1");
			Assert.True(GameManager.current.HintHandObj.activeSelf);
			Match h = GameManager.current.getLevel().GetHint();
			Assert.True(Vector3.Distance(HintHand.current.transform.position, h.jewels[0].transform.position) < 1);
			Do("wait 1");
			Assert.False(GameManager.current.HintHandObj.activeSelf);
		}

		// A board with no move left is reshuffled: the pop-up shows, plain jewels are dealt again, the moves stay.
		[Fact]
		public void DeadBoardIsReshuffled()
		{
			ReachLevel(2);
			PlayLevel(2);
			Level level = GameManager.current.getLevel();
			// No swipe leads to a dead board here: the jewels are recoloured in stripes with no move, then the board's own
			// settle step (ProcessMatch with nothing matched) checks it.
			for (int c = 0; c < level.Columns; c++)
				for (int r = 0; r < level.Rows; r++)
				{
					Jewel j = level.GetJewel(c, r);
					if (j) j.tag = j.color = GameStart.Scenes.Colors[(c + 2 * r) % 5];
				}
			Assert.Equal(0, level.GetHint().length);
			GameManager.current.ProcessMatch(new Match { jewels = new Jewel[0] });
			Do("wait 0.2");
			Assert.True(GameManager.current.noPossibleMoves.activeSelf);
			Do("wait 5");
			Assert.False(GameManager.current.noPossibleMoves.activeSelf);
			Assert.True(level.GetHint().length > 0);
			Assert.Equal(GameManager.GameModes.Play, GameManager.current.GameMode);
			Assert.Equal(22, HeaderMoves.current.GetMovesLeft());
		}

		// The pause menu stops time; "Resume" brings play back, "Shop" opens the shop, "Retry" starts the level again.
		[Fact]
		public void PauseMenuResumeShopRetry()
		{
			ReachLevel(2);
			PlayLevel(2);
			Do("tap Pause", "wait 0.5");
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal(GameManager.GameModes.Paused, GameManager.current.GameMode);
			Do("tap Resume", "wait 0.5");
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(GameManager.GameModes.Play, GameManager.current.GameMode);
			Assert.Null(Find<PauseMenu>());
			Do("key escape", "wait 0.5", "tap Shop", "wait 1");
			Assert.True(Shop.IsShopActive);
			Do("tap CloseShop", "wait 2");
			Assert.Equal(0f, Time.timeScale);
			GameManager old = GameManager.current;
			Do("tap Retry", "wait 4");
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal("GameLevel", Scene);
			Assert.NotSame(old, GameManager.current);
		}

		// The lightning tutorial of level 3 grants 3 lightnings, has one spent on the shown jewel, then hands over to play.
		[Fact]
		public void LightningTutorialGrantsAndEnds()
		{
			ReachLevel(3);
			PlayLevel(3);
			Assert.Equal(GameManager.GameModes.Hint, GameManager.current.GameMode);
			Assert.Equal(3, ScoreManager.instance().GetBoosterCount(0));
			Do("wait 3", "tap Lightening", "wait 1", "tap 1 1", "wait 5");
			Assert.Equal(GameManager.GameModes.Play, GameManager.current.GameMode);
			Assert.Null(Find<HintManager>());
			Assert.Equal(2, JMUtil.DecryptInt(PlayerPrefs.GetString("booster0"), -1));
			Assert.Equal("yes", PlayerPrefs.GetString("tutorial-shown-3"));
		}

		// The storm tutorial of level 171 grants 3 storms once: starting the level again grants none.
		[Fact]
		public void StormTutorialGrantsOnce()
		{
			ReachLevel(171);
			PlayLevel(171);
			Assert.Equal(3, ScoreManager.instance().GetBoosterCount(4));
			// The tutorial's two moves, then the level is started again from the pause menu.
			Do("wait 12", "swipe 7 2 8 2", "wait 8", "swipe 4 0 4 1", "wait 10");
			Assert.Equal(GameManager.GameModes.Play, GameManager.current.GameMode);
			Do("tap Pause", "wait 0.5", "tap Retry", "wait 4", "tap Play", "wait 8");
			Assert.Equal(3, ScoreManager.instance().GetBoosterCount(4));
		}

		// The Inventory opened where no board is closes with its button.
		[Fact]
		public void InventoryClosesWithoutABoard()
		{
			Boot();
			UnityEngine.Object.Instantiate(Resources.Load("Inventory"));
			Do("wait 1", "tap CloseInventory", "wait 1");
			Assert.Null(Find<Inventory>());
			Assert.False(Inventory.IsActive);
		}

		// From level 96 on, timed levels drop a time-bonus jewel every 10 landed jewels; hitting it, however long it has
		// been on the board, adds 5 seconds.
		[Fact]
		public void TimeBonusJewelAddsFiveSeconds()
		{
			ReachLevel(101);
			PlayLevel(101);
			Jewel bonus = null;
			for (int i = 0; i < 8 && bonus == null; i++)
			{
				SwipeHint();
				Do("wait 2");
				bonus = Array.Find(UnityEngine.Object.FindObjectsOfType<Jewel>(), j => j.TimeBonus != null && !j.IsDestroyed);
			}
			int left = HeaderTimer.current.GetSecondsLeft();
			bonus.OnHit(bonus);
			Do("wait 0.5");
			Assert.InRange(HeaderTimer.current.GetSecondsLeft(), left + 4, left + 5);
		}

		// Level 31 is timed: the clock runs down in play, then the level is lost for time and "Menu" leads to the map.
		[Fact]
		public void TimeRunsOut()
		{
			ReachLevel(31);
			PlayLevel(31);
			Assert.False(GameManager.current.HeaderMovesObj.activeSelf);
			Do("wait 90");
			Assert.InRange(HeaderTimer.current.GetSecondsLeft(), 1, 10);
			Assert.Equal(GameManager.GameModes.Play, GameManager.current.GameMode);
			Do("wait 15");
			Assert.Equal(GameManager.GameModes.TimeUp, GameManager.current.GameMode);
			LevelEndWindow end = Find<LevelEndWindow>();
			Assert.True(end.MissionFailedObj.activeSelf && end.OutOfTimeMessage.activeSelf);
			Do("tap Menu", "wait 4");
			Assert.Equal("LevelMap", Scene);
			Assert.Equal(0, ScoreManager.instance().GetLevelStars(31));
		}
	
		// After a win past level 10 the ad config's coin offer follows (once a day); on every 16th level the Facebook page
		// window follows instead when no offer may show.
		[Fact]
		public void OfferThenSocialWindowAfterWins()
		{
			Directory.CreateDirectory(ServerData);
			File.WriteAllText(Path.Combine(ServerData, "adconfig.txt"),
				File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GameServer", "adconfig.txt")).Trim() + " offer400");
			ReachLevel(16);
			PlayerPrefs.SetString("tutorial-shown-16", "yes");
			PlayLevel(16);
			Assert.Equal(GameManager.GameModes.Play, GameManager.current.GameMode);
			// The target score at once; GameManager's own check ends the level.
			HeaderScore.current.AddScore(1200, Vector3.zero, true);
			Do("wait 20");
			Offers offer = Find<Offers>();
			Assert.True(offer.OfferObjects[6].activeSelf);
			Assert.False(Find<LevelEndWindow>().Buttons[0].activeSelf);
			Do("tap CloseOffer", "wait 3");
			Assert.Null(Find<Offers>());
			Assert.True(Find<LevelEndWindow>().Buttons[0].activeSelf);
			Do("tap Retry", "wait 4", "tap Play", "wait 8");
			HeaderScore.current.AddScore(1200, Vector3.zero, true);
			Do("wait 20");
			Assert.True(Find<Offers>().OfferObjects[0].activeSelf);
		}
	}
}
