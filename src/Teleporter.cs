/*
 * Moves jewels between linked teleporters. A teleporter with IsDown false pulls the landed,
 * movable jewel from its target's cell when its own cell is empty. It then shrinks the jewel over
 * five frames and drops it into its own cell. CanTeleport runs the same test without acting, and
 * only in Play, Hint and LevelCleared modes.
 */
using UnityEngine;
using System.Collections;

public class Teleporter : MonoBehaviour {

	public GameObject[] particles;
	public Teleporter target;
	public int Code;
	public int Column;
	public int Row;
	public bool IsDown = true;

	private void Awake () {
		for (int i=0;i<particles.Length; i++) {
			particles[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameBoard";
			particles[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 1;
		}
	}

	void Update () {
		if (!IsDown && GameManager.current.GameMode!=GameManager.GameModes.GameOver && GameManager.current.AllowMove 
        && GameManager.current.GameMode!=GameManager.GameModes.Paused && GameManager.current.GameMode!=GameManager.GameModes.MissionFailed 
        && GameManager.current.GameMode!=GameManager.GameModes.Spawn && target && GameManager.current.getLevel().IsCellEmpty(Column,Row)) {
			Jewel jewel = target.GetJewel();
			if (jewel!=null && jewel.IsLanded && jewel.AllowMove) {
				// Clearing AllowMove and IsLanded before the coroutine stops the same jewel being
				// picked up again next frame.
				jewel.AllowMove = false;
				GameManager.current.OnJewelMove();
				jewel.IsLanded = false;
				StartCoroutine(TeleportJewel(jewel));
			}
		}
	}

	public bool CanTeleport() {
		if (GameManager.current.GameMode != GameManager.GameModes.Play && 
            GameManager.current.GameMode != GameManager.GameModes.Hint && GameManager.current.GameMode != GameManager.GameModes.LevelCleared)
			return false;
		if (!IsDown && target && GameManager.current.getLevel().IsCellEmpty(Column,Row)) {
			Jewel jewel = target.GetJewel();
			if (jewel!=null && jewel.IsLanded && jewel.AllowMove) 
				return true;
		}
		return false;
	}

	/// <summary>
	/// Only an IsDown teleporter hands out its jewel; any other returns null, so nothing is pulled
	/// from it.
	/// </summary>
	public Jewel GetJewel () {
		if (IsDown) 
			return GameManager.current.getLevel().GetJewel(Column,Row);
		return null;
	}

	private IEnumerator TeleportJewel(Jewel jewel) {
		jewel.StopBounce();
		// The scale is saved for restoring after five frames, each shrinking by 0.05 and moving
		// down 0.1, for a 0.25 shrink and 0.5 drop in total.
		Vector3 tmpScale = jewel.transform.localScale;
		for (int i=0; i<5; i++) {
			jewel.MyTransform.localScale -= new Vector3(0.05f, 0.05f,0f);
			jewel.MyTransform.localPosition -= new Vector3(0f, 0.1f, 0f);
			yield return null;
		}
		// The jewel reappears half a unit above the exit cell, not landed and with a downward
		// velocity of 4.
		jewel.MyTransform.position = new Vector3(Column, Row+0.5f, 0);
		jewel.MyTransform.localScale = tmpScale;
		jewel.column = Column;
		jewel.row = Row;
		jewel.AllowMove = true;
		jewel.IsLanded = false;
		jewel.velocity = new Vector3(0,-4,0);
		yield return null;
	}

}
