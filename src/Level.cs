/*
 * Holds one level's settings and board state (a code grid, grids of blocks and ghosts, and lists
 * of teleporters, torches and torch switches) and answers rule questions about that board. The
 * constructor stores the settings, the Add methods collect teleporters, torches and switches, and
 * InitLevel then links them by code, so it must run after all of them are added. Cell queries go
 * through getLevelMapItemAtLocation, where a teleporter's code overrides the grid value, and
 * through PoolManager.current for the jewel in a cell. Win, loss and objective checks combine the
 * grid with HeaderScore.current and the puzzle blocks, while hint and match searches scan jewels
 * and build Match records for the caller.
 */
using UnityEngine;
using System.Collections.Generic;

public class Level {

	// common level props
	public int LevelNumber;
	/// <summary>
	/// Columns and Rows bound every scan in this class, and the grids are allocated 10 by 10, so a
	/// board larger than 10 in either direction would index past them.
	/// </summary>
	public int Columns=9;
	public int Rows=9;
	public bool ShowHint;
	public int Score2Star;
	public int Score3Star;

	public int JewelTypes=6;
	public bool PreSpawnLevel=true;

	public int MaxMoves;
	public int TimeLimit;

	public int MovesLeft;
	public int TimeLeft;

	public int TargetScore;
	/// <summary>
	/// Cell codes are read by value range throughout this class: 10–79 and 111–119 count as locks,
	/// 30–35 count toward the spread loss, 80–89 are switches, and 90–99, 190–199, 290–299 and
	/// 390–399 hold the four puzzle groups.
	/// </summary>
	public int[,] Map = new int[10,10];
	public Block[,] BlockMap = new Block[10,10];
	public Ghost[,] GhostMap = new Ghost[10,10];

	public List<Teleporter> teleporters = new List<Teleporter>();
	public List<Torch> torches = new List<Torch>();
	public List<TorchSwitch> torchSwitches = new List<TorchSwitch>();

	public int BombDropInterval;
	public int BombPhase=10;
	public int PuzzleLock;
	public int PuzzleDegree;
	/// <summary>
	/// A value of -1 means the puzzle group is not used, because GetTotalObjectives counts a puzzle
	/// objective only when some type is 0 or higher.
	/// </summary>
	public int PuzzleType=-1;
	public int PuzzleLock2;
	public int PuzzleDegree2;
	public int PuzzleType2=-1;
	public int PuzzleLock3;
	public int PuzzleDegree3;
	public int PuzzleType3=-1;

	public int PuzzleLock4;
	public int PuzzleDegree4;
	public int PuzzleType4=-1;
	public int BananaCount;
	public int BananaLeft;
	public int SpreadCountLossCondition;
	public int TimeBonusInterval;
	public int TimeBonusLeft;

	public int SwitchLock;

	public Level(int _levelNumber,
	             int _columns,
	             int _rows,
	             int[,] _map,
	             bool _showHint,
	             int _jewelTypes,
	             bool _preSpawnLevel,
	             int _maxMoves,
				 int _timeLimit,
				 int _targetScore,
				 int _Score2Star,
				 int _Score3Star,
				 int _bombDropInterval,
				 int _bombPhase,
				 int _puzzleType,
				 int _puzzleLock,
				 int _puzzleDegree,
				 int _puzzleType2,
				 int _puzzleLock2,
				 int _puzzleDegree2,
				 int _puzzleType3,
				 int _puzzleLock3,
				 int _puzzleDegree3,
				 int _puzzleType4,
				 int _puzzleLock4,
				 int _puzzleDegree4,
				 int _bananaCount,
				 int _spreadCountLossCondition,
				 int _timeBonusInterval,
				 int _switchLock) {


		// The caller's array is stored by reference, so setLevelMapCodeAtLocation writes into that
		// same array and the caller sees the change.
		this.Map = _map;
		// The block and ghost grids start empty on every construction and are filled later through
		// SetBlockLocation and SetGhostLocation.
		this.BlockMap = new Block[10,10];
		this.GhostMap = new Ghost[10,10];

		this.LevelNumber = _levelNumber;
		this.Columns = _columns;
		this.Rows = _rows;
		this.ShowHint = _showHint;
		this.Score2Star = _Score2Star;
		this.Score3Star = _Score3Star;

		this.JewelTypes = _jewelTypes;
		this.PreSpawnLevel = _preSpawnLevel;

		this.MaxMoves = _maxMoves;
		// TimeLeft starts equal to the limit, so callers can count it down while TimeLimit keeps
		// the original value.
		this.TimeLeft = this.TimeLimit = _timeLimit;

		this.TargetScore = _targetScore;
		this.BombDropInterval = _bombDropInterval;
		this.BombPhase=_bombPhase;

		this.PuzzleType = _puzzleType;
		this.PuzzleLock = _puzzleLock;
		this.PuzzleDegree = _puzzleDegree;

		this.PuzzleType2 = _puzzleType2;
		this.PuzzleLock2 = _puzzleLock2;
		this.PuzzleDegree2 = _puzzleDegree2;

		this.PuzzleType3 = _puzzleType3;
		this.PuzzleLock3 = _puzzleLock3;
		this.PuzzleDegree3 = _puzzleDegree3;

		this.PuzzleType4 = _puzzleType4;
		this.PuzzleLock4 = _puzzleLock4;
		this.PuzzleDegree4 = _puzzleDegree4;

		// BananaLeft starts at the full count and is the value IsLevelCompleted checks, while
		// BananaCount keeps the original total for GetTotalObjectives.
		this.BananaLeft = this.BananaCount = _bananaCount;
		this.SpreadCountLossCondition = _spreadCountLossCondition;
		// TimeBonusLeft starts at the interval, the same way TimeLeft starts at the time limit.
		this.TimeBonusInterval = this.TimeBonusLeft = _timeBonusInterval;
		this.SwitchLock = _switchLock;
		
	}
	

	/// <summary>
	/// Counts how many kinds of goal this level has, from 0 to 5: a score target, remaining locks,
	/// ghosts or lit torches, bananas, at least one puzzle group, and odd-coded switches. For
	/// example, a level with TargetScore 500, BananaCount 3 and PuzzleType 2 returns 3.
	/// </summary>
	public int GetTotalObjectives() {
		int total = 0;
		if (this.TargetScore > 0)
			total++;
		// MapContainsBlocks looks at the current board, so this objective stops being counted once
		// every lock and ghost is cleared and every torch is off.
		if (this.MapContainsBlocks()) {
			total++;
		}
		if (this.BananaCount > 0)
			total++;
		if (this.PuzzleType >= 0 || this.PuzzleType2 >= 0 || this.PuzzleType3 >= 0 || this.PuzzleType4 >= 0)
			total++;
		if (this.GetSwitchCount() > 0)
			total++;
		return total;
	}

