/*
 * Extends Crate into a torch that ignores hits and, while lit, spreads fire to neighbouring jewels
 * on a timer, using Fire.Spread's rules with its own LastSpreadTime. TurnOn and TurnOff, called by
 * TorchSwitch, swap the overlay and smoke and play a sound. TurnOn also resets the spread timer.
 * Each spread also writes Fire's static timestamps, holding back Fire instances of the same mode.
 */
using UnityEngine;

public class Torch : Crate {

	public GameObject TorchOverlay;
	public GameObject FireEffect;
	public GameObject FireParticles;
	public GameObject Smoke;
	public int Code;
	public float SpreadDelay = 5f;
	public bool FastSpread;
	private float counter;
	public bool IsOn = true;
	private float LastSpreadTime;

	/// <summary>
	/// Unity runs this Awake in place of Crate's, so Crate's cached fields are not set here.
	/// </summary>
	private void Awake() {
		FireEffect.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameBoard";
		FireEffect.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 5;
		FireParticles.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameBoard";
		FireParticles.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 5;
		Smoke.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameBoard";
		Smoke.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 5;
	}

    /// <summary>
    /// The empty override makes torches ignore every hit, with no chain forwarding.
    /// </summary>
    public override void OnHit(Jewel jewel, bool neighborHit, int powerup) {
    }

	public void TurnOn() {
		TorchOverlay.SetActive(true);
		Smoke.SetActive(false);
		// A relit torch waits SpreadDelay seconds before spreading again.
		LastSpreadTime = Time.time;
		IsOn = true;
		SoundManager.current.PlayCreateFireSound(0);
	}
	
	public void TurnOff() {
		Smoke.SetActive(true);
		TorchOverlay.SetActive(false);
		IsOn = false;
		SoundManager.current.PlayHitFireSound();
	}
	
	void Update () {
		counter+= Time.deltaTime;
		// counter only delays the first spread after creation; for example, with SpreadDelay 5 and
		// a torch lit at 20 s, the next spread needs fixedTime past 25.
		if (GameManager.current.IsLanded && IsOn && counter > SpreadDelay && LastSpreadTime < Time.fixedTime-SpreadDelay) {
			Spread();
		}
	}
	
	public void Spread() {
        if (!GameManager.current.AllowMove || GameManager.current.GameMode!=GameManager.GameModes.Play) return;
		Cell[] neighbors = GameManager.current.getLevel().GetNeighborCells(column, row, false);
		Jewel[] emptyNeighbors = new Jewel[4];
		int count = 0;
		bool allowFastSpreadSound = true;
		for (int i=0;i<neighbors.Length;i++) {
			Jewel j = PoolManager.current.GetJewelAtLocation(neighbors[i].Column,neighbors[i].Row);
			if (j && !j.IsBomb && !j.IsDestroyed && j.AllowMove && j.PowerUp!=3 && !j.IsLocked()) {
				if (FastSpread) {
					GameManager.current.AddItem("Inferno", j.column, j.row);
					if (j.IsFruit)
						GameManager.current.getLevel().BananaLeft +=1;
                    GameManager.current.OnJewelMove();
                    j.gameObject.SetActive(false);
					// Both the torch's own and Fire's shared inferno timestamp are updated for
					// each converted jewel.
					Fire.LastInfernoSpreadTime = LastSpreadTime = Time.time; 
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
		// Only plain torches collect candidates, so exactly one random neighbour catches fire.
		if (count>0) {
			Jewel j1 = emptyNeighbors[Random.Range(0,count)];
			SoundManager.current.PlayCreateFireSound(0);
			Fire.LastFireSpreadTime = LastSpreadTime = Time.time; 
			GameManager.current.AddItem("Fire", j1.column, j1.row);
			if (j1.IsFruit)
				GameManager.current.getLevel().BananaLeft +=1;
            GameManager.current.OnJewelMove();
            j1.gameObject.SetActive(false);
		}
	}
}
