/*
 * Builds each Level from three string tables. The stretch whose first level is the highest not
 * above the requested level supplies the codes for A, B and C cells and the feature letters; a
 * written-out board carrying the level's number supplies the layout and property overrides,
 * otherwise a shared shape is chosen by the level number. GetLevel parses the rows into a 10 by 10
 * code map with row 0 at the bottom, derives moves, time, goals and star scores from the level
 * number, stretch letters and board properties, and passes them all to a new Level.
 */
using System;

public partial class LevelFactory
{
	// Boards written out in full: "number props|rows". Rows run from the top of the board down, cells are
	// split by spaces: . jewel, - no cell, o cell that starts empty, x gap, b g r p y w fixed colour,
	// A B C the blockers of the level's stretch, any number a map code (GameManager.Spawn).
	// Props: m moves, s seconds, t target score, j jewel types, h tutorial, d bomb drop interval,
	// n bananas, w switch lock, p puzzle group as type.lock (one per group, in order).
	static readonly string[] Boards = {
		"1 m20 t600 h|p p y r y r y/p r r p b g p/b b y p y r r/r p r y p r r/r p g b y b y/p b y g b p y/g b p b b r b",
		"3 m20 t800 h|b g p p g b r y/g p b y p g g r/y r p p y y b y/r b y g p y g p/p y p b g r p b/y p p r y g g p/g r y p r b b p/b r y r b y y b",
		"7 m22 t1000 h|b p b p p b g y/g y y p p r p g/b p b y y g g p/r p y r y y p p/g y y p r y r g/r r b p y r y p/y y b r b g b b/g p r p y g b p/y p g y y p y b",
		"8 m22 t1000 h|p r y g p r y p/b g r r b b r y/g b p b b p y r/y r y p r g p r/b b g b g p y p/g g b g p b y g/r y b b r y p b/y b y b y p g y",
		"9 m22 h|g r g g r b y p g/p g p y g p p g g/g 10 p y r p y 10 r/g r b r g y b r b/b g b b g p p y p/g p g p r r g r y/r y r 10 b 10 g y b/p 10 y r g g p 10 r/y b b p y b p r p",
		"11 m24 t1200 h|p y y p y b p g g/b p p b y g y p r/y p g b b r p b b/y b p g g r b b r/b y p y p g y p r/b g r y b y y b p/p r b p r r g b y/y p r p g b b y b/y b g b r g r b y",
		"12 m24 t1200 h|p y g r p r y p/b r b y b b r y/g g b g b p y r/y b y r r g p r/b r r b g p y p/g g p b p b y g/r y y p b y p b/y b g b b p g y",
		"13 m20 n3 h|b r g b y g r/p g p b g p p/p b p r b r g/r g b g g b b/p 8 b g p r p/g r g r y b b/r p g g r g p/g r y r b y g",
		"15 m22 t1200 h|g r p b g y b/r y y g r p b/p p g p y b r/b y p y g g y/y r b g r r p/y b p p r p y/r p p b p p g",
		"16 m22 t1200 h|g g y r p y p/y b p y b p y/p r r b y y g/b r g y y r p/y g g b r b b/r b b r p g p/p p b g y r r",
		"20 m24 h|g p p y b g y y/b b y r p b b r/20 r p p g b r 20/g b r y y g g p/r p 20 20 20 b y y/p y g r g r p r/g r b g p r r y/p y r y b g g b",
		"23 m24 t1400 j6 h|y g p g r g w w/b y y w r y b y/g r w r b g w y/g w y g y b p g/w w y p y y r y/b g w y b g p w/r b b p r p g b/w g p y y r y g",
		"171 m26 j6 h|y r g y y b w g w/y g y y p g b w p/w r g w p r w 56 y/r 56 w g b b g y r/g g y r y y w g b/y w b b w g w w g/b y g b 56 w b 2 2/w g b y 3 b r r w/w r g w 3 p g g r",
		"14 m24 n3|. . . . . . . ./. . . . . . . ./. 9 . . . . 9 ./. . . . . . . ./. . 10 . . 10 . ./. . . . . . . ./. . . 11 11 . . ./. . . . . . . .",
		"19 m24|. . . . . . . . ./. . . . . . . . ./. . 2 . . . 3 . ./. . . . . . . . ./. . . . 4 . . . ./. . . 12 . 13 . . ./. . . . . . . . ./. . . . 14 . . . ./. . . . . . . . .",
		"40 m26 p2.0|. . . . . . . . ./. . . . . . . . ./. . . . . . . . ./. . . 90 91 92 . . ./. A . 93 94 95 . A ./. . . 96 97 98 . . ./. . . . . . . . ./. . . . . . . . ./. . . . . . . . .",
		"44 m28 p1.1|. . . . . . . . ./. . . . . . . . ./. . 90 91 92 . . . ./. . 93 94 95 . . . ./. . 96 97 98 . . . ./. . . . . . . . ./. . . . . B . . ./. . . . . . . . ./. . . . . . . . .",
		"48 m30 p9.2|. . . . . . . . ./. . . . . . . . ./. . . 90 91 92 . . ./. . . 93 94 95 . . ./. . . 96 97 98 . . ./. C . . . . . C ./. . . . . . . . ./. . . . . . . . ./- - . . . . . - -",
		"50 m26|. . . . . . . . ./. . . . . . . . ./. . . . . . . . ./. 53 53 . . . 53 53 ./. 52 53 . . . 52 53 ./. . . . . . . . ./. . . . A . . . ./. . . . . . . . ./. . . . . . . . .",
		"54 m28|. . . . . . . . ./. . . . . . . . ./. 55 55 . . . 53 53 ./. 54 55 . . . 52 53 ./. . . . . . . . ./. . . 55 55 . . . ./. . . 54 55 . . . ./. . . . . . . . ./. . . . . . . . .",
		"62 m26|. . . . . . . . ./. . . . . . . . ./. . . . . . . . ./. . 101 . 103 . 105 . ./A . - . - . - . A/. . 102 . 104 . 106 . ./. . . . . . . . ./. B . . . . . B ./. . . . . . . . .",
		"68 m28|. . . . . . . ./. . . . . . . ./. 201 . . . . 301 ./. - . . . . - ./. 302 . . . . 202 ./. . A . . A . ./. . . . . . . ./. . . B B . . ./. . . . . . . .",
		"72 m28|. . . . . . . . ./. 80 . . . . . 82 ./. . . . . . . . ./. . . A . A . . ./. . . . . . . . ./. . . A . A . . ./. . . . . . . . ./. 83 . . . . . 81 ./. . . . . . . . .",
		"76 m30 w1|. . . . . . . . ./. 80 . . 82 . . 84 ./. . . . . . . . ./. . . . . . . . ./. . B . . . B . ./. . . . . . . . ./. . . . . . . . ./. 85 . . 81 . . 83 ./. . . . . . . . .",
		"84 m30 p3.0 p4.1|. . . . . . . . ./. . . . . . . . ./. 90 91 . . 190 191 . ./. 92 93 . . 192 193 . ./. . . . . . . . ./. . . A A . . . ./. . . . . . . . ./. . . . . . . . ./. . . . . . . . .",
		"88 m32 p5.0 p6.0 p7.1|. . . . . . . . ./. 90 91 . . . 190 191 ./. 92 93 . . . 192 193 ./. . . . . . . . ./. . . . . . . . ./. . . 290 291 . . . ./. . . 292 293 . . . ./. . . . . . . . ./. . . . . . . . .",
		"93 m30|. . . . . . . . ./. 86 . . . . . 88 ./. . . . . . . . ./. . . C . C . . ./. . . . . . . . ./. . . C . C . . ./. . . . . . . . ./. 89 . . . . . 87 ./. . . . . . . . .",
		"104 m30|. . . . . . . . ./. . . . . . . . ./55 55 . . . . . 55 55/54 55 . . . . . 54 55/. . . . A . . . ./. . . A . A . . ./. . . . . . . . ./. . . 53 53 . . . ./. . . 52 53 . . . .",
		"158 m34 p9.0 p13.1 p14.1 p1.2|. . . . . . . . ./. 90 91 . . . 190 191 ./. 92 93 . . . 192 193 ./. . . . . . . . ./. . . . . . . . ./. 290 291 . . . 390 391 ./. 292 293 . . . 392 393 ./. . . . . . . . ./. . . . . . . . .",
		"163 m30|. . . . . . . . ./. . . . . . . . ./. . 103 . . . 105 . ./A . - . . . - . A/. . 104 . . . 106 . ./. . . . . . . . ./. . . B . B . . ./. . . . . . . . ./. . . . . . . . .",
		"175 m32 w2|. . . . . . . . ./. 80 . . . . . 86 ./. . . . . . . . ./. . . A . A . . ./. . . . . . . . ./. . . . . . . . ./. . . . . . . . ./. 87 . . . . . 81 ./. . . . . . . . .",
		"260 m32|. . . . . . . . ./. . . . . . . . ./. 55 55 . . . 55 55 ./. 54 55 . . . 54 55 ./. . . . . . . . ./. . . A . A . . ./. . . . . . . . ./. . . . . . . . ./. . . . . . . . .",
		"290 m32|. . . . . . . ./. . . . . . . ./. 201 . . . . 203 ./A - . B . B - A/. 202 . . . . 204 ./. . . . . . . . ./. . . C . C . . ./. . . . . . . . .",
	};