	/// <summary>
	/// Every condition must hold for the level to be complete, and the first one that fails returns
	/// false at once. A score target of 0 or less skips the score check entirely.
	/// </summary>
	public bool IsLevelCompleted () {

		// Target not reached yet
		if (this.TargetScore > 0 && HeaderScore.current.GetScore () < this.TargetScore)
			return false;

		if (this.MapContainsBlocks()) {

			return false;

		}

		// Each puzzle check returns true when its group has no cells, so levels without puzzles
		// pass these four checks.
		if (!IsPuzzleSolved())
			return false;

		if (!IsPuzzle2Solved())
			return false;

		if (!IsPuzzle3Solved())
			return false;

		if (!IsPuzzle4Solved())
			return false;

		// Fruit still active in the pool blocks completion even when BananaLeft has reached zero.
		if (PoolManager.current.GetActiveFruitCount () > 0 || this.BananaLeft > 0)
			return false;
		return true;
	}

	/// <summary>
	/// Returns true when the number of cells whose code is 30–35 reaches SpreadCountLossCondition.
	/// A condition of 0 turns this loss off; with a condition of 5, five such cells make the level
	/// lost.
	/// </summary>
	public bool IsLevelFailed () {
		int spreadCount = 0;
		for (int i=0; i<this.Columns; i++) {
			for (int j=0; j<this.Rows; j++) {
				// The code is read through getLevelMapItemAtLocation, so a teleporter standing on
				// a cell replaces that cell's grid value in this count.
				if (this.getLevelMapItemAtLocation (i, j) >= 30 && this.getLevelMapItemAtLocation (i, j) <= 35)
					spreadCount++;

			}
		}
		if (spreadCount >= this.SpreadCountLossCondition && this.SpreadCountLossCondition > 0)
			return true;
		return false;
	}

	/// <summary>
	/// Scans cells coded 90–99 and casts the block found there to Puzzle. A cell in that range with
	/// no block is skipped, and the first unresolved puzzle returns false.
	/// </summary>
	public bool IsPuzzleSolved () {
		for (int i=0; i<this.Columns; i++) {
			for (int j=0; j<this.Rows; j++) {
				if (this.getLevelMapItemAtLocation (i, j) >= 90 && this.getLevelMapItemAtLocation (i, j) < 100) {
					// The cast assumes any block on a 90–99 cell is a Puzzle; any other block type
					// there would make the cast throw.
					if (this.GetBlockAtLocation (i, j) != null) {
						Puzzle puzzle = (Puzzle)this.GetBlockAtLocation (i, j);
						if (!puzzle.IsResolved ())
							return false;
					}
				}

			}
		}
		return true;
	}
	/// <summary>
	/// Same scan as IsPuzzleSolved for the second puzzle group, which uses cell codes 190–199.
	/// </summary>
	public bool IsPuzzle2Solved () {
		for (int i=0; i<this.Columns; i++) {
			for (int j=0; j<this.Rows; j++) {
				if (this.getLevelMapItemAtLocation (i, j) >= 190 && this.getLevelMapItemAtLocation (i, j) < 200) {
					if (this.GetBlockAtLocation (i, j) != null) {
						Puzzle puzzle = (Puzzle)this.GetBlockAtLocation (i, j);
						if (!puzzle.IsResolved ())
							return false;
					}
				}
				
			}
		}
		return true;
	}
	/// <summary>
	/// Same scan as IsPuzzleSolved for the third puzzle group, which uses cell codes 290–299.
	/// </summary>
	public bool IsPuzzle3Solved () {
		for (int i=0; i<this.Columns; i++) {
			for (int j=0; j<this.Rows; j++) {
				if (this.getLevelMapItemAtLocation (i, j) >= 290 && this.getLevelMapItemAtLocation (i, j) < 300) {
					if (this.GetBlockAtLocation (i, j) != null) {
						Puzzle puzzle = (Puzzle)this.GetBlockAtLocation (i, j);
						if (!puzzle.IsResolved ())
							return false;
					}
				}
				
			}
		}
		return true;
	}
	/// <summary>
	/// Same scan as IsPuzzleSolved for the fourth puzzle group, which uses cell codes 390–399.
	/// </summary>
	public bool IsPuzzle4Solved () {
		for (int i=0; i<this.Columns; i++) {
			for (int j=0; j<this.Rows; j++) {
				if (this.getLevelMapItemAtLocation (i, j) >= 390 && this.getLevelMapItemAtLocation (i, j) < 400) {
					if (this.GetBlockAtLocation (i, j) != null) {
						Puzzle puzzle = (Puzzle)this.GetBlockAtLocation (i, j);
						if (!puzzle.IsResolved ())
							return false;
					}
				}
				
			}
		}
		return true;
	}
	/// <summary>
	/// Calls Reveal on every Puzzle block in the first group, using the same 90–99 code range as
	/// IsPuzzleSolved.
	/// </summary>
	public void RevealPuzzles () {
		for (int i=0; i<this.Columns; i++) {
			for (int j=0; j<this.Rows; j++) {
				if (this.getLevelMapItemAtLocation (i, j) >= 90 && this.getLevelMapItemAtLocation (i, j) < 100) {
					if (this.GetBlockAtLocation (i, j) != null) {
						Puzzle puzzle = (Puzzle)this.GetBlockAtLocation (i, j);
						puzzle.Reveal();
					}
				}
				
			}
		}
	}
	/// <summary>
	/// Reveals the second group of puzzles, the ones on cells coded 190–199.
	/// </summary>
	public void RevealPuzzles2 () {
		for (int i=0; i<this.Columns; i++) {
			for (int j=0; j<this.Rows; j++) {
				if (this.getLevelMapItemAtLocation (i, j) >= 190 && this.getLevelMapItemAtLocation (i, j) < 200) {
					if (this.GetBlockAtLocation (i, j) != null) {
						Puzzle puzzle = (Puzzle)this.GetBlockAtLocation (i, j);
						puzzle.Reveal();
					}
				}
				
			}
		}
	}
	/// <summary>
	/// Reveals the third group of puzzles, the ones on cells coded 290–299.
	/// </summary>
	public void RevealPuzzles3 () {
		for (int i=0; i<this.Columns; i++) {
			for (int j=0; j<this.Rows; j++) {
				if (this.getLevelMapItemAtLocation (i, j) >= 290 && this.getLevelMapItemAtLocation (i, j) < 300) {
					if (this.GetBlockAtLocation (i, j) != null) {
						Puzzle puzzle = (Puzzle)this.GetBlockAtLocation (i, j);
						puzzle.Reveal();
					}
				}
				
			}
		}
	}

