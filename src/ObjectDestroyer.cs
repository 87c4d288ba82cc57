/*
 * Ends a temporary effect a set time after each enable. It either destroys the object or detaches
 * and deactivates it for reuse.
 */
using UnityEngine;

public class ObjectDestroyer : MonoBehaviour 
{
    public float delay = 1f;
    private Animator anim;
    public bool ShouldDestroy;

    private Vector3 defaultSize;
    private Transform MyTransform;
    
    void Awake()
    {
        anim = GetComponent<Animator>();
        MyTransform = transform;
        defaultSize = MyTransform.localScale;
    }

    void OnEnable () 
    {
        if(anim)
        {
            // The delay is scaled by the animator's speed, so a delay of 1 at speed 2 ends after
            // 0.5 seconds.
            float clipLen = delay/anim.speed;
            Invoke("Destroy", clipLen);
        }
        else
        {
            Invoke("Destroy", delay);
        }
    }
    
    void Destroy () 
    {
        if(ShouldDestroy)
            Destroy(gameObject);
        else
        {
            // Detaching from the parent and resetting the animator speed and scale lets the pooled
            // object be enabled again in its default state.
            transform.parent = null;
            if(anim)
                anim.speed=1f;
            MyTransform.localScale = defaultSize;
            gameObject.SetActive(false);
        }
    }
}
