/*
 * Runs a wall block that takes several hits before it breaks and regains lost lives over time.
 * OnHit passes hits to a child crate if there is one. Otherwise it ignores hits within 0.2 s of
 * the last one, and removes a life and starts the heal timer while more than one life remains. On
 * the last life it shows dust and the break effect, clears its grid cell and destroys itself.
 * Update counts the heal timer down, and the animate coroutine picks sprites for the current life
 * count.
 */
using UnityEngine;
using System.Collections;

public class AngryWall: Crate {

	private Transform myParent;
	private Transform thisTransform;

	public Sprite[] Stage1;
	public Sprite[] Stage2;
	public Sprite[] Stage3;
	private bool isDestroyed = false;
	public int MaxLives = 2;
	public int HealTime = 6;
	/// <summary>
	/// Time of the latest hit, read by the 0.2 s check in OnHit and also set when a hit is passed
	/// to the child.
	/// </summary>
	private float LastHitTime;
	public GameObject[] HealEffect;
	/// <summary>
	/// Seconds until the next heal; zero or less means no heal is pending.
	/// </summary>
	private float HealCounter;

	void Awake()
	{
		myParent = transform.parent;

		thisTransform = transform;

		for (int i = 0; i < HealEffect.Length; i++)
		{
			HealEffect[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameBoard";
			HealEffect[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 10;
		}
		StartCoroutine(animate());
	}

	void Update()
	{
		// Healing
		if (HealCounter > 0 && HitLives < MaxLives && GameManager.current.IsLanded)
		{
			HealCounter -= Time.deltaTime;
			if (HealCounter <= 0)
			{
				Heal();
				// Set healcounter again
				if (HitLives < MaxLives)
					HealCounter = HealTime;
			}
		}	
	}

	public override void SetLives(int lives)
	{
		HitLives = lives;
	}

	void Heal()
	{
		HealEffect[0].SetActive(true);
		HitLives++;
		SoundManager.current.PlaySound(SoundManager.current.WallHealSound);
	}

	//This method is called when a projectile hits the this block
	
	public override void OnHit(Jewel jewel, bool neighborHit, int powerup)
	{
		if (isDestroyed)
			return;

			// With a child crate the hit goes to the child and this wall keeps its lives.
			if (Child)
			{
				LastHitTime = Time.time;
				Child.GetComponent<Crate>().OnHit(jewel, neighborHit, powerup);
				return;
			}
			else
			{
				// A second hit within 0.2 s of the last one is dropped, so one impact cannot take
				// two lives.
				if (LastHitTime > Time.time - 0.2f)
					return;
				LastHitTime = Time.time;
				// With more than one life the hit is absorbed; with one life left the code falls
				// through to the break path.
				if (HitLives > 1)
				{
					HealCounter = HealTime;
					HitLives--;
					
					if (AddDust)
					{
						GameObject dust = PoolManager.current.GetPooledDustEffect();
						if (dust)
						{
							dust.transform.position = thisTransform.position;
							dust.SetActive(true);
						}
					}
					
					if (HitSound)
					{
						SoundManager.current.PlaySound(HitSound);
					}
					return;
				}
			}	
			if (AddDust)
			{
				GameObject dust = PoolManager.current.GetPooledDustEffect();
				if (dust)
				{
					dust.transform.position = thisTransform.position;
					dust.SetActive(true);
				}
			}
			// Show Break Effect
			if (BreakEffect)
			{
				BreakEffect.transform.parent = myParent;
				BreakEffect.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
				BreakEffect.SetActive(true);
				
				for (int i = 0; i < ExplosionBits.Length; i++)
				{
					ExplosionBits[i].GetComponent<Rigidbody2D>().AddForceAtPosition(new Vector2(0, 200), new Vector2(transform.position.x, transform.position.y - 3));
				}
			}

		// Only a wall without a parent clears its grid cell and sets the map code to 1.
		if (Parent == null)
		{
			GameManager.current.getLevel ().SetBlockLocation (null, column, row);
			GameManager.current.getLevel().setLevelMapCodeAtLocation(1, column, row);
		}
			
			//Sound
			if (CrackSound)
				SoundManager.current.PlaySound(CrackSound);
			
			// Autodestruct
			if (!isDestroyed)
			{
				// The flag is set before Destroy, so any later OnHit before removal returns at the
				// top.
				isDestroyed = true;
				Destroy(gameObject);
			}
	}

	private IEnumerator animate()
	{
		int _index = 0;
		int _direction = 1;

		while (true)
		{
			// The frame index bounces between 0 and Stage1.Length-1; with a length of 4 the frames
			// shown are 0,1,2,3,2,1,0,1,...
			if (MaxLives == 2)
			{
				if (HitLives == 2) spriteRenderer.sprite = Stage1[_index];
				if (HitLives == 1) spriteRenderer.sprite = Stage2[_index];
				
				_index += _direction;
				
				if (_index == Stage1.Length - 1 && _direction == 1)
				{
					_direction = -1;
				}
				else if (_index == 0 && _direction == -1)
				{
					_direction = 1;
				}
				
				// Frames change every 0.04 s at one life and every 0.05 s at more lives.
				if (HitLives == 1)
					yield return new WaitForSeconds(0.04f);
				if (HitLives == 2)
					yield return new WaitForSeconds(0.05f);
				if (HitLives == 3)
					yield return new WaitForSeconds(0.05f);
			}

			if (MaxLives == 3)
			{	
				_index += _direction;

				// The upper bound follows the sprite array for the current life count, and the
				// index is clamped to its last frame before it reverses.
				int _maxLength = Stage1.Length;
				if (HitLives == 2)
					_maxLength = Stage2.Length;
				if (HitLives == 1)
					_maxLength = Stage3.Length;

				if (_index >= _maxLength)
				{
					_index = _maxLength - 1;
					_direction = -1;
				}

				if (_index >= _maxLength && _direction == 1)
				{
					_index = _maxLength - 1;
					_direction = -1;
				}
				else if (_index == 0 && _direction == -1)
				{
					_direction = 1;
				}

				if (HitLives == 3) spriteRenderer.sprite = Stage1[_index];
				if (HitLives == 2) spriteRenderer.sprite = Stage2[_index];
				if (HitLives == 1) spriteRenderer.sprite = Stage3[_index];
				
				if (HitLives == 1)
					yield return new WaitForSeconds(0.04f);
				if (HitLives == 2)
					yield return new WaitForSeconds(0.05f);
				if (HitLives == 3)
					yield return new WaitForSeconds(0.05f);
			}		
		}
	}
}
