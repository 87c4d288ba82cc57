/*
 * Runs the in-game header: it slides down into place with one bounce, slides out upward, shows
 * booster lock and count icons, and turns taps on its colliders into pause, shop and booster
 * actions. Awake registers the static instance and unlocks boosters by level progress. OnEnable
 * resets motion and places the header 4 units above its resting spot. SlideIn and SlideOut set
 * flags that Update acts on. ActivateBooster and CancelBoosters keep ActiveBooster, the button
 * pulse and the shared particle effect in step. Booster slots are addressed by index 0 to 4,
 * matching GetBoosterIndex, in the Boosters, BoosterLocks and BoosterDigits arrays and in
 * ScoreManager's booster counts.
 */
using UnityEngine;
using System.Collections;

public class Header : MonoBehaviour
{
	/// <summary>
	/// Static handle set in Awake. The last header to wake replaces any earlier one.
	/// </summary>
	public static Header current;
    
    public Camera gameCamera;
    private Transform myTransform;
    
    private Button pauseButton;
    public GameObject BananaObj;
    
    private Vector3 velocity = Vector3.zero;
    private FruitCounter bananaCounter;
    public  bool IsLanded;
    private bool isBouncedUp;
    public Vector3 gravity;
    
    private Vector3 startVelocity = new Vector3(0,-5,0);
    
    private float maxVelocity = 20.0f;
		
    /// <summary>
    /// Local resting position captured in adjustCamera. Slide-in stops here and slide-out stops 5
    /// units above it.
    /// </summary>
    private Vector3 headerPosition = Vector3.zero;
	

    private bool ShouldSlideIn;
    private bool ShouldSlideOut;
    

    public GameObject[]  Boosters;
    public GameObject[] BoosterLocks;
    public GameObject[] BoosterDigits;
    
    public Sprite[] AllBoosterNumbers;
    public GameObject[] BoosterEffect;
    
    /// <summary>
    /// Name of the selected booster, or empty when none is selected. Storm is recorded here too,
    /// but it gets no pulse or effect.
    /// </summary>
    public string ActiveBooster = string.Empty;
		
