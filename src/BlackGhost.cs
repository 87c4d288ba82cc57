/*
 * Drives a scythe-carrying ghost on the jewel grid. When Update's timer runs out on a landed
 * board, the ghost either swings at the jewel on the side it faces or glides to a random free cell
 * from GetDestination, updating the level's ghost map. A swing turns the jewel into a skull item
 * whose kind follows the level set by EnableFire. OnHit takes power-up hits in three stages,
 * knocking off parts and, at the second, dropping the scythe, before Explode removes the ghost.
 * EnableSythe sets the move interval to 12 seconds with the scythe and 7 without; DropSythe sets
 * 7.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class BlackGhost : Ghost
{
	public GameObject Explosion;					
	public GameObject GhostHitEffect;				
	public GameObject ExplosionEffectPrefab;				
	/// <summary>
	/// OnHit uses indices 0 and 1 of FirstHits and SecondHits, so each needs at least two entries.
	/// </summary>
	public GameObject[] FirstHits;					
	public GameObject[] SecondHits;					
	/// <summary>
	/// Entry n - 1 is the fire shown for fire level n.
	/// </summary>
	public GameObject[] SytheFires;					
	public GameObject RightHand;					
	public GameObject SytheHand;					
	public GameObject Sythe;						
	/// <summary>
	/// Needs exactly two entries, because Awake copies each one's local position into
	/// _SytheEffectPositions, which has two slots, and then reads both slots back.
	/// </summary>
	public GameObject[] SytheEffects;				
	public AudioClip[] HitSounds;					
	private Animator _anim;							
	protected bool isDestroyed = false;				
	protected float LastHitTime = 0;
	/// <summary>
	/// True while a glide runs and blocks hits and further moves; a scythe swing does not set it.
	/// </summary>
	protected bool isMoving = false;				
	/// <summary>
	/// In HitSythe, 0 to 3 give Skull, FireSkull, InfernoSkull or BlazeSkull; any other value adds
	/// no item.
	/// </summary>
	private int _fireLevel = 0;						
	/// <summary>
	/// Local positions of the scythe effects, captured in Awake and restored after each swing,
	/// because HitSythe moves the effects into world space at the target.
	/// </summary>
	private Vector3[] _SytheEffectPositions = new Vector3[]{Vector3.zero, Vector3.zero};

	/// <summary>
	/// Cleared by EnableSythe(false) and DropSythe. A swing also requires Sythe to be active in the
	/// hierarchy.
	/// </summary>
	private bool HasSythe = true;

	private float moveSpeed = 1.0f;					
	public int HitPoints = 3;						

	protected float NextMove = 0;					
	protected float MoveInterval = 7;
	/// <summary>
	/// Puts the scythe effects on the Ghost sorting layer at orders 40 and 41, and the scythe fires
	/// at order 12, including every direct child, which must carry a ParticleSystem.
	/// </summary>
	private void Awake()
	{
		_anim = GetComponent<Animator>();
		for(int index = 0; index < SytheEffects.Length; index++)
		{
			SytheEffects[index].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "Ghost";					
			SytheEffects[index].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = (40 + index);
			foreach (Transform child in SytheEffects[index].transform)											
			{
				child.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "Ghost";
				child.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = (40 + index);
			}		
			_SytheEffectPositions[index] = SytheEffects[index].transform.localPosition;
		}

		for(int index = 0; index < SytheFires.Length; index++)
		{
			SytheFires[index].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "Ghost";
			SytheFires[index].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 12;

			foreach (Transform child in SytheFires[index].transform)
			{
				child.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "Ghost";
				child.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 12;
			}
		}

		for(int index = 0; index < _SytheEffectPositions.Length; index++)
		{
			_SytheEffectPositions[index] = SytheEffects[index].transform.localPosition;
		}
	}			

	private void Start()
	{
		// The first move comes 7 to 12.5 seconds after start.
		NextMove = MoveInterval + Random.Range(0.0f, 5.5f);						
	}	

	/// <summary>
	/// Passing true only sets the flag and the 12-second interval; the hand objects change only
	/// when disabling.
	/// </summary>
	public void EnableSythe(bool _enable)
	{
		HasSythe = _enable;
		if(_enable == false)
		{
			RightHand.SetActive(true);
			SytheHand.SetActive(false);
		}

		if(HasSythe == true)
		{
			MoveInterval = 12;
		}
		else
		{
			MoveInterval = 7;
		}
	}

	/// <summary>
	/// Activates only SytheFires[firelevel - 1]. Fires from an earlier level stay active, and level
	/// 0 or a level beyond the array shows no new fire; for example, EnableFire(2) shows
	/// SytheFires[1].
	/// </summary>
	public void EnableFire(int firelevel)
	{
		_fireLevel = firelevel;
		for(int index = 0; index < SytheFires.Length; index++)
		{
			if((index + 1) == _fireLevel)
			{
				SytheFires[index].SetActive(true);
			}
		}
	}

	private void Update()
	{
		if (GameManager.current.GameMode != GameManager.GameModes.Play)
			return;

		if (!GameManager.current.AllowMove)
			return;

		NextMove -= Time.deltaTime;

		if (NextMove <= 0 && GameManager.current.IsLanded)
		{
			bool hasJewelToHit = false;
			Jewel target = null;
			// Positive x scale means facing right (see _MoveAround), so the target is the
			// neighbour on that side.
			if(transform.localScale.x > 0)
			{
				target = GameManager.current.getLevel().GetJewel(column + 1, row);
			}
			else
			{
				target = GameManager.current.getLevel().GetJewel(column - 1, row);
			}
			
			// The jewel must exist, be unlocked and movable, and not be a bomb, fruit, destroyed
			// or power-up 3; HitSythe checks the same rules again.
			if(target && !target.IsLocked() && !target.IsBomb && !target.IsDestroyed && !target.IsFruit && target.AllowMove && target.PowerUp != 3)
			{
				hasJewelToHit = true;
			}
			// Random.Range(0, 2) returns 0 or 1, so an eligible swing happens about half the time.
			// Otherwise, including when no target qualifies, the ghost moves.
			if(Random.Range(0, 2) == 1 && hasJewelToHit == true && Sythe.activeInHierarchy == true && HasSythe == true)
			{
				StartCoroutine(HitSythe(target));
				
			}else
			{
				MoveAround();
			}
			
			// The timer resets whether a swing or a move was chosen, even if MoveAround refuses to
			// run.
			NextMove = MoveInterval + Random.Range(0.0f, 5.5f);						
		}
	}

	private IEnumerator HitSythe(Jewel _target)
	{
		 // sanity check
		if(!_target.IsLocked() && !_target.IsBomb && !_target.IsDestroyed && !_target.IsFruit && _target.AllowMove && _target.PowerUp != 3)
		{
			// Marking the jewel destroyed at once makes it fail these eligibility checks during
			// the 0.4 seconds before it is hidden.
			_target.IsDestroyed = true;
			_anim.SetTrigger("SytheHit");
			yield return new WaitForSeconds(0.3f);

			// The effects are unparented so they stay at the target's world position while they
			// play.
			for(int index = 0; index < SytheEffects.Length; index++)
			{
				SytheEffects[index].transform.parent = null;
				SytheEffects[index].transform.position = _target.transform.position;
				SytheEffects[index].SetActive(true);
			}

			yield return new WaitForSeconds(0.1f);

			// The skull kind follows _fireLevel; a level outside 0 to 3 leaves the jewel hidden
			// with no item in its place.
			if(_fireLevel == 0)
			{
				GameManager.current.AddItem("Skull", _target.column, _target.row);
			}
			if(_fireLevel == 1)
			{
				GameManager.current.AddItem("FireSkull", _target.column, _target.row);
			}
			if(_fireLevel == 2)
			{
				GameManager.current.AddItem("InfernoSkull", _target.column, _target.row);
			}
			if(_fireLevel == 3)
			{
				GameManager.current.AddItem("BlazeSkull", _target.column, _target.row);
			}

			SoundManager.current.PlayCreateFireSound(0);
			_target.MyGameObject.SetActive(false);

			yield return new WaitForSeconds(1.0f);

			// After a second the effects go back under SytheHand at their recorded local
			// positions; they are not deactivated here.
			for(int index = 0; index < SytheEffects.Length; index++)
			{
				SytheEffects[index].transform.parent = SytheHand.transform;
				SytheEffects[index].transform.localPosition = _SytheEffectPositions[index];
			}
		}
		yield return null;
	}
	
	public override void OnHit(int powerup)											
	{
		if (isMoving)																
			return;

		if (isDestroyed)															
			return;
		
		if (powerup != 1 && powerup != 2)											
			return;

		if (LastHitTime > (Time.time - 0.4f))										
			return;

		LastHitTime = Time.time;													

		// First stage: FirstHits[1] is shown and SecondHits[1] is knocked off. The second stage
		// does the same with index 0 and may drop the scythe, and the third accepted hit explodes
		// the ghost.
		if (HitPoints == 3)															
		{
			FirstHits[1].gameObject.SetActive(true);								
			// This loop runs once, for index 1.
			for(int index = 1; index < 2; index++)
			{
				GameObject effect = Instantiate(GhostHitEffect, SecondHits[index].transform.position, Quaternion.identity);
				effect.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
				foreach (Transform child in effect.transform)													
				{
					if(child.GetComponent<ParticleSystem>() != null)
					{
						child.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
					}
				} 
				// Turning off isKinematic hands the part to physics; as a direct child of the
				// ghost it is still removed by Destroy. The upward push of 150, applied one unit
				// right of and below the part, also makes it spin.
				SecondHits[index].GetComponent<Rigidbody2D>().isKinematic = false;									
				SecondHits[index].transform.parent = transform;
				SecondHits[index].GetComponent<Rigidbody2D>().AddForceAtPosition(new Vector2(0,150.0f), new Vector2(SecondHits[index].transform.position.x + 1.0f, SecondHits[index].transform.position.y - 1.0f));
			}
				
			// HitSounds needs at least two clips, since the stages play entries 1 and 0.
			SoundManager.current.PlaySound(HitSounds[1]);															
			HitPoints = 2;																
		}
		else if (HitPoints == 2)																
		{
			FirstHits[0].gameObject.SetActive(true);								
			GameObject effect = Instantiate(GhostHitEffect, FirstHits[0].transform.position, Quaternion.identity);

			effect.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
			foreach (Transform child in effect.transform)													
			{
				if(child.GetComponent<ParticleSystem>() != null)
				{
					child.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
				}
			} 
			for(int index = 0; index < 1; index++)
			{
				effect = Instantiate(GhostHitEffect, SecondHits[index].transform.position, Quaternion.identity);
				effect.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
				foreach (Transform child in effect.transform)
				{
					if(child.GetComponent<ParticleSystem>() != null)
					{
						child.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
					}
				}
				SecondHits[index].GetComponent<Rigidbody2D>().isKinematic = false;									
				SecondHits[index].transform.parent = transform;
				SecondHits[index].GetComponent<Rigidbody2D>().AddForceAtPosition(new Vector2(0,150.0f), new Vector2(SecondHits[index].transform.position.x + 1.0f, SecondHits[index].transform.position.y - 1.0f));
			}	

			SoundManager.current.PlaySound(HitSounds[0]);															
			HitPoints = 1;	
			// The scythe drops only at this stage, and only if it is still showing.
			if(Sythe.activeInHierarchy == true)
			{
				StartCoroutine(DropSythe());
			}
														
		}
		else																		
		{
			// The third accepted hit, or any HitPoints value other than 3 or 2, explodes the
			// ghost.
			Explode();															
		}
	}

	public void MoveAround()													
	{
		if (GameManager.current.GameMode != GameManager.GameModes.Play || isDestroyed || isMoving)
			return;

		isMoving = true;															
		StartCoroutine(_MoveAround());
	}

	private IEnumerator _MoveAround()											
	{
		Vector2 destination = GetDestination();
		
		if(destination.x >= 0)
		{
			// This ghost faces right at positive x scale: moving left forces a negative scale,
			// moving right a positive one. Update relies on this to pick its scythe target.
			if(destination.x < column)
			{
				if(transform.localScale.x > 0)
				{
					transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
				}
			}
			if(destination.x > column)
			{
				if(transform.localScale.x < 0)
				{
					transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
				}
			}

			// The new cell is claimed before the old one is cleared; GetDestination never picks
			// the current column, so the two calls never touch the same cell.
			GameManager.current.getLevel().SetGhostLocation(this, (int)destination.x, (int)destination.y);
			GameManager.current.getLevel().SetGhostLocation(null, column, row);			
			column = Mathf.FloorToInt(destination.x);									
			row = Mathf.FloorToInt(destination.y);										

			// Each step is the axis distance times moveSpeed times deltaTime, clamped at the
			// target, so both axes arrive together after about 1/moveSpeed seconds.
			float xMoveSize = Mathf.Abs(transform.position.x - column);
			float yMoveSize = Mathf.Abs(transform.position.y - row);					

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
		}

		// Also cleared when GetDestination found no cell, so the ghost can try again when the
		// timer next runs out.
		isMoving = false;																
		yield return null;
	}

	protected void Explode()													
	{
		// Without an Explosion object nothing happens here, and isDestroyed is not set.
		if (Explosion)															
		{
			
			Explosion.transform.parent = null;
			Explosion.SetActive(true);	

			// A new explosion effect is spawned at the ghost's position and moved to the
			// GameHeader layer; children without a ParticleSystem are skipped.
			GameObject effect = Instantiate(ExplosionEffectPrefab, transform.position, Quaternion.identity);
			effect.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";

			foreach (Transform child in effect.transform)													
			{
				if(child.GetComponent<ParticleSystem>() != null)
				{
					child.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
				}
			} 
			effect.SetActive(true);	

			foreach (Transform child in Explosion.transform)
			{	
				// Each debris piece gets an upward push of 100, applied one unit below the ghost's
				// centre.
				child.GetComponent<Rigidbody2D>().AddForceAtPosition(new Vector2(0,100.0f), new Vector2(transform.position.x, transform.position.y - 1.0f));	
			}

			SoundManager.current.PlayHitFireSound();													
			SoundManager.current.PlayBombExplosionSound();
			isDestroyed = true;														
			Destroy(gameObject);												
		}
	}

	private IEnumerator DropSythe()
	{
		if(Sythe.activeInHierarchy == true)
		{
			// As a direct child of the ghost, the scythe no longer depends on SytheHand, which is
			// hidden below, and is still removed if the ghost is destroyed.
			Sythe.transform.parent = transform;
			Sythe.GetComponent<Rigidbody2D>().isKinematic = false;									
			// Negative torque spins it clockwise while the upward force tosses it.
			Sythe.GetComponent<Rigidbody2D>().AddTorque(-300.0f);
			Sythe.GetComponent<Rigidbody2D>().AddForceAtPosition(new Vector2(0,100.0f), new Vector2(transform.position.x, transform.position.y - 1.0f));
			HasSythe = false;
			MoveInterval = 7;
			SytheHand.SetActive(false);
			// The scythe is hidden after five seconds; if the ghost is destroyed first, this
			// coroutine ends with it.
			yield return new WaitForSeconds(5.0f);
			Sythe.SetActive(false);
		}
		yield return null;
	}
}
