/*
 * Drives a bat enemy on the jewel grid. A timer in Update periodically starts _MoveAround, which
 * glides the bat to a random free cell from GetDestination and keeps the level's ghost map in step
 * with its column and row. After each glide the bat either drops its carried colour bomb onto the
 * jewel below, replacing that jewel with a pooled bomb, or, if it carries none, flies off to the
 * right to collect a new random colour and comes back. OnHit takes power-up hits in three stages
 * until Explode removes the bat.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class Bat : Ghost
{
	public GameObject Explosion;											
	public GameObject HitEffect;											
	public GameObject DestroyEffect;										
	public GameObject DestroyEffect2;										
	public SpriteRenderer HeadSpriteRenderer;								
	public Sprite DamagedHead;												
	/// <summary>
	/// OnHit loops to LeftWingSpriteRenderers.Length, so RightWingSpriteRenderers and DamagedWings
	/// need at least that many entries; DamagedWings[i] goes on the i-th wing of both sides.
	/// </summary>
	public SpriteRenderer[] LeftWingSpriteRenderers;						
	public SpriteRenderer[] RightWingSpriteRenderers;						
	public Sprite[] DamagedWings;											
	 private Animator anim;														
	 /// <summary>
	 /// Set just before Destroy in Explode; later OnHit and MoveAround calls then return at once.
	 /// </summary>
	 protected bool isDestroyed = false;										
	 /// <summary>
	 /// Time.time of the last accepted hit; hits arriving within 0.4 seconds after it are ignored.
	 /// </summary>
	 protected float LastHitTime = 0;
	 /// <summary>
	 /// True from MoveAround until a glide finishes. After a bomb drop it stays true, because the
	 /// follow-up glide clears it. While it is true the bat cannot be hit or start another move.
	 /// </summary>
	 protected bool isMoving = false;											
    public AudioClip[] HitSounds;											
	/// <summary>
	/// Whether this object is active tells whether the bat carries a bomb; its tag holds the bomb's
	/// jewel colour.
	/// </summary>
	public GameObject BatBomb;												
	public SpriteRenderer BatBombSpriteRenderer;							
	/// <summary>
	/// Picked by colour in _MoveAround: blue, red, green, pink, yellow and white map to entries 0
	/// to 5.
	/// </summary>
	public Sprite[] BombSprites;											
	/// <summary>
	/// At 1.0 a glide takes about one second, whatever its length.
	/// </summary>
	private float moveSpeed = 1.0f;											
	/// <summary>
	/// Goes 3 to 2 to 1, and the next accepted hit explodes the bat, so it takes three accepted
	/// hits in all.
	/// </summary>
	public int HitPoints = 3;												

	/// <summary>
	/// Seconds until the next move; Update counts it down and refills it from MoveInterval plus a
	/// random extra.
	/// </summary>
	protected float NextMove = 0;											
	protected float MoveInterval = 14;

	/// <summary>
	/// Puts HitEffect and its children on the GameHeader sorting layer and the two destroy effects
	/// on Shop, except DestroyEffect2's children, which go on GameHeader; every direct child looped
	/// over must carry a ParticleSystem.
	/// </summary>
	private void Awake()													
	{
		anim = GetComponent<Animator>();									 
		
		HitEffect.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";		
		foreach (Transform child in HitEffect.transform)						
		{
			child.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
		}
		DestroyEffect.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "Shop";		
		DestroyEffect2.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "Shop";		
		foreach (Transform child in DestroyEffect2.transform)					
		{
			child.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
		}
	}			

	private void Start()													
	{
		// The first move comes 16 to 18.5 seconds after start; later ones come every 14 to 19.5
		// seconds.
		NextMove = MoveInterval + Random.Range(2.0f, 4.5f);						
	}	

	private void Update()													
	{
		if (GameManager.current.GameMode != GameManager.GameModes.Play)
			return;

		if (!GameManager.current.AllowMove)
			return;

		NextMove -= Time.deltaTime;

		// If the timer runs out while the board is not landed, NextMove keeps falling below zero,
		// and the move fires on the first landed frame.
		if (NextMove <= 0 && GameManager.current.IsLanded)
		{
				MoveAround();															
				NextMove = MoveInterval + Random.Range(0.0f, 5.5f);						
		}
	}
		
	public override void OnHit(int powerup)									
	{
		// Hits are ignored during a glide, after destruction, for power-up codes other than 1 and
		// 2, and within 0.4 seconds of the previous accepted hit.
		if (isMoving)														
			return;

		if (isDestroyed)													
			return;
		
		if (powerup != 1 && powerup != 2)									
			return;

		if (LastHitTime > (Time.time - 0.4f))								
			return;

		LastHitTime = Time.time;											

		if (HitPoints == 3)													
		{
			HeadSpriteRenderer.sprite = DamagedHead;						
			HitEffect.SetActive(true);										
				
			SoundManager.current.PlaySound(HitSounds[0]);					
			HitPoints = 2;													
			StartCoroutine(ShowHitEffect());								
		}
		else if (HitPoints == 2)											
		{
			for (int index = 0; index < LeftWingSpriteRenderers.Length; index++)	
			{
				LeftWingSpriteRenderers[index].sprite = DamagedWings[index];		
				RightWingSpriteRenderers[index].sprite = DamagedWings[index];		
			}
			HitEffect.SetActive(true);											
				
			SoundManager.current.PlaySound(HitSounds[0]);						
			HitPoints = 1;														
			StartCoroutine(ShowHitEffect());									
		}
		else																
		{
			// Any HitPoints value other than 3 or 2 ends here, so the third accepted hit explodes
			// the bat.
			Explode();														
		}
	}
	/// <summary>
	/// Pauses the animator and bobs the bat 0.05 units up for five frames and back down for five,
	/// so its position ends where it started.
	/// </summary>
	private IEnumerator ShowHitEffect()
	{
		anim.speed = 0;
		for(int index = 0; index < 5; index++)
		{
			transform.position += new Vector3(0.0f, 0.05f, 0.0f);
			yield return null;
		}
		for(int index = 0; index < 5; index++)
		{
			transform.position -= new Vector3(0.0f, 0.05f, 0.0f);
			yield return null;
		}
		anim.speed = 1;

		yield return null;
	}
	public void MoveAround()												
	{
		if (GameManager.current.GameMode != GameManager.GameModes.Play || isDestroyed || isMoving)
			return;

		// Set before the coroutine starts, so a second call in the same frame is rejected.
		isMoving = true;													
		StartCoroutine(_MoveAround());
	}

	private IEnumerator _MoveAround()										
	{
		bool bombPlaced = false;
		 Level level = GameManager.current.getLevel();
		// GetDestination returns (-1, -1) when no cell qualifies; then nothing moves and isMoving
		// is cleared at the end.
		Vector2 destination = GetDestination();
		
		if(destination.x >= 0)
		{
			// The bat faces left at positive x scale: moving left forces a positive scale, moving
			// right a negative one.
			if(destination.x < column)
			{
				if(transform.localScale.x < 0)
				{
					transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
				}
			}
			if(destination.x > column)
			{
				if(transform.localScale.x > 0)
				{
					transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
				}
			}

			// The new cell is claimed before the old one is cleared; GetDestination never picks a
			// cell in the current column, so the two calls never touch the same cell.
			GameManager.current.getLevel().SetGhostLocation(this, (int)destination.x, (int)destination.y);
			GameManager.current.getLevel().SetGhostLocation(null, column, row);			
			column = Mathf.FloorToInt(destination.x);									
			row = Mathf.FloorToInt(destination.y);										

			// Each axis steps by its full distance times moveSpeed per second, so both axes arrive
			// together after about 1/moveSpeed seconds. For example, going from (2,5) to (6,3), x
			// gains 4*dt and y loses 2*dt each frame.
			float xMoveSize = Mathf.Abs(transform.position.x - column);
			float yMoveSize = Mathf.Abs(transform.position.y - row);					

			// Exact float equality is reached because every step is clamped to the target value.
			while (transform.position.x != column || transform.position.y != row)
			{
				Vector3 newPosition = new Vector3(transform.position.x, transform.position.y, 0.5f);	
				
				if (transform.position.x < column)											
				{
					newPosition.x += moveSpeed * Time.deltaTime * xMoveSize;				
					if (newPosition.x > column)												
						newPosition.x = column;												
				}
				else if (transform.position.x > column)										
				{
					newPosition.x -= moveSpeed * Time.deltaTime * xMoveSize;				
					if (newPosition.x < column)												
						newPosition.x = column;												
				}

				if (transform.position.y < row)												
				{
					newPosition.y += moveSpeed * Time.deltaTime * yMoveSize;				
					if (newPosition.y > row)												
						newPosition.y = row;												
				}
				else if (transform.position.y > row)										
				{
					newPosition.y -= moveSpeed * Time.deltaTime * yMoveSize;				
					if (newPosition.y < row)												
						newPosition.y = row;												
				}

				transform.position = newPosition;											
				yield return null;															
			}	
			// A carried bomb is dropped onto the jewel directly below the bat's new cell, at row -
			// 1.
			if(BatBomb.activeSelf == true) 
			{ 
				Jewel newJewel = GameManager.current.getLevel().GetJewel(column, row - 1);
				if(newJewel)
				{
					bool AllowDrop = true;
					// The drop is refused if the bat's own cell or the cell below, left or right
					// of the target already holds a jewel of the bomb's colour, unless the target
					// jewel itself has that colour. Orbs, locked, fruit, destroyed, immovable and
					// bomb jewels are refused in every case.
					if(level.GetJewel(column, row) && level.GetJewel(column, row).tag == BatBomb.tag) { AllowDrop = false; }
					if(level.GetJewel(column, row - 2) && level.GetJewel(column, row - 2).tag == BatBomb.tag) { AllowDrop = false; }
					if(level.GetJewel(column - 1, row - 1) && level.GetJewel(column - 1, row - 1).tag == BatBomb.tag) { AllowDrop = false; }
					if(level.GetJewel(column + 1, row - 1) && level.GetJewel(column + 1, row - 1).tag == BatBomb.tag) { AllowDrop = false; }
				
					if(newJewel.tag == BatBomb.tag) { AllowDrop = true; }
					if(newJewel.tag == "orb" || newJewel.IsLocked() || newJewel.IsFruit || newJewel.IsDestroyed || newJewel.AllowMove == false || newJewel.IsBomb) { AllowDrop = false; }
					if(AllowDrop == true)
					{
						Jewel newBomb = PoolManager.current.GetPooledBomb();
						newBomb.tag = newBomb.color = BatBomb.tag;
						// Map code 1 is written at the target cell; the pooled bomb then takes
						// column and row - 1, is placed on the replaced jewel's position, and that
						// jewel is hidden.
						level.setLevelMapCodeAtLocation(1, column, row - 1);
						
						newBomb.BombPref.SetColor(BatBomb.tag);
						newBomb.MyGameObject.SetActive(true);
						newBomb.BombPref.CountDown();
						newBomb.column = column;
						newBomb.row = row - 1;
						newBomb.MyTransform.position = new Vector2(newJewel.column, newJewel.row);
						newBomb.MyGameObject.SetActive(true);
						newBomb.IsLanded = true;
						newJewel.gameObject.SetActive(false);
						BatBomb.SetActive(false);
						// A new glide starts at once, and bombPlaced stops this one from clearing
						// isMoving. That glide finds no bomb carried, so it fetches the next one
						// and clears the flag.
						StartCoroutine(_MoveAround());
						bombPlaced = true;
					}
				}
			}else
			{
				// With no bomb carried, the bat flies right at 4 units per second (moveSpeed * 2 *
				// 2) until x reaches 11, takes a random jewel colour, and flies back to the x
				// recorded here.
				float defaultPos = transform.position.x;
				if(transform.localScale.x > 0)
				{
					transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
				}
				while(transform.position.x < 11)
				{
					transform.position += new Vector3(moveSpeed * 2.0f * Time.deltaTime * 2.0f, 0.0f, 0.0f);
					yield return null;
				}

				BatBomb.SetActive(true);
				BatBomb.tag = level.GetRandomJewelColor();
				// A colour outside these six leaves the previous sprite in place.
				switch(BatBomb.tag)
				{
					case "blue":
						BatBombSpriteRenderer.sprite = BombSprites[0];
					break;
					case "red":
						BatBombSpriteRenderer.sprite = BombSprites[1];
					break;
					case "green":
						BatBombSpriteRenderer.sprite = BombSprites[2];
					break;
					case "pink":
						BatBombSpriteRenderer.sprite = BombSprites[3];
					break;
					case "yellow":
						BatBombSpriteRenderer.sprite = BombSprites[4];
					break;
					case "white":
						BatBombSpriteRenderer.sprite = BombSprites[5];
					break;
				}
				if(transform.localScale.x < 0)
				{
					transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
				}
				while(transform.position.x > defaultPos)
				{
					
					transform.position -= new Vector3(moveSpeed * 2.0f * Time.deltaTime * 2.0f, 0.0f, 0.0f);
					yield return null;
				}
				// Snaps back exactly, since the last frame's step can overshoot defaultPos.
				transform.position = new Vector3(defaultPos, transform.position.y, transform.position.z);
				

			}
		}
		if(bombPlaced == false)
		{
			isMoving = false;												
		}
		yield return null;
	}

	protected void Explode()												
	{
		// Without an Explosion object nothing happens here, and isDestroyed is not set.
		if (Explosion)														
		{
			// The effects are unparented so they survive the Destroy call below.
			DestroyEffect.transform.parent = null;
			DestroyEffect.SetActive(true);			
			DestroyEffect2.transform.parent = null;
			DestroyEffect2.SetActive(true);			
			Explosion.transform.parent = null;
			Explosion.SetActive(true);			
			foreach (Transform child in Explosion.transform)
			{	
				// Each debris piece gets an upward push of 100, applied one unit below the bat's
				// centre.
				child.GetComponent<Rigidbody2D>().AddForceAtPosition(new Vector2(0,100.0f), new Vector2(transform.position.x, transform.position.y - 1.0f));	
			}
			SoundManager.current.PlayHitFireSound();							
			SoundManager.current.PlayBombExplosionSound();
			isDestroyed = true;													

			Destroy(gameObject);												
		}
	}
}
