/*
 * Models a breakable board block that absorbs jewel hits. A hit is first filtered by colour and
 * neighbour rules, then forwarded to an attached chain child if one exists. Otherwise it counts
 * down HitLives, showing one sprite per remaining life. On the last life it plays the break
 * effect, clears its level cell, and either destroys itself or hands off to a Boulder component.
 * AddChain and AddChainLock stack a child Crate prefab on top, copying this block's tag and hit
 * rules, so the child takes every hit until it is gone.
 */
using UnityEngine;

public class Crate : MonoBehaviour, Block {

	public SpriteRenderer spriteRenderer;
	public Sprite[] HitSprites;
	public AudioClip HitSound;
	public AudioClip CrackSound;
	/// <summary>
	/// HitLives indexes HitSprites as HitLives - 1, so HitSprites needs at least HitLives entries;
	/// with 3 lives the sprite drops from index 2 to 1 to 0, and the next hit breaks the block.
	/// </summary>
	public int HitLives = 1;
	public GameObject[] ExplosionBits ;
	/// <summary>
	/// Parent is set when this crate is a chain on another block; a crate with a Parent leaves the
	/// level cell alone when it breaks.
	/// </summary>
	public GameObject Parent;
	public GameObject Child;
	public GameObject BreakEffect;
	public GameObject ChainLockPrefab;
	public GameObject ChainPrefab;
    public bool ColorSensitive;
	public bool AddDust;
	public bool AllowNeighborHit;
	public int column;
	public int row;
	private Transform myTransform;
	private Boulder boulder;

	void Awake() {
		myTransform = transform;
		spriteRenderer = GetComponent<SpriteRenderer>();
		boulder = GetComponent<Boulder>();
	}

	public void AddChain() {
		GameObject prefab = Instantiate(ChainPrefab, transform.position, Quaternion.identity);
		prefab.transform.parent = transform;
		Child = prefab;
		prefab.tag = tag;
		Crate crate = prefab.GetComponent<Crate>();
		crate.Parent = gameObject;
		crate.AllowNeighborHit = AllowNeighborHit;
		crate.ColorSensitive = ColorSensitive;
		// Boulder hosts swap the chain's sprite for the boulder's large chain sprite.
		if (boulder != null)
			prefab.GetComponent<SpriteRenderer>().sprite = boulder.BigChainSprite;
	}

	public void AddChainLock() {
		GameObject prefab = Instantiate(ChainLockPrefab, transform.position, Quaternion.identity);
		prefab.transform.parent = transform;
		Child = prefab;
		prefab.tag = tag;
		Crate crate = prefab.GetComponent<Crate>();
		crate.Parent = gameObject;
		crate.AllowNeighborHit = AllowNeighborHit;
		crate.ColorSensitive = ColorSensitive;
		// The lock prefab is expected to carry its own chain Child, which gets the same tag and
		// hit rules so both layers filter hits alike.
		Crate chainCrate = crate.Child.GetComponent<Crate>();
		chainCrate.AllowNeighborHit = AllowNeighborHit;
		chainCrate.ColorSensitive = ColorSensitive;
		chainCrate.tag = tag;
		if (boulder != null)
			prefab.GetComponent<SpriteRenderer>().sprite = boulder.BigChainSprite;
	}

    /// <summary>
    /// Lives below 1 or above HitSprites.Length would index outside HitSprites.
    /// </summary>
    public virtual void SetLives(int lives) {
        HitLives = lives;
        spriteRenderer.sprite = HitSprites[HitLives - 1];
    }

    public void SetLocation(int _column, int _row) {
        column = _column;
        row = _row;
    }

    public virtual void OnHit(Jewel jewel, bool neighborHit, int powerup) {
        // Colour-sensitive crates ignore jewels whose tag differs from their own; chain children
        // copy the tag, so they filter the same way.
        if (ColorSensitive && jewel.tag != tag) return;
        if (neighborHit && !AllowNeighborHit) return;
        // While a chain child exists the hit goes to it and this crate takes no damage.
        if (Child) {
			Child.GetComponent<Crate>().OnHit(jewel, neighborHit, powerup);
        } else if (HitLives > 1) {
            HitLives--;
            spriteRenderer.sprite = HitSprites[HitLives - 1];
			if (AddDust) {
				GameObject go = PoolManager.current.GetPooledDustEffect();
				if (go) {
					go.transform.position = myTransform.position;
					go.SetActive(true);
				}
			}
            if (HitSound)
                SoundManager.current.PlaySound(HitSound);
        } else {
			if (AddDust) {
				GameObject go = PoolManager.current.GetPooledDustEffect();
				if (go) {
					go.transform.position = myTransform.position;
					go.SetActive(true);
				}
			}
            //Explode crate to bits
			if (BreakEffect) {
				BreakEffect.transform.parent = transform.parent;
				BreakEffect.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
				BreakEffect.SetActive(true);
				for (int i=0; i<ExplosionBits.Length; i++) {
					ExplosionBits[i].GetComponent<Rigidbody2D>().AddForceAtPosition(new Vector2(0,200),new Vector2(transform.position.x,transform.position.y-3));
				}
			}
			// Only a top-level block owns its level cell, so only it writes null and map code 1
			// back for that cell.
			if (Parent == null) {
				GameManager.current.getLevel().SetBlockLocation(null, column, row);
				GameManager.current.getLevel().setLevelMapCodeAtLocation(1, column, row);
			}
			if (CrackSound)
				SoundManager.current.PlaySound(CrackSound);
			// A Boulder component takes over destruction at this column and row; otherwise the
			// GameObject itself is destroyed.
			if (boulder != null)
				boulder.BoulderDestroy(column, row);
			else
                Destroy(gameObject);
        }
	}

}
