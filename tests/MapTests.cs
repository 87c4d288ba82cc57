using System;
using System.Collections.Concurrent;
using System.Net;
using System.Web;
using System.Linq;
using GameStart;
using UnityEngine;
using Xunit;

namespace GameTests
{
	public class MapTests : GameTest
	{
		// Finds an object of the scene by name, inactive ones too.
		static GameObject Find(string name)
		{
			return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)
				.SelectMany(t => t.GetComponentsInChildren<Transform>(true)).FirstOrDefault(t => t.name == name)?.gameObject;
		}

		static bool Active(string name) { return Find(name)?.activeInHierarchy == true; }

		// Runs the game in steps until done is true, for at most `seconds`.
		void WaitFor(Func<bool> done, float seconds, float step = 0.5f)
		{
			for (float t = 0; t < seconds && !done(); t += step) Do(FormattableString.Invariant($"wait {step}"));
			Assert.True(done());
		}

		static Vector3 CameraAt { get { return Camera.main.transform.position; } }

		// Plays level n from the map, then wins it with `stars` through the game's own ScoreManager and LevelFactory as the
		// level-end window does (a whole level would be long), and goes back to the map through the pause menu.
		string WinLevel(int n, int stars)
		{
			ReachLevel(n);
			PlayLevel(n);
			ScoreManager.instance().OnLevelCompleted(n, stars, 1000);
			LevelFactory.UnlockLevelEffect = n;
			return Do("key escape", "wait 1", "tap Back", "wait 2");
		}

