/*
 * Implements a rotating picture tile that starts at a random 90, 180 or 270 degrees; each
 * unchained hit spins it another 90 degrees over 18 frames. When degree plus PuzzleDegree reaches
 * zero, the tile reports GameManager.OnPuzzleResolve and ignores further hits. Reveal then shows
 * the solved sprite and plays the reveal effect. When Replacement is set, Reveal also destroys the
 * tile and places a switch or another item in its cell, resolving "SwitchSmall", "Mystery" and
 * "Mystery2" by index. Chains pass hits to a child Crate until broken.
 */
using UnityEngine;
using System.Collections;

public class Puzzle : MonoBehaviour, Block {

	public Sprite[] Scrambled;
	public Sprite[] Solved;
	public GameObject SwitchPrefab;
    public GameObject ChainPrefab;
    public GameObject ChainLockPrefab;
	public GameObject Child;
	public GameObject RevealEffect;
	public GameObject[] Particles;

    public int index;
    public int column;
    public int row;
    public string Replacement = string.Empty; 

	private SpriteRenderer spriteRenderer;
	private Transform MyTransform;
	/// <summary>
	/// Offset from SetDegree, added to degree when testing for the solved orientation.
	/// </summary>
	private int PuzzleDegree;
	/// <summary>
	/// Rotation applied to this tile, wrapped below 360 after each quarter turn.
	/// </summary>
	private int degree;
	private bool IsRotating;

