/*
 * Extends Crate into a lever tied to a Torch. A hit in Play mode, once any chain is gone, animates
 * the switch frames and then turns the torch off or on. Switching off marks the switch solved, and
 * it ignores all later hits.
 */
using UnityEngine;
using System.Collections;

public class TorchSwitch : Crate {

	public Sprite[] SwitchFrames;
	public int Code;
	public Torch TargetTorch;
	private bool IsSwitching;
	public bool IsOn = true;
	private bool isSolved;
	public AudioClip SwitchSound;

    /// <summary>
    /// The level's SwitchLock picks the cover: 1 adds a chain, 2 adds a chain lock, other values
    /// add none.
    /// </summary>
    public void Init() {
        if (GameManager.current.getLevel().SwitchLock == 1) {
            AddChain();
        }
        if (GameManager.current.getLevel().SwitchLock == 2) {
            AddChainLock();
        }
    }

    public override void OnHit(Jewel jewel, bool neighborHit, int powerup) {
		if (isSolved) return;
        if (GameManager.current.GameMode != GameManager.GameModes.Play) return;
        if (Child != null) {
			Child.GetComponent<Crate>().OnHit(jewel, neighborHit, powerup);
		} else if (!IsSwitching) {
			// IsSwitching blocks hits until the frame animation finishes.
			IsSwitching = true;
			if (IsOn) {
				IsOn = false;
				isSolved = true;
				StartCoroutine(TurnOff());
			}
			else {
				IsOn = true;
				StartCoroutine(TurnOn());
			}
			SoundManager.current.PlaySound(SwitchSound);
		}
	}

	private IEnumerator TurnOff() {
		// Frames play forward at 0.03 s each, so 6 frames take about 0.18 s before the torch goes
		// out; TurnOn plays them in reverse.
		for (int i=0;i<SwitchFrames.Length;i++) {
			spriteRenderer.sprite = SwitchFrames[i];
			yield return new WaitForSeconds(0.03f);
		}
		IsSwitching = false;
		if (TargetTorch)
			TargetTorch.TurnOff();
		yield return null;
	}

	private IEnumerator TurnOn() {
		for (int i=SwitchFrames.Length-1;i>=0;i--) {
			spriteRenderer.sprite = SwitchFrames[i];
			yield return new WaitForSeconds(0.03f);
		}
		IsSwitching = false;
		if (TargetTorch)
			TargetTorch.TurnOn();
		yield return null;
	}

}
