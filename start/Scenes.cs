// The scenes the host loads, built in code: GameLevel (the board) and LevelLoader. The maps are in ScenesMap.cs.
using System.Linq;
using UnityEngine;

namespace GameStart
{
	public static partial class Scenes
	{
		/// <summary>
		/// The colors are matched by index: jewel prefab k, silver explosion k and shatter k all
		/// belong to Colors[k]. "orb" is last, so Take(6) leaves it out.
		/// </summary>
		public static readonly string[] Colors = { "blue", "red", "green", "pink", "yellow", "white", "orb" };

		public static void Register()
		{
			B.Scene("GameLevel", GameLevel);
			// Both chapter 1 scenes use the same builder, and only the map sprite name differs.
			B.Scene("LevelMap", () => Map(1, "LevelMap"));
			B.Scene("LevelMapLow", () => Map(1, "LevelMapLow"));
			B.Scene("Chapter 2", () => Map(2, "Chapter 2"));
			B.Scene("LevelLoader", () => { Camera(); B.Go("LevelLoader").AddComponent<LevelLoader>(); });
		}

		public static Camera Camera(string name = "Main Camera", float size = 5)
		{
			GameObject g = B.Go(name, null, 0, 0);
			// At z -10, looking along +z by default, the camera has objects on z 0 ten units ahead
			// of it.
			g.transform.position = new Vector3(0, 0, -10);
			// The "MainCamera" tag is what Camera.main looks for.
			g.tag = "MainCamera";
			Camera cam = g.AddComponent<Camera>();
			cam.orthographic = true;
			// Orthographic size is half the visible height in world units, so 5 shows 10 units and
			// the map's 8 shows 16.
			cam.orthographicSize = size;
			return cam;
		}

