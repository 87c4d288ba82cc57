/*
 * Pause overlay that freezes the game while it is open. OnEnable attaches it to the main camera,
 * saves the GameManager mode, switches to Paused and sets Time.timeScale to 0; Resume undoes both
 * and destroys the overlay. Retry and Back restore time, slide the board and header out, wait,
 * then reload the scene or load the chapter map. Shop unfreezes time until the shop closes, then
 * freezes it again.
 */
using UnityEngine;
using System.Collections;

public class PauseMenu : MonoBehaviour
{ 
	
	private Camera gameCamera;
	private GameManager.GameModes OldGameMode;
    private bool allowClick = true;
	
	void OnEnable()
	{
		gameCamera = Camera.main;
		this.transform.parent = gameCamera.transform;
		
		OldGameMode = GameManager.current.GameMode;
		GameManager.current.GameMode = GameManager.GameModes.Paused;
		
		// adjustCamera, called next, overwrites this with a world position and sets the scale from
		// the larger level side.
		this.transform.localPosition = new Vector3(0, 1, 0);
		Time.timeScale = 0;
		
		adjustCamera();
        allowClick = true;
    }
 
	
	void adjustCamera()
	{
		Level level = GameManager.current.getLevel();
		
		int levelSize = level.Columns;
		if(level.Rows > levelSize)
		{
			levelSize = level.Rows;
		}
		
		// An 11-cell side scales to about 1.16. The overlay is centred on the camera at 60% of the
		// viewport height, minus levelSize/9.
		this.transform.localScale = new Vector3(levelSize/9.5f, levelSize/9.5f, 1);
		
		float yPosition = gameCamera.ViewportToWorldPoint(new Vector3(0,0.6f,0)).y;
		yPosition = yPosition - levelSize/9f;
		this.transform.position = new Vector3(gameCamera.transform.position.x, yPosition, 0);
	}
	
	void Update()
	{
        if (!allowClick)
            return;
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Resume();
        }

        bool tap = false;
		Vector3 worldpoint = new Vector3(0,0,0);
		if(Input.GetMouseButtonDown(0))
        {
            worldpoint = gameCamera.ScreenToWorldPoint(Input.mousePosition);
            tap = true;
        }
        if(Input.touchCount == 1)
		{
			if(Input.GetTouch(0).phase == TouchPhase.Began)
			{
				worldpoint = gameCamera.ScreenToWorldPoint(Input.GetTouch(0).position);
                tap = true;
			}
		}
        if (tap)
		{
			Collider2D col = Physics2D.OverlapPoint(new Vector2(worldpoint.x, worldpoint.y));
			if(col != null)
			{
				// Buttons are matched by GameObject name. Each one clears allowClick first, so
				// repeated taps cannot start a second action, then plays the Button's click
				// effect.
				if(col.gameObject.name == "ClosePause")
                {
                    allowClick = false;
                    col.gameObject.GetComponent<Button>().ShowClickEffect();
                    Resume();
				}
				if(col.gameObject.name == "Resume")
                {
                    allowClick = false;
                    col.gameObject.GetComponent<Button>().ShowClickEffect();
                    Resume();
				}
				if(col.gameObject.name == "Retry")
                {
                    allowClick = false;
                    col.gameObject.GetComponent<Button>().ShowClickEffect();
                    StartCoroutine(Retry());
				}
				if(col.gameObject.name == "Back")
                {
                    allowClick = false;
                    col.gameObject.GetComponent<Button>().ShowClickEffect();
                    StartCoroutine(GoBack());
				}
                if (col.gameObject.name == "Shop")
                {
                    allowClick = false;
                    col.gameObject.GetComponent<Button>().ShowClickEffect();
                    StartCoroutine(OpenShop());
                }

            }
		}
		
		
	}
	
	/// <summary>
	/// timeScale goes back to 1 here; without that, the game would stay frozen after the overlay is
	/// destroyed.
	/// </summary>
	void Resume()
	{
		Time.timeScale = 1;
		SoundManager.current.PlayClickSound();
		GameManager.current.OnGamePause(false);
		GameManager.current.GameMode = OldGameMode;
        Destroy(this.gameObject);
	}
	
	IEnumerator Retry()
	{
		// Time must run again because WaitForSeconds counts scaled time and would never finish
		// with timeScale 0.
		Time.timeScale = 1;
		SoundManager.current.PlayClickSound();
		// Moves the overlay far to the right, out of view, while the board and header slide out.
		this.transform.localPosition = new Vector3(1000,1,0);
		GameManager.current.SlideOut();
		Header.current.SlideOut();
		
		// Moves and seconds left default to 0 when the level has no moves or timer header. They
		// are saved with the level number, the score and the tag restart.
		int moves = 0;
		if(HeaderMoves.current != null)
		{
			moves = HeaderMoves.current.GetMovesLeft();
		}
		int seconds = 0;
		if(HeaderTimer.current != null)
		{
			seconds = HeaderTimer.current.GetSecondsLeft();
		}
		SocialManager.current.SaveLevelProgress(GameManager.current.getLevel().LevelNumber, 0, HeaderScore.current.GetScore(), moves, seconds, false, "restart");
		
		yield return new WaitForSeconds(1.5f);
		UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		yield return null;
	}

	
	IEnumerator GoBack()
	{
		Time.timeScale = 1;
		SoundManager.current.PlayClickSound();
		this.transform.localPosition = new Vector3(1000,1,0);
		GameManager.current.SlideOut();
		Header.current.SlideOut();
		
		yield return new WaitForSeconds(1);

        if (LevelFactory.CurrentLevel <= 150)
        {
            if (JMUtil.IsLowMemoryDevice() || Application.platform == RuntimePlatform.WP8Player)
            {
                LevelLoader.Destination = LevelFactory.Chapter1Name;
                UnityEngine.SceneManagement.SceneManager.LoadScene("LevelLoader");
            }
            else
            {
                UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(LevelFactory.Chapter1Name);
            }
        }
        else if(LevelFactory.CurrentLevel <= 350)
        {
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(LevelFactory.Chapter2Name);
        }
        yield return null;
	}

    /// <summary>
    /// Time is unfrozen so the shop can run and the half-second polls can elapse. Once
    /// Shop.IsShopActive is false, taps are re-enabled and the game freezes again; the overlay
    /// stays in place throughout.
    /// </summary>
    IEnumerator OpenShop()
    {
        Time.timeScale = 1;
        SoundManager.current.PlayClickSound();
        GameManager.current.OpenShop();

        while (Shop.IsShopActive)
            yield return new WaitForSeconds(0.5f);

        allowClick = true;
        Time.timeScale = 0;
        yield return null;
    }

}
