// Base of the tests: each test plays the game through the start (GameStart.Game), on a new device
// (its own save folder) against its own game server data.
using System;
using System.IO;
using System.Text;
using GameStart;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameTests
{
	public abstract class GameTest : IDisposable
	{
		readonly string root = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		protected string Save, ServerData;

		protected GameTest()
		{
			Save = Path.Combine(root, "save");
			ServerData = Path.Combine(root, "server");
		}

		// Starts the app (again): the menu scene is up when it returns. Returns what it printed.
		protected string Boot(params string[] args)
		{
			StringBuilder sb = new StringBuilder();
			Action<string> old = EngineHost.Output;
			EngineHost.Output = s => sb.AppendLine(s);
			try
			{
				string[] all = new string[args.Length + 6];
				new[] { "--save", Save, "--server-data", ServerData, "--seed", "1" }.CopyTo(all, 0);
				args.CopyTo(all, 6);
				Game.Boot(all);
			}
			finally { EngineHost.Output = old; }
			return sb.ToString();
		}

		// Runs commands, one a line, and returns what they printed.
		protected string Do(params string[] commands)
		{
			StringBuilder sb = new StringBuilder();
			foreach (string c in commands) sb.Append(Game.Execute(c));
			return sb.ToString();
		}

		// Gives the player one star on every level below n and starts the app again, so n is the newest level.
		protected void ReachLevel(int n)
		{
			Boot();
			for (int i = 1; i < n; i++) PlayerPrefs.SetString("level" + i + "-stars", JMUtil.EncryptInt(1));
			Boot();
		}

		// From the menu: opens the map, taps level n's marker and "Play" on its Objectives window. The board is up when it
		// returns. Returns what was printed.
		protected string PlayLevel(int n)
		{
			string o = Do("tap Play", "wait 2");
			if (GameObject.Find("SkipButton") != null) o += Do("tap SkipButton", "wait 3");
			Vector3 p = Scenes.LevelPosition(n);
			o += Do(FormattableString.Invariant($"tap {p.x} {p.y}"), "wait 5", "tap Play", "wait 8");
			Assert.Equal("GameLevel", Scene);
			Assert.Equal(n, LevelFactory.CurrentLevel);
			return o;
		}

		protected static string Scene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

		public virtual void Dispose()
		{
			try { Directory.Delete(root, true); } catch (IOException) { }
		}
	}
}