		// Job 14: the camera opens on the newest level, markers show up to it with their stars, the chapter 1 props follow
		// progress; one finger pans the map (also from a marker, whose level then doesn't start), two fingers zoom within
		// 5-16.
		[Fact]
		public void MapShowsProgressPansAndZooms()
		{
			ReachLevel(50);
			PlayerPrefs.SetString("level10-stars", JMUtil.EncryptInt(3));
			Boot();
			Do("tap Play", "wait 2");
			Assert.Equal(Scenes.LevelPosition(50).y, CameraAt.y, 2);
			Assert.True(Active("Level 50"));
			Assert.False(Active("Level 51"));
			LevelMapLevel ten = Find("Level 10").GetComponent<LevelMapLevel>();
			Assert.True(ten.Stars.All(s => s.activeSelf));
			Assert.True(Active("ChestOpen") && Active("StatueGem") && Active("BridgeClosed") && Active("LevelKey"));
			Assert.False(Active("ChestClosed") || Active("BridgeOpen"));

			float y = CameraAt.y;
			Vector3 p = Scenes.LevelPosition(50);
			Do(FormattableString.Invariant($"swipe {p.x} {p.y} {p.x} {p.y - 3}"), "wait 1.5");
			Assert.True(CameraAt.y > y + 2.5f);
			Assert.Null(UnityEngine.Object.FindObjectOfType<LoadingBoard>());
			Camera cam = Camera.main;
			Vector3 c = new Vector3(360, 640, 0);
			for (int i = 0; i < 3; i++)
			{
				EngineHost.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Moved, position = c + new Vector3(100 + 60 * i, 0, 0), deltaPosition = new Vector2(60, 0) },
					new Touch { fingerId = 1, phase = TouchPhase.Moved, position = c - new Vector3(100 + 60 * i, 0, 0), deltaPosition = new Vector2(-60, 0) });
				EngineHost.Step(Game.Step);
			}
			Assert.Equal(5f, cam.orthographicSize, 3);
		}

		// Job 15: the level picker pages by Next and Prev (the board still lands when Next is tapped as it drops in), Back
		// returns to the menu, a tile starts its level.
		[Fact]
		public void LevelPickerPagesAndStartsALevel()
		{
			Boot();
			Do("tap Levels", "wait 2");
			Assert.Equal("LevelSelection", Scene);
			Func<int> first = () => UnityEngine.Object.FindObjectsOfType<LevelItem>().Min(t => t.number);
			Assert.Equal(1, first());
			Assert.False(Active("Prev"));
			Do("tap Next", "wait 3", "tap Next", "wait 3");
			Assert.Equal(41, first());
			Do("tap Prev", "wait 3");
			Assert.Equal(21, first());
			Do("tap Back", "wait 2");
			Assert.Equal("MenuLevel", Scene);
			Do("tap Levels", "wait 1", "tap Next", "wait 3"); // Next while the board drops in
			Assert.Equal(3.8f, Find("Board").transform.position.y, 2);
			Do("tap -0.9 3.5", "wait 3");
			Assert.Equal("GameLevel", Scene);
			Assert.Equal(26, LevelFactory.CurrentLevel);
		}

		// Job 16: a win on the newest level plays the map's star and unlock animation and reveals the next marker; at 48
		// the chest opens, the gem appears and the bridge closes (after Roger's dialogue).
		[Fact]
		public void WinUnlocksNextLevelAndOpensTheChest()
		{
			string o = WinLevel(48, 2);
			Assert.Equal("LevelMap", Scene);
			Assert.False(Active("Level 49"));
			Do("wait 8");
			if (Active("SkipButton")) Do("tap SkipButton");
			Do("wait 12");
			Assert.Equal(49, ScoreManager.instance().GetLastUnlockedLevel());
			Assert.True(Active("Level 49"));
			LevelMapLevel l48 = Find("Level 48").GetComponent<LevelMapLevel>();
			Assert.Equal(2, l48.Stars.Count(s => s.activeSelf));
			Assert.True(Active("ChestOpen") && Active("StatueGem") && Active("BridgeClosed"));
			Assert.False(Active("ChestClosed") || Active("BridgeOpen"));
			Assert.Equal(Scenes.LevelPosition(49).y, CameraAt.y, 0);
			Assert.DoesNotContain("Exception", o + Do("wait 1"));
		}
	

		// Job 16: the key and gate at 90 and the lever and lava gate at 300 open on the win.
		[Fact]
		public void WinsOpenTheGateAndTheLavaGate()
		{
			WinLevel(90, 1);
			Do("wait 15");
			Assert.False(Active("LevelKey"));
			Assert.Equal(20f, Find("GateDoor").transform.localPosition.y, 1);
			Assert.True(Active("Level 91"));

			WinLevel(300, 3);
			Assert.Equal("Chapter 2", Scene);
			Assert.False(Active("LavaWaterfall") || Active("Lever1"));
			Do("wait 15");
			Assert.False(Active("LavaGate"));
			Assert.True(Active("LavaWaterfall") && Active("Lever3") && !Active("Lever0"));
			Assert.True(Active("Level 301"));
		}

		// Job 16: the win on 150 goes to the menu, which shows the chapter 2 unlock and opens chapter 2; the win on 250
		// opens the bat chest, sets the third gem and opens the gate, with the Explorer's dialogue.
		[Fact]
		public void Level150UnlocksChapter2AndGemsOpenItsGate()
		{
			WinLevel(150, 3);
			WaitFor(() => Scene == "MenuLevel", 10);
			WaitFor(() => MainMenu.current.Chapter2UnlockEffect.activeSelf, 2);
			WaitFor(() => Scene == "Chapter 2", 5);
			Assert.True(Active("Level 151"));

			WinLevel(250, 2);
			Assert.True(Active("BatChests0"));
			Do("wait 20");
			Assert.NotNull(Find("Dialogue(Clone)"));
			Do("wait 30");
			Assert.True(Active("BatChests1") && Active("GateGems2"));
			Assert.False(Active("BatChests0") || Active("GateDoor"));
			Assert.True(Active("Level 251"));
		}
	

		// Plays the story dialogue that is on the map to its end, or skips it; returns what was printed.
		string PlayStory(bool skip)
		{
			string o = Do("wait 1");
			Assert.NotNull(Find("Dialogue(Clone)"));
			if (skip) o += Do("tap SkipButton", "wait 0.2");
			for (float t = 0; t < 60 && Find("Dialogue(Clone)") != null; t += 1) o += Do("wait 1");
			Assert.Null(Find("Dialogue(Clone)"));
			o += Do("wait 1");
			Assert.False(Active("SkipButton"));
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<MapAvatar>());
			return o;
		}

		// Job 17: the first-run intro plays to its end (with the Captain's Animator set beforehand) and reveals level 1;
		// Crusty's, Little Pete's and Mr Web's stories play when their level is the newest (Mr Web's is skipped), and the
		// player's avatar is then placed.
		[Fact]
		public void IntroAndChapter1StoriesEnd()
		{
			Boot();
			Captain captain = Prefabs.Get("@Captain").GetComponent<Captain>();
			captain.anim = captain.GetComponent<Animator>(); // as the Inspector may set it
			Do("tap Play");
			WaitFor(() => Active("SkipButton"), 3);
			WaitFor(() => !Active("SkipButton"), 20);
			WaitFor(() => Active("Level 1") && Active("UICanvas"), 5);
			Assert.InRange(Scenes.LevelPosition(1).y - CameraAt.y, -Camera.main.orthographicSize, Camera.main.orthographicSize);

			string o = "";
			foreach (int n in new[] { 17, 48, 78 })
			{
				ReachLevel(n);
				o += Do("tap Play", "wait 1.5") + PlayStory(n == 78);
			}
			Assert.DoesNotContain("Exception", o);
		}

		// Job 17: the Explorer's and Simon's stories play on the wins of 177 and 299.
		[Fact]
		public void Chapter2StoriesPlayOnWins()
		{
			string o = "";
			foreach (int n in new[] { 177, 299 })
			{
				o += WinLevel(n, 1);
				WaitFor(() => Find("Dialogue(Clone)") != null, 10);
				o += PlayStory(false);
				WaitFor(() => Active("Level " + (n + 1)), 10);
			}
			Assert.DoesNotContain("Exception", o);
		}

		// Job 18: on a later visit to chapter 2 past a story's win (newest level 178, 274, 300, 301) the avatar is placed.
		[Fact]
		public void Chapter2AvatarIsPlacedPastItsStories()
		{
			foreach (int n in new[] { 178, 274, 300, 301 })
			{
				ReachLevel(n);
				Do("tap Play", "wait 3");
				Assert.Equal("Chapter 2", Scene);
				Assert.NotNull(UnityEngine.Object.FindObjectOfType<MapAvatar>());
			}
		}
	

		static int Saved(string key) { return JMUtil.DecryptInt(PlayerPrefs.GetString(key), -1); }

		static int Boosters { get { return Enumerable.Range(0, 5).Sum(i => ScoreManager.instance().GetBoosterCount(i)); } }

		// Job 21: the free spin on the server's time stops 26 degrees into a segment, pays it and saves its counters; then
		// only a bought spin is offered, for 50 coins, and it pays too.
		[Fact]
		public void DailySpinFreeThenBought()
		{
			Boot();
			Do("tap Play", "wait 2", "tap SkipButton", "wait 3", "click Spin", "wait 3");
			DailySpin spin = UnityEngine.Object.FindObjectOfType<DailySpin>();
			Assert.True(spin.SpinButtons[0].activeSelf && !spin.SpinButtons[2].activeSelf);
			Do("tap SpinButton", "wait 3", "tap SpinButton", "wait 20");
			Assert.Equal(26f, spin.Wheel.transform.eulerAngles.z % 36, 0);
			Assert.Equal(1, Saved("lifetime-spins"));
			Assert.InRange(Saved("lastspin"), SessionManager.current.GetCurrentServerTime() - 30, SessionManager.current.GetCurrentServerTime());
			int[] coinPrizes = { 10, 200, 25, 5, 15 };
			int coins = ShopManager.current.GetCoins();
			Assert.True(coinPrizes.Contains(coins) && Saved("lifetime-spinswins") == coins && Boosters == 0 || coins == 0 && Boosters == 1);
			Assert.True(spin.SpinButtons[2].activeSelf && !spin.SpinButtons[0].activeSelf);
			Assert.Matches("tappable:.*SpinButton", Do("show"));

			ShopManager.current.AddCoins(60 - coins); // coins to buy with; the shop is another job
			int boosters = Boosters;
			Do("tap SpinButton", "wait 1");
			Assert.Equal(10, ShopManager.current.GetCoins());
			Do("wait 2", "tap SpinButton", "wait 20");
			Assert.Equal(1, SessionManager.current.LifeTimePaidSpins);
			int won = ShopManager.current.GetCoins() - 10;
			Assert.True(coinPrizes.Contains(won) && Boosters == boosters || won == 0 && Boosters == boosters + 1);
			Do("tap CloseSpin", "wait 3");
			Assert.Null(Find("DailySpin(Clone)"));
			Assert.True(Active("Spin"));
			Do("quit");
			Boot();
			Assert.Equal(1, SessionManager.current.LifeTimePaidSpins);
		}

		// Job 22: a booster tapped with none in stock opens the Inventory; 3 are bought with coins and armed, a video pays
		// 2 coins, a bundle the coins can't pay opens the shop, so does the Inventory's shop button; the balance survives a
		// restart.
		[Fact]
		public void InventoryBuysBoostersWithCoins()
		{
			ReachLevel(10);
			PlayLevel(10);
			ShopManager.current.AddCoins(100); // coins to buy with; the shop is another job
			Do("tap Lightening", "wait 2");
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<Inventory>());
			Do("tap BuyPlan2", "wait 3");
			Assert.Equal(70, ShopManager.current.GetCoins());
			Assert.Equal(3, ScoreManager.instance().GetBoosterCount(0));
			Assert.Null(UnityEngine.Object.FindObjectOfType<Inventory>());

			string o = Do("tap SilverBooster", "wait 2", "wait 2", "tap ViewAd", "wait 3");
			Assert.True(72 == ShopManager.current.GetCoins(), o + Do("show"));
			Do("tap BuyPlan3", "wait 2");
			Assert.True(Shop.IsShopActive);
			Assert.Equal(72, ShopManager.current.GetCoins());
			Do("tap CloseShop", "wait 3", "tap OpenShop", "wait 2");
			Assert.True(Shop.IsShopActive);
			Boot();
			Assert.Equal(72, ShopManager.current.GetCoins());
		}
	

		// Job 33: sessions, play time and plays are counted and saved, and sent with the login and the progress request
		// (read by a listener standing in for the game's server).
		[Fact]
		public void SessionStatisticsAreSavedAndSent()
		{
			var sent = new ConcurrentQueue<System.Collections.Specialized.NameValueCollection>();
			var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			using HttpListener server = new HttpListener();
			server.Prefixes.Add("http://127.0.0.1:" + port + "/");
			server.Start();
			System.Threading.Tasks.Task.Run(() =>
			{
				while (server.IsListening)
				{
					HttpListenerContext c;
					try { c = server.GetContext(); } catch (Exception) { return; }
					sent.Enqueue(HttpUtility.ParseQueryString(new System.IO.StreamReader(c.Request.InputStream).ReadToEnd()));
					c.Response.Close();
				}
			});
			string api = "http://127.0.0.1:" + port + "/api";
			Boot("--api", api);
			PlayerPrefs.SetString("level1-stars", JMUtil.EncryptInt(1));
			Do("wait 3");
			Boot("--api", api);
			Do("wait 3");
			Assert.Equal(2, PlayerPrefs.GetInt("totalsessions"));
			var login = sent.Last(f => f["action"] == "loginv2");
			Assert.Equal("2", login["sessions"]);

			PlayLevel(2);
			Assert.Equal(1, PlayerPrefs.GetInt("totallevelplays"));
			Do("key escape", "wait 1", "tap Retry", "wait 3");
			var progress = sent.Last(f => f["action"] == "saveprogress");
			Assert.Equal("2", progress["sessions"]);
			Assert.Equal("0", progress["adviews"]);
			Assert.Equal("restart", progress["reason"]);
			Assert.True(float.Parse(progress["sessiontime"], System.Globalization.CultureInfo.InvariantCulture) >= 10);
		}

		// Job 34: on a low-memory device the menu, the map ("LevelMapLow") and the board are reached through LevelLoader.
		[Fact]
		public void LowMemoryDeviceGoesThroughLevelLoader()
		{
			Boot("--low-memory");
			Do("tap Play");
			WaitFor(() => Scene == "LevelLoader", 2, 0.1f);
			WaitFor(() => Scene == "LevelMapLow", 5);
			Do("wait 1", "tap SkipButton", "wait 3", "tap Foot");
			WaitFor(() => Scene == "LevelLoader", 2, 0.1f);
			WaitFor(() => Scene == "GameLevel", 5);
			Do("wait 3", "tap Close");
			WaitFor(() => Scene == "LevelLoader", 2, 0.1f);
			WaitFor(() => Scene == "LevelMapLow", 5);
			Do("wait 1", "key escape");
			WaitFor(() => Scene == "LevelLoader", 2, 0.1f);
			WaitFor(() => Scene == "MenuLevel", 5);
		}
	}
}