	void Awake() {
		spriteRenderer = GetComponent<SpriteRenderer>();
		MyTransform = transform;
		for (int i=0;i<Particles.Length; i++) {
			Particles[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameBoard";
			Particles[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 10;
		}

		// Random.Range(0,3) yields 0, 1 or 2, so a new tile never starts at 0 degrees.
		switch (Random.Range(0, 3)) {
		case 0:
			degree = 90;
			break;
		case 1:
			degree = 180;
			break;
		case 2:
			degree = 270;
			break;
		}
		MyTransform.Rotate(new Vector3 (0, 0, degree));
	}

	public void SetDegree(int _puzzleDegree) {
		PuzzleDegree = _puzzleDegree;
	}
	
	public void SetIndex(int _index) {
		index = _index;
		// Index 0, or any index at or past Scrambled.Length, keeps the current sprite.
		if(index > 0 && index < Scrambled.Length) 
			spriteRenderer.sprite = Scrambled[index];
		// In a nine-piece puzzle, pieces 4 and 7 are set upright with degree 0, and AddChain and
		// AddChainLock skip them.
		if(index == 4 || index == 7) {
			if(Scrambled.Length == 9) {
				MyTransform.rotation = Quaternion.Euler(new Vector3 (0, 0, 0));
				degree = 0;
			}
		}
	}

    public void SetLocation(int _column, int _row) {
        column = _column;
        row = _row;
    }
    

	public void AddChain() {
		if (Scrambled.Length == 9) {
			if (index == 4 || index == 7)
				return;
		}
		GameObject prefab = Instantiate(ChainPrefab, transform.position, Quaternion.identity);
		prefab.transform.parent = transform;
		Child = prefab;
		prefab.tag = tag;
		Crate crate = prefab.GetComponent<Crate>();
		crate.Parent = gameObject;
		// Puzzle chains always accept neighbour hits and ignore colour, unlike Crate chains, which
		// copy the host's settings.
		crate.AllowNeighborHit = true;
		crate.ColorSensitive = false;
	}

	public void AddChainLock() {
		if (Scrambled.Length == 9) {
			if (index == 4 || index == 7)
				return;
		}
		GameObject prefab = Instantiate(ChainLockPrefab, transform.position, Quaternion.identity);
		prefab.transform.parent = transform;
		Child = prefab;
		prefab.tag = tag;
		Crate crate = prefab.GetComponent<Crate>();
		crate.Parent = gameObject;
		crate.AllowNeighborHit = true;
		crate.ColorSensitive = false;
		Crate chainCrate = crate.Child.GetComponent<Crate>();
		chainCrate.AllowNeighborHit = true;
		chainCrate.ColorSensitive = false;
		chainCrate.tag = tag;
	}

    public void OnHit(Jewel jewel, bool neighborHit, int powerup) {
        if (Child) {
			Child.GetComponent<Crate>().OnHit(jewel, neighborHit, powerup);
        } else {
			// Solved tiles and tiles mid-spin ignore hits; IsRotating clears only when Rotate
			// finishes.
			if (IsResolved() || IsRotating) return;
			if (!IsRotating) {
				IsRotating = true;
				StartCoroutine(Rotate());
			}
		}
	}
	
	public bool IsResolved() {
		//When Puzzle is turned back to original position puzzle will stop rotating
		if (degree + PuzzleDegree == 0 && !Child) {
				return true;
        }
		return false;
	}

	public void Reveal() {
		if (Solved.Length > 0)
			spriteRenderer.sprite = Solved[index];
		// Detaching RevealEffect keeps it alive after the tile is destroyed below.
		RevealEffect.transform.parent = null;
		SoundManager.current.PlayPuzzleRevealSound();
		RevealEffect.SetActive(true);
		if (Replacement != string.Empty) {
			// Unity defers Destroy to the end of the frame, so the rest of Reveal can still read
			// this tile's fields.
			Destroy(gameObject);
			if (Replacement == "SwitchSmall") {
				// "SwitchSmall" becomes "Switch" for index above 5, otherwise "Mystery".
				if (index > 5)
					Replacement = "Switch";
				else
					Replacement = "Mystery";
			}
			if (Replacement == "Switch") {
				// A switch spawns only for index 4 with a prefab, or in a one-sprite puzzle; any
				// other case adds a Crate.
				if ((index == 4 && SwitchPrefab!=null) || Scrambled.Length == 1) {
					GameObject go = Instantiate(SwitchPrefab, new Vector3(column, row, 0), Quaternion.identity);
					TorchSwitch Switch = go.GetComponent<TorchSwitch>();
					Switch.SetLocation(column, row);
					// In a one-sprite puzzle the code steps by 2 from index 6 (index 6 gives 81,
					// index 7 gives 83), and the target torch is looked up by code minus one.
					if (Scrambled.Length == 1)
						Switch.Code = 81 + (index - 6)*2;
					else
						Switch.Code = 81;
					// Init runs before registration, so any chain the level asks for is attached
					// first.
					Switch.Init();
					Switch.TargetTorch = GameManager.current.getLevel().GetTorchByCode(Switch.Code - 1);
					GameManager.current.getLevel().setLevelMapCodeAtLocation(Switch.Code, column, row);
					GameManager.current.getLevel().SetBlockLocation(Switch, column, row);
					GameManager.current.getLevel().AddTorchSwitch(Switch);
				} else {
					GameManager.current.AddItem("Crate", column, row);
				}
			} else {

				// Each index maps to one item name; an index with no match passes "Mystery" or
				// "Mystery2" through unchanged.
				if (index == 1 && Replacement=="Mystery")
					Replacement = "Crate";
				if (index == 2 && Replacement=="Mystery")
					Replacement = "HardRock3";
				if (index == 3 && Replacement=="Mystery")
					Replacement = "HardRockChainLock";
				if (index == 4 && Replacement=="Mystery") 
					Replacement = "SoftRock2";
				if (index == 5 && Replacement=="Mystery")
					Replacement = "Skull";
				if (index == 6 && Replacement=="Mystery")
					Replacement = "BlackGhost";
				if (index == 7 && Replacement=="Mystery") 
					Replacement = "WanderingSpider";
				if (index == 8 && Replacement=="Mystery")
					Replacement = "PurpleGhostInferno";
				if (index == 9 && Replacement=="Mystery")
					Replacement = "Bat";
			
				if (index == 0 && Replacement=="Mystery2")
					Replacement = "AngryWall";
				if (index == 1 && Replacement=="Mystery2")
					Replacement = "AngryRock";

				GameManager.current.AddItem(Replacement, column, row);
			}
		}
	}

	/// <summary>
	/// Turns 5 degrees per frame for 18 frames, a 90-degree quarter turn, then wraps degree below
	/// 360 before the solved check.
	/// </summary>
	private IEnumerator Rotate() {
		SoundManager.current.PlayPuzzleTurnSound();
		for (int i=0;i<18;i++) {
			MyTransform.Rotate(new Vector3(0,0,5));
			degree +=5;
			yield return null;
		}
		if (degree >=360)
			degree = degree - 360;
        if (degree + PuzzleDegree == 0) {
            GameManager.current.OnPuzzleResolve();
        }
		IsRotating = false;
		yield return null;
	}
}
