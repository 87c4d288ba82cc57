using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace GameTests
{
	public class ServerTests : GameTest
	{
		void Connect()
		{
			Do("tap Settings", "wait 1", "tap FacebookConnect", "wait 2");
		}

		// Job "Game server": a result is backed up and restored into the empty profile of a second device of the same player.
		[Fact]
		public void ProgressIsRestoredOnANewDevice()
		{
			Boot();
			Connect();
			PlayLevel(1);
			// The win is recorded as the level-end window does (playing the level out would be long).
			ScoreManager.instance().OnLevelCompleted(1, 3, 4200);
			Do("wait 1");
			Save = Save + "-second-device";
			Boot();
			Assert.Equal(0, ScoreManager.instance().GetLevelStars(1));
			Connect();
			Assert.Equal(3, ScoreManager.instance().GetLevelStars(1));
			Assert.Equal(4200, ScoreManager.instance().GetBestScore(1));
			Assert.Equal(2, ScoreManager.instance().GetLastUnlockedLevel());
		}

		// Job "Game server": the free spin is offered once the server time arrives, not again within 24 hours; no server, no spin.
		[Fact]
		public void FreeSpinFollowsTheServerTime()
		{
			ReachLevel(3);
			Do("tap Play", "wait 3");
			Assert.True(SessionManager.current.IsFreeSpinReady());
			Assert.Contains("SpinTimerText \" Ready\"", Do("show"));
			Do("click Spin", "wait 3", "tap SpinButton", "wait 10");
			Assert.False(SessionManager.current.IsFreeSpinReady());
			Boot();
			Do("tap Play", "wait 3");
			Assert.True(SessionManager.current.IsFreeSpinInit());
			Assert.False(SessionManager.current.IsFreeSpinReady());
			// A server time that comes later in the session (here at sign-in) counts on from its arrival.
			Do("wait 120", "click AddFriends", "wait 2");
			Assert.InRange(SessionManager.current.GetCurrentServerTime() - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -5, 5);
			// Without a server there is no time to trust: the spin window shows the connection error.
			Boot("--api", "http://127.0.0.1:9/api", "--config", "http://127.0.0.1:9/x");
			Do("tap Play", "wait 3", "click Spin", "wait 3");
			Assert.False(SessionManager.current.IsFreeSpinInit());
			Assert.Contains("ConnectionError \"No connection\"", Do("show"));
		}

		// Job "Game server": a gift entered on the server adds its coins once.
		[Fact]
		public void ServerGiftAddsCoinsOnce()
		{
			Directory.CreateDirectory(ServerData);
			File.WriteAllText(Path.Combine(ServerData, "gifts.json"), "[{\"id\": \"welcome\", \"code\": \"500coins\", \"to\": \"\"}]");
			Boot();
			Do("wait 1");
			Assert.Equal(500, ShopManager.current.GetCoins());
			Boot();
			Do("wait 1");
			Assert.Equal(500, ShopManager.current.GetCoins());
		}
	}
}
