using UnityEngine;

// HEADER TIMER
public class HeaderTimer : MonoBehaviour
{
    public static HeaderTimer current = null;

    // sprites
    public SpriteRenderer minuteSprite;
    public SpriteRenderer secondsSprite1;
    public SpriteRenderer secondsSprite2;
    public Sprite[] numbers;

    // variables
    float countDown;


    // awake (latest base stuff)
    void Awake()
    {
        current = this;
    }
    // set the remaining time
    public void SetTime(float newTime)
    {
        // Negative values are raised to zero here.
        countDown = Mathf.Clamp(newTime, 0, 100000);
    }
   

    // increase time due to powerup
    public void AddTime(float seconds)
    {
        countDown += seconds;
    }

    // whole seconds left
    public int GetSecondsLeft()
    {
        return Mathf.FloorToInt(countDown);
    }

    // count down
    void Update()
    {
        // countdown
        if (GameManager.current.GameMode == GameManager.GameModes.Play)
        {
            if (countDown >= 0)
            {
                countDown -= Time.deltaTime;
                if(countDown <= 0)
                {
                    // Pinning the countdown at exactly zero lets the equality test below detect
                    // the end of time.
                    countDown = 0;
                }
                // Time up is only reported for levels with a positive time limit. Untimed levels
                // still count down but never end this way.
                if (GameManager.current.getLevel().TimeLimit > 0 && countDown==0)
                {
                    // time ran out
                    GameManager.current.OnTimeUp();
                }
            }
            
        }
            
        // show time sprites
        ShowTime(countDown);
    }

    // show time sprites
    public void ShowTime(float time)
    {
        if (time < 0)
        {
            time = 0;
        }
        // The 599 cap keeps minutes to one digit (0-9), so numbers needs ten sprites. For example,
        // 125.7 gives minutes=2 and seconds=5, which shows 2:05.
        time = Mathf.Clamp(time,0,599);
        int minutes = Mathf.FloorToInt(time / 60);
        int seconds = Mathf.FloorToInt(time - (minutes * 60));

        minuteSprite.sprite = numbers[minutes];
        secondsSprite1.sprite = numbers[Mathf.FloorToInt(seconds / 10)];
        secondsSprite2.sprite = numbers[Mathf.FloorToInt(seconds % 10)];
    }
}
