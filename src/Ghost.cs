using UnityEngine;


/// <summary>
/// Shared base for board enemies: the cell each one occupies and how it picks a new one.
/// </summary>
public class Ghost : MonoBehaviour
{
	public int column;																	// col
	public int row;																		// row

	// Causes ghost to set its location
	public void SetLocation(int _column, int _row)									
	{
		column = _column;															
		row = _row;																	
	}

	// Called base on PowerUp collision
	public virtual void OnHit(int powerup)											
	{
	}

	// Produces a random location for the ghost to move to
	public Vector2 GetDestination()													// get random destination
	{
		// Fixed at 100 slots, so the interior of the board must hold no more than 100 candidate
		// cells.
		Jewel[] cells = new Jewel[100];												// array of jewels
		int index = 0;																// index

		// Skips the first and last column and the last row, so a ghost never lands on those edges.
		for (int column = 1; column < (GameManager.current.getLevel().Columns - 1); column++)	// loop cols
		{
			for (int row = 0; row < (GameManager.current.getLevel().Rows - 1); row++)	// loop rows
			{
				Jewel jewel = GameManager.current.getLevel().GetJewel(column, row);		// get jewel
				if (jewel && !GameManager.current.getLevel().IsCellLocked(column, row)	// go cell not locked
					&& this.column != column && this.row != row	// neither in the ghost's column nor row
					&& !GameManager.current.getLevel().GetGhostAtLocation(column, row))	// not a ghost
				{
					cells[index] = jewel;												// set cell into cells
					index++;															// increment
				}
			}
		}

		if (index > 0)																// valid
		{
			Jewel jewel = cells[UnityEngine.Random.Range(0, index)];				// get random setup
			return new Vector2(jewel.column, jewel.row);							// return 
		}

		// -1,-1 means no free cell; callers check x >= 0 before moving.
		return new Vector2(-1, -1);													// return
	}
}
