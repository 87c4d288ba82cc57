// The host's part at run time: settings, start-up, and the typed commands (one a line) that play the game.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using GameServerStandIn;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// Starts the game and drives it by typed commands. Each input command feeds mouse and touch
	/// state to EngineHost and then advances it by fixed steps of Step seconds.
	/// </summary>
	public static class Game
	{
		/// <summary>
		/// One frame lasts 1/30 s; every simulated input advances the engine by whole steps of this
		/// length.
		/// </summary>
		public const float Step = 1f / 30f;
		static string serverApi, serverConfig, serverData;

		// Settings: --seed N, --save DIR, --api URL, --config URL, --low-memory, --server-data DIR (or GAME_SEED, GAME_SAVE_DIR,
		// GAME_API_URL, GAME_CONFIG_URL, GAME_LOW_MEMORY=1, GAME_SERVER_DIR). Without --api the game server stand-in is started
		// with its data in the server-data folder (default ./server-data). Each Boot is a new start of the app.
		public static void Boot(string[] args)
		{
			// ResetStatics runs before the settings below are stored, so restoring static fields
			// cannot overwrite the new values.
			EngineHost.Reset();
			ResetStatics();
			// Environment variables give the defaults, and the flags read afterwards override
			// them. Without either, the seed is "1" and the data folder is "server-data".
			string seed = Environment.GetEnvironmentVariable("GAME_SEED") ?? "1";
			string api = Environment.GetEnvironmentVariable("GAME_API_URL");
			string config = Environment.GetEnvironmentVariable("GAME_CONFIG_URL");
			bool low = Environment.GetEnvironmentVariable("GAME_LOW_MEMORY") == "1";
			string data = Environment.GetEnvironmentVariable("GAME_SERVER_DIR") ?? "server-data";
			// Flags that take a value consume the next argument through ++i. Unrecognised
			// arguments are ignored.
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--seed": seed = args[++i]; break;
					case "--save": EngineHost.SaveFolder = args[++i]; break;
					case "--api": api = args[++i]; break;
					case "--config": config = args[++i]; break;
					case "--low-memory": low = true; break;
					case "--server-data": data = args[++i]; break;
				}
			}
			// The low-memory setting reports 512 as the system memory size; otherwise 2048 is
			// reported.
			EngineHost.SystemMemorySize = low ? 512 : 2048;
			if (api == null)
			{
				// The local server is started only when serverData differs from the requested
				// folder, and a previous server is stopped first. The config URL given explicitly
				// wins over the server's own.
				if (serverData != data)
				{
					if (serverData != null) GameServer.Stop();
					GameServer.Start(serverData = data);
					serverApi = GameServer.ApiUrl;
					serverConfig = GameServer.ConfigUrl;
				}
				api = serverApi;
				config = config ?? serverConfig;
			}
			StartSettings.ApiUrl = api;
			StartSettings.ConfigUrl = config ?? "";
			// GraphUrl is set only when the API is the local server's; any other API gets "".
			StartSettings.GraphUrl = api == serverApi ? GameServer.GraphUrl : "";
			// Seeding before any scene is registered or loaded means a given seed repeats the same
			// UnityEngine.Random sequence from the start.
			UnityEngine.Random.InitState(int.Parse(seed));

			MenuScene.Register();
			Scenes.Register();
			Prefabs.Register();
			ShopWindows.Register();
			// The first scene is loaded after all scene and resource registrations. Run(0.5f,
			// Step) then plays about 15 frames (0.5 / (1/30)).
			EngineHost.LoadFirstScene("MenuLevel");
			EngineHost.Run(0.5f, Step);
		}

		// A new start of the app in this process: the game's static fields, and the in-app SDKs' own (non-public) ones, get back
		// the values they had at the first start (collections as copies, so the first values stay as they were). The SDK
		// stand-ins' public fields are switches a test sets, and stay.
		static readonly string[] sdks = { "Facebook.Unity", "GoogleMobileAds.Api", "ChartboostSDK", "UnityEngine.Advertisements",
			"com.amazon.mas.cpt.ads", "AudienceNetwork" };
		/// <summary>
		/// Captured on the first reset. It covers every static field that is neither const nor
		/// readonly in the game assembly's non-generic types, plus the non-public static fields of
		/// types in the sdks namespaces. Each field is paired with a copy of its value.
		/// </summary>
		static System.Collections.Generic.List<Tuple<FieldInfo, object>> firstStatics;
		static void ResetStatics()
		{
			const BindingFlags all = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			if (firstStatics == null)
				firstStatics = typeof(GameManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters).SelectMany(t => t.GetFields(all))
					.Concat(typeof(Facebook.Unity.FB).Assembly.GetTypes().Where(t => sdks.Contains(t.Namespace))
						.SelectMany(t => t.GetFields(all & ~BindingFlags.Public)))
					.Where(f => !f.IsLiteral && !f.IsInitOnly)
					.Select(f => Tuple.Create(f, Copy(f.GetValue(null)))).ToList();
			// A fresh copy is written on each reset, so what the game later does to the collection
			// leaves the stored first value unchanged.
			foreach (var s in firstStatics) s.Item1.SetValue(null, Copy(s.Item2));
		}

		/// <summary>
		/// Arrays are cloned shallowly. Generic collections are rebuilt through the constructor
		/// that takes the collection. Any other value or reference is shared as it is.
		/// </summary>
		static object Copy(object v)
		{
			if (v is Array a) return a.Clone();
			if (v is System.Collections.ICollection && v.GetType().IsGenericType) return Activator.CreateInstance(v.GetType(), v);
			return v;
		}

		// Runs one command line and returns what it printed.
		public static string Execute(string commandLine)
		{
			StringBuilder sb = new StringBuilder();
			Action<string> old = EngineHost.Output;
			EngineHost.Output = s => sb.AppendLine(s);
			// Splitting on spaces with empty entries removed turns "tap  Play" into ["tap",
			// "Play"]. Exceptions are printed as "error: ..." rather than thrown, and the old
			// output is restored in finally.
			try { Run(commandLine.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)); }
			catch (Exception e) { sb.AppendLine("error: " + e); }
			finally { EngineHost.Output = old; }
			return sb.ToString();
		}

		static void Print(string s) { EngineHost.Output(s); }

		/// <summary>
		/// The invariant culture makes "1.5" parse the same way whatever the machine's locale is.
		/// </summary>
		static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		/// <summary>
		/// Prints at most two decimals: (2, -7.3) prints as "(2, -7.3)".
		/// </summary>
		static string P(Vector3 p) { return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##})", p.x, p.y); }

		static void Run(string[] a)
		{
			if (a.Length == 0) return;
			// The words after the command are rejoined with single spaces, so object names that
			// contain spaces still match.
			string rest = string.Join(" ", a.Skip(1));
			switch (a[0])
			{
				case "tap":
					// "tap 0 -1" taps the world point (0, -1): exactly two arguments, the first of
					// them numeric. Anything else, such as "tap Later", is a name lookup.
					if (a.Length == 3 && float.TryParse(a[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)) TapAt(new Vector3(x, F(a[2]), 0));
					else TapName(rest);
					break;
				case "swipe": Swipe(new Vector3(F(a[1]), F(a[2]), 0), new Vector3(F(a[3]), F(a[4]), 0)); break;
				case "click":
					// Only active uGUI buttons are searched, and the first one whose name matches
					// wins.
					UnityEngine.UI.Button b = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>()
						.FirstOrDefault(x2 => x2.gameObject.activeInHierarchy && x2.name == rest);
					if (b == null) { Print("no button " + rest); break; }
					b.onClick.Invoke();
					EngineHost.Step(Step);
					break;
				case "key":
					// The key name is matched case-insensitively, so "key escape" gives
					// KeyCode.Escape. One step lets Update see GetKeyDown.
					EngineHost.KeyDown((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
					EngineHost.Step(Step);
					break;
				// The wait advances time in Step-sized frames.
				case "wait": EngineHost.Run(F(a[1]), Step); break;
				case "show": Show(); break;
				case "quit": EngineHost.Quit(); break;
				default: Print("unknown command: " + a[0]); break;
			}
		}

		static Touch Finger(TouchPhase phase, Vector3 pos, Vector2 delta)
		{
			return new Touch { fingerId = 0, phase = phase, position = pos, deltaPosition = delta, tapCount = 1 };
		}

		/// <summary>
		/// Only enabled colliders on active objects are candidates. The preferred one is a collider
		/// that Physics2D.OverlapPoint returns itself at its own centre. RateUs and Shop pick their
		/// target with that same call, so such a tap reaches the intended object.
		/// </summary>
		static void TapName(string name)
		{
			Collider2D[] cols = UnityEngine.Object.FindObjectsOfType<Collider2D>()
				.Where(c => c.enabled && c.gameObject.activeInHierarchy && c.gameObject.name == name).ToArray();
			if (cols.Length == 0) { Print("nothing to tap named " + name); return; }
			Collider2D col = cols.FirstOrDefault(c => Physics2D.OverlapPoint(c.bounds.center) == c) ?? cols[0];
			TapAt(col.bounds.center);
		}

		/// <summary>
		/// Press and release fall in separate frames. The first frame carries mouse-down and a
		/// Began touch, the second mouse-up and Ended, so a press check fires exactly once.
		/// </summary>
		static void TapAt(Vector3 world)
		{
			Vector3 s = Camera.main.WorldToScreenPoint(world);
			EngineHost.MouseDown(s);
			EngineHost.SetTouches(Finger(TouchPhase.Began, s, Vector2.zero));
			EngineHost.Step(Step);
			EngineHost.MouseUp(s);
			EngineHost.SetTouches(Finger(TouchPhase.Ended, s, Vector2.zero));
			EngineHost.Step(Step);
		}

		/// <summary>
		/// A swipe takes 7 frames. Began comes at from, then five Moved touches at 1/5 to 5/5 of
		/// the way with delta (b - a) / 5 each, then Ended at to.
		/// </summary>
		static void Swipe(Vector3 from, Vector3 to)
		{
			Vector3 a = Camera.main.WorldToScreenPoint(from), b = Camera.main.WorldToScreenPoint(to);
			const int moves = 5;
			EngineHost.MouseDown(a);
			EngineHost.SetTouches(Finger(TouchPhase.Began, a, Vector2.zero));
			EngineHost.Step(Step);
			for (int i = 1; i <= moves; i++)
			{
				EngineHost.SetTouches(Finger(TouchPhase.Moved, Vector3.Lerp(a, b, i / (float)moves), (b - a) / moves));
				EngineHost.Step(Step);
			}
			EngineHost.MouseUp(b);
			EngineHost.SetTouches(Finger(TouchPhase.Ended, b, Vector2.zero));
			EngineHost.Step(Step);
		}

		// What the camera sees: visible sprites and texts, uGUI texts and buttons, the playing sounds, and the tappable objects.
		static void Show()
		{
			Camera cam = Camera.main;
			if (cam == null) { Print("no camera"); return; }
			Vector3 c = cam.transform.position;
			// The orthographic view's half-height is orthographicSize and its half-width is that
			// times aspect. Example: size 8 and aspect 0.5625 give a view 4.5 wide on each side of
			// the camera.
			float h = cam.orthographicSize, w = h * cam.aspect;
			Func<Bounds, bool> seen = bb => bb.max.x >= c.x - w && bb.min.x <= c.x + w && bb.max.y >= c.y - h && bb.min.y <= c.y + h;
			foreach (SpriteRenderer r in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>())
				if (r.enabled && r.gameObject.activeInHierarchy && r.color.a > 0 && seen(r.bounds))
					Print("sprite " + r.name + " " + P(r.transform.position) + " " + (r.sprite != null ? r.sprite.name : "-"));
			// Text meshes are tested by their position point alone, since a zero-size Bounds is
			// used.
			foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType<TextMesh>())
				if (t.gameObject.activeInHierarchy && seen(new Bounds(t.transform.position, Vector3.zero)))
					Print("text " + t.name + " " + P(t.transform.position) + " \"" + t.text + "\"");
			// uGUI texts and buttons are listed without the view test.
			foreach (UnityEngine.UI.Text t in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>())
				if (t.gameObject.activeInHierarchy) Print("ui-text " + t.name + " \"" + t.text + "\"");
			foreach (UnityEngine.UI.Button bt in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>())
				if (bt.gameObject.activeInHierarchy) Print("button " + bt.name);
			foreach (AudioSource au in UnityEngine.Object.FindObjectsOfType<AudioSource>())
				if (au.isPlaying && au.gameObject.activeInHierarchy)
					Print("audio " + au.name + " " + (au.clip != null ? au.clip.name : "-") + string.Format(CultureInfo.InvariantCulture, " volume {0:0.##}", au.volume));
			Print("tappable: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Collider2D>()
				.Where(col => col.enabled && col.gameObject.activeInHierarchy && seen(col.bounds)).Select(col => col.name + " " + P(col.bounds.center))));
		}
	}
}
