/*
 * A board enemy that takes a walk across neighbouring jewel cells every so often, but only during
 * play while moves are allowed. It leaves a web on each cell it leaves and needs two valid hits to
 * destroy. Update counts down NextMove and calls MoveAround, which starts the _MoveAround
 * coroutine. Each step picks a cell with GetDestination, updates the level's ghost map and
 * column/row, then glides the transform there frame by frame. isMoving keeps only one walk running
 * at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Spider : Ghost
{
	public GameObject Explosion;
	public GameObject[] ExplosionBits;
	
	public GameObject ExplosionEffectPrefab;
	public GameObject FirstHitEffectPrefab;
	public Sprite DamagedBody;
	public GameObject[] Damages;
	
	bool isMoving = false;
	bool isDestroyed = false;	
	/// <summary>
	/// Start seeds this at 6–10 seconds. After each walk it is reset to MoveInterval plus 0–5.5, so
	/// later walks start 15–20.5 seconds apart.
	/// </summary>
	protected float NextMove;
	protected float MoveInterval = 15f;
	
	Animator anim;
	
	private float moveSpeed = 2f;
	
	/// <summary>
	/// The cell stood on before the latest step, so the next pick can avoid stepping straight back.
	/// It is (-1, -1) until the first step.
	/// </summary>
	private Vector2 lastPosition = new Vector2(-1, -1);
	
	private int HitPoints = 2;
	
	public SpriteRenderer bodySpriteRenderer;
	protected float LastHitTime;
	
	void Awake()
	{
		anim = GetComponent<Animator>();
	}
	
	void Start()
	{
		NextMove = Random.Range(6f, 10f);
	}
	
	/// <summary>
	/// Gives the spider the damaged look and the 1 hit point of a first hit, without the effect or
	/// sound.
	/// </summary>
	public void MakeOneHitPoint()
	{
		HitPoints = 1;
		for (int i = 0; i < Damages.Length; i ++)
		{
			Damages[i].SetActive(true);
		}
		bodySpriteRenderer.sprite = DamagedBody;
	}
	
	void Update()
	{
		if (GameManager.current.GameMode != GameManager.GameModes.Play)
		{
			return;
		}
		if (!GameManager.current.AllowMove)
		{
			return;
		}
		NextMove -= Time.deltaTime;
		// The countdown keeps running while the board is not landed, so the walk starts on the
		// first landed frame after it expires.
		if (NextMove <= 0 && GameManager.current.IsLanded)
		{
			MoveAround();
			NextMove = MoveInterval + Random.Range(0, 5.5f);
		}
	}
	
	public void MoveAround()
	{
		if (GameManager.current.GameMode != GameManager.GameModes.Play)
		{
			return;
		}
		if (isDestroyed || isMoving)
		{
			return;
		}
		isMoving = true;
		StartCoroutine(_MoveAround());
	}
	
	private Vector2 GetDestination()
	{
		// This (-1, -1) result means no neighbour qualified, and _MoveAround checks x >= 0 to skip
		// that step.
		Vector2 result = new Vector2(-1, -1);
		List<Jewel> neighbourJewels = new List<Jewel>();
		Level currLevel = GameManager.current.getLevel();
		if (currLevel.GetJewel(column + 1, row) != null)
		{
			neighbourJewels.Add(currLevel.GetJewel(column + 1, row));
		}
		if (currLevel.GetJewel(column - 1, row) != null)
		{
			neighbourJewels.Add(currLevel.GetJewel(column - 1, row));
		}
		if (currLevel.GetJewel(column, row + 1) != null)
		{
			neighbourJewels.Add(currLevel.GetJewel(column, row + 1));
		}
		if (currLevel.GetJewel(column, row - 1) != null)
		{
			neighbourJewels.Add(currLevel.GetJewel(column, row - 1));
		}
		List<Jewel> remainJewels = new List<Jewel>();
		
		for (int i = 0; i < neighbourJewels.Count; i ++)
		{
			if (!neighbourJewels[i].IsDestroyed)			
			{
				
				// A neighbour qualifies if its jewel is intact and either unlocked or on a Secret
				// map cell. This first pass also rejects the cell just left and any cell holding a
				// ghost or teleporter.
				if (!neighbourJewels[i].IsLocked() || currLevel.getLevelMapItemAtLocation(neighbourJewels[i].column, neighbourJewels[i].row) == (int)LevelItem.Item.Secret)
				{
					if (neighbourJewels[i].column != Mathf.FloorToInt(lastPosition.x) ||
						neighbourJewels[i].row != Mathf.FloorToInt(lastPosition.y))
					{
						if (currLevel.GetGhostAtLocation(neighbourJewels[i].column, neighbourJewels[i].row) == null &&
							currLevel.GetTeleporterAtLocation(neighbourJewels[i].column, neighbourJewels[i].row) == null)	
						{
							// Ordinary cells are added twice and Secret cells once. So with one of
							// each, the ordinary cell is picked two times out of three.
							if (currLevel.getLevelMapItemAtLocation(neighbourJewels[i].column, neighbourJewels[i].row) == (int)LevelItem.Item.Secret)
							{
								remainJewels.Add(neighbourJewels[i]);
							}
							else
							{
								for (int j = 0; j < 2; j ++)
									remainJewels.Add(neighbourJewels[i]);
							}
						}					
					}
				}
			}
		}
		// If the strict pass finds nothing, this retry allows the previous cell and teleporter
		// cells but still skips other ghosts, so a cornered spider can step back.
		if (remainJewels.Count == 0)
		{
			for (int i = 0; i < neighbourJewels.Count; i ++)
			{
				if (!neighbourJewels[i].IsDestroyed)			
				{
					if (!neighbourJewels[i].IsLocked() || currLevel.getLevelMapItemAtLocation(neighbourJewels[i].column, neighbourJewels[i].row) == (int)LevelItem.Item.Secret)
					{
						if (currLevel.GetGhostAtLocation(neighbourJewels[i].column, neighbourJewels[i].row) == null )
						{
							remainJewels.Add(neighbourJewels[i]);
						}					
					}
				}
			}
		}
		if (remainJewels.Count > 0)
		{
			Jewel j = remainJewels[Random.Range(0, remainJewels.Count)];
			result = new Vector2(j.column, j.row);
		}
		return result;
	}
	
	IEnumerator _MoveAround()
	{
		anim.SetTrigger("Walk");
		// Integer Random.Range excludes the maximum, so a walk tries 2 to 4 steps. A step with no
		// destination is skipped, not retried.
		int moveLength = Random.Range(2, 5);
		
		for (int s = 0; s < moveLength; s ++)
		{
			Vector2 destination = GetDestination();
			if (destination.x >= 0)
			{
				lastPosition = new Vector2(column, row);
				if (destination.x < column)
				{
					transform.rotation = Quaternion.Euler(new Vector3(0, 0, -90));
				}
				if (destination.x > column)
				{
					transform.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
				}
				
				// Vertical checks run after the horizontal ones, so they would win if both axes
				// changed.
				if (destination.y < row)
				{
					transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
				}
				if (destination.y > row)
				{
					transform.rotation = Quaternion.Euler(new Vector3(0, 0, 180));
				}
				
				
				
				// The ghost map is updated before column and row change, so the old cell is
				// cleared using the pre-move coordinates.
				GameManager.current.getLevel().SetGhostLocation(this, (int)destination.x, (int)destination.y);
				GameManager.current.getLevel().SetGhostLocation(null, column, row);
								
				// A web is left on the vacated cell unless that cell is locked or holds a
				// teleporter.
				if (!GameManager.current.getLevel().IsCellLocked(column, row))
				{
					if (GameManager.current.getLevel().GetTeleporterAtLocation(column, row) == null)		
					{
						GameManager.current.AddItem("Web", column, row);	
						SoundManager.current.PlaySound(SoundManager.current.WebCreateSound);
					}
				}
				
				column = Mathf.FloorToInt(destination.x);
				row = Mathf.FloorToInt(destination.y);
				
				// Speed is scaled by the starting distance, so each step takes about 1 / moveSpeed
				// = 0.5 seconds whatever its length.
				float xMoveSize = Mathf.Abs(transform.position.x - column);
				float yMoveSize = Mathf.Abs(transform.position.y - row);
				
				while (transform.position.x != column || transform.position.y != row)
				{
					// z is forced to 0.5. Each axis is clamped on overshoot, so the loop's exact
					// equality test is eventually met.
					Vector3 newPosition = new Vector3(transform.position.x, transform.position.y, 0.5f);
					if (transform.position.x < column)
					{
						newPosition.x += moveSpeed * Time.deltaTime * xMoveSize;
						if (newPosition.x > column)
						{
							newPosition.x = column;
						}
					}
					else if (transform.position.x > column)
					{
						newPosition.x -= moveSpeed * Time.deltaTime * xMoveSize;
						if (newPosition.x < column)
						{
							newPosition.x = column;
						}
					}
					
					if (transform.position.y < row)
					{
						newPosition.y += moveSpeed * Time.deltaTime * yMoveSize;
						if (newPosition.y > row)
						{
							newPosition.y = row;
						}
					}
					else if (transform.position.y > row)
					{
						newPosition.y -= moveSpeed * Time.deltaTime * yMoveSize;
						if (newPosition.y < row)
						{
							newPosition.y = row;
						}
					}
					transform.position = newPosition;
					yield return null;
				}
				
				
			}
		}	
		yield return null;
		// isMoving is cleared only after the whole walk, which lets MoveAround start the next one.
		isMoving = false;
		anim.SetTrigger("Idle");
		yield return null;
	}
	
	public override void OnHit(int powerup)
	{
		// Hits within 0.4 seconds of the last one are dropped. The timestamp is refreshed before
		// the destroyed and powerup checks, so even ignored hits restart this window.
		if (LastHitTime > Time.time - 0.4f)
		{
			return;
		}
		LastHitTime = Time.time;
		if (isDestroyed)
		{
			return;
		}
		
		if (powerup != 1 && powerup != 2)
		{
			return;
		}
		if (HitPoints == 2)
		{
			HitPoints = 1;
			for (int i = 0; i < Damages.Length; i ++)
			{
				Damages[i].SetActive(true);
			}
			bodySpriteRenderer.sprite = DamagedBody;
			
			// The effect and its direct children that have a ParticleSystem are switched to the
			// GameHeader sorting layer.
			GameObject eff = Instantiate(FirstHitEffectPrefab, transform.position, Quaternion.identity);
			eff.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
			
			foreach (Transform seff in eff.transform)
			{
				if (seff.GetComponent<ParticleSystem>() != null)
				{
					seff.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
				}
			}
			
			SoundManager.current.PlayHitFireSound();
		}
		else
		{
			StopAllCoroutines();
			Explode();
		}
	}
	
	protected void Explode()
	{
		// Nothing happens when Explosion is unassigned.
		if (Explosion)
		{
			// The debris is unparented so it survives Destroy(gameObject). Each child Rigidbody2D
			// then gets an upward force of 150 applied 2 units below the spider.
			Explosion.transform.parent = null;
			Explosion.SetActive(true);
			GameObject EffObj = Instantiate(ExplosionEffectPrefab, transform.position, Quaternion.identity);
			EffObj.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
			
			foreach (Transform eff in EffObj.transform)
			{
				if (eff.GetComponent<ParticleSystem>() != null)
				{
					eff.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
				}
			}
			
			EffObj.SetActive(true);
			foreach (Transform b in Explosion.transform)
			{ 
				Rigidbody2D ri = b.GetComponent<Rigidbody2D>();
				ri.AddForceAtPosition(new Vector2(0, 150), new Vector2(transform.position.x, transform.position.y - 2));
			}
			
			SoundManager.current.PlayHitFireSound();
			SoundManager.current.PlayBombExplosionSound();
			isDestroyed = true;
			Destroy(gameObject);
		}
	}
}
