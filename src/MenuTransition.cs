/*
 * A sprite kept across scene loads fades the screen to opaque when FadeOut is called, and fades
 * back to clear after each new scene loads; Update moves its alpha frame by frame.
 */
using UnityEngine;

public class MenuTransition : MonoBehaviour 
{
    private static MenuTransition _current;
    public static MenuTransition current
    {
        get
        {
            if (_current == null)
            {
                // First access builds the object from the Resources prefab, which needs both this
                // component and a SpriteRenderer.
                GameObject go = GameObject.Instantiate(Resources.Load("MenuTransition")) as GameObject;
                _current = go.GetComponent<MenuTransition>();
                _current.spriteRenderer = go.GetComponent<SpriteRenderer>();
                DontDestroyOnLoad(go);
            }
            return _current;
        }
    }
    void OnLevelWasLoaded()
    {
        FadeIn();
    }

    private bool _fadeOut = false;
    private bool _fadeIn = false;
    public void FadeIn()
    {
        Vector3 v = Camera.main.transform.position;
		v.z = 0;
        transform.localPosition = v;
        // Clearing the other flag stops the two fades in Update from working against each other.
        _fadeOut = false;
        _fadeIn = true;
        
    }
    public void FadeOut()
    {
        Vector3 v = Camera.main.transform.position;
		v.z = 0;
        transform.localPosition = v;

        _fadeIn = false;
        _fadeOut = true;
    }
    void Update()
    {
        if (_fadeIn)
        {
            Color c = spriteRenderer.color;
            // At 2 per second, full opacity clears in about 0.5 s; the alpha is unclamped and may
            // end slightly below 0.
            c.a -= Time.deltaTime * 2.0f;
            spriteRenderer.color = c;
            if (c.a <= 0.0F)
            {
                _fadeIn = false;
            }
        }

        if (_fadeOut)
        {
            Color c = spriteRenderer.color;
            // At 3 per second, clear reaches opaque in about a third of a second; the clamp also
            // lifts a negative leftover to 0.
            c.a += Time.deltaTime * 3.0f;
            c.a = Mathf.Clamp(c.a, 0, 1);
            spriteRenderer.color = c;
            if (c.a >= 1.0F)
            {
                _fadeOut = false;
            }
        }

    }
    private SpriteRenderer spriteRenderer;
}
