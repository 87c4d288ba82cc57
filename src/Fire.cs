/*
 * Spreads fire from a burning block onto neighbouring jewels on a timer. Each Update, once the
 * board has landed and moves are allowed, it skips about half the frames at random and, after
 * SpreadDelay, acts by mode. Blaze runs a coroutine that chains up to four hops through
 * neighbours; FastSpread converts every eligible neighbour at once; plain fire converts one random
 * neighbour. Static timestamps are shared by all Fire instances and written by Torch, so a spread
 * in one mode holds back every source of that mode. Each conversion adds an item through
 * GameManager, reports a jewel move and deactivates the replaced jewel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Fire : MonoBehaviour {

	public GameObject[] Particles;

	public float SpreadDelay = 5f;
	public bool FastSpread;
	public bool IsBlaze;
	private float counter;
	public static float LastBlazeSpreadTime;
	public static float LastInfernoSpreadTime;
	private Crate crate;

	private void Awake() {
		crate = GetComponent<Crate>();
	}

	public static float LastFireSpreadTime = 0;
	private void Start() {
		for (int i=0;i<Particles.Length; i++) {
			Particles[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameBoard";
			Particles[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 5;
		}
	}

	void Update () {
		// counter is never reset, so it only delays a new fire's first spread; later pacing comes
		// from the static timestamps.
		counter+= Time.deltaTime;
        if (GameManager.current.IsLanded && GameManager.current.AllowMove) {
			// Random.Range(0,2) returns 0 or 1, so about half of the eligible frames are skipped.
			if (Random.Range(0,2)==1) return;
			if (IsBlaze) {
				// For example, with SpreadDelay 5 and the last blaze at 10 s, no blaze starts
				// until fixedTime passes 15.
				if (counter > SpreadDelay && LastBlazeSpreadTime <Time.fixedTime-SpreadDelay) {
					// A blaze starts only when getNeighbors returns a non-empty result.
					if (GameManager.current.getLevel().getNeighbors(crate.column, crate.row, false).length > 0) {
						LastBlazeSpreadTime = Time.time;
						StartCoroutine(BlazeSpread());
					}
				}
			}
			else if (FastSpread) {
				if (counter > SpreadDelay && LastInfernoSpreadTime < Time.fixedTime-SpreadDelay) {
					Spread();
				}
			} else {
				if (counter > SpreadDelay && LastFireSpreadTime < Time.fixedTime-SpreadDelay) {
					Spread();
				}
			}
		}
	}

	/// <summary>
	/// Makes four hops 0.1 s apart: each hop takes the first eligible jewel among the current
	/// neighbour cells (not a bomb, PowerUp not 3, not destroyed, map item 1, movable), turns it
	/// into Blaze and continues from that jewel's neighbours; a hop that finds none rescans the
	/// same cells.
	/// </summary>
	private IEnumerator BlazeSpread() {
		Cell[] neighbors = GameManager.current.getLevel().GetNeighborCells(crate.column, crate.row, false);
		bool allowFastSpreadSound = true;
		for (int i=0; i<4;i++) {
			for (int j=0; j<neighbors.Length;j++) {
				Jewel j1 = PoolManager.current.GetJewelAtLocation(neighbors[j].Column,neighbors[j].Row);
				if (j1 && !j1.IsBomb && j1.PowerUp != 3 && !j1.IsDestroyed && GameManager.current.getLevel().getLevelMapItemAtLocation(j1.column, j1.row)==1 && j1.AllowMove) {
					GameManager.current.AddItem("Blaze", j1.column, j1.row);
					if (j1.IsFruit)
						GameManager.current.getLevel().BananaLeft++;
                    GameManager.current.OnJewelMove();
					// neighbors is replaced before the break so the next hop walks outward from
					// the converted cell.
					neighbors = GameManager.current.getLevel().GetNeighborCells(neighbors[j].Column, neighbors[j].Row, false);
					j1.gameObject.SetActive(false);
					// The create-fire sound plays at most once per blaze.
					if (allowFastSpreadSound) {
						SoundManager.current.PlayCreateFireSound(1);
						allowFastSpreadSound = false;
					}
					break;
				}
			}
			yield return new WaitForSeconds(0.1f);
		}
		allowFastSpreadSound = true;
		yield return null;
	}

	public void Spread() {
        // No spread unless moves are allowed and the game is in Play mode.
        if (!GameManager.current.AllowMove || GameManager.current.GameMode!=GameManager.GameModes.Play) return;
		Cell[] neighbors = GameManager.current.getLevel().GetNeighborCells(crate.column, crate.row,false);
		// Holds plain-fire candidates; count marks how many slots are filled.
		Jewel[] emptyNeighbors = new Jewel[4];
		int count = 0;
		bool allowFastSpreadSound = true;
		for (int i=0;i<neighbors.Length;i++) {
			Jewel j = PoolManager.current.GetJewelAtLocation(neighbors[i].Column,neighbors[i].Row);
			// Locked jewels are skipped here, while the Blaze check tests the level map item
			// instead.
			if (j && !j.IsBomb && j.PowerUp!=3 && !j.IsDestroyed && !j.IsLocked() && j.AllowMove) {
				if (FastSpread) {
					GameManager.current.AddItem("Inferno", j.column, j.row);
					if (j.IsFruit)
						GameManager.current.getLevel().BananaLeft +=1;
                    GameManager.current.OnJewelMove();
                    j.gameObject.SetActive(false);
					LastInfernoSpreadTime = Time.time;
					if (allowFastSpreadSound) {
						SoundManager.current.PlayCreateFireSound(1);
						allowFastSpreadSound = false;
					}
				} else {
					emptyNeighbors[count] = j;
					count++;
				}
			}
		}
		allowFastSpreadSound = true;
		// In FastSpread mode no candidates are collected, so this branch only runs for plain fire.
		if (count>0) {
			// Integer Random.Range excludes its maximum, so with count 3 one of slots 0, 1 or 2 is
			// picked.
			Jewel j1 = emptyNeighbors[Random.Range(0,count)];
			SoundManager.current.PlayCreateFireSound(0);
			LastFireSpreadTime = Time.time;
			GameManager.current.AddItem("Fire", j1.column, j1.row);
			// A consumed fruit jewel raises BananaLeft by one.
			if (j1.IsFruit)
				GameManager.current.getLevel().BananaLeft +=1;
            GameManager.current.OnJewelMove();
            j1.gameObject.SetActive(false);
		}
	}
}
