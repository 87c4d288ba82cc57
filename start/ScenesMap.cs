// The map scenes, built in code: "LevelMap"/"LevelMapLow" (chapter 1, levels 1-150) and "Chapter 2" (151-350).
using UnityEngine;

namespace GameStart
{
	public static partial class Scenes
	{
		// Where level n sits on its chapter's map.
		public static Vector3 LevelPosition(int n)
		{
			// Chapter 2 restarts the index, so level 151 lands where level 1 does. Numbers up to
			// 150, including zero or negatives, pass through unchanged.
			int i = n > 150 ? n - 150 : n;
			// x swings between -3 and 3 as i grows, and y climbs 2 per level. Level 1 sits at
			// about (1.93, 2), level 150 at y 300, and level 350 at y 400.
			return new Vector3(3f * Mathf.Sin(i * 0.7f), i * 2f, 0);
		}

		static void Map(int chapter, string sceneName)
		{
			Camera cam = Camera("MapCamera", 8);
			cam.gameObject.AddComponent<CharacterController>();
			// Any chapter other than 1 gets levels 151 to 350.
			int first = chapter == 1 ? 1 : 151, last = chapter == 1 ? 150 : 350;

			GameObject map = B.Spr(sceneName);
			map.transform.position = new Vector3(0, 147.5f, 1); // from y -25, so the intro's camera (y -15.5) fits in the clamp
			map.transform.localScale = new Vector3(30, 345, 1);
			GameObject props = B.Go("Props");
			map.AddComponent<LevelMapMove>().selectedCamera = cam;
			LevelMapManager lmm = map.AddComponent<LevelMapManager>();
			LevelMapUIManager ui = map.AddComponent<LevelMapUIManager>();
			lmm.GameCamera = cam.gameObject;
			lmm.Chapter = chapter;
			lmm.AvatarPrefab = Prefabs.Get("@MapAvatar");
			lmm.PiratePrefabs = new[] { Prefabs.Get("@Captain") };

			lmm.LevelsHolder = B.Go("LevelsHolder");
			// One level object is made per number, so chapter 1 builds 150 and chapter 2 builds
			// 200.
			for (int n = first; n <= last; n++)
			{
				Vector3 p = LevelPosition(n);
				GameObject lvl = B.Spr("Level " + n, lmm.LevelsHolder, p.x, p.y);
				LevelMapLevel l = lvl.AddComponent<LevelMapLevel>();
				l.LevelNumber = n;
				// The three stars form an arc: the middle one at y 0.6 sits 0.1 above the two side
				// stars at x -0.4 and 0.4.
				l.Stars = new[] { B.Spr("Star1", lvl, -0.4f, 0.5f), B.Spr("Star2", lvl, 0, 0.6f), B.Spr("Star3", lvl, 0.4f, 0.5f) };
				B.Tap("Foot", lvl, 0, 0, 1, 1);
			}
			B.KidsIn(props, lmm, "*-LevelStarsEffects:3", "*-LevelUnlockEffect", "*-LastLevelEffect", "*-ChestOpenEffect");
			lmm.LastLevelEffect.AddComponent<CFX2_AutoRotate>();
			lmm.SkipButton = B.Tap("SkipButton", cam.gameObject, 3, -6.5f, 2, 1, false);
			// This overwrites the placement from the line above with a z of 10. With the camera at
			// z -10 from Camera, that is ten units along its view.
			lmm.SkipButton.transform.localPosition = new Vector3(3, -6.5f, 10);
			if (chapter == 1)
			{
				B.KidsIn(props, lmm, "ChestClosed", "ChestOpen", "StatueGem", "BridgeClosed", "BridgeOpen", "*-BridgeCloseEffect",
					"LevelKey", "GateDoor", "*-GateDustEffects:2");
				GameObject crusty = B.Spr("Crusty", props, 2, 33);
				crusty.AddComponent<AudioSource>();
				B.KidsIn(crusty, crusty.AddComponent<CrustyMap>(), "-Chest", "-Bubble", "Mouth");
				// The pirates stand at y 33, 74, 95 and 155, alternating between x 2 and -2.
				lmm.MapPirates = new[] { crusty, B.Spr("Roger", props, -2, 74), B.Spr("LittlePete", props, 2, 95), B.Spr("MrWeb", props, -2, 155) };
				B.Spr("Bottle", props, -6, 10).AddComponent<Bottle>();
				B.Spr("Sparkle", props, 1, 5).AddComponent<Sparkle>();
				AudioSource waterfall = B.Go("Waterfall", props, -5, 40).AddComponent<AudioSource>();
				waterfall.clip = B.Clip("Waterfall");
				waterfall.loop = true;
			}
			else
			{
				B.KidsIn(props, lmm, "GhostChests:2", "SpiderChests:2", "BatChests:2", "-GateGems:3", "GateDoor", "*-GemAppeareffect",
					"Lever:4", "LavaGate", "-LavaWaterfall");
				// Entries 1 to 3 are hidden and entry 0 is not touched, so Lever needs at least
				// four entries.
				for (int i = 1; i < 4; i++) lmm.Lever[i].SetActive(false); // the next frame is shown as the last is hidden
				// The chapter 2 pirates stand at y 54, 246 and 298.
				lmm.MapPirates = new[] { B.Spr("Explorer", props, 2, 54), B.Spr("Skeleton", props, -2, 246), B.Spr("Simon", props, 2, 298) };
				B.Kids(B.Spr("Tornado", props, 5, 100).AddComponent<Tornado>(), "*ParticleEffect");
			}

			GameObject canvas = B.Ui("UICanvas", null);
			lmm.UICanvas = ui.UICanvas = canvas;
			// The two managers share one button object: both hold the same reference.
			ui.ReturnButton = lmm.ReturnButton = B.UiButton("Return", canvas, lmm.OnReturnClick);
			ui.ShopIconObj = B.UiButton("Shop", canvas, ui.OpenShop);
			ui.DailySpinIconObj = B.UiButton("Spin", canvas, ui.OpenSpin);
			ui.AddFriendsButton = B.UiButton("AddFriends", canvas, ui.OnAddFriendsClick);
			ui.ViewAdButton = B.UiButton("VideoAd", canvas, ui.PlayVideoAd);
			ui.ViewAdButton.SetActive(false); // shown by OnVideoAdsReady when the ad config allows map videos
			ui.ViewAdCoins = new GameObject[5]; // one flying coin per reward coin (mapcoins2-5)
			// The five coin objects are all children of the video-ad button.
			for (int i = 0; i < 5; i++) ui.ViewAdCoins[i] = B.Ui("VideoAdCoins", ui.ViewAdButton, false);
			ui.CoinsCounter = B.Ui("Coins", canvas);
			ui.CoinsCounterText = B.UiText("CoinsText", ui.CoinsCounter).gameObject;
			ui.SpinTimer = B.Ui("SpinTimer", canvas, false);
			ui.SpinTimerText = B.UiText("SpinTimerText", canvas);
			ui.ConnectionErrorObj = B.UiText("ConnectionError", canvas, "No connection").gameObject;
			// The UI manager reuses the unlock effect already stored on lmm.
			ui.LevelUnlockEffect = lmm.LevelUnlockEffect;

			NativeAdLevelMap native = B.Go("NativeAd").AddComponent<NativeAdLevelMap>();
			native.NewGameObject = B.UiButton("NewGame", canvas, native.NewGameDownload);
			native.NewGameIcon = native.NewGameObject.GetComponent<UnityEngine.UI.Image>();
			native.NewGameObject.SetActive(false); // shown by NativeAdLevelMap once an icon is loaded
		}
	}
}
