/*
 * Shows a score sprite picked from the score value, then hides itself one second after each enable
 * and restores its scale for reuse.
 */
using UnityEngine;

public class JewelScore : MonoBehaviour {

    public Sprite[] scores;
    public GameObject MyGameObject;
    public SpriteRenderer spriteRenderer;
    
    private Vector3 defaultSize;
    private Transform MyTransform;

    void Awake()
    {
        MyGameObject = gameObject;
        MyTransform = transform;
        defaultSize = MyTransform.localScale;

    }

	public void setScore(int score)
    {
        // The sprite index is score / 10 minus 1, clamped to 0 to 9. For example, 50 gives 4,
        // scores under 20 give 0, and 200 gives 9.
        int power = Mathf.Clamp((score / 10) - 1, 0, 9);
        spriteRenderer.sprite = scores[power];
    }

    void OnEnable()
    {
        Invoke("Destroy",1f);
    }

    void Destroy()
    {
        MyTransform.localScale = defaultSize;
        MyGameObject.SetActive(false);
    }
}