	/// <summary>
	/// Reveals the fourth group of puzzles, the ones on cells coded 390–399.
	/// </summary>
	public void RevealPuzzles4 () {
		for (int i=0; i<this.Columns; i++) {
			for (int j=0; j<this.Rows; j++) {
				if (this.getLevelMapItemAtLocation (i, j) >= 390 && this.getLevelMapItemAtLocation (i, j) < 400) {
					if (this.GetBlockAtLocation (i, j) != null) {
						Puzzle puzzle = (Puzzle)this.GetBlockAtLocation (i, j);
						puzzle.Reveal();
					}
				}
				
			}
		}
	}


	/// <summary>
	/// Returns true if any lock code is still on the grid, any ghost is still on the board, or any
	/// torch is lit. Unlike most queries in this class, it reads Map directly, so teleporter codes
	/// do not take part.
	/// </summary>
	public bool MapContainsBlocks() {
		


		for (int i=0; i<this.Columns; i++) {
			for (int j=0; j<this.Rows; j++) {

				// lock 
				if (this.Map[i,j] > 9 && this.Map[i,j] < 80)
					return true;
				
				// pushable lock
				if (this.Map[i,j] > 110 && this.Map[i,j] < 120)
					return true;
			}
		}

		for (int i=0; i<this.Columns; i++) {
			for (int j=0; j<this.Rows; j++) {
				if (this.GhostMap[i,j] != null) {
					return true;
				}
			}
		}

		for (int i=0; i<torches.Count; i++) {
			if (torches[i].IsOn)
				return true;
		}

		
		return false;
	}

