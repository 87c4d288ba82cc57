/// <summary>
/// Anything that stands in a board cell and takes hits: crates, rocks, locks, torches, switches and
/// puzzle pieces. neighborHit is true when a jewel next to the cell was cleared; powerup is the
/// hitting jewel's power-up (0 none, 1 silver, 2 gold, 3 orb).
/// </summary>
public interface Block {
	void OnHit(Jewel jewel, bool neighborHit, int powerup);
}
