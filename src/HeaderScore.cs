/*
 * Keeps the level's running score, shows it in the game header as a number built from digit
 * sprites that counts up, fills a target-score bar and lights up to three stars. AddScore is the
 * entry point: it adjusts the points for combo, adds them to score, checks star thresholds from
 * GameManager's current level and spawns a pooled popup at the given location. Each frame, Update
 * moves displayScore toward score and redraws the digits and the bar through ShowScore and
 * ShowTargetScore. Awake must run first, since it builds the bar sprites that OnEnable and
 * ShowTargetScore read, and other scripts reach the instance through the static current.
 */
using UnityEngine;

public class HeaderScore : MonoBehaviour {

	public SpriteRenderer[] digits;//0-4 из какого спрайта брать цифры соответственно, 5 - заглушки.
	public Sprite[] numbers;//0-9 спрайты цифр из которых собирается очки.
    public GameObject[] StarParticles;//0-2 партиклы для звёзд.
    public GameObject[] Stars;//0-2 звёзды. Сделаны так чтоб в будущем можно было бы настраивать количество звёзд увеличивать сложность.
	/// <summary>
	/// Counts the stars already lit; each later star is granted only when this equals the previous
	/// count, so stars always light in order.
	/// </summary>
	private int displayStars = 0; //Заполненные звёзды.
	private int score; // сколько выпало на экран очков
	private int displayScore; // Сколько показанно
	/// <summary>
	/// Set in Awake, so it holds whichever instance woke last.
	/// </summary>
	public static HeaderScore current = null; // Ссылка на самого себя

	public Sprite TargetScoreSprite;
	/// <summary>
	/// Only indices 0-49 are filled, and only when the level has a target score; slots 50-99 stay
	/// null.
	/// </summary>
	private Sprite[] targetScores = new Sprite[100]; // Массив с промежуточными значениями состояния линии целевых очков

	public SpriteRenderer targetScoreRenderer; // Ссылка на отрисовщик линии целевых очков