	// Stretches of the map, in order: first level, the codes of A B C cells, and what the stretch adds:
	// t timed levels, d bomb drops, n bananas, f fire that spreads to a loss.
	static readonly string[] Stretches = {
		"1 1 1 1", "9 10 1 1", "12 10 11 1", "13 10 11 1 n", "20 20 10 21", "24 22 11 20 n",
		"27 40 41 25 t", "31 42 43 -23 t", "34 26 27 25 tn", "38 5 20 11 d", "43 6 7 22 d",
		"49 44 45 42", "53 46 47 48 t", "57 30 31 11 tf", "62 32 30 43 f", "66 21 22 43", "70 46 47 48",
		"80 26 27 -23 n", "91 33 34 35 f", "96 44 46 12 t", "108 45 48 13 td",
		"121 56 57 58 t", "129 59 62 65 d", "136 60 63 66 td", "143 61 64 67 d",
		"151 49 50 51 f", "160 14 6 7 d", "178 68 69 13 t", "195 79 70 71", "205 111 112 113 t",
		"211 72 15 10", "221 73 15 14 t", "231 74 7 6 t", "241 74 72 68 d",
		"251 75 76 77", "258 78 75 67", "264 33 49 32 f", "266 68 79 61 t", "273 111 64 74 d",
		"285 72 69 35 t", "299 112 76 113 d",
	};

