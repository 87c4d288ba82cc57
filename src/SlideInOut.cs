/*
 * Empty behaviour: Start and Update do nothing.
 */
using UnityEngine;


public class SlideInOut : MonoBehaviour
{   
    void Start()
    {
    }
    
    void Update()
    {
        
    }
}
