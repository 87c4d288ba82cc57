/*
 * Subclasses Crate as a block hurt only by direct hits carrying powerup 1 or 2, with a 0.4 s
 * cooldown between counted hits. Hits go to the chain child first while one exists. Its break
 * sequence follows Crate's, but it never hands off to a Boulder and guards against being destroyed
 * twice.
 */
using UnityEngine;

public class Skull : Crate {

	public GameObject[] FireBits;
	public bool IsFireSkull;
	private Transform myParent;
	private Transform thisTransform;
	private bool isDestroyed;
	private float LastHitTime;

	/// <summary>
	/// Unity runs this Awake in place of Crate's, so Crate's cached fields are not set here; this
	/// class uses thisTransform instead.
	/// </summary>
	private void Awake() {
		// The parent is captured at wake-up so BreakEffect is later moved to the original parent.
		myParent = transform.parent;
		thisTransform = transform;
		if (IsFireSkull) {
			for (int i=0;i<FireBits.Length; i++) {
				FireBits[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameBoard";
				FireBits[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 5;
			}
		}
	}

    public override void OnHit(Jewel jewel, bool neighborHit, int powerup) {
        if (isDestroyed) return;
        if (Child) {
			// Hits absorbed by the chain also start the cooldown, so the skull cannot be damaged
			// within 0.4 s of a chain hit.
			LastHitTime = Time.time;
			Child.GetComponent<Crate>().OnHit(jewel, neighborHit, powerup);
        } else {
			if (powerup!=1 && powerup!=2) return;
			if (neighborHit) return;
			// For example, after a counted hit at 10.0 s, hits before 10.4 s are ignored.
			if (LastHitTime > Time.time - 0.4f) return;
			LastHitTime = Time.time;
            if (HitLives > 1) {
                HitLives--;
                spriteRenderer.sprite = HitSprites[HitLives - 1];
				if (AddDust) {
					GameObject go = PoolManager.current.GetPooledDustEffect();
					if (go) {
						go.transform.position = thisTransform.position;
						go.SetActive(true);
					}
				}
				if (HitSound) {
					SoundManager.current.PlaySound(HitSound);
				}
			} else {
				if (AddDust) {
					GameObject go = PoolManager.current.GetPooledDustEffect();
					if (go) {
						go.transform.position = thisTransform.position;
						go.SetActive(true);
					}
				}
				if (BreakEffect) {
				//Explode skull to bits
					BreakEffect.transform.parent = myParent;
					BreakEffect.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
					BreakEffect.SetActive(true);
					for (int i=0; i<ExplosionBits.Length; i++) {
						ExplosionBits[i].GetComponent<Rigidbody2D>().AddForceAtPosition(new Vector2(0,200),new Vector2(transform.position.x,transform.position.y-3));
					}
				}
				if (Parent == null) {
					GameManager.current.getLevel().SetBlockLocation(null, column, row);
					GameManager.current.getLevel().setLevelMapCodeAtLocation(1, column, row);
				}
				if (CrackSound)
					SoundManager.current.PlaySound(CrackSound);
				// isDestroyed blocks further hits and a second Destroy in the time before the
				// object is removed.
				if (!isDestroyed) {
					isDestroyed = true;
					Destroy(gameObject);
				}
			}
		}
	}

}