	// Boards for levels without one of their own; level n takes Shapes[n * 3 % Shapes.Length].
	static readonly string[] Shapes = {
		". . . . . . . . ./. . . . . . . . ./. . . . . . . . ./. . A . . . A . ./. . . B . B . . ./. . . . C . . . ./. . . B . B . . ./. . A . . . A . ./. . . . . . . . .",
		"- . . . . . . -/. . . . . . . ./. . . . . . . ./. A . . . . A ./. B B . . B B ./. . . C C . . ./. . . . . . . ./A . . . . . . A/- . . . . . . -",
		". . . . . . . . ./. . . . . . . . ./. . . . . . . . ./A A . x x x . A A/. . . . . . . . ./B . . C . C . . B/. . . . . . . . ./. . . . . . . . .",
		". . . . . . ./. . . . . . ./. . . . . . ./. A . . . A ./. . B B B . ./. . . . . . ./. C . . . C ./o o o o o o o/o o o o o o o",
		"- - . . . . . - -/- . . . . . . . -/. . A . . . A . ./. . . . B . . . ./. . C . . . C . ./. . . . B . . . ./. . A . . . A . ./- . . . . . . . -/- - . . . . . - -",
		". . . . . . . ./. . . . . . . ./A . . . . . . A/A A . . . . A A/B B B . . B B B/. . . . . . . ./. . . C C . . ./. . . C C . . .",
		". . . . . . . . ./. . . . . . . . ./. . . . . . . . ./. A . . . . . A ./. B . . . . . B ./. C A . . . A C ./. . . . . . . . ./. . . . - . . . ./. . . - - - . . .",
		". . . . . . . . . ./. . . . . . . . . ./. A . . . . . . A ./. . B . . . . B . ./. . . C . . C . . ./. . . . . . . . . ./. . . . . . . . . ./. . . . . . . . . .",
	};

