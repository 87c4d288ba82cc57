using System;
using UnityEngine;
using Xunit;

namespace GameTests
{
	public class BoardTests : GameTest
	{
		static Level Board { get { return GameManager.current.getLevel(); } }

		static string BlockName(int c, int r)
		{
			Block b = Board.GetBlockAtLocation(c, r);
			return b == null ? null : ((MonoBehaviour)b).name.Replace("(Clone)", "");
		}

		// Job 1: a marker opens the level's Objectives with its music and background; Close goes back to the map.
		[Fact]
		public void MarkerOpensObjectivesWithMusicAndBackground()
		{
			ReachLevel(30);
			Do("tap Play", "wait 2", "tap SkipButton", "wait 3");
			Vector3 p = GameStart.Scenes.LevelPosition(30);
			Do(FormattableString.Invariant($"tap {p.x} {p.y}"), "wait 5");
			Assert.Equal("GameLevel", Scene);
			Assert.True(Objectives.IsActive);
			AudioSource music = GameManager.current.GetComponent<AudioSource>();
			Assert.Equal("GamePlay2", music.clip.name);
			Assert.True(music.isPlaying);
			Assert.StartsWith("BridgeBackground", GameManager.current.GameBackground.name);
			Do("tap Close", "wait 5");
			Assert.Equal("LevelMap", Scene);
		}

		// Jobs 2-4: a swap with no match goes back for free; a match of 4 spends a move, makes a silver,
		// scores 10 a jewel plus 10 a cascade step, and the board refills.
		[Fact]
		public void SwapMatchCascadeAndRefill()
		{
			ReachLevel(5);
			PlayLevel(5);
			Jewel red = Board.GetJewel(0, 7);
			Do("swipe 0 7 1 7", "wait 3");
			Assert.Same(red, Board.GetJewel(0, 7));
			Assert.Equal(16, HeaderMoves.current.GetMovesLeft());
			Do("swipe 7 5 7 4", "wait 5");
			Assert.Equal(15, HeaderMoves.current.GetMovesLeft());
			Assert.Equal(1, Board.GetJewel(7, 4).PowerUp);
			// Silver 40 + three blues 3x10, then a cascade of three at combo 1: 3x20.
			Assert.Equal(130, HeaderScore.current.GetScore());
			for (int c = 0; c < Board.Columns; c++)
				for (int r = 0; r < Board.Rows; r++)
					Assert.NotNull(Board.GetJewel(c, r));
		}

		// Job 4: a silver swapped with a gold fires three rows and three columns across the board, breaking the crates there.
		[Fact]
		public void SilverGoldSwapClearsACross()
		{
			ReachLevel(24);
			PlayLevel(24);
			// No input makes power-ups on this board, so they are set as a match would set them.
			Board.GetJewel(4, 5).SetPowerUp(1);
			Board.GetJewel(4, 6).SetPowerUp(2);
			Do("swipe 4 5 4 6", "wait 5");
			Assert.Null(BlockName(2, 5));
			Assert.Null(BlockName(6, 5));
			Assert.Null(BlockName(4, 3));
			Assert.Equal("Crate", BlockName(2, 1));
			Assert.Equal("Crate", BlockName(6, 1));
		}

		// Job 5: crates break from a match beside them (level 20's tutorial move).
		[Fact]
		public void MatchBesideCratesBreaksThem()
		{
			ReachLevel(20);
			PlayLevel(20);
			Do("wait 6", "swipe 3 1 3 2", "wait 6");
			Assert.Null(BlockName(2, 3));
			Assert.Null(BlockName(3, 3));
			Assert.Null(BlockName(4, 3));
			Assert.Equal("Crate", BlockName(0, 5));
			Assert.Equal(23, HeaderMoves.current.GetMovesLeft());
		}

		// Job 5: fire spreads on its own and the level is lost once it covers SpreadCountLossCondition cells.
		[Fact]
		public void SpreadingFireLosesTheLevel()
		{
			ReachLevel(57);
			PlayLevel(57);
			Assert.False(Board.IsLevelFailed());
			Do("wait 50");
			int fires = 0;
			for (int c = 0; c < Board.Columns; c++)
				for (int r = 0; r < Board.Rows; r++)
					if (Board.Map[c, r] >= 30 && Board.Map[c, r] <= 35) fires++;
			Assert.True(fires >= Board.SpreadCountLossCondition);
			Assert.Equal(GameManager.GameModes.MissionFailed, GameManager.current.GameMode);
		}

		// Job 5: a puzzle group stays scrambled until its last tile is turned right, then all its tiles are revealed.
		[Fact]
		public void PuzzleRevealedWhenAllTilesTurned()
		{
			ReachLevel(40);
			PlayLevel(40);
			Puzzle tile = (Puzzle)Board.GetBlockAtLocation(3, 3);
			Do("swipe 4 2 5 2", "wait 3");
			Assert.Equal(180, Mathf.RoundToInt(tile.transform.eulerAngles.z));
			// Fifteen turns are left: no short run of swipes reaches them, so each is hit as a match beside it hits it.
			for (int c = 3; c <= 5; c++)
				for (int r = 3; r <= 5; r++)
					for (Puzzle p = (Puzzle)Board.GetBlockAtLocation(c, r); !p.IsResolved(); Do("wait 1"))
					{
						Assert.False(Board.IsPuzzleSolved());
						Assert.False(tile.RevealEffect.activeSelf);
						GameManager.current.OnHit(null, c, r, false);
					}
			for (int c = 3; c <= 5; c++)
				for (int r = 3; r <= 5; r++)
				{
					Puzzle p = (Puzzle)Board.GetBlockAtLocation(c, r);
					Assert.Equal("ChestSolved" + p.index, p.GetComponent<SpriteRenderer>().sprite.name);
					Assert.True(p.RevealEffect.activeSelf);
				}
		}

		// Job 5: a bomb's fuse burns only in play; a pause in its last half-second holds it, and it goes off once play resumes.
		[Fact]
		public void BombGoesOffAfterAPauseAtTheFusesEnd()
		{
			ReachLevel(38);
			PlayLevel(38);
			Bomb bomb = Array.Find(UnityEngine.Object.FindObjectsOfType<Bomb>(), b => b.gameObject.activeInHierarchy);
			for (int i = 0; i < 600 && bomb.FuesParts[5].activeSelf; i++) Do("wait 0.1");
			// The last part burns in ten 0.5 s steps, so 4.6 s on is within the last one; the Inventory pauses the game.
			Do("wait 4.6", "tap Lightening", "wait 1");
			Assert.Equal(GameManager.GameModes.Paused, GameManager.current.GameMode);
			Do("tap CloseInventory", "wait 3");
			Assert.Equal(GameManager.GameModes.MissionFailed, GameManager.current.GameMode);
		}

		// Job 5: a teleporter exit pulls the jewel landed at its entry (level 68: entry (1,6) feeds exit (6,4) across the board).
		[Fact]
		public void TeleporterExitPullsTheEntrysJewel()
		{
			ReachLevel(68);
			PlayLevel(68);
			Jewel entry = Board.GetJewel(1, 6);
			Do("swipe 5 2 6 2", "wait 5");
			Assert.Same(entry, Board.GetJewel(6, 2));
			for (int r = 2; r <= 4; r++)
				Assert.NotNull(Board.GetJewel(6, r));
		}
	}
}