	// Автомат
	void Awake () {
		current = this;
        if (GameManager.current.getLevel().TargetScore > 0) // Если есть целевые очки - заполняем список
        {
            for (int i = 0; i < 50; i++)
            {
                // Each step widens the crop of the same texture from the fixed origin (32,166)
                // with height 93: i = 0 gives width 30, i = 25 gives 170, i = 49 gives about 304.4
                // pixels.
                targetScores[i] = Sprite.Create(TargetScoreSprite.texture, new Rect(32f, 166f, i * 280 / 50f + 30, 93f), new Vector2(0, 0), 100f);
            }
        }

        //Установка слоя и ордера для партиклов звёзд.
		for (int i = 0; i < StarParticles.Length; i++) {
			// Puts the star particles on the GameHeader sorting layer with order 10 instead of
			// their default sorting.
			StarParticles[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
			StarParticles[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 10;
		}
	}

	// Установка
	void Start () {
        // Runs after OnEnable's reset and draws a single centred 0 before any points arrive.
        ShowScore(0);
	}
	//Начало
	void OnEnable () {
        // Resetting both counters each time the object is enabled restarts the count-up from zero.
        score = 0;
        displayScore = 0;

        if (GameManager.current.getLevel().TargetScore > 0)
        {
            // Starts the bar at its narrowest sprite; with no target score the renderer is left as
            // it is.
            targetScoreRenderer.sprite = targetScores[0];
        }
	}

	// Каждый кадр
	void Update () {
        // Анимация набора очков
		if (displayScore < score)
        {
            // The step is a twentieth of the remaining gap plus one, so big gaps close fast and
            // small ones close by one point a frame: a gap of 500 adds 26, a gap of 19 adds 1.
            int delta = Mathf.FloorToInt((score - displayScore) / 20f);
            displayScore += delta + 1;
            if (displayScore > score)
            {
                displayScore = score;
            }
            
            ShowScore(displayScore);

            ShowTargetScore(displayScore);
        }
	}

	// Показать линию целевых очков на экране
	private void ShowTargetScore(int newScore){
        // Levels with TargetScore 0 have no bar sprites, so nothing is drawn.
        if (GameManager.current.getLevel().TargetScore > 0) // Если есть целевые очки
		{
			//Логика заполнения.
			int targetScore = GameManager.current.getLevel().TargetScore;
		    // The index is taken from the field score, not from newScore, so the bar follows the
		    // real total while the digits are still counting up. It is the fraction of the target
		    // times 50, minus one, kept in 0-49: a target of 1000 and a score of 300 give 15 - 1 =
		    // 14, and at or past the target it stays at 49.
		    int spriteNumber = Mathf.Clamp(Mathf.FloorToInt(score * 50f / targetScore) -1,0,49);
            targetScoreRenderer.sprite = targetScores[spriteNumber];
		}
	}

	// Добавить очки
	public void AddScore(int addition,Vector3 location, bool hidden = false){

		if( ! hidden){
	        // Visible points get 10 more per combo step and are kept within 10-100: 30 with combo
	        // 2 gives 50, and 30 with combo 9 gives 100. Hidden additions skip this and pass
	        // through unchanged.
	        addition = Mathf.Clamp(addition + GameManager.current.ComboCount*10,10,100);
	    }

		// score grows at once, even for hidden points; only the displayed value lags behind it
		// through Update.
		score += addition;

	    //Если целевые очки не заданы - начисляем звездочки за очки.
	    if (GameManager.current.getLevel().TargetScore == 0) {
			// Without a target, the first star comes when the level reports completion or when
			// score reaches half the two-star score, rounded down: a Score2Star of 1500 needs 750.
			if (GameManager.current.getLevel().IsLevelCompleted() || score >= Mathf.FloorToInt((GameManager.current.getLevel().Score2Star / 2f))) {
				if (displayStars == 0) {
					displayStars = 1; Stars [0].SetActive (true);
				}
			}
		} else {
            //Эсли заданы целевые очки - начисляем звездочки за 1 уровень.
			if(score >= GameManager.current.getLevel().TargetScore && displayStars == 0){
                displayStars = 1; Stars [0].SetActive (true);
            }
		}
		//Начисление звёзд за 2 и 3 уровень
		if (score >= GameManager.current.getLevel().Score2Star && displayStars == 1) {
			//Получение 2 звезды.
			displayStars = 2;
			Stars [1].SetActive (true);
		}
		// The checks run in sequence within one call, so a single large addition can light the
		// second and third stars together when it crosses both thresholds.
		if (score >= GameManager.current.getLevel().Score3Star && displayStars == 2) {
			//Получение 3 звезды.
			displayStars = 3;
			Stars [2].SetActive (true);
		}

		//Появление очков при сборе джевелов.
		if( ! hidden){
			// The popup is taken from the pool with argument 10; if the pool returns null, no
			// popup appears, but the points are already counted.
			JewelScore jewelScore= PoolManager.current.GetPooledScore(10);
			if(jewelScore != null) {
				jewelScore.transform.position = location;
				// Shows the combo-adjusted amount, not the raw input.
				jewelScore.setScore(addition);
				jewelScore.MyGameObject.SetActive(true);
			}
		}
	}

	// Получить количество очков
	public int GetScore(){
	    return score;
	}

	// Показать очки на экране
	public void ShowScore(int newScore){
        // Each branch enables only as many digit slots as the number has digits, turns off the
        // rest and shifts the shown ones so the group stays roughly centred. The ones digit sits
        // in slot 3 below 1000, in slot 4 below 100000 and in slot 5 above that.
        if (newScore < 10)
        {
            digits[0].GetComponent<Renderer>().enabled = false;
            digits[1].GetComponent<Renderer>().enabled = false;
            digits[2].GetComponent<Renderer>().enabled = false;
            digits[3].GetComponent<Renderer>().enabled = true;
            digits[4].GetComponent<Renderer>().enabled = false;
            digits[5].GetComponent<Renderer>().enabled = false;

            digits[3].transform.localPosition = new Vector2(0, 0);

            digits[3].sprite = numbers[this.GetDigit(newScore, 1)];
        }
        else if (newScore < 100)
        {
            digits[0].GetComponent<Renderer>().enabled = false;
            digits[1].GetComponent<Renderer>().enabled = false;
            digits[2].GetComponent<Renderer>().enabled = true;
            digits[3].GetComponent<Renderer>().enabled = true;
            digits[4].GetComponent<Renderer>().enabled = false;
            digits[5].GetComponent<Renderer>().enabled = false;

            digits[2].transform.localPosition = new Vector2(-0.1f, 0);
            digits[3].transform.localPosition = new Vector2(0.15f, 0);

            digits[2].sprite = numbers[this.GetDigit(newScore, 2)];
            digits[3].sprite = numbers[this.GetDigit(newScore, 1)];
        }
        else if (newScore < 1000)
        {
            digits[0].GetComponent<Renderer>().enabled = false;
            digits[1].GetComponent<Renderer>().enabled = true;
            digits[2].GetComponent<Renderer>().enabled = true;
            digits[3].GetComponent<Renderer>().enabled = true;
            digits[4].GetComponent<Renderer>().enabled = false;
            digits[5].GetComponent<Renderer>().enabled = false;

            digits[1].transform.localPosition = new Vector2(-0.25f, 0);
            digits[2].transform.localPosition = new Vector2(0, 0);
            digits[3].transform.localPosition = new Vector2(0.25f, 0);

            digits[1].sprite = numbers[this.GetDigit(newScore, 3)];
            digits[2].sprite = numbers[this.GetDigit(newScore, 2)];
            digits[3].sprite = numbers[this.GetDigit(newScore, 1)];
        }
        else if (newScore < 10000)
        {
            digits[0].GetComponent<Renderer>().enabled = false;
            digits[1].GetComponent<Renderer>().enabled = true;
            digits[2].GetComponent<Renderer>().enabled = true;
            digits[3].GetComponent<Renderer>().enabled = true;
            digits[4].GetComponent<Renderer>().enabled = true;
            digits[5].GetComponent<Renderer>().enabled = false;

            digits[1].transform.localPosition = new Vector2(-0.35f, 0);
            digits[2].transform.localPosition = new Vector2(-0.1f, 0);
            digits[3].transform.localPosition = new Vector2(0.15f, 0);
            digits[4].transform.localPosition = new Vector2(0.4f, 0);

            digits[1].sprite = numbers[this.GetDigit(newScore, 4)];
            digits[2].sprite = numbers[this.GetDigit(newScore, 3)];
            digits[3].sprite = numbers[this.GetDigit(newScore, 2)];
            digits[4].sprite = numbers[this.GetDigit(newScore, 1)];
        }
        else if (newScore < 100000)
        {
            digits[0].GetComponent<Renderer>().enabled = true;
            digits[1].GetComponent<Renderer>().enabled = true;
            digits[2].GetComponent<Renderer>().enabled = true;
            digits[3].GetComponent<Renderer>().enabled = true;
            digits[4].GetComponent<Renderer>().enabled = true;
            digits[5].GetComponent<Renderer>().enabled = false;

            digits[0].transform.localPosition = new Vector2(-0.4f, 0);
            digits[1].transform.localPosition = new Vector2(-0.15f, 0);
            digits[2].transform.localPosition = new Vector2(0.1f, 0);
            digits[3].transform.localPosition = new Vector2(0.35f, 0);
            digits[4].transform.localPosition = new Vector2(0.6f, 0);

            digits[0].sprite = numbers[this.GetDigit(newScore, 5)];
            digits[1].sprite = numbers[this.GetDigit(newScore, 4)];
            digits[2].sprite = numbers[this.GetDigit(newScore, 3)];
            digits[3].sprite = numbers[this.GetDigit(newScore, 2)];
            digits[4].sprite = numbers[this.GetDigit(newScore, 1)];
        }
		else{
			// Anything above six digits is capped, so the display stays at 999999 while the real
			// score keeps growing.
			if(newScore > 999999)
				newScore = 999999;
			//6 digis
            digits[0].GetComponent<Renderer>().enabled = true;
            digits[1].GetComponent<Renderer>().enabled = true;
            digits[2].GetComponent<Renderer>().enabled = true;
            digits[3].GetComponent<Renderer>().enabled = true;
            digits[4].GetComponent<Renderer>().enabled = true;
            digits[5].GetComponent<Renderer>().enabled = true;

            digits[0].transform.localPosition = new Vector2(-0.6f, 0);
            digits[1].transform.localPosition = new Vector2(-0.35f, 0);
            digits[2].transform.localPosition = new Vector2(-0.1f, 0);
            digits[3].transform.localPosition = new Vector2(0.15f, 0);
            digits[4].transform.localPosition = new Vector2(0.4f, 0);
            digits[5].transform.localPosition = new Vector2(0.65f, 0);

            digits[0].sprite = numbers[this.GetDigit(newScore, 6)];
            digits[1].sprite = numbers[this.GetDigit(newScore, 5)];
            digits[2].sprite = numbers[this.GetDigit(newScore, 4)];
            digits[3].sprite = numbers[this.GetDigit(newScore, 3)];
            digits[4].sprite = numbers[this.GetDigit(newScore, 2)];
            digits[5].sprite = numbers[this.GetDigit(newScore, 1)];
        }
	}

	private int GetDigit(int number, int digit)
    {
        // Digit 1 is the ones place: GetDigit(4725, 3) gives 4725 / 100 = 47, then 47 % 10 = 7.
        return (number / (int)Mathf.Pow(10, digit -1)) % 10;
    }

	
}
