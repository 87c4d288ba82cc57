using UnityEngine;

public class HintHand : MonoBehaviour 
{
    public static HintHand current = null;

    public GameObject HandSprite;

    public Transform MyTransform;

    Animator anim;

  
	// Use this for initialization
	void Awake () 
    {
        current = this;
        MyTransform = transform;
        // The Animator must have "tap" and "move" triggers, and ShowTap and ShowHint depend on
        // them.
        anim = GetComponent<Animator>();
        
	}

    public void ShowTap(Vector2 location)
    {
        anim.SetTrigger("tap");
        // Casting to Vector3 sets z to 0.
        MyTransform.position = (Vector3)location;
        // A tap always uses an upright, unflipped hand sprite.
        HandSprite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 218));
        HandSprite.transform.localScale = new Vector3(1, 1, 1);
    }
	
    public void ShowHint(Match hint)
    {
        // START the animaton here
        anim.SetTrigger("move");
       
        // Ajust the hand position and rotation to match the two jewels that need to be switched
        // first, depending on which way, adjust the position and local rotation
		// second, adjust the hand sprites position and rotation back to normal ( so it looks like moving a thing)

        if (hint.length >= 2 && hint.jewels[0] && hint.jewels[1])
        {

            // move right
            // change the position, and local rotation
            if (hint.jewels[0].MyTransform.position.x < hint.jewels[1].MyTransform.position.x)
            {
                // Rotation and scale are reset in every branch because the previous hint may have
                // left them flipped or turned.
                MyTransform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
                MyTransform.localScale = new Vector3(1, 1, 1);
                MyTransform.position = hint.jewels[0].MyTransform.position + new Vector3(0.6f, -0.35f, 0);
                HandSprite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 227));
                HandSprite.transform.localScale = new Vector3(1, 1, 1);
            }

            // move left
            // change the position, and local rotation
            else if (hint.jewels[0].MyTransform.position.x > hint.jewels[1].MyTransform.position.x)
            {
                MyTransform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
                // A negative x scale mirrors the whole hand for leftward moves. The sprite's own
                // rotation and scale then re-aim the finger.
                MyTransform.localScale = new Vector3(-1, 1, 1);
                MyTransform.position = hint.jewels[0].MyTransform.position + new Vector3(0.65f, -0.35f, 0);
                HandSprite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 318));
                HandSprite.transform.localScale = new Vector3(1, -1, 1);
            }

            // move up
            // change the position, and local rotation
            else if (hint.jewels[0].MyTransform.position.y > hint.jewels[1].MyTransform.position.y)
            {
                MyTransform.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
                MyTransform.localScale = new Vector3(-1, 1, 1);
                MyTransform.position = hint.jewels[0].MyTransform.position + new Vector3(0.6f, -0.45f, 0);
                HandSprite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 228));
                HandSprite.transform.localScale = new Vector3(-1, 1, 1);
            }

            // move down
            // change the position, and local rotation
            else if (hint.jewels[0].MyTransform.position.y < hint.jewels[1].MyTransform.position.y)
            {
                MyTransform.rotation = Quaternion.Euler(new Vector3(0, 0, 270));
                MyTransform.localScale = new Vector3(-1, 1, 1);
                MyTransform.position = hint.jewels[0].MyTransform.position + new Vector3(0.55f, -0.35f, 0);
                HandSprite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 47));
                HandSprite.transform.localScale = new Vector3(-1, 1, 1);
            }

        }

        // clean yourself after a certain delay
        Invoke("Destroy", 1.0f);

       
    }

    // hide the hand
    void Destroy()
    {
        gameObject.SetActive(false);
    }
}