		static void GameLevel()
		{
			Camera cam = Camera("GameCamera");

			PoolManager pool = B.Go("PoolManager").AddComponent<PoolManager>();
			// The seven jewel prefabs follow the Colors order, with "orb" at index 6.
			pool.JewelPrefabs = Colors.Select(c => Prefabs.Get("@Jewel/" + c)).ToArray();
			pool.FruitPrefab = Prefabs.Get("@Fruit");
			pool.BombPrefab = Prefabs.Get("@Bomb");
			pool.TimeBonusPrefab = Prefabs.Get("@TimeBonus");
			pool.SilverEffect = Prefabs.Get("@SilverEffect");
			pool.GoldGlowPrefab = Prefabs.Get("@GoldGlow");
			pool.GoldExplosionPrefab = Prefabs.Get("@GoldExplosion");
			// Only the first six colors are used, so both arrays stop before "orb" while index k
			// still matches JewelPrefabs[k].
			pool.SilverExplosionsPrefabs = Colors.Take(6).Select(c => Prefabs.Get("@SilverExplosion/" + c)).ToArray();
			pool.ShatterEffectPrefabs = Colors.Take(6).Select(c => Prefabs.Get("@Shatter/" + c)).ToArray();
			pool.TouchEffectPrefab = Prefabs.Get("@TouchEffect");
			pool.JewelScorePrefab = Prefabs.Get("@JewelScore");
			pool.StarSpawnEffectPrefab = Prefabs.Get("@StarSpawn");
			pool.DustPrefab = Prefabs.Get("@Dust");
			pool.ThunderboltPrefab = Prefabs.Get("@Thunderbolt");

			GameObject gmObj = B.Go("GameManager");
			gmObj.AddComponent<AudioSource>().loop = true;
			GameManager gm = gmObj.AddComponent<GameManager>();
			gm.GameCamera = cam;
			gm.TeleporterPrefabs = new[] { Prefabs.Get("@TeleporterIn"), Prefabs.Get("@TeleporterOut") };
			gm.CratePrefabs = new[] { Prefabs.Get("@Crate"), Prefabs.Get("@ColorCrate") };
			gm.ChainPrefabs = new[] { Prefabs.Get("@Chain"), Prefabs.Get("@ChainLock") };
			// Fire is index 0, Inferno 1 and Blaze 2. The teleporter, crate and chain pairs
			// likewise keep the order in which they are written.
			gm.FirePrefabs = new[] { Prefabs.Get("@Fire"), Prefabs.Get("@Inferno"), Prefabs.Get("@Blaze") };
			gm.WebPrefab = Prefabs.Get("@Web");
			gm.CellBackground = B.Spr("CellBackground", null, 0, 0, false);

			// The header is a child of the camera, so it follows the camera's transform.
			GameObject header = B.Go("Header", cam.gameObject, 0, 0, false);
			Header h = header.AddComponent<Header>();
			h.gameCamera = cam;
			h.gravity = new Vector3(0, -20, 0);
			HeaderScore score = B.Go("HeaderScore", header, -2.5f, 0).AddComponent<HeaderScore>();
			B.Kids(score, "digits:6", "*StarParticles:3", "-Stars:3", "targetScoreRenderer");
			HeaderMoves moves = B.Go("HeaderMoves", header, 2.5f, 0).AddComponent<HeaderMoves>();
			B.Kids(moves, "digits:2", "*ParticleEffects:1", "*-MoveAddEffect");
			// The timer takes the same spot as the moves counter, at x 2.5.
			HeaderTimer timer = B.Go("HeaderTimer", header, 2.5f, 0).AddComponent<HeaderTimer>();
			B.Kids(timer, "minuteSprite", "secondsSprite1", "secondsSprite2");
			FruitCounter banana = B.Go("Banana", header, 0.5f, 0).AddComponent<FruitCounter>();
			B.Kids(banana, "spriteRenderer", "*-DropEffect", "*ParticleEffects:1");
			h.BananaObj = banana.gameObject;
			B.Tap("Pause", header, -3.5f, 0.8f);
			B.Tap("Shop", header, 3.5f, 0.8f);
			string[] boosters = { "Lightening", "SilverBooster", "GoldBooster", "OrbBooster", "Storm" };
			// Booster k sits at x = -2.4 + k * 1.2, which gives -2.4, -1.2, 0, 1.2 and 2.4,
			// centered on the header.
			h.Boosters = boosters.Select((n, i) => B.Tap(n, header, -2.4f + i * 1.2f, -0.9f, 1.1f)).ToArray();
			// Select keeps the order, so lock k and count k belong to booster k.
			h.BoosterLocks = h.Boosters.Select(b => B.Spr(b.name + "Lock", b)).ToArray();
			h.BoosterDigits = h.Boosters.Select(b => B.Go(b.name + "Count", b, 0.3f, -0.3f)).ToArray();
			foreach (GameObject d in h.BoosterDigits) B.Spr("Digit", d);
			h.BoosterEffect = new[] { B.Fx("BoosterEffect", header) };
			gm.GameHeaderObj = header;
			gm.HeaderMovesObj = moves.gameObject;
			gm.HeaderTimerObj = timer.gameObject;

			GameObject hand = B.Go("HintHand", null, 0, 0, false);
			hand.AddComponent<Animator>();
			B.Kids(hand.AddComponent<HintHand>(), "HandSprite");
			gm.HintHandObj = hand;

			MessageFeedback feedback = B.Go("MessageFeedback").AddComponent<MessageFeedback>();
			feedback.gameCamera = cam;
			feedback.messageObject = B.Spr("Message", feedback.gameObject, 0, 0, false);
			feedback.mySpriteRenderer = feedback.messageObject.GetComponent<SpriteRenderer>();

			GameObject cleared = B.Spr("LevelCleared", null, 0, 0, false);
			cleared.AddComponent<ObjectDestroyer>().delay = 1.5f;
			gm.LevelClearedMessageObj = cleared;
			// NoPossibleMoves is parented under the camera like the header, while LevelCleared has
			// no parent.
			GameObject noMoves = B.Spr("NoPossibleMoves", cam.gameObject, 0, 0, false);
			noMoves.AddComponent<NoPossibleMoves>();
			gm.noPossibleMoves = noMoves;
		}
	}
}