	/// <summary>
	/// Counts cells with odd codes from 80 to 89, that is 81, 83, 85, 87 and 89; even codes in that
	/// range are not counted.
	/// </summary>
	public int GetSwitchCount () {
		int count = 0;
		for (int i=0; i<this.Columns; i++) {
			for (int j=0; j<this.Rows; j++) {
				if (this.Map[i,j] >= 80 && this.Map[i,j] < 90 && this.Map[i,j] % 2 ==1) {
					count++;
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Returns the first torch whose Code matches, or null when no torch has that code.
	/// </summary>
	public Torch GetTorchByCode (int code) {
		for (int i=0; i<this.torches.Count; i++) {
			if (this.torches[i].Code == code)
				return this.torches[i];
		}
		return null;
	}
	/// <summary>
	/// Returns the larger of the two board dimensions, for example 9 for a board of 9 columns and 7
	/// rows.
	/// </summary>
	public int getGridLength() {
		if (this.Columns > this.Rows)
			return this.Columns;
		return this.Rows;
	}

	/// <summary>
	/// Collects every jewel on the board whose PowerUp is above 0 and returns one of them at
	/// random, or null when there are none. The buffer holds 100 entries, enough for a full
	/// 10-by-10 grid.
	/// </summary>
	public Jewel GetRandomPowerUpJewel () {
		Jewel[] jewels = new Jewel[100];
		int length = 0;
		for (int i=0; i<this.Columns; i++) {
			for (int j=0; j<this.Rows; j++) {
				Jewel jewel = this.GetJewel(i, j);
				if (jewel && jewel.PowerUp > 0) {
					jewels[length] = jewel;
					length++;
				}
			}
		}

		if (length > 0) {
			// The integer Random.Range excludes its upper bound, so every index from 0 to length-1
			// can be picked.
			return 	jewels[Random.Range(0, length)];
		}

		return null;
	}


	/// <summary>
	/// Picks a random plain jewel, one with no power-up that is neither a bomb nor a fruit, or
	/// returns null when none is left.
	/// </summary>
	public Jewel GetRandomNonePowerUpJewel () {
		Jewel[] jewels = new Jewel[100];
		int length = 0;
		for (int i=0; i<this.Columns; i++) {
			for (int j=0; j<this.Rows; j++) {
				Jewel jewel = this.GetJewel(i, j);
				if (jewel && jewel.PowerUp == 0 && !jewel.IsBomb && ! jewel.IsFruit) {
					jewels[length] = jewel;
					length++;
				}
			}
		}
		
		if (length > 0) {
			return 	jewels[Random.Range(0, length)];
		}
		
		return null;
	}

	/// <summary>
	/// Returns the tag of a random jewel that has no power-up and is not a fruit. Bombs are not
	/// excluded here, and "blue" is returned when no jewel qualifies.
	/// </summary>
	public string GetRandomJewelColor () {
		Jewel[] jewels = new Jewel[100];
		int length = 0;
		for (int i=0; i<this.Columns; i++) {
			for (int j=0; j<this.Rows; j++) {
				Jewel jewel = this.GetJewel(i, j);
				if (jewel && jewel.PowerUp == 0 && !jewel.IsFruit) {
					jewels[length] = jewel;
					length++;
				}
			}
		}
		
		if (length > 0) {
			return 	jewels[Random.Range(0, length)].tag;
		}
		
		return "blue";
	}


	/// <summary>
	/// Every jewel lookup in this class passes through here, so off-board coordinates are handed
	/// straight to PoolManager.current.
	/// </summary>
	public Jewel GetJewel(int column, int row) {
		return PoolManager.current.GetJewelAtCoordination(column, row);
	}


	/// <summary>
	/// A cell counts as empty only when it has no jewel, lies on the board, has a code from 1 to 19
	/// (or a negative code other than -2), or has a code in 100–109, 200–209 or 300–309. For
	/// example, code 0 returns false, code 5 returns true, and code 105 returns true.
	/// </summary>
	public bool IsCellEmpty(int column, int row) {

		Jewel jewel = this.GetJewel(column, row);
		
		// The jewel is checked before the bounds, so off-board coordinates still reach
		// PoolManager.current before they are rejected.
		if (jewel)
			return false;

		if (row < 0 || column < 0 || row >= this.Rows || column >= this.Columns)
			return false;

		// The first part matches code 0 or any code of 20 and up, and the second part then keeps
		// every such code except those in 100–109, 200–209 and 300–309. Only the codes kept by
		// both parts reject the cell.
		if ((this.Map[column, row] == 0 || this.Map[column, row] >= 20) && 
		    (this.Map[column, row] < 100 || 
		 (this.Map[column, row] >= 110 && this.Map[column, row] < 200) ||
		 (this.Map[column, row] >= 210 && this.Map[column, row] < 300) ||
		 (this.Map[column, row] >= 310))) {

			return false;

		}

		if (Map[column, row] == -2) {
			return false;
		}

		
		if (jewel == null) {
			return true;
		}

		
		return false;
	}

	/// <summary>
	/// A cell counts as locked when it lies off the board, holds a ghost, or has a code from 10 to
	/// 15. The code is read through getLevelMapItemAtLocation, so a teleporter on the cell supplies
	/// that code.
	/// </summary>
	public bool IsCellLocked(int column, int row) {
		



		if (column < 0 || column > this.Columns-1 || row < 0 || row > this.Rows)
			return true;
		if (this.GetGhostAtLocation (column, row))
			return true;

		// locked
		if (this.getLevelMapItemAtLocation(column, row) >= 10 && this.getLevelMapItemAtLocation(column, row) <= 15) {
			return true;
		}


		return false;
	}

	/// <summary>
	/// Returns 0 for off-board coordinates, the teleporter's Code when a teleporter stands on the
	/// cell, and the grid value otherwise. Because of this, range checks elsewhere treat off-board
	/// cells like code 0.
	/// </summary>
	public int getLevelMapItemAtLocation(int column, int row) {

		if (column < 0 || row < 0 || column > this.Columns-1 || row > this.Rows-1)
			return 0;

		Teleporter tp = this.GetTeleporterAtLocation (column, row);

		if (tp)
			return tp.Code;

		return this.Map[column, row];
	}

	/// <summary>
	/// Writes without a bounds check, so coordinates outside the 10-by-10 array throw.
	/// </summary>
	public void setLevelMapCodeAtLocation(int code, int column, int row) {
		this.Map[column, row] = code;
	}

	public void SetBlockLocation (Block block, int column, int row) {
		this.BlockMap [column, row] = block;
	}

	/// <summary>
	/// Returns null for off-board coordinates, so callers can probe neighbouring cells without
	/// checking bounds themselves.
	/// </summary>
	public Block GetBlockAtLocation (int column, int row) {

		if (column < 0 || row < 0 || column > this.Columns-1 || row > this.Rows-1)
			return null;


		return this.BlockMap[column, row];
	}

	public void SetGhostLocation (Ghost ghost, int column, int row) {
		this.GhostMap [column, row] = ghost;
	}

	public Ghost GetGhostAtLocation (int column, int row) {
		
		if (column < 0 || row < 0 || column > this.Columns-1 || row > this.Rows-1)
			return null;
		
		
		return this.GhostMap[column, row];
	}


	public void AddTeleporter (Teleporter teleporter) {
		this.teleporters.Add(teleporter);
	}

	/// <summary>
	/// Linear search through the list that returns the first teleporter registered at that cell, or
	/// null when there is none.
	/// </summary>
	public Teleporter GetTeleporterAtLocation (int column, int row) {

		for (int i=0; i<this.teleporters.Count; i++) {
			if (this.teleporters[i].Column == column && this.teleporters[i].Row == row) {
				return this.teleporters[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Returns false while any teleporter reports that it can still teleport, and true once none
	/// can, including when the level has no teleporters.
	/// </summary>
	public bool TeleportersLanded () {

		for (int i=0; i<this.teleporters.Count; i++) {
			if (this.teleporters[i].CanTeleport()) {
			    return false;
			}
		}
		return true;
	}

	public void AddTorch (Torch torch) {
		this.torches.Add(torch);
	}

	public void AddTorchSwitch(TorchSwitch torchSwitch) {
		this.torchSwitches.Add(torchSwitch);
	}

	/// <summary>
	/// Must run after every AddTeleporter, AddTorch and AddTorchSwitch call, because it only links
	/// what is already in the lists. When several candidates share a code, the last one found in
	/// the scan wins.
	/// </summary>
	public void InitLevel() {

		for (int i=0; i<this.teleporters.Count; i++) {
			for (int j=0; j<this.teleporters.Count; j++) {
				// teleporters with even code teleport to the one with the previous odd code
				if (this.teleporters[i].Code % 2 == 1 && this.teleporters[i].Code == this.teleporters[j].Code-1) {
					this.teleporters[j].target = this.teleporters[i];
				}
			}
		}

		for (int i=0; i<this.torchSwitches.Count; i++) {
			for (int j=0; j<this.torches.Count; j++) {
				// A switch coded 8 targets the torch coded 7, because the switch code must be
				// exactly one more than the torch code.
				if (this.torches[j].Code + 1== this.torchSwitches[i].Code) {
					this.torchSwitches[i].TargetTorch = this.torches[j];
				}
			}
		}
	}

	/// <summary>
	/// Walks down the column from the given row, in increasing row order. It returns true at the
	/// first cell whose code is 0, 20 or above, or locked and that has no teleporter; it returns
	/// false at the first cell that holds a jewel or has a teleporter whose target holds one; it
	/// returns true if it reaches the end of the column.
	/// </summary>
	public bool AllowSideMove(int column, int row) {
		if (column < 0 || column > this.Columns-1 || row < 0 || row > this.Rows)
			return false;


		for (int i=row; i<this.Rows; i++) {
			Teleporter tp = this.GetTeleporterAtLocation(column, i);
			// A teleporter cell never ends the scan with true, even when its code qualifies, so
			// the scan goes on to check the teleporter's target for a jewel.
			if (this.getLevelMapItemAtLocation(column, i) >= 20 || this.IsCellLocked(column, i) || this.getLevelMapItemAtLocation(column, i) == 0 ) {
				if (tp == null)
					return true;
			}

			bool tpTargetHasJewel = false;
			if (tp != null) {
				if (tp.target != null && tp.target.GetJewel() != null) {
					tpTargetHasJewel = true;
				}
			}

			if (this.GetJewel(column, i) || tpTargetHasJewel) {
				return false;
			}
		}
		return true;
	}


	/// <summary>
	/// Collects up to eight adjacent jewels in a fixed order: above, below, left, right, then the
	/// four diagonals when cross is true. Empty cells are skipped, so length can be anything from 0
	/// to 8.
	/// </summary>
	public Match getNeighbors(int column, int row, bool cross = true) {
		Match match = new Match();
		match.length = 0;
		match.jewels = new Jewel[10];
		Jewel jewel = this.GetJewel(column, row - 1);
		
		if (jewel) {
			match.jewels[match.length] = jewel;
			match.length++;	
		}
		
		
		jewel = this.GetJewel(column, row + 1);
		if (jewel) {
			match.jewels[match.length] = jewel;
			match.length++;	
		}
		
		jewel = this.GetJewel(column - 1, row);
		if (jewel) {
			match.jewels[match.length] = jewel;
			match.length++;	
		}
		
		jewel = this.GetJewel(column + 1, row);
		if (jewel) {
			match.jewels[match.length] = jewel;
			match.length++;	
		}

		if (cross)
		{
			jewel = this.GetJewel(column - 1, row - 1);
			
			if (jewel) {
				match.jewels[match.length] = jewel;
				match.length++;	
			}
			
			
			jewel = this.GetJewel(column + 1, row + 1);
			if (jewel) {
				match.jewels[match.length] = jewel;
				match.length++;	
			}
			
			jewel = this.GetJewel(column - 1, row + 1);
			if (jewel) {
				match.jewels[match.length] = jewel;
				match.length++;	
			}
			
			jewel = this.GetJewel(column + 1, row - 1);
			if (jewel) {
				match.jewels[match.length] = jewel;
				match.length++;	
			}

		}
		
		return match;
	}

	/// <summary>
	/// Builds the four orthogonal cells and, when cross is true, the four diagonal ones, keeps only
	/// the cells that lie on the board, and returns them in random order. For example, cell (0,0)
	/// with cross returns the three cells (1,0), (0,1) and (1,1) in shuffled order.
	/// </summary>
	public Cell[] GetNeighborCells(int column, int row,  bool cross) {
		Cell[] neighbors = new Cell[10];
		
		int totalNeighbors = 0;
		Cell neighbor;

		neighbor = new Cell();
		neighbor.Column = column - 1;
		neighbor.Row = row;
		neighbors[0] = neighbor;
		totalNeighbors++;


		neighbor = new Cell();
		neighbor.Column = column + 1;
		neighbor.Row = row;
		neighbors[1] = neighbor;
		totalNeighbors++;

		
		neighbor = new Cell();
		neighbor.Column = column;
		neighbor.Row = row + 1;
		neighbors[2] = neighbor;
		totalNeighbors++;
		

		neighbor = new Cell();
		neighbor.Column = column;
		neighbor.Row = row - 1;
		neighbors[3] = neighbor;
		totalNeighbors++;

		
		if (cross) {
			
			neighbor = new Cell();
			neighbor.Column = column - 1;
			neighbor.Row = row - 1;
			neighbors[4] = neighbor;
			totalNeighbors++;
			
			
			neighbor = new Cell();
			neighbor.Column = column - 1;
			neighbor.Row = row + 1;
			neighbors[5] = neighbor;
			totalNeighbors++;
			
			
			neighbor = new Cell();
			neighbor.Column = column + 1;
			neighbor.Row = row + 1;
			neighbors[6] = neighbor;
			totalNeighbors++;
			
			
			neighbor = new Cell();
			neighbor.Column = column + 1;
			neighbor.Row = row - 1;
			neighbors[7] = neighbor;
			totalNeighbors++;
			
		}
		
		// The first pass counts the on-board cells so the result array can be sized exactly; the
		// second pass copies those cells into it.
		int cnt = 0;
		for (int i=0; i<totalNeighbors; i++)
		{
			if (
				neighbors[i].Column >= 0 &&
				neighbors[i].Row >= 0 &&
				neighbors[i].Column < this.Columns &&
				neighbors[i].Row < this.Rows
				) {
				cnt++;
			}
		}
		
		
		Cell[] cellNeighbors = new Cell[cnt];
		cnt = 0;
		for (int i=0; i<totalNeighbors; i++)
		{
			if (
				neighbors[i].Column >= 0 &&
				neighbors[i].Row >= 0 &&
				neighbors[i].Column < this.Columns &&
				neighbors[i].Row < this.Rows
				) {
				cellNeighbors[cnt] = neighbors[i];
				cnt++;
			}
		}
		
		cellNeighbors = ShuffleNeighbors(cellNeighbors);
		return cellNeighbors;		
	}
	
	
	/// <summary>
	/// Each index i swaps with a random index from 0 to i, itself included, because the integer
	/// Random.Range excludes its upper bound i+1. A one-element array is returned unchanged.
	/// </summary>
	private static Cell[] ShuffleNeighbors(Cell[] neighbors) {
		// Walks from the last index down to 1 and swaps elements in place, so the same array is
		// returned permuted.
		for (int i = neighbors.Length - 1; i > 0; i--) {
			int randomIndex = UnityEngine.Random.Range(0, i + 1);
			
			Cell temp = neighbors[i];
			neighbors[i] = neighbors[randomIndex];
			neighbors[randomIndex] = temp;
		}
		return neighbors;
	}


	
	/// <summary>
	/// Scans the board row by row and, within each row, column by column. An unlocked, matchable
	/// jewel whose color is "orb" is paired with its first unlocked, matchable neighbour, checked
	/// right, left, below, then above. Otherwise the first swap that getPossibleMoves finds is
	/// returned, and an empty Match (length 0) means no move was found.
	/// </summary>
	public Match GetHint() {
		
		Match matches = new Match();
		matches.jewels = new Jewel[10];
		matches.length = 0;
		
		for (int i=0; i<this.Rows; i++) {
			for (int j=0; j<this.Columns; j++) {
				Jewel jewel = this.GetJewel(j, i);
				
				if (jewel) {
					if (
						jewel.color == "orb"
						&& jewel.IsMatchable()
						&& !jewel.IsLocked()
						) {
						
						
						// super fruit is always a good match with a jewel
						matches.jewels[matches.length] = jewel;
						matches.length++;
						
						if (GetJewel(j + 1, i) && !GetJewel(j + 1, i).IsLocked() && GetJewel(j + 1, i).IsMatchable()) {
							matches.jewels[matches.length] = GetJewel(j + 1, i);
							matches.length++;
							return matches;
						}
						
						if (GetJewel(j - 1, i) && !GetJewel(j - 1, i).IsLocked() && GetJewel(j - 1, i).IsMatchable()) {
							matches.jewels[matches.length] = GetJewel(j - 1, i);
							matches.length++;
							return matches;
						}
						
						
						if (GetJewel(j, i + 1) && !GetJewel(j, i + 1).IsLocked() && GetJewel(j, i + 1).IsMatchable()) {
							matches.jewels[matches.length] = GetJewel(j, i + 1);
							matches.length++;
							return matches;
						}
						

						if (GetJewel(j, i - 1) && !GetJewel(j, i - 1).IsLocked()  && GetJewel(j, i - 1).IsMatchable()) {
							matches.jewels[matches.length] = GetJewel(j, i - 1);
							matches.length++;
							return matches;	
						}

					}	
					
					// This replaces the one-jewel match left over from an orb that had no usable
					// neighbour, so that partial match is never returned.
					matches = getPossibleMoves(jewel);
					if (matches.length > 0) {
						
						return matches;
					}
				}
			}
		}


		return matches;
	}
	




	/// <summary>
	/// Checks one candidate swap. jewels[0] is the jewel that moves and jewels[1] is the one it
	/// swaps with; the move counts when jewels 2 and 3 share jewels[0]'s color, since moving
	/// jewels[0] into jewels[1]'s cell lines up three of that color.
	/// </summary>
	private bool checkPossibleMove (Match chain) {
		if (chain.length < 4)
			return false;

		for (int c=0; c<chain.length; c++) {
			// Off-board or empty cells come back as null here, so any pattern that reaches past
			// the board edge is rejected.
			if (!chain.jewels[c])
				return false;
			if (chain.jewels[c].IsDestroyed)
				return false;
		}
		// Only the two jewels being swapped must be unlocked; jewels 2 and 3 stay where they are
		// and may be locked.
		if (chain.jewels[0].IsLocked() || chain.jewels[1].IsLocked())
			return false;

		if (chain.jewels[0].color != chain.jewels[2].color ||
			chain.jewels[0].color != chain.jewels[3].color) 
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns a swap for the given jewel, or a Match of length 0. Two adjacent power-up jewels
	/// (PowerUp 1 or 2) are returned as a pair of length 2 first; otherwise sixteen four-cell
	/// patterns are tried with checkPossibleMove, four for each direction the jewel can move, and
	/// the first that passes is returned.
	/// </summary>
	public Match getPossibleMoves(Jewel jewel) {
		Match match = new Match();
		match.jewels = new Jewel[10];
		match.length = 0;

		// A jewel that is locked, destroyed, no longer in the pool at its recorded cell, or not
		// matchable can have no move.
		if (jewel.IsLocked() || jewel.IsDestroyed || !this.GetJewel(jewel.column, jewel.row) || !jewel.IsMatchable()) {
			return match;
		}



		// two cross
		if (jewel.PowerUp == 2 && !jewel.IsLocked()) {
			// PowerUp 2 prefers a neighbour that also has PowerUp 2 and falls back to one with
			// PowerUp 1; the PowerUp 1 branch below checks the same two kinds in the opposite
			// order.
			Match neighbors = this.getNeighbors(jewel.column, jewel.row, false);
			for (int i=0; i<neighbors.length; i++) {
				if (neighbors.jewels[i].PowerUp == 2 && ! neighbors.jewels[i].IsLocked()) {
					match.jewels[0] = jewel;
					match.jewels[1] = neighbors.jewels[i];
					match.length = 2;
					return match;
				}
			}
			for (int i=0; i<neighbors.length; i++) {
				if (neighbors.jewels[i].PowerUp == 1 && ! neighbors.jewels[i].IsLocked()) {
					match.jewels[0] = jewel;
					match.jewels[1] = neighbors.jewels[i];
					match.length = 2;
					return match;
				}
			}
		}



		

		// super fruit
		if (jewel.PowerUp == 1 && !jewel.IsLocked()) {
			Match neighbors = this.getNeighbors(jewel.column, jewel.row, false);
			for (int i=0; i<neighbors.length; i++) {
				if (neighbors.jewels[i].PowerUp == 1 && ! neighbors.jewels[i].IsLocked()) {
					match.jewels[0] = jewel;
					match.jewels[1] = neighbors.jewels[i];
					match.length = 2;
					return match;
				}
			}
			for (int i=0; i<neighbors.length; i++) {
				if (neighbors.jewels[i].PowerUp == 2 && ! neighbors.jewels[i].IsLocked()) {
					match.jewels[0] = jewel;
					match.jewels[1] = neighbors.jewels[i];
					match.length = 2;
					return match;
				}
			}

		}
		// r r r r
		match.length = 4;
		match.jewels[0] = this.GetJewel(jewel.column, jewel.row);
		match.jewels[1] = this.GetJewel(jewel.column + 1, jewel.row);
		match.jewels[2] = this.GetJewel(jewel.column + 2, jewel.row);
		match.jewels[3] = this.GetJewel(jewel.column + 3, jewel.row);
		
		if (this.checkPossibleMove(match))
			return match;
		
		match.jewels[0] = this.GetJewel(jewel.column, jewel.row);
		match.jewels[1] = this.GetJewel(jewel.column + 1, jewel.row);
		match.jewels[2] = this.GetJewel(jewel.column + 1, jewel.row - 1);
		match.jewels[3] = this.GetJewel(jewel.column + 1, jewel.row - 2);
		
		if (this.checkPossibleMove(match))
			return match;
		
		//   r
		// r r
		//   r
		match.jewels[0] = this.GetJewel(jewel.column, jewel.row);
		match.jewels[1] = this.GetJewel(jewel.column + 1, jewel.row);
		match.jewels[2] = this.GetJewel(jewel.column + 1, jewel.row + 1);
		match.jewels[3] = this.GetJewel(jewel.column + 1, jewel.row - 1);
		
		if (this.checkPossibleMove(match))
			return match;
		
		match.jewels[0] = this.GetJewel(jewel.column, jewel.row);
		match.jewels[1] = this.GetJewel(jewel.column + 1, jewel.row);
		match.jewels[2] = this.GetJewel(jewel.column + 1, jewel.row + 1);
		match.jewels[3] = this.GetJewel(jewel.column + 1, jewel.row + 2);
		
		if (this.checkPossibleMove(match))
			return match;
		
		// r r r r
		match.jewels[0] = this.GetJewel(jewel.column, jewel.row);
		match.jewels[1] = this.GetJewel(jewel.column - 1, jewel.row);
		match.jewels[2] = this.GetJewel(jewel.column - 2, jewel.row);
		match.jewels[3] = this.GetJewel(jewel.column - 3, jewel.row);
		
		if (this.checkPossibleMove(match))
			return match;
		
		match.jewels[0] = this.GetJewel(jewel.column, jewel.row);
		match.jewels[1] = this.GetJewel(jewel.column - 1, jewel.row);
		match.jewels[2] = this.GetJewel(jewel.column - 1, jewel.row - 1);
		match.jewels[3] = this.GetJewel(jewel.column - 1, jewel.row - 2);
		
		if (this.checkPossibleMove(match))
			return match;
		
		match.jewels[0] = this.GetJewel(jewel.column, jewel.row);
		match.jewels[1] = this.GetJewel(jewel.column - 1, jewel.row);
		match.jewels[2] = this.GetJewel(jewel.column - 1, jewel.row + 1);
		match.jewels[3] = this.GetJewel(jewel.column - 1, jewel.row - 1);
		
		if (this.checkPossibleMove(match))
			return match;
		
		match.jewels[0] = this.GetJewel(jewel.column, jewel.row);
		match.jewels[1] = this.GetJewel(jewel.column - 1, jewel.row);
		match.jewels[2] = this.GetJewel(jewel.column - 1, jewel.row + 1);
		match.jewels[3] = this.GetJewel(jewel.column - 1, jewel.row + 2);
		
		if (this.checkPossibleMove(match))
			return match;
		
		// r
		// r
		// r
		// r
		match.jewels[0] = this.GetJewel(jewel.column, jewel.row);
		match.jewels[1] = this.GetJewel(jewel.column, jewel.row - 1);
		match.jewels[2] = this.GetJewel(jewel.column, jewel.row - 2);
		match.jewels[3] = this.GetJewel(jewel.column, jewel.row - 3);
		
		if (this.checkPossibleMove(match))
			return match;
		
		match.jewels[0] = this.GetJewel(jewel.column, jewel.row);
		match.jewels[1] = this.GetJewel(jewel.column, jewel.row - 1);
		match.jewels[2] = this.GetJewel(jewel.column + 1, jewel.row - 1);
		match.jewels[3] = this.GetJewel(jewel.column + 2, jewel.row - 1);
		
		if (this.checkPossibleMove(match))
			return match;
		
		match.jewels[0] = this.GetJewel(jewel.column, jewel.row);
		match.jewels[1] = this.GetJewel(jewel.column, jewel.row - 1);
		match.jewels[2] = this.GetJewel(jewel.column - 1, jewel.row - 1);
		match.jewels[3] = this.GetJewel(jewel.column + 1, jewel.row - 1);
		
		if (this.checkPossibleMove(match))
			return match;
		
		match.jewels[0] = this.GetJewel(jewel.column, jewel.row);
		match.jewels[1] = this.GetJewel(jewel.column, jewel.row - 1);
		match.jewels[2] = this.GetJewel(jewel.column - 1, jewel.row - 1);
		match.jewels[3] = this.GetJewel(jewel.column - 2, jewel.row - 1);
		
		if (this.checkPossibleMove(match))
			return match;
		
		
		
		
		
		
		// r
		// r
		// r
		// r
		match.jewels[0] = this.GetJewel(jewel.column, jewel.row);
		match.jewels[1] = this.GetJewel(jewel.column, jewel.row + 1);
		match.jewels[2] = this.GetJewel(jewel.column, jewel.row + 2);
		match.jewels[3] = this.GetJewel(jewel.column, jewel.row + 3);
		
		if (this.checkPossibleMove(match))
			return match;
		
		match.jewels[0] = this.GetJewel(jewel.column, jewel.row);
		match.jewels[1] = this.GetJewel(jewel.column, jewel.row + 1);
		match.jewels[2] = this.GetJewel(jewel.column + 1, jewel.row + 1);
		match.jewels[3] = this.GetJewel(jewel.column + 2, jewel.row + 1);
		
		if (this.checkPossibleMove(match))
			return match;
		
		match.jewels[0] = this.GetJewel(jewel.column, jewel.row);
		match.jewels[1] = this.GetJewel(jewel.column, jewel.row + 1);
		match.jewels[2] = this.GetJewel(jewel.column - 1, jewel.row + 1);
		match.jewels[3] = this.GetJewel(jewel.column + 1, jewel.row + 1);
		
		if (this.checkPossibleMove(match))
			return match;
		
		match.jewels[0] = this.GetJewel(jewel.column, jewel.row);
		match.jewels[1] = this.GetJewel(jewel.column, jewel.row + 1);
		match.jewels[2] = this.GetJewel(jewel.column - 1, jewel.row + 1);
		match.jewels[3] = this.GetJewel(jewel.column - 2, jewel.row + 1);
		
		if (this.checkPossibleMove(match))
			return match;
		
		
		match.length = 0;
		return match;
	}
	
	/// <summary>
	/// Finds every straight run of three or more same-colored jewels, first along each row and then
	/// down each column. Empty cells, orbs, fruit and destroyed jewels break a run, and a jewel
	/// where a horizontal and a vertical run cross appears in both.
	/// </summary>
	private MatchList FindAllMatches() {
		
		MatchList matches = new MatchList();
		matches.matches = new Match[100];
		matches.length = 0;
		
		
		// horizontal match
		for (int i = this.Rows-1; i >= 0; i--) {
			
			string startColor = string.Empty;
			
			Match match = new Match();
			match.jewels = new Jewel[20];
			match.length = 0;
			
			for (int j = this.Columns-1; j >= 0; j--) {
				
				bool isMatchable = false;
				
				
				Jewel jewel = PoolManager.current.GetJewelAtCoordination(j, i);
				
				if (jewel != null && jewel.color != "orb" && !jewel.IsDestroyed
				    && !jewel.IsFruit
				    )  {
					
					isMatchable = true;
				}
				
				if (isMatchable) {
					
					if (startColor == string.Empty) {
						startColor = jewel.color;
					}
					
					
					
					// A color change closes the current run, keeps it if it has three or more
					// jewels, and starts a new run with this jewel.
					if (jewel.color == startColor) {
						match.jewels[match.length] = jewel;
						match.length++;
					} else {
						
						
						if (match.length >= 3) {
							
							matches.matches[matches.length] = match;
							matches.length++;
						}
						match = new Match();
						match.jewels = new Jewel[20];
						match.length = 0;
						
						startColor = jewel.color;
						match.jewels[match.length] = jewel;
						match.length++;
					}
					
					
					
				} else {
					
					if (match.length >= 3) {
						matches.matches[matches.length] = match;
						matches.length++;
						
					}
					
					startColor = string.Empty;
					match = new Match();
					match.jewels = new Jewel[20];
					match.length = 0;
					
				}
				
				
				
				
			}
			
			
			// A run that reaches the edge of the board is only closed here, after the inner loop
			// ends.
			if (match.length >= 3) {
				matches.matches[matches.length] = match;
				matches.length++;
				
			}
			
		}
		
		// vertical match
		for (int j = 0; j < this.Columns; j++) {
			
			string startColor = string.Empty;
			
			Match match = new Match();
			match.jewels = new Jewel[20];
			match.length = 0;
			
			for (int i = 0; i < this.Rows; i++) {
				
				
				bool isMatchable = false;
				Jewel jewel = PoolManager.current.GetJewelAtCoordination(j, i);
				
				if (jewel != null && jewel.color != "orb" && ! jewel.IsDestroyed
				    && !jewel.IsFruit
				    )  {
					
					isMatchable = true;
				}
				
				
				
				if (isMatchable) {
					
					if (startColor == string.Empty) {
						startColor = jewel.color;
					}
					
					if (jewel.color == startColor) {
						match.jewels[match.length] = jewel;
						match.length++;
					} else {
						
						
						if (match.length >= 3) {
							matches.matches[matches.length] = match;
							
							matches.length++;
						}
						match = new Match();
						match.jewels = new Jewel[20];
						match.length = 0;
						
						startColor = jewel.color;
						match.jewels[match.length] = jewel;
						match.length++;
					}
					
					
				} else {
					
					if (match.length >= 3) {
						matches.matches[matches.length] = match;
						matches.length++;
						
					}
					
					startColor = string.Empty;
					match = new Match();
					match.jewels = new Jewel[20];
					match.length = 0;
					
				}
				
				
				
			}
			
			
			if (match.length >= 3) {
				matches.matches[matches.length] = match;
				matches.length++;
				
			}
			
		}
		
		return matches;
	}

	/// <summary>
	/// Returns the longest run on the board, possibly extended by crossing runs, and marks which
	/// jewel becomes a power-up and of what kind. startId and targetId name the two swapped jewels,
	/// so the power-up can be placed where the player moved; leaving them empty picks a position at
	/// random. A Match with length 0 means there are no runs.
	/// </summary>
	public Match FindBestMatch(string startId = "", string targetId = "") {

		MatchList matches = FindAllMatches();
		
		Match bestMatch = new Match();
		bestMatch.length = 0;
		if (matches.length == 0)
			return bestMatch;
		
		
		// The bubble sort orders runs from longest to shortest and swaps only on a strict length
		// difference, so among equal-length runs the horizontal ones found first stay ahead.
		for (int i=0; i<matches.length; i++) {
			for (int j=0; j<matches.length - 1; j++) {
				if (matches.matches[j].length < matches.matches[j+1].length) {
					Match tempMatch = matches.matches[j];
					matches.matches[j] = matches.matches[j+1];
					matches.matches[j+1] = tempMatch;
				}
			}
		}
		
		
		bestMatch = matches.matches[0];
		bestMatch.powerUpId = string.Empty;
		bestMatch.powerUp = 0;
		// Runs of five or more skip cross merging and always get powerUp 3 on jewels[2], the
		// middle of a five-long run.
		if (bestMatch.length < 5) {
			for (int i=1; i<matches.length; i++) {
				
				for (int j=0; j<matches.matches[i].length; j++) {
					
					// The inner loop breaks after one pass, so each other non-empty run is offered
					// to AddCrossMatch exactly once. For example, a horizontal and a vertical run
					// of three that share a corner merge into five jewels with powerUp 2.
					bestMatch = AddCrossMatch(bestMatch, matches.matches[i]);
					break;
					
				}
				
				
			}
			
			
			// power up after all matches are checked
			if (bestMatch.length == 4 && bestMatch.powerUp == 0) {
				if (startId != string.Empty) {
					for (int i=0; i<bestMatch.length; i++) {
						if (bestMatch.jewels[i].id == startId || bestMatch.jewels[i].id == targetId) {
							bestMatch.powerUpId = bestMatch.jewels[i].id;
							break;
						}
					}
				} else {
					// Random.Range with integers excludes 3, so the power-up lands on index 1 or
					// 2.
					bestMatch.powerUpId = bestMatch.jewels[Random.Range(1,3)].id;
				}
				bestMatch.powerUp = 1;
				
			}
		} 
		
		else {
			bestMatch.powerUp = 3;
			bestMatch.powerUpId = bestMatch.jewels[2].id;
		}
		
		return bestMatch;
	}
	
	/// <summary>
	/// When the two runs share a jewel, powerUp becomes 2 on that shared jewel and the crossing
	/// run's other jewels are appended, so the shared jewel is not listed twice. Runs that share no
	/// jewel leave bestMatch unchanged.
	/// </summary>
	private Match AddCrossMatch(Match bestMatch, Match crossMatch) {
		string powerUpId = this.GetCrossMatchId(bestMatch, crossMatch);
		
		if (powerUpId != string.Empty) {
			
			bestMatch.powerUp = 2;
			bestMatch.powerUpId = powerUpId;
			for (int i=0; i<crossMatch.length; i++) {
				
				if (crossMatch.jewels[i].id != powerUpId) {
					bestMatch.jewels[bestMatch.length] = crossMatch.jewels[i];
					bestMatch.length++;
				}
			}
		}
		
		return bestMatch;
	}
	
	
	/// <summary>
	/// Compares jewels by id and returns the first shared id in match1's order, or an empty string
	/// when the two matches share no jewel.
	/// </summary>
	private string GetCrossMatchId (Match match1, Match match2) {
		
		for (int i=0; i<match1.length; i++) {
			for (int j=0; j<match2.length; j++) {
				if (match1.jewels[i].id == match2.jewels[j].id) {
					return match1.jewels[i].id;
				}
			}
		}
		
		return string.Empty;
	}

}