	/// <summary>
	/// A new Level with a new map every call: Level keeps the array and edits it during play.
	/// </summary>
	public static Level GetLevel(int level)
	{
		// Every stretch is scanned and the last one starting at or below the level wins, which
		// relies on the ascending order: level 41 takes "38 5 20 11 d", so A is 5, B 20, C 11 and
		// the flags "d".
		string[] stretch = null;
		foreach (string s in Stretches) {
			string[] f = s.Split(' ');
			if (int.Parse(f[0]) <= level) stretch = f;
		}
		// The fifth field is optional; without it the flags are empty and every Contains test
		// below fails.
		string flags = stretch.Length > 4 ? stretch[4] : "";
		string[] props = new string[0];
		// Level 41 gives 123 % 8 = 3, the fourth shape; a matching board below replaces it.
		string rows = Shapes[level * 3 % Shapes.Length];
		// A board's head is the text before '|' and its first word the level number; props keeps
		// that number too, and it matches no case in the switch below.
		foreach (string b in Boards) {
			int bar = b.IndexOf('|');
			string[] head = b.Substring(0, bar).Split(' ');
			if (int.Parse(head[0]) == level) {
				props = head;
				rows = b.Substring(bar + 1);
			}
		}

		string[] lines = rows.Split('/');
		int rowCount = lines.Length;
		// The column count comes from the first row only; each later row is read for exactly that
		// many cells.
		int columns = lines[0].Split(' ').Length;
		// The map is 10 by 10 whatever the board's size; cells outside the board keep 0, the code
		// "-" also gives.
		int[,] map = new int[10, 10];
		bool blocks = false;
		int bananasOnBoard = 0;
		for (int r = 0; r < rowCount; r++) {
			string[] cells = lines[r].Split(' ');
			for (int c = 0; c < columns; c++) {
				int code = MapCode(cells[c], stretch);
				// Text rows run top down, so in a 9-row board the first text row becomes row 8 and
				// the last row 0.
				map[c, rowCount - 1 - r] = code;
				// Codes 10 to 89 and 111 to 119 set blocks, which later halves a computed target;
				// codes 8 and 9 are counted toward the banana total.
				if ((code >= 10 && code < 90) || (code > 110 && code < 120)) blocks = true;
				if (code == 8 || code == 9) bananasOnBoard++;
			}
		}

		// Level 41 gets 16 + 1 * 3 = 19 moves; level 157 gets 16 + 2 * 3 + 4 = 26.
		int moves = 16 + level % 5 * 3 + (level > 150 ? 4 : 0);
		int seconds = 0;
		// Only one level in seven of a timed stretch runs on a clock, replacing the move limit:
		// level 31 gets 60 + 3 * 15 = 105 seconds.
		if (flags.Contains("t") && level % 7 == 3) {
			seconds = 60 + level % 4 * 15;
			moves = 0;
		}
		// A sixth jewel type comes from level 36 on, at every level divisible by 6; a 'j' property
		// overrides it.
		int types = level > 30 && level % 6 == 0 ? 6 : 5;
		int target = -1;
		bool hint = false;
		// Bomb drops in 'd' stretches fall on odd levels only, bananas in 'n' stretches on
		// multiples of 3.
		int bombDrop = flags.Contains("d") && level % 2 == 1 ? 25 : 0;
		int bananas = flags.Contains("n") && level % 3 == 0 ? 3 : 0;
		int switchLock = 0;
		int[] puzzleType = { -1, -1, -1, -1 };
		int[] puzzleLock = new int[4];
		int groups = 0;
		foreach (string p in props) {
			// A letter alone, as "h", gives value 0; puzzle entries are parsed on their own
			// because of the dot.
			int value = p.Length > 1 && p[0] != 'p' ? int.Parse(p.Substring(1)) : 0;
			switch (p[0]) {
				// Moves and seconds clear each other, so whichever property comes last wins.
				case 'm': moves = value; seconds = 0; break;
				case 's': seconds = value; moves = 0; break;
				case 't': target = value; break;
				case 'j': types = value; break;
				case 'h': hint = true; break;
				case 'd': bombDrop = value; break;
				case 'n': bananas = value; break;
				case 'w': switchLock = value; break;
				// Each "type.lock" fills the next of four group slots in order: "p9.2" gives type
				// 9, lock 2; level 158 fills all four.
				case 'p':
					string[] tl = p.Substring(1).Split('.');
					puzzleType[groups] = int.Parse(tl[0]);
					puzzleLock[groups] = int.Parse(tl[1]);
					groups++;
					break;
			}
		}
		// Level 14 has n3 and two cells coded 9, so 5; without a banana count the board's cells
		// add nothing.
		if (bananas > 0) bananas += bananasOnBoard;

		int spread = 0;
		// In fire stretches, cells coded 30 to 35 are counted and 10 is added when any exist; with
		// none, spread stays 0.
		if (flags.Contains("f")) {
			for (int c = 0; c < columns; c++)
				for (int r = 0; r < rowCount; r++)
					if (map[c, r] >= 30 && map[c, r] <= 35) spread++;
			if (spread > 0) spread += 10;
		}
		// Timed levels from 96 on get a bonus of 10; move levels never do.
		int timeBonus = seconds > 0 && level >= 96 ? 10 : 0;

		// Score goals: about 60 a move or 20 a second, halved when other goals share the level.
		if (target < 0) {
			// Level 14 has no 't' property: 24 moves * 60 = 1440, halved to 720 for its code-10
			// and code-11 cells, floored to 700.
			target = moves > 0 ? moves * 60 : seconds * 20;
			if (blocks || bananas > 0 || groups > 0) target /= 2;
			target = target / 100 * 100;
		}
		// Both scores rest on the target with a floor of 600 and round down to hundreds: target
		// 700 gives 1050 to 1000, then 1333 to 1300; level 1's t600 gives 900 and 1200.
		int score2 = Math.Max(target, 600) * 3 / 2 / 100 * 100;
		int score3 = score2 * 4 / 3 / 100 * 100;

		// The four puzzle slots go in fixed order; unused ones pass type -1 and lock 0.
		return new Level(level, columns, rowCount, map, hint, types, true, moves, seconds, target, score2, score3,
			bombDrop, 10, puzzleType[0], puzzleLock[0], 0, puzzleType[1], puzzleLock[1], 0,
			puzzleType[2], puzzleLock[2], 0, puzzleType[3], puzzleLock[3], 0,
			bananas, spread, timeBonus, switchLock);
	}

	/// <summary>
	/// A, B and C take fields 1 to 3 of the stretch, field 0 being its first level.
	/// </summary>
	static int MapCode(string cell, string[] stretch)
	{
		switch (cell) {
			case ".": return 1;
			case "-": return 0;
			case "o": return -1;
			case "x": return -2;
			case "b": return -3;
			case "g": return -4;
			case "r": return -5;
			case "p": return -6;
			case "y": return -7;
			case "w": return -8;
			case "A": return int.Parse(stretch[1]);
			case "B": return int.Parse(stretch[2]);
			case "C": return int.Parse(stretch[3]);
		}
		// A token that is not a number, such as an unlisted letter, throws a FormatException here.
		return int.Parse(cell);
	}
}
