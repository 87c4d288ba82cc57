/*
 * Keeps pre-built, deactivated instances of board pieces and visual effects so that gameplay can
 * reuse them instead of instantiating on demand. Awake publishes the instance through the static
 * current field and fills each pool once. After that, each getter scans its pool for the first
 * instance that is not active and hands it back; the caller activates it and later deactivates it
 * to return it. Some getters instantiate a new member when the pool is exhausted, while others
 * return null. The jewel array, together with the fruit and bomb lists, also serves as the board's
 * lookup table: the landing checks and coordinate queries scan it for active pieces.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolManager : MonoBehaviour
{
	public static PoolManager current;
	public GameObject GameBoard;
	public GameObject[] JewelPrefabs;
	public GameObject FruitPrefab;
	public GameObject BombPrefab;
	/// <summary>
	/// Order matters here. A colour's index in this array selects the matching JewelPrefabs and
	/// SilverExplosionsPrefabs entries, and the random pickers draw only from the first six, so the
	/// final entry is reached only when it is asked for by name.
	/// </summary>
	private string[] Colors = { "blue", "red", "green", "pink", "yellow", "white", "orb" };
	
	private List<Jewel> fruits = new List<Jewel>();
	private List<Jewel> bombs = new List<Jewel>();
	/// <summary>
	/// Count of filled slots in jewels; every scan over the jewel pool stops here, so slots past it
	/// are never read.
	/// </summary>
	private int jewelIndex = 0;
	/// <summary>
	/// Fixed-size store for all jewel instances; growth writes into the next slot at jewelIndex
	/// rather than resizing.
	/// </summary>
	private Jewel[] jewels = new Jewel[500];

	public GameObject TimeBonusPrefab;
	private List<GameObject> timeBonuses = new List<GameObject>();
	public GameObject SilverEffect;
	private List<GameObject> silverEffects = new List<GameObject>();
	public GameObject GoldGlowPrefab;
	private List<GameObject> goldGlowEffects = new List<GameObject>();
	public GameObject GoldExplosionPrefab;
	private List<GameObject> goldExplosionEffects = new List<GameObject>();
	public GameObject[] SilverExplosionsPrefabs;
	/// <summary>
	/// One row per colour index, with up to 300 slots per row; a row's filled slots are contiguous
	/// from 0, and the first null slot marks where the next new instance goes.
	/// </summary>
	private GameObject[,] silverExplosions = new GameObject[6,300];
	public GameObject TouchEffectPrefab;
	private List<GameObject> touchEffects = new List<GameObject>();
	public GameObject JewelScorePrefab;
	private List<JewelScore> jewelScores = new List<JewelScore>();
	public GameObject StarSpawnEffectPrefab;
	private List<GameObject> starSpawnEffects = new List<GameObject>();
	public GameObject DustPrefab;
	private List<GameObject> dustEffects = new List<GameObject>();
	public GameObject[] ShatterEffectPrefabs;
	private List<GameObject> shatterEffects = new List<GameObject>();
	public GameObject ThunderboltPrefab;
	private List<GameObject> thunderbolts = new List<GameObject>();
	
	/// <summary>
	/// Guards against filling the pools twice if Awake runs again on this component.
	/// </summary>
	private bool IsInit = false;
	
	void Awake(){
		if(!IsInit){
			IsInit = true;
			current = this;
			CreatePool();
		}
	}

	/// <summary>
	/// Prewarms the pools at startup: 40 copies of each jewel prefab and each shatter prefab, 40
	/// silver effects, 20 time bonuses, 20 of each assigned silver explosion prefab, 12 gold glows,
	/// 12 gold explosions, 100 score labels, 100 star effects, 10 dust effects, and 4 each of touch
	/// effects and thunderbolts. Each one is deactivated so that the getters treat it as free.
	/// </summary>
	void CreatePool(){
		for(int i=0;i<40;i++){
			for(int j=0;j<JewelPrefabs.Length;j++){
				GameObject jewelObject = Object.Instantiate (JewelPrefabs[j]);
				Jewel jewel = jewelObject.GetComponent<Jewel>();
				// A jewel's colour comes from its prefab's tag, which is the value GetPooledJewel
				// later matches against.
				jewel.color = JewelPrefabs[j].tag;
				jewelObject.SetActive(false);
				jewels[jewelIndex] = jewel;
				jewelIndex ++;
			}
		}

		for(int i=0;i<20;i++){
			GameObject bonus = Object.Instantiate(TimeBonusPrefab);
			bonus.SetActive(false);
			timeBonuses.Add(bonus);
		}		

		for(int i=0;i<40;i++){
			for(int j=0;j<ShatterEffectPrefabs.Length;j++){
				GameObject shatter = Object.Instantiate(ShatterEffectPrefabs[j]);
                shatter.SetActive(false);
                shatterEffects.Add(shatter);
			}
		}
		
		for(int i=0;i<40;i++){
			GameObject effect = Object.Instantiate (SilverEffect);
			effect.SetActive(false);
			silverEffects.Add(effect);
		}		
		
		for(int i=0;i<12;i++){
			GameObject effect = Object.Instantiate (GoldGlowPrefab);
			effect.SetActive(false);
			goldGlowEffects.Add(effect);
		}
		for(int i=0;i<12;i++){
			GameObject effect = Object.Instantiate (GoldExplosionPrefab);
			effect.SetActive(false);
			goldExplosionEffects.Add(effect);
		}
		for(int i=0;i<20;i++){
			for(int j=0;j<SilverExplosionsPrefabs.Length;j++){
				// An empty prefab slot leaves the matching row of silverExplosions null, so that
				// row starts with no prewarmed instances.
				if(SilverExplosionsPrefabs[j] != null)
				{
					GameObject effect = Object.Instantiate (SilverExplosionsPrefabs[j]);
					effect.SetActive(false);
					silverExplosions[j,i] = effect;
				}
			}
		}

		for(int i=0;i<4;i++){
			GameObject g = Object.Instantiate(TouchEffectPrefab);
			g.SetActive(false);
			touchEffects.Add(g);
		}
		
		for(int i=0;i<100;i++){
			GameObject g = Object.Instantiate(JewelScorePrefab);
			JewelScore score = g.GetComponent<JewelScore>();
			// Deactivation goes through the component's MyGameObject, the same reference
			// GetPooledScore checks.
			score.MyGameObject.SetActive(false);
			jewelScores.Add(score);
		}
		for(int i=0;i<100;i++){
			GameObject g = Object.Instantiate (StarSpawnEffectPrefab);
			g.SetActive(false);
			starSpawnEffects.Add(g);
		}
		
		for(int i=0;i<10;i++){
			GameObject effect = Object.Instantiate(DustPrefab);
			effect.SetActive(false);
			dustEffects.Add(effect);
		}

		for(int i = 0; i < 4; i++){
            GameObject effect = Object.Instantiate(ThunderboltPrefab);
            effect.SetActive(false);
            thunderbolts.Add(effect);
		}
	}
	
	/// <summary>
	/// Gets the random color string according to level string.
	/// </summary>
	/// <returns>
	/// The random color.
	/// </returns>
	/// <param name='ignore'>
	/// Ignore.
	/// </param>
	/// <param name='jewelTypes'>
	/// Jewel types.
	/// </param>
	public string GetRandomColor(string[] ignore, int jewelTypes){
		// Builds the candidate list from the first jewelTypes entries of Colors (capped at six),
		// drops any that appear in ignore, then picks one uniformly; Unity's integer Random.Range
		// excludes its upper bound. Example: jewelTypes 4 with ignore {"red"} leaves blue, green
		// and pink, so ind is 3 and the index is 0, 1 or 2.
		if(jewelTypes> 6){
			jewelTypes = 6;
		}
        string[] possibleColors = new string[6];

        int ind = 0;
		for(int i=0;i<jewelTypes;i++){
			bool found = false;
			for(int j=0;j<ignore.Length;j++){
				if(Colors[i] == ignore[j]){
					found = true;
				}	
			}
			if(!found){
				possibleColors[ind] = Colors[i];
				ind ++;
			}
		}
		
		return possibleColors[Random.Range(0, ind)];
    }
	
	/// <summary>
	/// if jewel stay one level up of empty cell function returns false
	/// </summary>
	public bool IsCellLanded(int column, int row){
		// Only pooled jewels are checked, not fruits or bombs: any active jewel in the same column
		// with a greater row that has not landed makes the cell count as not landed.
		for(int i =0;i<jewelIndex;i++){
			if(jewels[i].MyGameObject.activeInHierarchy && jewels[i].column == column && jewels[i].row > row
			   && !jewels[i].IsJewelLanded()){
				return false;
			}
		}
		return true;
	}
	
	public bool IsColumnLanded(int column){
		// Same test over the whole column with no row limit; fruits and bombs are again not
		// consulted.
		for(int i=0;i<jewelIndex;i++){
			if(jewels[i].MyGameObject.activeInHierarchy && !jewels[i].IsJewelLanded() && jewels[i].column == column){
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// The board counts as settled only when all of these hold: every active jewel, fruit and bomb
	/// reports landed; no column has an empty last-row cell whose level-map value is below 100; and
	/// the level's teleporters have landed. Each check returns early, so their order affects cost,
	/// not the result.
	/// </summary>
	public bool AllJewelsLanded(){
		for(int i=0;i<jewelIndex;i++){
			// MyGameObject is tested before use, so a piece whose object has been destroyed is
			// skipped rather than dereferenced.
			if(jewels[i].MyGameObject && jewels[i].MyGameObject.activeInHierarchy && !jewels[i].IsJewelLanded()){
				return false;
			}
		}
		
		for(int i=0;i<fruits.Count;i++){
			if(fruits[i].MyGameObject && fruits[i].MyGameObject.activeInHierarchy && !fruits[i].IsJewelLanded()){
				return false;
			}
		}
		
		for(int i=0;i<bombs.Count;i++){
			if(bombs[i].MyGameObject && bombs[i].MyGameObject.activeInHierarchy && !bombs[i].IsJewelLanded()){
				return false;
			}
		}

       
        // Rows - 1 is the last row index; an empty cell there counts as unsettled unless its map
        // value is 100 or more.
        for (int colInd = 0; colInd < GameManager.current.getLevel().Columns; colInd++)
        {
            if (GameManager.current.getLevel().IsCellEmpty(colInd, GameManager.current.getLevel().Rows - 1)
                && GameManager.current.getLevel().getLevelMapItemAtLocation(colInd, GameManager.current.getLevel().Rows - 1) < 100)
            {
                return false;
            }
        }
		
		if(!GameManager.current.getLevel().TeleportersLanded()){
			return false;
		}	
		
		return true;
	}
	
	public Jewel GetJewelAtCoordination(int column, int row){
		// Looks up by the logical column and row fields rather than by transform position. Jewels
		// are searched before bombs and fruits, and the first active match wins; null means none
		// of them occupies the cell.
		for(int i=0;i<jewelIndex;i++){
			if(jewels[i].IsActive && 
			   jewels[i].column == column && jewels[i].row == row){
				return jewels[i];
			}
		}
		for(int i=0;i<bombs.Count;i++){
			if(bombs[i].IsActive &&
			   bombs[i].column == column && bombs[i].row == row){
				return bombs[i];
			}
		}
		for(int i=0;i<fruits.Count;i++){
			if(fruits[i].IsActive &&
			   fruits[i].column == column && fruits[i].row == row){
				return fruits[i];
			}
		}
		return null;
	}
	
	public Jewel GetJewelAtLocation(int x, int y){
		// Matches on exact world position, so a piece is found only when its transform sits
		// exactly on the integer coordinates; one at y = 3.4 matches neither 3 nor 4. Jewels are
		// tested with activeInHierarchy while bombs and fruits use IsActive, and the search order
		// is jewels, bombs, fruits.
		for(int i=0;i<jewelIndex;i++){
			if(jewels[i].MyGameObject.activeInHierarchy){
				if(jewels[i].MyTransform.position.x == x){
					if(jewels[i].MyTransform.position.y == y){
						return jewels[i];
					}
				}
			}
		}
		for(int i=0;i<bombs.Count;i++){
			if(bombs[i].IsActive){
				if(bombs[i].MyTransform.position.x == x){
					if(bombs[i].MyTransform.position.y == y){
						return bombs[i];
					}
				}
			}
		}
		for(int i=0;i<fruits.Count;i++){
			if(fruits[i].IsActive){
				if(fruits[i].MyTransform.position.x == x){
					if(fruits[i].MyTransform.position.y == y){
						return fruits[i];
					}
				}
			}
		}
		return null;
	}
	
	public Jewel GetJewelAtPosition(Vector3 touchPosition){
		// Adding 0.5 before flooring rounds to the nearest cell: a touch at (2.6, 3.4) becomes
		// floor(3.1) and floor(3.9), which is cell (3, 3).
		return GetJewelAtCoordination(Mathf.FloorToInt(touchPosition.x + 0.5f),Mathf.FloorToInt(touchPosition.y+0.5f));
	}
	
	public Jewel[] GetNeighborJewels(int x, int y){
		// Fixed slot layout: 0 is left, 1 right, 2 at y-1 and 3 at y+1, followed by the diagonals
		// 4 (x-1, y-1), 5 (x-1, y+1), 6 (x+1, y-1) and 7 (x+1, y+1). Slots with no piece stay
		// null, and the lookups use exact world position through GetJewelAtLocation.
		Jewel[] neighbors = new Jewel[8];
		Jewel neighbor = GetJewelAtLocation(x-1,y);
		if(neighbor != null){
			neighbors[0] = neighbor;
		}
		neighbor = GetJewelAtLocation(x+1,y);
		if(neighbor != null){
			neighbors[1] = neighbor;
		}
		neighbor = GetJewelAtLocation(x,y-1);
		if(neighbor != null){
			neighbors[2] = neighbor;
		}
		neighbor = GetJewelAtLocation(x,y+1);
		if(neighbor != null){
			neighbors[3] = neighbor;
		}
		neighbor = GetJewelAtLocation(x-1,y-1);
		if(neighbor != null){
			neighbors[4] = neighbor;
		}
		neighbor = GetJewelAtLocation(x-1,y+1);
		if(neighbor != null){
			neighbors[5] = neighbor;
		}
		neighbor = GetJewelAtLocation(x+1,y-1);
		if(neighbor != null){
			neighbors[6] = neighbor;
		}
		neighbor = GetJewelAtLocation(x+1,y+1);
		if(neighbor != null){
			neighbors[7] = neighbor;
		}
		return neighbors;
	}
	
	/// <summary>
	/// Gets the jewel according to color, storing it in an array for reusing.
	/// </summary>
	/// <returns>
	/// The pooled jewel.
	/// </returns>
	/// <param name='_color'>
	/// Color.
	/// </param>
	public Jewel GetPooledJewel(string _color){
		// Reuses the first inactive jewel of the requested colour; only when none is free does it
		// fall through to creating one.
		for(int i=0;i<jewelIndex;i++){
			if(!jewels[i].MyGameObject.activeInHierarchy && jewels[i].color == _color){
				return jewels[i];
			}
		}
		// create if there no jewel available
		int colorIndex = 0;
		// Finds the colour's index in Colors to pick the prefab, which relies on JewelPrefabs
		// following the same order; an unknown colour leaves the index at 0. Example: "pink" gives
		// index 3.
		for(int i=0;i<Colors.Length;i++){
			if(_color == Colors[i]){
				colorIndex = i;
			}
		}
		
		GameObject jewelObject = Object.Instantiate (JewelPrefabs[colorIndex]);
		Jewel jewel = jewelObject.GetComponent<Jewel>();
		// A new jewel is appended at jewelIndex, which widens the range that every later scan
		// covers.
		jewels[jewelIndex] = jewel;
		jewelIndex ++;
		return jewel;
	}
	
	/// <summary>
	/// Gets the random jewel inside Colors jewel.
	/// </summary>
	/// <returns>
	/// The random jewel.
	/// </returns>
	public Jewel GetRandomJewel(){
		// Random.Range(0, 6) yields 0 to 5, so only the first six colours are drawn.
		return GetPooledJewel(Colors[Random.Range (0, 6)]);
	}
	
	public GameObject GetTimeBonus(){
		// Grows the pool when every bonus is in use; the new one is deactivated so the caller
		// activates it just like a reused one.
		for(int i=0;i<timeBonuses.Count;i++){
			if(!timeBonuses[i].activeInHierarchy){
				return timeBonuses[i];
			}
		}
		GameObject bonus = Object.Instantiate (TimeBonusPrefab);
		bonus.SetActive(false);
		timeBonuses.Add(bonus);
		return bonus;
	}
	
	public GameObject GetPooledTouchEffect(){
		// Fixed at four: returns null when all are active, so callers must handle getting no
		// effect.
		for(int i=0;i<touchEffects.Count;i++){
			if(!touchEffects[i].activeInHierarchy){
				return touchEffects[i];
			}
		}
		return null;
	}
	
	public GameObject GetPooledSilverEffect(){
		for(int i=0;i<silverEffects.Count;i++){
			// activeSelf ignores parents, unlike the activeInHierarchy test most other pools use,
			// so an effect left enabled under an inactive parent still counts as busy here.
			if(!silverEffects[i].activeSelf){
				return silverEffects[i];
			}
		}
		// if no effect, create one;
		GameObject g = Object.Instantiate (SilverEffect);
		silverEffects.Add(g);
		return g;
	}
	
	public GameObject GetPooledGoldGlowEffect(){
		for(int i=0;i<goldGlowEffects.Count;i++){
			if(!goldGlowEffects[i].activeSelf){
				// A reused glow has its scale reset to 1.2 by 1.2; a newly created one keeps the
				// prefab's scale.
				goldGlowEffects[i].transform.localScale = new Vector3(1.2f, 1.2f, 1f);
				return goldGlowEffects[i];
			}
		}
		// if no effect, create one;
		GameObject g = Object.Instantiate (GoldGlowPrefab);
		goldGlowEffects.Add(g);
		return g;
	}
	
	public GameObject GetPooledGoldExplosionEffect(){
		for(int i=0;i<goldExplosionEffects.Count;i++){
			if(!goldExplosionEffects[i].activeInHierarchy){
				return goldExplosionEffects[i];
			}
		}
		// if no effect, create one;
		GameObject g = Object.Instantiate (GoldExplosionPrefab);
		goldExplosionEffects.Add(g);
		return g;
	}
	
	public GameObject GetPooledSilverExplosion(string _color){
		// Picks the row of silverExplosions by the colour's index in Colors, defaulting to row 0
		// for an unknown colour. The scan returns the first inactive instance and stops at the
		// first empty slot, where a new instance is then stored. Example: with all 20 prewarmed
		// red explosions busy, slot 20 is null, so a new one is created from
		// SilverExplosionsPrefabs[1] and stored at [1, 20].
		int explosionType = 0;
        for (int i = 0; i < Colors.Length; i++)
        {
            if (_color == Colors[i])
            {
                explosionType = i;
            }
		}
		int emptySlot =0;
		for(int i=0;i<silverExplosions.GetLength(1);i++){
			if(silverExplosions[explosionType, i]){
				if(!silverExplosions[explosionType, i].activeInHierarchy){
					return silverExplosions[explosionType, i];
				}
			}else{
				emptySlot = i;
				break;
			}
		}
		// if no effect, create one;
		GameObject effect = Object.Instantiate (SilverExplosionsPrefabs[explosionType]);
		effect.SetActive(false);
		silverExplosions[explosionType,emptySlot] = effect;
		return effect;
	}
	
	public JewelScore GetPooledScore(int score){

		// Returns null once all 100 labels are showing.
		for(int i=0;i<jewelScores.Count;i++){
			if(!jewelScores[i].MyGameObject.activeSelf){
				return jewelScores[i];
			}
		}
		return null;
	}
	
	public GameObject GetPooledSpawnStarEffect(){
		// Fixed pool of 100; returns null when all are active.
		for(int i=0;i<starSpawnEffects.Count;i++){
			if(!starSpawnEffects[i].activeInHierarchy){
				return starSpawnEffects[i];
			}
		}
		return null;
	}
	
	public GameObject GetPooledDustEffect(){
		// Fixed pool of ten; returns null when all are active.
		for(int i=0;i<dustEffects.Count;i++){
			if(!dustEffects[i].activeInHierarchy){
				return dustEffects[i];
			}
		}
		return null;
	}

	public Jewel GetPooledFruit(string name){
		// Reuses the first inactive fruit, otherwise grows the list.
		for(int i=0;i<fruits.Count;i++){
			if(!fruits[i].MyGameObject.activeInHierarchy){	
				return fruits[i];
			}
		}
		GameObject fruit = Object.Instantiate (FruitPrefab);
		Jewel jewel = fruit.GetComponent<Jewel>();
		
		fruits.Add(jewel);
		
		return jewel;		
	}
	
	public int GetActiveFruitCount(){
		// Counts the fruits currently in play by their active state.
		int count = 0;
		for(int i=0;i<fruits.Count;i++){
			if(fruits[i].MyGameObject.activeInHierarchy){
				count ++;
			}
		}
		return count;
	}
	
	public Jewel GetPooledBomb(){
		// Grows on demand; a new bomb is deactivated before being returned.
		for(int i=0;i<bombs.Count;i++){
			if(!bombs[i].MyGameObject.activeInHierarchy){
				return bombs[i];
			}
		}
		GameObject bomb = Object.Instantiate (BombPrefab);
		bomb.SetActive(false);
		Jewel jewel = bomb.GetComponent<Jewel>();
		bombs.Add(jewel);
		return jewel;
	}

    public GameObject GetPooledJewelShatter(string color)
    {
        // Matches on the instance's tag, which Instantiate copies from the prefab, so a colour has
        // free effects only if some shatter prefab carries that tag; returns null when none is
        // free.
        foreach (GameObject g in shatterEffects)
        {
            if (g.tag == color && !g.activeInHierarchy)
                return g;
        }
        return null;
    }

    public GameObject GetPooledThunderbolt()
    {
        // Grows on demand; a new thunderbolt is deactivated before being returned.
        foreach (GameObject tb in thunderbolts)
        {
            if (!tb.gameObject.activeInHierarchy)
            {
                return tb;
            }
        }
        GameObject thunderbolt = Object.Instantiate(ThunderboltPrefab);
        thunderbolt.SetActive(false);
        thunderbolts.Add(thunderbolt);
        return thunderbolt;
    }
}
