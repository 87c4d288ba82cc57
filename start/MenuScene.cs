// The menu scene "MenuLevel" (MainMenu, settings panel, update prompt, decorations), the level picker scene
// "LevelSelection", and the Resources prefab "MenuTransition" (the fade cover).
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// Registers the menu and level picker scenes and the fade cover resource, wiring the menu
	/// scripts' fields to objects built by B.
	/// </summary>
	public static class MenuScene
	{
		/// <summary>
		/// Each of these prefabs is built on the first scene build that needs it and reused while
		/// it stays set.
		/// </summary>
		static GameObject settingsPrefab, updatePrefab, levelItemPrefab;

		public static void Register()
		{
			B.Scene("MenuLevel", BuildMenu);
			B.Scene("LevelSelection", BuildLevelSelection);
			B.Res("MenuTransition", () =>
			{
				GameObject g = B.Spr("MenuTransition");
				// Scale 40 covers the whole view. The cover starts black and fully transparent,
				// and sortingOrder 1000 draws it above the scene's sprites.
				g.transform.localScale = new Vector3(40, 40, 1);
				SpriteRenderer r = g.GetComponent<SpriteRenderer>();
				r.color = new Color(0, 0, 0, 0);
				r.sortingOrder = 1000;
				g.AddComponent<MenuTransition>();
				return g;
			});
		}

		static void BuildMenu()
		{
			// Ad objects are made only when none exist, so reloading the menu does not add a
			// second set.
			if (Elreno.Adrotator.MyAdRotator.current == null) AdObjects.Build();
			Scenes.Camera("Main Camera", 8);
			B.Spr("MenuBackground").transform.localScale = new Vector3(10, 17, 1);
			B.Spr("Logo", null, 0, 5.5f);

			// Kept across scenes by its own Awake, which also hides it; made on the first load only.
			if (Loading.getInstance() == null) B.Spr("Loading").AddComponent<Loading>();

			B.Spr("Sun", null, 3, 6.5f).AddComponent<MenuSun>();
			Bottle bottle = B.Spr("Bottle", null, 2, -7.3f).AddComponent<Bottle>();
			bottle.AllowMove = true;
			bottle.AllowFloat = true;
			bottle.FloatSeed = 4;
			bottle.Speed = 0.5f;
			B.Spr("Sparkle", null, -2, 5.8f).AddComponent<Sparkle>().StartDelay = 1;

			// The menu root holds a looping music source next to MainMenu. Its tap targets are
			// found by their object names.
			GameObject root = B.Go("MainMenu");
			AudioSource music = root.AddComponent<AudioSource>();
			music.clip = B.Clip("MenuMusic");
			music.loop = true;
			MainMenu menu = root.AddComponent<MainMenu>();
			B.Tap("Play", root, 0, -1, 3, 1.2f);
			B.Tap("Levels", root, 0, -3, 3, 1.2f);
			B.Tap("Settings", root, -3, -6, 1.5f, 1.5f);
			menu.ConnectButton = B.Tap("Connect", root, 3, -6, 1.5f, 1.5f);
			menu.PlayerName = B.Text("PlayerName", root, 0, -4.6f).GetComponent<TextMesh>();
			menu.StarsText = B.Text("Stars", root, 0, 3).GetComponent<TextMesh>();
			// The chapter 2 effect starts inactive.
			menu.Chapter2UnlockEffect = B.Spr("Chapter2Unlocked", root, 0, 1, false);

			// B.Prefab runs inside this scene build, and it keeps the menu's pending objects in
			// made so they are still filled afterwards.
			if (settingsPrefab == null) settingsPrefab = B.Prefab(BuildSettingsPanel);
			if (updatePrefab == null) updatePrefab = B.Prefab(BuildUpdatePrompt);
			menu.SettingsPanelPrefab = settingsPrefab;
			menu.UpdatePrefab = updatePrefab;
		}

		// Buttons sit above y = 0, clear of the menu buttons under the panel.
		static GameObject BuildSettingsPanel()
		{
			GameObject p = B.Spr("SettingsPanel");
			p.AddComponent<AudioSource>().clip = B.Clip("Click");
			SettingsPanel s = p.AddComponent<SettingsPanel>();
			s.AcceptButton = B.Tap("Close", p, 3.3f, 6.5f, 1, 1);
			s.SoundVolumeBar = B.Spr("SoundVolumeBar", p, 0, 5.3f);
			s.SoundMute = B.Spr("SoundMute", p, 0, 4.5f);
			B.Tap("SoundReduce", p, -2.5f, 4.5f);
			B.Tap("SoundButton", p, 0, 4.5f);
			B.Tap("SoundAdd", p, 2.5f, 4.5f);
			s.MusicVolumeBar = B.Spr("MusicVolumeBar", p, 0, 3.3f);
			s.MusicMute = B.Spr("MusicMute", p, 0, 2.5f);
			B.Tap("MusicReduce", p, -2.5f, 2.5f);
			B.Tap("MusicButton", p, 0, 2.5f);
			B.Tap("MusicAdd", p, 2.5f, 2.5f);
			s.FacebookConnectButton = B.Tap("FacebookConnect", p, 0, 0.8f, 3, 1);
			// This sits at the same spot as FacebookConnect and starts inactive.
			s.FacebookLogoutButton = B.Tap("FacebookLogout", p, 0, 0.8f, 3, 1, false);
			return p;
		}

		static GameObject BuildUpdatePrompt()
		{
			GameObject p = B.Spr("UpdatePrompt");
			p.AddComponent<UpdateManager>();
			B.Tap("UpdateButton", p, 0, 1.5f, 3, 1.2f);
			B.Tap("CloseUpdate", p, 3, 5, 1, 1);
			return p;
		}

		// The picker: the background (LevelSelection) slides for parallax, the board drops in with the tiles.
		static void BuildLevelSelection()
		{
			Scenes.Camera("Main Camera", 8);
			GameObject sel = B.Spr("LevelSelection");
			// Two sources are added in order: the click sound first, then the board-drop sound.
			sel.AddComponent<AudioSource>().clip = B.Clip("Click");
			sel.AddComponent<AudioSource>().clip = B.Clip("BoardDrop");
			LevelSelection ls = sel.AddComponent<LevelSelection>();
			// The board starts at y = 20, above the view.
			GameObject board = B.Spr("Board", null, 0, 20);
			ls.BoardRef = board;
			ls.MapRef = B.Go("Map", board, 0, -3);
			ls.PrevButton = B.Tap("Prev", board, -3, -7.5f);
			ls.BackButton = B.Tap("Back", board, 0, -7.5f);
			ls.NextButton = B.Tap("Next", board, 3, -7.5f);
			// StarSprites:4 makes the array StarSprites0 to StarSprites3, "-LockedSprited" makes a
			// single inactive object, and digits:3 makes digits0 to digits2.
			if (levelItemPrefab == null) levelItemPrefab = B.Prefab(() =>
			{
				GameObject t = B.Spr("LevelItem");
				t.AddComponent<BoxCollider2D>().size = new Vector2(1.6f, 1.5f);
				LevelItem item = t.AddComponent<LevelItem>();
				B.Kids(item, "StarSprites:4", "-LockedSprited", "digits:3");
				return t;
			});
			ls.LevelPrefab = levelItemPrefab;
		}
	}
}