    void Awake()
    {
        current = this;
        bananaCounter = BananaObj.GetComponent<FruitCounter>();
        myTransform = transform;
        pauseButton = GameObject.Find("Pause").GetComponent<Button>();

        // Count sprites are set while all the digits are still active, before the loop below hides
        // them.
        ShowBoosterCounts();
        
        for (int i = 0; i < BoosterEffect.Length; ++i)
        {
            // Moves the booster particle effects onto the header's sorting layer at order 50, so
            // they draw with the header.
            BoosterEffect[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
            BoosterEffect[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 50;

        }
        
        for (int i = 0; i < BoosterDigits.Length; ++i)
        {
            BoosterDigits[i].SetActive(false);
        }
        
        
        Level level = GameManager.current.getLevel();
        bool shouldShowNewTutorial = false;
        // A hint level counts as a new tutorial until a PlayerPrefs key for its level number is
        // set to something other than "no".
        if (level.ShowHint && PlayerPrefs.GetString("tutorial-shown-" + level.LevelNumber, "no") == "no")
            shouldShowNewTutorial = true;
        
        
        // A slot unlocks if either the last unlocked level or the current level has reached its
        // unlock level. Its count stays hidden only on the level that unlocks it while that
        // level's tutorial is still pending. The same test repeats for slots 0 to 4.
        if(ScoreManager.instance().GetLastUnlockedLevel() >= SocialManager.BoosterUnlockLevels[0] || LevelFactory.CurrentLevel >= SocialManager.BoosterUnlockLevels[0])
        {
            BoosterLocks[0].SetActive(false);
            if (!(ScoreManager.instance().GetLastUnlockedLevel() == SocialManager.BoosterUnlockLevels[0] && shouldShowNewTutorial))
                BoosterDigits[0].SetActive(true);
        }
        if(ScoreManager.instance().GetLastUnlockedLevel() >= SocialManager.BoosterUnlockLevels[1] || LevelFactory.CurrentLevel >= SocialManager.BoosterUnlockLevels[1])
        {
            BoosterLocks[1].SetActive(false);
            if (!(ScoreManager.instance().GetLastUnlockedLevel() == SocialManager.BoosterUnlockLevels[1] && shouldShowNewTutorial))
                BoosterDigits[1].SetActive(true);
        }
        if(ScoreManager.instance().GetLastUnlockedLevel() >= SocialManager.BoosterUnlockLevels[2] || LevelFactory.CurrentLevel >= SocialManager.BoosterUnlockLevels[2])
        {
            BoosterLocks[2].SetActive(false);
            if( !(ScoreManager.instance().GetLastUnlockedLevel() == SocialManager.BoosterUnlockLevels[2] && shouldShowNewTutorial))
                BoosterDigits[2].SetActive(true);
        }
        if(ScoreManager.instance().GetLastUnlockedLevel() >= SocialManager.BoosterUnlockLevels[3] || LevelFactory.CurrentLevel >= SocialManager.BoosterUnlockLevels[3])
        {
            BoosterLocks[3].SetActive(false);
            if (!(ScoreManager.instance().GetLastUnlockedLevel() == SocialManager.BoosterUnlockLevels[3] && shouldShowNewTutorial))
                BoosterDigits[3].SetActive(true);
        }
        if(ScoreManager.instance().GetLastUnlockedLevel() >= SocialManager.BoosterUnlockLevels[4] || LevelFactory.CurrentLevel >= SocialManager.BoosterUnlockLevels[4])
        {
            BoosterLocks[4].SetActive(false);
            if (!(ScoreManager.instance().GetLastUnlockedLevel() == SocialManager.BoosterUnlockLevels[4] && shouldShowNewTutorial))
                BoosterDigits[4].SetActive(true);
        }

    }

    
    void OnEnable()
    {
        IsLanded = false;
        ShouldSlideIn = false;
        ShouldSlideOut = false;
        isBouncedUp = false;
        adjustCamera();
        // Restarts the slide-in speed. SlideIn only changes startVelocity, so that value is used
        // on the next enable.
        velocity = startVelocity;
        if (GameManager.current.getLevel().BananaCount > 0)
        {
            BananaObj.SetActive(true);
            // The banana counter is shown only for levels that need a positive number of bananas.
            bananaCounter.SetCount(GameManager.current.getLevel().BananaCount);
            
        }
        else
        {
            BananaObj.SetActive(false);
        }
    }
    

    void adjustCamera()
    {
        Level level = GameManager.current.getLevel();
        int cellCount = level.Columns;
        if (level.Rows > cellCount)
            cellCount = level.Rows;

        // With a 9-cell level, the scale is about 0.947 and the header sits 1 unit below the top
        // of the camera.
        myTransform.localScale = new Vector3(cellCount/9.5f, cellCount/9.5f, 1f);
        
        float spaceHeight = gameCamera.ViewportToWorldPoint(new Vector3(0, 1, 0)).y;
        spaceHeight -= cellCount / 9.0f;
        myTransform.position = new Vector3(gameCamera.transform.position.x, spaceHeight, 0);
        // The resting spot is recorded first, and then the header is lifted 4 units so it can
        // slide down into it.
        headerPosition = myTransform.localPosition;
        myTransform.localPosition = new Vector3(headerPosition.x, headerPosition.y + 4.0f, headerPosition.z);
    }
    
    public void SlideIn()
    {
        startVelocity = new Vector3(0, -5, 0); 
        ShouldSlideIn = true;
    }
    
    public void SlideOut()
    {
        if(!ShouldSlideOut)
        {
            velocity = new Vector3(0,-2,0);
            ShouldSlideOut = true;
        }
    }
    
   

    void Update()
    {

        // Escape works even while the header is moving, and it skips the rest of the frame.
        // ShowPauseMenu only acts in Play mode.
        if(Input.GetKeyDown(KeyCode.Escape) && GameManager.current.GameMode != GameManager.GameModes.Paused)
        { 
            ShowPauseMenu();
            return;
        }
        
        // While sliding in, the header falls toward its resting spot. On the first arrival it
        // bounces up at 2 units per second with the landing sound. On the next arrival it snaps
        // into place and sets IsLanded.
        if(!IsLanded && ShouldSlideIn)
        {
            velocity += gravity * Time.deltaTime;
            velocity = Vector3.ClampMagnitude(velocity, maxVelocity);
            if(myTransform.localPosition.y > headerPosition.y)
            {
                myTransform.localPosition += velocity * Time.deltaTime;
            }
            
            else if (!isBouncedUp)
            {
                SoundManager.current.PlayBoardLandedSound();
                velocity = new Vector3(0, 2, 0);
                myTransform.localPosition = new Vector3(headerPosition.x, headerPosition.y + 0.01f, headerPosition.z);
                isBouncedUp = true;
            }
            else
            {
                IsLanded = true;
                ShouldSlideIn = false;
                myTransform.localPosition = new Vector3(headerPosition.x, headerPosition.y, headerPosition.z);
            }
        }
        else
        {
            // This else branch also runs before SlideIn is called, so taps are handled while the
            // header is still parked above its resting spot.
            if(ShouldSlideOut)
            {
                // Slide-out uses twice the gravity in the opposite direction, starting from the -2
                // set by SlideOut.
                velocity -= gravity * Time.deltaTime * 2.0f;
                velocity = Vector3.ClampMagnitude(velocity, maxVelocity);
                if(myTransform.localPosition.y < headerPosition.y + 5.0f)
                {
                    myTransform.localPosition +=  velocity * Time.deltaTime;
                }
                else
                {
                    ShouldSlideOut = false;
                }
                // Returning every frame while sliding out blocks all taps, including pause.
                return;
            }
            


            if (GameManager.current.GameMode != GameManager.GameModes.Paused)
            {
                bool WasClicked = false;
                Vector3 worldPoint = new Vector3(0, 0, 0);
                if (Input.GetMouseButtonDown(0))
                {
                    worldPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    WasClicked = true;
                }

                // A single-finger touch begins in the camera this header uses. It overrides a
                // mouse click from the same frame.
                if (Input.touchCount == 1)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        worldPoint = gameCamera.ScreenToWorldPoint(Input.GetTouch(0).position);
                        WasClicked = true;
                    }
                }
                

                if (WasClicked == true)
                {
                    // Taps are routed by the name of the 2D collider under the point.
                    Collider2D col = Physics2D.OverlapPoint(new Vector2(worldPoint.x, worldPoint.y));
                    if (col != null)
                    {
                        if (col.gameObject.name == "Pause")
                        {
                            ShowPauseMenu();
                        }
                        // Shop and booster taps count only during play, after the GameManager's
                        // IsLanded flag is set and PoolManager reports that all jewels have
                        // landed.
                        if (GameManager.current.GameMode == GameManager.GameModes.Play
                            && GameManager.current.IsLanded == true
                            && PoolManager.current.AllJewelsLanded())
                        {



                            if (col.gameObject.name == "Shop")
                            {
                                GameManager.current.OpenShop();
                            }
                            if (col.gameObject.name == "Lightening")
                            {
                                ActivateBooster("Lightening");
                                
                            }
                            if (col.gameObject.name == "SilverBooster")
                            {
                                ActivateBooster("SilverBooster");
                                
                            }
                            if (col.gameObject.name == "GoldBooster")
                            {
                                ActivateBooster("GoldBooster");
                            }
                            if (col.gameObject.name == "OrbBooster")
                            {
                                ActivateBooster("OrbBooster");
                                
                            }
                            if (col.gameObject.name == "Storm")
                            {
                                ActivateBooster("Storm");
                            }
                        }
                        
                        // In hint mode, a booster can be used only when none is active, the level
                        // is the one that teaches it (3, 8, 12, 16 or 23), and HintManager allows
                        // that booster.
                        if(GameManager.current.GameMode == GameManager.GameModes.Hint)
                        {
                            if(col.gameObject.name == "Lightening" 
                                && ActiveBooster == string.Empty 
                                && GameManager.current.getLevel().LevelNumber == 3 
                                && HintManager.current.AllowedBooster == col.gameObject.name)
                            {
                                ActivateBooster("Lightening");
                            }

                            if (col.gameObject.name == "SilverBooster"
                                && ActiveBooster == string.Empty
                                && GameManager.current.getLevel().LevelNumber == 8
                                && HintManager.current.AllowedBooster == col.gameObject.name)
                            {
                                ActivateBooster("SilverBooster");
                            }

                            if (col.gameObject.name == "GoldBooster"
                                && ActiveBooster == string.Empty
                                && GameManager.current.getLevel().LevelNumber == 12
                                && HintManager.current.AllowedBooster == col.gameObject.name)
                            {
                                ActivateBooster("GoldBooster");
                            }

                            if (col.gameObject.name == "OrbBooster"
                                && ActiveBooster == string.Empty
                                && GameManager.current.getLevel().LevelNumber == 16
                                && HintManager.current.AllowedBooster == col.gameObject.name)
                            {
                                ActivateBooster("OrbBooster");
                            }

                            if (col.gameObject.name == "Storm"
                                && ActiveBooster == string.Empty
                                && GameManager.current.getLevel().LevelNumber == 23
                                && HintManager.current.AllowedBooster == col.gameObject.name)
                            {
                                ActivateBooster("Storm");
                            }
                        }
                    }

                }


            }
            
            
        }
    }
    
