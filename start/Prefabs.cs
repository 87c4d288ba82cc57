// Prefabs, built in code: the Resources windows, the jewel pool prefabs and the other Inspector prefabs.
// Paths starting with "@" are Inspector-only prefabs (cached as assets the same way). Blocks etc.: PrefabsBlocks.cs.
using System.Linq;
using UnityEngine;

namespace GameStart
{
	// Stands in for the windows' opening animation: grows its object back to full size.
	public class Grow : MonoBehaviour
	{
		/// <summary>
		/// Each frame moves the scale toward (1,1,1) by at most four times the frame time, measured
		/// as vector length. From zero scale the distance is about 1.73, so it arrives in roughly
		/// 0.43 seconds and then stays there, because MoveTowards returns the target once it is
		/// within reach. A scale above one shrinks back in the same way.
		/// </summary>
		void Update() { transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.one, Time.deltaTime * 4); }
	}

	public static partial class Prefabs
	{
		/// <summary>
		/// Resources.Load returns null for an unknown path, and the cast passes that null through.
		/// An asset that exists but is not a GameObject makes the cast throw InvalidCastException.
		/// </summary>
		public static GameObject Get(string path) { return (GameObject)Resources.Load(path); }

		public static void Register()
		{
			foreach (string c in Scenes.Colors)
			{
				// The lambdas capture this per-iteration copy, so each factory builds its own
				// color: "@Jewel/red", for example, builds Jewel_red tagged "red".
				string color = c;
				B.Res("@Jewel/" + c, () => Jewel("Jewel_" + color, color));
				// Silver explosions get an Animator and no tag, while shatter effects are tagged
				// with the jewel color. Both leave destroy false, so both take the ObjectDestroyer
				// branch of Effect.
				B.Res("@SilverExplosion/" + c, () => Effect("SilverExplosion_" + color, null, true));
				B.Res("@Shatter/" + c, () => Effect("Shatter_" + color, color));
			}
			// Fruit and bomb carry the "Untagged" tag, so neither matches a jewel color. Their
			// extra setup runs through the callback once the Jewel component exists.
			B.Res("@Fruit", () => Jewel("Fruit", "Untagged", j => j.IsFruit = true));
			B.Res("@Bomb", () => Jewel("Bomb", "Untagged", j =>
			{
				Bomb b = j.gameObject.AddComponent<Bomb>();
				b.spriteRenderer = j.GetComponent<SpriteRenderer>();
				B.Kids(b, "FuesParts:7", "*-Sparkle");
				// The bomb's explosion passes destroy as true, so it gets CFX_AutoDestructShuriken
				// rather than ObjectDestroyer.
				b.ExplosionEffectPrefab = Effect("BombExplosion", null, false, true);
			}));
			foreach (string e in new[] { "TimeBonus", "SilverEffect", "GoldGlow", "GoldExplosion", "TouchEffect", "StarSpawn", "Dust" })
			{
				string name = e;
				B.Res("@" + e, () =>
				{
					// The time bonus stays on its jewel until the jewel clears it, so it has no ObjectDestroyer.
					GameObject g = name == "TimeBonus" ? B.Fx(name, null, true) : Effect(name);
					// GoldGlow turns about z at 90. Each name gets at most one of these extras,
					// and the names without one return the plain effect.
					if (name == "GoldGlow") { g.AddComponent<CFX_AutoRotate>().rotation = new Vector3(0, 0, 90); g.AddComponent<CFX_ShurikenThreadFix>(); }
					if (name == "StarSpawn") g.AddComponent<CFX_Demo_Translate>().speed = 0.5f;
					if (name == "Dust") g.AddComponent<CFX_Demo_RandomDirectionTranslate>().speed = 0.5f;
					if (name == "TouchEffect") g.AddComponent<CFX_InspectorHelp>();
					return g;
				});
			}
			B.Res("@JewelScore", () =>
			{
				GameObject g = B.Spr("JewelScore");
				JewelScore s = g.AddComponent<JewelScore>();
				s.spriteRenderer = g.GetComponent<SpriteRenderer>();
				return g;
			});
			B.Res("@Thunderbolt", () =>
			{
				GameObject g = Effect("Thunderbolt");
				B.Kids(g.AddComponent<ThunderBolt>(), "*Particles:2");
				return g;
			});
			B.Res("@Captain", () =>
			{
				GameObject g = B.Spr("Captain");
				g.AddComponent<Animator>();
				g.AddComponent<AudioSource>();
				Captain c = g.AddComponent<Captain>();
				c.Blinks = new[] { B.Spr("Blink", g, 0, 0, false) };
				return g;
			});
			B.Res("@MapAvatar", () =>
			{
				GameObject g = B.Go("MapAvatar");
				MapAvatar a = g.AddComponent<MapAvatar>();
				B.Kids(a, "Wheel", "PictureRenderer", "-NameShadow", "-TxtName", "-TxtShadow");
				a.ChallengeButton = B.Tap("Challenge", g, 0.8f, 0.8f, 0.6f, 0.6f, false);
				return g;
			});

			B.Res("SoundManager", () =>
			{
				GameObject g = B.Go("SoundManager");
				// The three AudioSource components are added before SoundManager, so they already
				// exist when it is added.
				for (int i = 0; i < 3; i++) g.AddComponent<AudioSource>();
				g.AddComponent<SoundManager>();
				return g;
			});
			B.Res("SocialManager", () =>
			{
				GameObject g = B.Go("SocialManager");
				SocialManager s = g.AddComponent<SocialManager>();
				s.APIURL = StartSettings.ApiUrl;
				s.GraphURL = StartSettings.GraphUrl;
				return g;
			});
			foreach (string p in new[] { "Music/GamePlay1", "Music/GamePlay2", "Sounds/CaptainIntro" })
			{
				string path = p;
				// The clip name is the part after the first slash: "Music/GamePlay1" gives
				// "GamePlay1". A path with no slash gives IndexOf -1, so the whole path is used.
				EngineHost.RegisterResource(path, () => B.Clip(path.Substring(path.IndexOf('/') + 1)));
			}

			B.Res("Objectives", () =>
			{
				GameObject g = Window("Objectives", out GameObject board);
				Objectives o = g.AddComponent<Objectives>();
				B.KidsIn(board, o, "LevelNumberDigits:3", "TargetScoreDigits:6", "-TargetScore", "-ClearAllBlocks", "-FBConnectObject",
					"-BringDownItems", "BringDownDigit", "-BringDownS", "-SolveThePuzzle", "-BeatTheBoss", "-PutOutFlames");
				o.FBInviteObject = B.Tap("FBInvite", board, -2, -3, 1.5f, 1, false);
				B.Tap("FBInvite", o.FBConnectObject, -2, -3); // the connect button: logs in, then invites
				B.Tap("Play", board, 1, -3);
				B.Tap("Close", board, 3.5f, 3.5f, 1, 1);
				return g;
			});
			B.Res("LevelEndWindow", () =>
			{
				GameObject g = Window("LevelEndWindow", out GameObject board);
				LevelEndWindow w = g.AddComponent<LevelEndWindow>();
				w.BoardObject = board;
				w.CaptainPrefab = Get("@Captain");
				B.KidsIn(board, w, "-LevelClearedObj", "-MissionFailedObj", "-OutOfTimeMessage", "-OutOfMovesMessage", "-MissionFailedMessage",
					"ScoreDigits:6", "LevelNumber", "LevelNumberDigits:3", "-Stars:3", "-ShareBoard", "*ParticleEffects:2", "JewelMashIcon");
				// Buttons holds Retry at index 0 and Next at index 1, placed at x -1.5 and 1.5,
				// both at y -3.
				w.Buttons = new[] { B.Tap("Retry", board, -1.5f, -3, 1.5f, 1, false), B.Tap("Next", board, 1.5f, -3, 1.5f, 1, false) };
				B.Tap("Retry", w.MissionFailedObj, -1.5f, -3);
				B.Tap("Menu", w.MissionFailedObj, 1.5f, -3);
				w.FBShareButton = B.Tap("FBShare", w.ShareBoard, 0, 0);
				w.FBShareIcon = B.Spr("FBShareIcon", w.ShareBoard, 0, 0.5f); // nothing in the game turns it on: saved active
				return g;
			});
			B.Res("LoadingBoard", () =>
			{
				GameObject g = B.Go("LoadingBoard");
				LoadingBoard l = g.AddComponent<LoadingBoard>();
				l.BoardObject = B.Spr("LoadingBoardArt", g);
				l.BoardObject.AddComponent<Grow>();
				// Ten boards are made, Board0 to Board9, so the indices 1, 4 and 9 used below must
				// stay within 0 to 9.
				l.Boards = Enumerable.Range(0, 10).Select(i => B.Spr("Board" + i, l.BoardObject, 0, 0, false)).ToArray();
				// Boards 4 and 9 each get a play-on and a close button. GiveUpButton is assigned
				// on both passes and keeps the one from board 9.
				foreach (int i in new[] { 4, 9 })
				{
					B.Tap("PlayOnButton", l.Boards[i], 1.5f, -2);
					l.GiveUpButton = B.Tap("CloseLoadingBoard", l.Boards[i], 3, 3, 1, 1);
				}
				// Only board 9 gets the video-ad button, and the loading bar sits on board 1.
				l.WatchVideoAd = B.Tap("VideoAd", l.Boards[9], -1.5f, -2, 1.5f, 1, false);
				l.LoadingBar = B.Spr("LoadingBar", l.Boards[1], 0, -1);
				return g;
			});
			RegisterWindows();
			RegisterBlocks();
		}

		// A dropping window saved inactive: root with DroppingWindow, and a board child with a Rigidbody2D.
		static GameObject Window(string name, out GameObject board)
		{
			GameObject g = B.Go(name, null, 0, 0, false);
			DroppingWindow w = g.AddComponent<DroppingWindow>();
			w.gravity = new Vector3(0, -20, 0);
			board = w.Board = B.Spr(name + "Board", g);
			// A kinematic Rigidbody2D is not moved by physics gravity, so the board falls only by
			// what DroppingWindow does with its own gravity value.
			board.AddComponent<Rigidbody2D>().isKinematic = true;
			return g;
		}

		static GameObject Jewel(string name, string color, System.Action<global::Jewel> more = null)
		{
			GameObject g = B.Spr(name);
			g.tag = color;
			// Only the "orb" color gets an Animator on the jewel itself.
			if (color == "orb") g.AddComponent<Animator>();
			global::Jewel j = g.AddComponent<global::Jewel>();
			j.gravity = new Vector3(0, -20, 0);
			B.Kids(j, "-Gold", "-HorizontalSilver", "-VerticalSilver");
			// The callback runs last, after the tag, the gravity and the three child hookups, so
			// it works on a finished Jewel.
			if (more != null) more(j);
			return g;
		}

		// A pooled effect: particles that switch themselves off after a second (or destroy, for one-shot ones).
		public static GameObject Effect(string name, string tag = null, bool animator = false, bool destroy = false)
		{
			GameObject g = B.Fx(name, null, true);
			if (tag != null) g.tag = tag;
			if (animator) g.AddComponent<Animator>();
			// Exactly one of the two components is added: CFX_AutoDestructShuriken when destroy is
			// true, otherwise ObjectDestroyer.
			if (destroy) g.AddComponent<CFX_AutoDestructShuriken>();
			else g.AddComponent<ObjectDestroyer>();
			return g;
		}
	}
}
