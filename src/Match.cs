/// <summary>
/// A group of jewels: a run of same-coloured jewels to clear (with the power-up it leaves behind on
/// the jewel whose id is powerUpId), a move hint (jewels[0] moves onto jewels[1]) or a cell's neighbours.
/// Only the first length entries of jewels are used.
/// </summary>
public struct Match {
	public Jewel[] jewels;
	public int length;
	public int powerUp;
	public string powerUpId;
}

/// <summary>
/// The runs found on the board; only the first length entries of matches are used.
/// </summary>
public struct MatchList {
	public Match[] matches;
	public int length;
}