    /// <summary>
    /// Unknown names and locked slots are ignored. Tapping the active booster again cancels it, but
    /// Storm is used again on every tap. Any other choice cancels first, then opens the inventory
    /// if none are left, or selects the booster.
    /// </summary>
    public void ActivateBooster(string boosterName)
    {
        
        int index = GetBoosterIndex(boosterName);
        if (index == -1)
            return;

        
        if (BoosterLocks[index].activeSelf)
            return;
        
        
        SoundManager.current.PlayClickSound();
        if (ActiveBooster != boosterName || boosterName == "Storm")
        {
				
            CancelBoosters();
            if (ScoreManager.instance().GetBoosterCount(index) == 0)
            {
                // With no stock, the inventory opens for that slot and no booster stays selected.
                GameManager.current.OpenInventory(index);
                return;
            }
            else
            {
                if (boosterName == "Storm")
                {
                    // Storm is used at once through GameManager instead of waiting for a target.
                    GameManager.current.AddStorm();
                    ActiveBooster = "Storm";
                }
                else
                {
                    
                    ActiveBooster = boosterName;
                    Boosters[index].GetComponent<Button>().Pulse = true;
                    // The one shared effect moves to sit 0.2 units below the chosen button.
                    BoosterEffect[0].transform.position = Boosters[index].transform.position + new Vector3(0.0f, -0.2f, 0f);
                    BoosterEffect[0].SetActive(true);
                    return;
                }
            }


        }
        else
        {
            CancelBoosters();
        }
    }

