/// <summary>
/// A board cell given by column and row (row 0 is the bottom).
/// </summary>
public struct Cell {
	public int Column;
	public int Row;
}

/// <summary>
/// The board cell a falling jewel moves to next.
/// </summary>
public struct Coordination {
	public int column;
	public int row;
}
