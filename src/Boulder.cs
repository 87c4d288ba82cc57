/*
 * Removes a boulder that fills a 2x2 block of cells, from (column,row) to (column+1,row+1). Each
 * of the four cells is emptied and given map code 1, the Replacement item is optionally added in
 * each, and then the object is destroyed.
 */
using UnityEngine;

public class Boulder : MonoBehaviour
{
	public Sprite BigChainSprite;
	public string Replacement = string.Empty;

	public Boulder ()
	{

	}

	public void BoulderDestroy(int column, int row)
	{
		GameManager.current.getLevel().SetBlockLocation(null, column, row);
		GameManager.current.getLevel().setLevelMapCodeAtLocation(1, column, row);
		GameManager.current.getLevel().SetBlockLocation(null, column+1, row);
		GameManager.current.getLevel().setLevelMapCodeAtLocation(1, column+1, row);
		GameManager.current.getLevel().SetBlockLocation(null, column, row+1);
		GameManager.current.getLevel().setLevelMapCodeAtLocation(1, column, row+1);
		GameManager.current.getLevel().SetBlockLocation(null, column+1, row+1);
		GameManager.current.getLevel().setLevelMapCodeAtLocation(1, column+1, row+1);
		
		// With an empty Replacement the four cells stay empty.
		if (Replacement != string.Empty)
		{
			GameManager.current.AddItem(Replacement, column, row);
			GameManager.current.AddItem(Replacement, column+1, row);
			GameManager.current.AddItem(Replacement, column, row+1);
			GameManager.current.AddItem(Replacement, column+1, row+1);
		}

		Destroy(gameObject);
	}
}