    /// <summary>
    /// Returns the slot index used by all the booster arrays, or -1 for any other name.
    /// </summary>
    public int GetBoosterIndex(string boosterName)
    {
        int index = -1;

        if (boosterName == "Lightening")
        {
            index = 0;
        }

        if (boosterName == "SilverBooster")
        {
            index = 1;
        }

        if (boosterName == "GoldBooster")
        {
            index = 2;
        }

        if (boosterName == "OrbBooster")
        {
            index = 3;
        }
        if (boosterName == "Storm")
        {
            index = 4;
        }

        return index;
    }

    public void HighlightBooster(int boosterNumber)
    {
        StartCoroutine(HighlightBoosterCount(boosterNumber));
    }
    
    /// <summary>
    /// Shows the count and pulses it twice, each time over 8 frames up and 8 down. The first pulse
    /// grows the scale by 0.8 and the second by 0.4, and each shrinks back by the same amount.
    /// </summary>
    IEnumerator HighlightBoosterCount(int boosterNumber)
    {
        BoosterDigits[boosterNumber].SetActive(true);
        
        for (int j = 1; j <= 2; ++j)
        {

            for (int i = 0; i < 8; ++i)
            {
                BoosterDigits[boosterNumber].transform.localScale += new Vector3(0.1f / j, 0.1f / j, 0.0f);
                yield return null;
            }
            for (int i = 0; i < 8; ++i)
            {
                BoosterDigits[boosterNumber].transform.localScale -= new Vector3(0.1f / j, 0.1f / j, 0.0f);
                yield return null;
            }
        }
        yield return null;
    }
    
    /// <summary>
    /// Clears the selection, resets every booster button to its normal state and hides the shared
    /// effect.
    /// </summary>
    public void CancelBoosters()
    {

        

        ActiveBooster = string.Empty;
        for (int i = 0; i < Boosters.Length; ++i)
        {
            Boosters[i].GetComponent<Button>().Pulse = false;
            Boosters[i].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }
        BoosterEffect[0].SetActive(false);
    }
    
    /// <summary>
    /// Shows one more than the stored count without changing it.
    /// </summary>
    public void IncreaseBoosterCountForHint(int booster)
    {
        Transform digit = BoosterDigits[booster].transform.Find("Digit");
        SpriteRenderer digitRenderer = digit.GetComponent<SpriteRenderer>();
        digitRenderer.sprite = AllBoosterNumbers[ScoreManager.instance().GetBoosterCount(booster) + 1];

    }

    public void ShowBoosterCounts()
    {
        for (int i = 0; i < BoosterDigits.Length; ++i)
        {
            Transform digit = BoosterDigits[i].transform.Find("Digit");
            SpriteRenderer digitRenderer = digit.GetComponent<SpriteRenderer>();
            // Counts are clamped to 0 to 9 to fit the digit sprites, so a stock of 12 shows the 9
            // sprite.
            digitRenderer.sprite = AllBoosterNumbers[Mathf.Clamp(ScoreManager.instance().GetBoosterCount(i), 0, 9)];
        }
    }

    public void OnBananaDrop()
    {
        // This uses Unity's object test, so nothing happens once the banana object is destroyed.
        if (BananaObj)
        {
            bananaCounter.OnDrop();
            SoundManager.current.PlaySound(SoundManager.current.BananaCollectSound);
        }

        
    }

    /// <summary>
    /// Only pauses from Play mode. It drops any selected booster, then loads the PauseMenu prefab
    /// from Resources and tells GameManager the game is paused.
    /// </summary>
    void ShowPauseMenu()
    {
        
        if (GameManager.current.GameMode == GameManager.GameModes.Play)
        {
            CancelBoosters();
            pauseButton.ShowClickEffect();
            SoundManager.current.PlayClickSound();
            Instantiate(Resources.Load("PauseMenu") as GameObject);
            GameManager.current.OnGamePause(true);
        }
        
        
    }

    public GameObject GetBoosterGameObject(int boosterId)
    {
        return Boosters[boosterId];
    }
}
