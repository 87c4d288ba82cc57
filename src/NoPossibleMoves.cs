/*
 * Shows a notice at local position (0, 4, 0) each time it is enabled and hides it two seconds
 * later.
 */
using UnityEngine;

public class NoPossibleMoves : MonoBehaviour {

    private Transform myTransform;
	
	void Awake () 
    {
        myTransform = transform;
    }

    void OnEnable()
    {
      myTransform.localPosition = new Vector3(0, 4, 0);
      Invoke("Destroy",2);
    }

    void Destroy()
    {
      gameObject.SetActive(false);
    }
}
