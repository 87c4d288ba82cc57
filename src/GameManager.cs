/*
 * Runs one match-three level from start to finish as a scene singleton. StartGame loads the level,
 * music, background and camera, then the Spawn coroutine builds the board from the level map and
 * hands control to Update. Each frame, Update turns touches into swipes, refills empty top cells
 * through DropJewels and counts down to hints. Once every jewel has landed, OnJewelLand and the
 * recursive ProcessMatch clear cascades. The shared IsLanded, AllowMove and GameRunning flags gate
 * input, refills and reshuffles, and GameMode drives the end states, which slide the header and
 * camera away before Update opens the level end window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Elreno.Adrotator;
using System.Text;

public class GameManager : MonoBehaviour {

	// Static singleton property
	public static GameManager current;

	public Camera GameCamera ;

	/// <summary>
	/// Update reads touches only in Play and Hint, runs the hint countdown only in Play, and in
	/// Paused does nothing beyond the camera slides. TimeUp, OutOfMoves, MissionFailed and
	/// LevelCleared are the states in which a finished slide-out opens the level end window.
	/// </summary>
	public enum GameModes {
		Init,
		Spawn,
		Hint,
		Play,
		Paused,
		TimeUp,
		OutOfMoves,
		MissionFailed,
		LevelCleared,
		GameOver,
	}


	public GameModes GameMode;
	[SerializeField]
	private AudioSource levelMusic;
	public GameObject HintHandObj;
	public GameObject HeaderTimerObj,HeaderMovesObj,LevelClearedMessageObj;
	/// <summary>
	/// The jewel under the current touch. It is cleared after a swipe is attempted, after a booster
	/// is applied and when the touch ends, so each touch produces at most one swap.
	/// </summary>
	private Jewel selectedJewel = null;
	private Level level;
	private bool GameRunning = false;
	/// <summary>
	/// True only while the board is settled. Swipes, jewel movement, refills and match processing
	/// clear it, and it is set again when ProcessMatch finds no further match with every jewel
	/// landed, or when Spawn finishes. Touch handling, hints and the end-of-level bonus loops all
	/// wait on it.
	/// </summary>
	public bool IsLanded = false;
	/// <summary>
	/// Seconds of idle, settled play left before a hint appears. Update resets it to 10 (0.3 in
	/// test mode) on any frame where hints are not allowed or the board is moving.
	/// </summary>
	private float hintDelay = 10.0f;
	/// <summary>
	/// Set when cascades finish and cleared by a successful swipe, so the hint timer only runs
	/// between the board settling and the next move.
	/// </summary>
	private bool allowHint = false;
	/// <summary>
	/// While false, DropJewels adds no new jewels; StartGame, reshuffles and the storm booster
	/// clear it so refills wait for them.
	/// </summary>
	public bool AllowMove = true;
	/// <summary>
	/// Flipped before each silver power-up created from the map or by the silver booster, then
	/// passed to SetPowerUp, so consecutive ones get alternating values.
	/// </summary>
	public bool LastSilverVertical = false;
	public GameObject GameHeaderObj;
	Header gameHeader;
	public GameObject GameBackground,CellBackground;
	/// <summary>
	/// Counts match rounds since the last swipe. SwipeJewels resets it, and OnJewelLand adds one
	/// each time the whole board lands and matching starts again.
	/// </summary>
	public int ComboCount = 0;
	public GameObject noPossibleMoves;

	/// <summary>
	/// Resting camera position computed by adjustCamera. The slide-in stops at its x, and the
	/// slide-out runs until the camera is the board size plus 4 units beyond it.
	/// </summary>
	private Vector3 cameraLocation = Vector3.zero ;
	/// <summary>
	/// In test mode the hint delay drops to 0.3 seconds and ShowHint performs the hinted swap
	/// itself, so a level plays on its own.
	/// </summary>
	private bool testMode = false;
    private float testModeHintDelay = 0.3f;


	/// <summary>
	/// Update moves the camera on every frame while one of these is set, and clears it when the
	/// target x is reached.
	/// </summary>
	private bool shouldSlideIn = false;
	private bool shouldSlideOut = false;
	[SerializeField]
	private Vector3 slideGravity = new Vector3(9.8f,0,0);
	private Vector3 slideVelocity = Vector3.zero;

	public GameObject[] TeleporterPrefabs;
	public GameObject[] CratePrefabs;
	public GameObject[] ChainPrefabs;
	public GameObject[] FirePrefabs;
	public GameObject WebPrefab;

	/// <summary>
	/// Counts every jewel dropped on a level with a bomb interval, across all columns; each
	/// interval-th drop becomes a bomb.
	/// </summary>
	private int bombDropCounter = 0;

	/// <summary>
	/// Holds the open shop. OpenShop does nothing while this refers to a live object, and Unity's
	/// null check makes it false again once the shop is destroyed.
	/// </summary>
	public GameObject shopInstanceObject = null;
	private GameObject inventoryInstanceObject = null;
	/// <summary>
	/// Set by SwipeJewels: false when both jewels share a column, true otherwise. ProcessMatch
	/// passes it to SetPowerUp when a match creates a power-up.
	/// </summary>
	public bool LastMoveVertical = false;
	public bool AllowExtraMoveVideo = false;

	/// <summary>
	/// Awake runs before Start, so current and gameHeader are ready before StartGame and Spawn use
	/// them.
	/// </summary>
	void Awake(){
		current = this;
		// The screen does not dim during play.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		gameHeader = GameHeaderObj.GetComponent<Header>();

	}
	void Start () {
		StartGame();
	}

	public Level getLevel(){
		return level;
	}

	/// <summary>
	/// Resets per-level state, loads the level and its presentation, shows the objectives board and
	/// starts Spawn(true). AllowMove stays false until Spawn finishes, so DropJewels cannot fill
	/// the board early.
	/// </summary>
	public void StartGame(){
		ComboCount = 0;
		// DropJewels refuses to refill while JewelLockIds is not empty, so clearing it keeps
		// leftover locks from blocking refills on the new level.
		Jewel.JewelLockIds = string.Empty;

		AllowExtraMoveVideo = true;

		GameMode = GameModes.Init;
		// level must be set before adjustCamera and Spawn read its rows, columns and map.
		level = LevelFactory.GetLevel(LevelFactory.CurrentLevel);

		this.levelMusic = this.GetComponent<AudioSource>();
		// The two music tracks alternate every 15 levels. Level 1 gives (0/15)%2+1 = 1, level 16
		// gives 1%2+1 = 2, and level 31 gives 2%2+1 = 1 again.
		int track = Mathf.FloorToInt(Mathf.FloorToInt((LevelFactory.CurrentLevel - 1) / 15) % 2) + 1;
		this.levelMusic.clip = Resources.Load("Music/GamePlay" + (track)) as AudioClip;
		// Music volume is stored on a 0 to 100 scale and mapped to 0 to 1; at zero the track is
		// assigned but never started.
		this.levelMusic.volume = SoundManager.current.MusicVolume / 100f;
		if(SoundManager.current.MusicVolume > 0){
			this.levelMusic.Play();
		}

		// The header stays hidden until Spawn(true) shows it after the objectives board closes.
		GameHeaderObj.SetActive(false);
		// Skull is used below level 27 and from level 351 on. The ranges below do not overlap, so
		// at most one of them replaces it; for example, level 100 falls in 96 to 120 and gets
		// Mountains.
		string BackgroundName = "Chapter 1/Skull";

		if(LevelFactory.CurrentLevel >= 27 && LevelFactory.CurrentLevel <38){
			BackgroundName = "Chapter 1/Bridge";
		}

		if(LevelFactory.CurrentLevel >= 38 && LevelFactory.CurrentLevel <49){
			BackgroundName = "Chapter 1/Chest";
		}
		if(LevelFactory.CurrentLevel >= 49 && LevelFactory.CurrentLevel <57){
			BackgroundName = "Chapter 1/Bridge";
		}
		if(LevelFactory.CurrentLevel >= 57 && LevelFactory.CurrentLevel <80){
			BackgroundName = "Chapter 1/Gate";
		}
		if(LevelFactory.CurrentLevel >= 80 && LevelFactory.CurrentLevel <91){
			BackgroundName = "Chapter 1/Key";
		}
		if(LevelFactory.CurrentLevel >= 91 && LevelFactory.CurrentLevel <96){
			BackgroundName = "Chapter 1/Gate";
		}
		if(LevelFactory.CurrentLevel >= 96 && LevelFactory.CurrentLevel <121){
			BackgroundName = "Chapter 1/Mountains";
		}
		if(LevelFactory.CurrentLevel >= 121 && LevelFactory.CurrentLevel <151){
			BackgroundName = "Chapter 1/SkullCave";
		}
		if(LevelFactory.CurrentLevel >= 151 && LevelFactory.CurrentLevel <178){
			BackgroundName = "Chapter 2/GemGate";
		}
		if(LevelFactory.CurrentLevel >= 178 && LevelFactory.CurrentLevel <211){
			BackgroundName = "Chapter 2/Ghost";
		}
		if(LevelFactory.CurrentLevel >= 211 && LevelFactory.CurrentLevel <231){
			BackgroundName = "Chapter 2/Spider";
		}
		if(LevelFactory.CurrentLevel >= 231 && LevelFactory.CurrentLevel <251){
			BackgroundName = "Chapter 2/Bat";
		}
		if(LevelFactory.CurrentLevel >= 251 && LevelFactory.CurrentLevel <266){
			BackgroundName = "Chapter 2/GemGate";
		}
		if(LevelFactory.CurrentLevel >= 266 && LevelFactory.CurrentLevel <351){
			BackgroundName = "Chapter 2/Graveyard";
		}
		SessionManager.current.OnLevelStart();
		// The background is parented to the camera so it travels with the slides. It must exist
		// before adjustCamera scales and positions it.
		GameBackground = Instantiate(Resources.Load("Background/"+BackgroundName)as GameObject);
		GameBackground.transform.parent = GameCamera.transform;
		adjustCamera();
		if(testMode){
			hintDelay = testModeHintDelay;
		}
		// Keeps DropJewels idle until Spawn re-enables moves.
		AllowMove = false;
		GameObject ObjectiveScreen = Instantiate(Resources.Load("Objectives")as GameObject);
		ObjectiveScreen.transform.parent = GameCamera.transform;
		ObjectiveScreen.SetActive(true);
		// Spawn(true) polls Objectives.IsActive and builds nothing while it is true, so board
		// construction waits for this screen.
		ObjectiveScreen.GetComponent<DroppingWindow>().DropBoard();
		StartCoroutine(Spawn(true));
	}
	/// <summary>
	/// Sizes the orthographic view to the larger of the board's rows and columns plus a 0.4 margin,
	/// then places the background and parks the camera to the left of the board for the slide-in.
	/// </summary>
	void adjustCamera(){
		int max = level.Columns;
		if(level.Rows > max) max = level.Rows;
		// Wider screens are fitted by height and narrower ones by width. For a 9 by 9 board at
		// aspect 0.5625, the size is 9.4 / 2 / 0.5625 ≈ 8.36, which makes the view exactly 9.4
		// units wide: the board plus 0.2 on each side.
		if(GameCamera.aspect > 0.67f){
			GameCamera.orthographicSize = ( max + 0.4f) / 1.32f ;
		}else{
			GameCamera.orthographicSize =( max + 0.4f) / 2.0f / GameCamera.aspect ;
		}
		// A 9-cell board gets scale 1, and a 7-cell board gets 7/9. The background is then placed
		// at 56 percent of the viewport height, lowered by the same factor.
		GameBackground.transform.localScale = new Vector3(max/9.0f,max/9.0f,1.0f);
		float yPosition = GameCamera.ViewportToWorldPoint(new Vector3(0,0.56f,0)).y;
		yPosition -= max/9.0f;
		GameBackground.transform.position = new Vector3(GameCamera.transform.position.x,yPosition,GameBackground.transform.position.z);
		// Cells sit at integer coordinates 0 to Columns-1, so -0.5 + Columns/2 is their centre: 4
		// for 9 columns. The y grows 0.55 per row beyond 4, giving 4.55 for 9 rows.
		cameraLocation = new Vector3(-0.5f + ( level.Columns / 2.0f),1.8f + (level.Rows-4) * 0.55f,-9);
		// Starting at x = -2 - Columns (-11 for 9 columns) puts the camera left of the board, so
		// SlideIn carries it right onto the board.
		GameCamera.transform.position = new Vector3(-2 - level.Columns,cameraLocation.y ,cameraLocation.z);
	}

	/// <summary>
	/// Update clamps the x velocity to between 0.2 and 50 on every frame, so the camera always
	/// moves right until it reaches cameraLocation.x.
	/// </summary>
	public void SlideIn(){
		slideVelocity = new Vector3(-15f,0,0);
		shouldSlideIn = true;
	}
	/// <summary>
	/// Starts moving left, and the acceleration turns it around. On a 9-cell board the acceleration
	/// is 9.8 × 4.5 = 44.1 units/s², so the velocity turns positive after about 0.09 s and the
	/// camera leaves to the right.
	/// </summary>
	public void SlideOut(){
		slideVelocity = new Vector3(-4f,0,0);
		shouldSlideOut = true;
	}
	/// <summary>
	/// Order matters here. Slides run first, even when paused. Next come the completion and failure
	/// checks, then refills, then touch input, and last the hint countdown. Each mode check returns
	/// early, so later stages only run in the modes that reach them.
	/// </summary>
	void Update () {
		if(shouldSlideIn){
			int max = level.Columns;
			if(level.Rows > max) max = level.Rows;
			slideVelocity += slideGravity*Time.deltaTime*(max/2f);
			slideVelocity.x = Mathf.Clamp(slideVelocity.x,0.2f,50);
			if(GameCamera.transform.position.x < cameraLocation.x){
				Vector3 calc = GameCamera.transform.position+slideVelocity*Time.deltaTime;
				// Using the value itself as the lower bound only caps x at cameraLocation.x, so
				// the camera cannot overshoot; the next frame sees the target reached and ends the
				// slide.
				calc.x = Mathf.Clamp(calc.x,calc.x,cameraLocation.x);
				GameCamera.transform.position = calc;
			}else{
				shouldSlideIn = false;
			}
		}
		if(shouldSlideOut){
			int max = level.Columns;
			if(level.Rows > max) max = level.Rows;
			slideVelocity += slideGravity*Time.deltaTime*(max/2f);
			// The slide-out ends once the camera is max + 4 units past its resting x; there is no
			// clamp, so it may overshoot slightly.
			if(GameCamera.transform.position.x < cameraLocation.x+max+4){
				Vector3 calc = GameCamera.transform.position+slideVelocity*Time.deltaTime;
				GameCamera.transform.position = calc;
			}else{
				shouldSlideOut = false;
				// Only the end states open the level end window, and FindObjectOfType stops a
				// second window if another slide-out finishes.
				if(GameMode == GameModes.TimeUp || GameMode == GameModes.MissionFailed || GameMode == GameModes.OutOfMoves ||
				   GameMode == GameModes.LevelCleared){
					levelMusic.Stop();
					if(FindObjectOfType<LevelEndWindow>() == null){
						GameObject levelEndScreen = Instantiate(Resources.Load("LevelEndWindow")as GameObject);
						levelEndScreen.transform.parent = GameCamera.transform;
						levelEndScreen.SetActive(true);
					}
				}
			}

		}
		// While paused, only the camera slides above keep running; completion checks, refills,
		// input and hints all stop.
		if(GameMode == GameModes.Paused) return;
		if(GameMode == GameModes.Play){
			// Completion is checked before failure, so a frame that meets both counts as cleared.
			// Switching to LevelCleared before starting the coroutine means later frames no longer
			// enter this Play branch, so the bonus sequence starts once.
			if( level.IsLevelCompleted() ){
				if(GameMode != GameModes.LevelCleared){
					GameMode = GameModes.LevelCleared;
					StartCoroutine(OnLevelCompleted());
				}
				return;
			}else if(level.IsLevelFailed()){
				OnMissionFailed(false);
			}
		}
		// Refills run in every mode except Paused once GameRunning is set, including LevelCleared.
		// The bonus sequence relies on this, because it waits for refilled boards to land.
		if(GameRunning){
			DropJewels();
		}
		if(GameMode != GameModes.Play && GameMode != GameModes.Hint) return;
		// Only the first touch is read; additional fingers are ignored.
		if (Input.touchCount > 0){
			Touch touch = Input.GetTouch(0);

			// A new touch releases any previous selection. The touched jewel only reacts while the
			// board is settled, and with a booster active the tap applies the booster instead of
			// starting a swipe.
			if(touch.phase == TouchPhase.Began){
				if(selectedJewel != null){
					selectedJewel.OnTouchRelease();
				}
				selectedJewel = PoolManager.current.GetJewelAtPosition(Camera.main.ScreenToWorldPoint(touch.position));
				if(selectedJewel != null && IsLanded){
					selectedJewel.OnTouch();
					if(Header.current.ActiveBooster != string.Empty){
						processBooster(selectedJewel,Header.current.ActiveBooster);
						selectedJewel = null;
					}
				}
			}
			// A swipe fires on the first Moved event whose pixel delta reaches 1 on either axis.
			// The larger axis and its sign pick the neighbour; rows grow upward because jewels are
			// placed at y = row.
			if(touch.phase == TouchPhase.Moved){
				if(selectedJewel != null && IsLanded){
					Touch t = UnityEngine.Input.GetTouch(0);
					Jewel destination = null;
					if( ((Mathf.Abs(t.deltaPosition.x) >= 1) || Mathf.Abs(t.deltaPosition.y) >= 1  )){
						if(Mathf.Abs(t.deltaPosition.x) > Mathf.Abs(t.deltaPosition.y)){
							if(t.deltaPosition.x > 1){
								//right swipe
								destination = PoolManager.current.GetJewelAtCoordination(selectedJewel.column + 1, selectedJewel.row);
							}else if(t.deltaPosition.x < 1){
								//left swipe
								destination = PoolManager.current.GetJewelAtCoordination(selectedJewel.column - 1, selectedJewel.row);
							}
						}else if(Mathf.Abs(t.deltaPosition.y) > Mathf.Abs(t.deltaPosition.x)){
							if(t.deltaPosition.y > 1){
								//up swipe
								destination = PoolManager.current.GetJewelAtCoordination(selectedJewel.column, selectedJewel.row + 1);
							}else  if(t.deltaPosition.y < 1){
								//down swipe
								destination = PoolManager.current.GetJewelAtCoordination(selectedJewel.column, selectedJewel.row -1);
							}
						}
						// The swap is only tried when a neighbouring jewel was found. Clearing
						// selectedJewel afterwards makes the rest of the drag do nothing.
						if(destination && IsLanded){
							SwipeJewels(selectedJewel,destination);
							selectedJewel = null;
						}
					}
				}
			}

			// Releasing or cancelling the touch releases the selected jewel, so a tap without a
			// swipe leaves nothing selected.
			if(touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended){
				if(selectedJewel != null){
					selectedJewel.OnTouchRelease();
					selectedJewel = null;
				}
			}
		}
		// The countdown is suspended during the tutorial hint mode.
		if(GameMode == GameModes.Hint) return;
		// After 10 seconds of settled, hint-allowed play, ShowHint runs and the timer restarts.
		// Any frame that is unsettled or disallows hints resets the timer to the full delay.
		if(allowHint && IsLanded){
			hintDelay -= Time.deltaTime;
			if(hintDelay <= 0){
				if(testMode){
					hintDelay = 0.3f;
				}else{
					hintDelay = 10.0f;
				}
				StartCoroutine(ShowHint());
			}
		}else{
			if(testMode){
				hintDelay = 0.3f;
			}else{
				hintDelay = 10.0f;
			}
		}
	}
	 /// <summary>
	 /// End-of-level bonus. It shows the cleared message, then turns each remaining move and then
	 /// the remaining time into gold power-ups, detonates every power-up left and slides the view
	 /// out. Update then opens the level end window because the mode is LevelCleared.
	 /// </summary>
	 private IEnumerator OnLevelCompleted(){
		while(!IsLanded) yield return null;
		LevelClearedMessageObj.SetActive(true);
		SoundManager.current.PlayBoardMoveSound();
		yield return new WaitForSeconds(1.6f);

		SoundManager.current.PlayBoardMoveSound();
		while(LevelClearedMessageObj.activeSelf) yield return null;
		// Each remaining move turns a random plain jewel into power-up 2 and scores 100 plus the
		// 3-star score divided by the move limit, rounded down. For example, 30000 / 25 adds 1200
		// per move. level.MovesLeft keeps the count from before the conversion.
		if(level.MaxMoves > 0){
			level.MovesLeft = HeaderMoves.current.GetMovesLeft();
			while(HeaderMoves.current.GetMovesLeft() > 0){
				 while(!IsLanded) yield return null;
				Jewel jewel = level.GetRandomNonePowerUpJewel();
				// The loop ends early when the board has neither plain nor power-up jewels, so it
				// cannot spin while moves remain but nothing can be converted.
				if(jewel == null && IsLanded && level.GetRandomPowerUpJewel() == null){
					break;
				}
				if (jewel != null){
					HeaderMoves.current.OnMove();
					jewel.SetPowerUp(2);
					HeaderScore.current.AddScore(100,jewel.MyTransform.position);

					int extraScore = Mathf.FloorToInt(level.Score3Star / level.MaxMoves);
					HeaderScore.current.AddScore(extraScore,jewel.MyTransform.position,true);

					yield return new WaitForSeconds(0.1f);
				}else{
					// With no plain jewel available, the power-ups are detonated one per frame
					// until none remain. Waiting for the board to land lets refills bring plain
					// jewels back for the next conversion.
					bool gotPowerUp =true;
					while(gotPowerUp){
						jewel = level.GetRandomPowerUpJewel();
						if(jewel != null){
							jewel.OnHit(null);
						}else{
							gotPowerUp = false;
						}
						yield return null;
					}
					while(!IsLanded) {yield return null;}

				}
                yield return null;
			}
		}else{
            level.MovesLeft = 0;
        }

		// The same conversion applies to time: each power-up takes 2 seconds off the header timer
		// and scores a flat 100, with no per-move bonus.
		if(level.TimeLimit > 0){
			level.TimeLeft = HeaderTimer.current.GetSecondsLeft();
			while(HeaderTimer.current.GetSecondsLeft() > 0){
                 while(!IsLanded) yield return null;
				Jewel jewel = level.GetRandomNonePowerUpJewel();
				if(jewel == null && IsLanded && level.GetRandomPowerUpJewel() == null){
					break;
				}
				if(jewel != null){
					HeaderTimer.current.SetTime(HeaderTimer.current.GetSecondsLeft() - 2);
					jewel.SetPowerUp(2);
					HeaderScore.current.AddScore(100,jewel.MyTransform.position);
					yield return new WaitForSeconds(0.1f);
				}else{
					bool gotPowerUp =true;
					while(gotPowerUp){
						jewel = level.GetRandomPowerUpJewel();
						if(jewel != null){
							jewel.OnHit(null);
						}else{
							gotPowerUp = false;
						}
						yield return null;
					}
					while(!IsLanded) {yield return null;}
				}
                yield return null;
			}
		}else{
            level.TimeLeft = 0;
        }

		// BecomeCandy
		bool hasPowerUp = true;
		// Every remaining power-up is detonated, one each 0.08 s. IsLanded is cleared first so the
		// wait below covers the falls each blast causes.
		while(hasPowerUp){
			Jewel jewel = level.GetRandomPowerUpJewel();
			if(jewel){
				IsLanded = false;
				jewel.OnHit(null);
			}else{
				hasPowerUp = false;
			}
			yield return new WaitForSeconds(.08f);
		}

		while(!IsLanded) yield return null;

		// A short pause after the board settles, then the header and camera slide out; the
		// coroutine ends when the camera has left.
		yield return new WaitForSeconds(0.5f);
		gameHeader.SlideOut();
		SlideOut();
		while(shouldSlideOut) yield return null;
		AllowMove = false;

        yield return null;
    }

	/// <summary>
	/// Refuses the swap unless both jewels exist, are landed, active, intact, unlocked and movable.
	/// In tutorial hint mode it also refuses any move the hint manager does not approve.
	/// </summary>
	void SwipeJewels( Jewel target , Jewel destination ) {
        if (GameMode == GameModes.Hint && HintManager.current && !HintManager.current.IsMoveValid(target, destination))
        {
            return;
        }
        if (!target || !destination)
        {
            return;
        }
		if(!target.IsLanded || !destination.IsLanded){
			return;
		}
		if(!target.MyGameObject.activeInHierarchy || !destination.MyGameObject.activeInHierarchy){
			return;
		}
		if(target.IsDestroyed || destination.IsDestroyed){
			return;
		}
		if(target.IsLocked() || destination.IsLocked() || !target.AllowMove || !destination.AllowMove){
			return;
		}
        
		// A new player move starts a new combo count.
		ComboCount=0;

		if(!testMode){
			HintHandObj.SetActive(false);
		}
		// The swap also needs the whole board settled and the two jewels to have different ids.
		// Clearing IsLanded and allowHint blocks further swipes and hints until ProcessMatch
		// settles the board again.
		if(IsLanded && target.id != destination.id && PoolManager.current.AllJewelsLanded()){
			IsLanded = false;
			GameObject touchEffect = PoolManager.current.GetPooledTouchEffect();
			if(touchEffect){
				touchEffect.transform.position = target.MyTransform.position;
				touchEffect.SetActive(true);
			}
			GameObject touchEffect2 = PoolManager.current.GetPooledTouchEffect();
			if(touchEffect2){
				touchEffect2.transform.position = destination.MyTransform.position;
				touchEffect2.SetActive(true);
			}

			if(target.column == destination.column){
				LastMoveVertical = false;
			}else{
				LastMoveVertical = true;
			}
			allowHint = false;
			// The swap itself is done by the jewel. Moves are not counted here but in
			// OnValidSwipe.
			target.Swipe(destination);
		}
	}
	/// <summary>
	/// Moves are only counted while the moves header is shown, which Spawn does only for levels
	/// with a move limit.
	/// </summary>
	public void OnValidSwipe(){
		if(HeaderMovesObj.activeInHierarchy){
			HeaderMoves.current.OnMove();
		}
	}
	/// <summary>
	/// Acts only while the board is unsettled, and only once the last falling jewel lands, so a
	/// burst of landings triggers a single match round.
	/// </summary>
	public void OnJewelLand(Jewel jewel){
		if(!IsLanded){
			if(PoolManager.current.AllJewelsLanded()){
				ComboCount++;
				ProcessMatch(level.FindBestMatch());
			}
		}
	}
	/// <summary>
	/// Clears one match, then searches again at once and recurses. A cascade of k matches found
	/// without waiting for falls nests k calls, and the recursion stops when FindBestMatch returns
	/// a zero-length match.
	/// </summary>
	public void ProcessMatch(Match match){
		IsLanded = false;
		for(int i=0;i<match.length;i++){
			// The jewel chosen by the match as the power-up cell is upgraded instead of destroyed,
			// but only when the new power-up exceeds its current one and the level is not already
			// cleared. Every other matched jewel is hit.
			if(match.jewels[i].id == match.powerUpId && match.powerUp > match.jewels[i].PowerUp && GameMode != GameModes.LevelCleared){
				LastSilverVertical = !LastSilverVertical;
				match.jewels[i].SetPowerUp(match.powerUp,LastMoveVertical);
				if(match.powerUp == 3){
					HeaderScore.current.AddScore(100,match.jewels[i].MyTransform.position);
				}else{
					// Power-up 1 scores 40 and power-up 2 scores 60 (powerUp × 20 + 20); power-up
					// 3 scores a flat 100.
					HeaderScore.current.AddScore(match.powerUp * 20 + 20,match.jewels[i].MyTransform.position);
				}
				// Although the upgraded jewel stays, the block in its cell and the blocks in its
				// four neighbours are hit, along with any ghost in the cell.
				OnHit(match.jewels[i],match.jewels[i].column,match.jewels[i].row,true);
			}else{
				match.jewels[i].OnHit(null);
			}
		}
		if(match.length > 0){
			ProcessMatch(level.FindBestMatch());
		}else{
			// IsLanded is recomputed rather than set. If the hits left jewels falling it stays
			// false, and the next OnJewelLand restarts matching.
			allowHint = true;
			IsLanded = PoolManager.current.AllJewelsLanded();

			if(IsLanded && GameMode == GameModes.Play){
				CheckNoMoreMoves();
			}
		}
	}
	/// <summary>
	/// Decides what happens once the board settles: move-limited levels with no moves left end, and
	/// boards with no possible swap are reshuffled.
	/// </summary>
	void CheckNoMoreMoves(){
		Match hint = level.GetHint();



		// The out-of-moves branch needs Play mode. When Spawn makes its own call the mode is still
		// Spawn, so only the reshuffle branch can act there.
		if(GameMode == GameModes.Play && level.MaxMoves > 0 && HeaderMoves.current.GetMovesLeft() <= 0 && !level.IsLevelCompleted()){
			
			GameMode = GameModes.OutOfMoves;
			OnOutOfMoves();
		}else{
			// With no possible swap, the flags are cleared so refills, input and hints stop while
			// Spawn(false) replaces the plain jewels.
			if(hint.length == 0 ){

				GameRunning = false;
				AllowMove = false;
				IsLanded = false;
				StartCoroutine(Spawn(false));
			}
		}
	}
	/// <summary>
	/// Shows the hand on the current hint, or in test mode performs the hinted swap after two short
	/// delays.
	/// </summary>
	IEnumerator ShowHint(){
		Match hint = level.GetHint();
		
		if(testMode && hint.length > 0 && IsLanded){
			yield return new WaitForSeconds(0.1f);
			HintHandObj.SetActive(true);
			HintHand.current.ShowHint(hint);
			yield return new WaitForSeconds(0.1f);
			SwipeJewels(hint.jewels[0],hint.jewels[1]);
			yield break;
		}else{
			if(hint.length > 0 && IsLanded){
				HintHandObj.SetActive(true);
				HintHand.current.ShowHint(hint);
			}
		}

		yield return null;
	}
	public void OnJewelMove(){
		IsLanded = false;
	}

	/// <summary>
	/// Builds the board (initial) or reshuffles it (not initial). A first diagonal sweep removes
	/// plain jewels, and a second one places items and fresh jewels. At the end it re-enables play
	/// and picks Play or tutorial Hint mode.
	/// </summary>
	IEnumerator Spawn(bool initial){
		if(HintHandObj){
			HintHandObj.SetActive(false);
		}
		int[,] map = level.Map;
		// Nothing is built while the objectives board is open.
		while(Objectives.IsActive){
			yield return null;
		}
		if(initial){
			GameHeaderObj.SetActive(true);
			// When a level has both a time limit and a move limit, the moves header wins because
			// it is set last.
			if(level.TimeLimit > 0){
				HeaderTimerObj.SetActive(true);
				HeaderMovesObj.SetActive(false);
				HeaderTimer.current.SetTime(level.TimeLimit);
			}
			if(level.MaxMoves > 0){
				HeaderTimerObj.SetActive(false);
				HeaderMovesObj.SetActive(true);
				HeaderMoves.current.SetMoves(level.MaxMoves);
			}
			gameHeader.SlideIn();
			GameMode = GameModes.Spawn;

			for(int i=0;i<level.Columns;i++){
				for(int j=0;j<level.Rows;j++){
					// Background tiles are created for every playable cell: positive codes, -1,
					// -23 and the fixed-colour codes -3 to -8.
					if(map[i,j] > 0 || map[i,j] == -1 || map[i,j] == -23 || (map[i,j] <= -3 && map[i, j] >= -8)){
						GameObject cell = Instantiate(CellBackground);
						cell.transform.position = new Vector2(i,j);
						cell.SetActive(true);
					}
				}
			}
		}else{
			GameMode = GameModes.Spawn;
			noPossibleMoves.SetActive(true);
			yield return new WaitForSeconds(0.5f);
		}
		// Walks the grid one anti-diagonal at a time from the bottom-left corner, with
		// getGridLength as the bound for both axes. For a length of 3, the slices visit (0,0);
		// then (0,1),(1,0); then (0,2),(1,1),(2,0); then (1,2),(2,1); and finally (2,2).
		for (int slice = 0; slice < 2 * level.getGridLength() - 1; ++slice) {
		   
			int z = slice < level.getGridLength() ? 0 : slice - level.getGridLength() + 1;
			bool shouldYield = false;
		   for (int i = z; i <= slice - z; ++i) {
     			int j = slice - i;
								
				Jewel jewel = level.GetJewel(i, j);
				// Only plain, unlocked jewels are removed; power-ups, bombs, fruit and locked
				// jewels stay. Cells coded -1 or in the three teleporter ranges are rewritten to
				// 1, so they are refilled with an ordinary jewel.
				if(jewel && jewel.PowerUp == 0 && !jewel.IsLocked() && !jewel.IsBomb && !jewel.IsFruit){
					int itemCode = level.getLevelMapItemAtLocation(jewel.column, jewel.row);

					if(itemCode == -1){
						level.setLevelMapCodeAtLocation(1, jewel.column, jewel.row);
					}

					if(itemCode >= 100 && itemCode < 110){
						level.setLevelMapCodeAtLocation(1, jewel.column, jewel.row);
					}
					if(itemCode >= 200 && itemCode < 210){
						level.setLevelMapCodeAtLocation(1, jewel.column, jewel.row);
					}
					if(itemCode >= 300 && itemCode < 310){
						level.setLevelMapCodeAtLocation(1, jewel.column, jewel.row);
					}

					jewel.MyGameObject.SetActive(false);
					GameObject effect = PoolManager.current.GetPooledSpawnStarEffect();
					effect.transform.position = jewel.MyTransform.position;
					effect.SetActive(true);

					// The coroutine yields after every second removal, so the star effects spread
					// over frames.
					if(shouldYield){
						yield return null;
						shouldYield = false;
					}else{
						shouldYield = true;
					}
				}
		   }
		}
		// The map is read again because the first sweep may have rewritten codes.
		map = level.Map;
		if(!initial){
			yield return new WaitForSeconds(0.3f);
		}
		for (int slice = 0; slice < 2 * level.getGridLength() - 1; ++slice) {
		  int z = slice < level.getGridLength() ? 0 : slice - level.getGridLength() + 1;
	   
		   for (int i = z; i <= slice - z; ++i) {
 			int j = slice - i;


				int itemCode = map[i,j];
				// Obstacles are only built on the initial spawn; a reshuffle keeps the existing
				// ones.
				if(initial){
					if(itemCode == 20){
						AddItem("Crate",i,j);
					}
					if(itemCode == 21){
						AddItem("CrateChain",i,j);
					}
					if(itemCode == 22){
						AddItem("CrateChainLock",i,j);
					}
					if(itemCode == 25){
						AddItem("ColorCrate",i,j);
					}
					if(itemCode == -23){
						AddItem("BlueColorCrate",i,j);
					}
					if(itemCode == 26){
						AddItem("ColorCrateLock",i,j);
					}
					if(itemCode == 27){
						AddItem("ColorCrateChainLock",i,j);
					}

					if(itemCode== 30){
						AddItem("Fire",i,j);
					}
					if(itemCode== 31){
						AddItem("FireChain",i,j);
					}
					if(itemCode== 32){
						AddItem("FireChainLock",i,j);
					}
					if(itemCode== 33){
						AddItem("Inferno",i,j);
					}
					if(itemCode== 34){
						AddItem("InfernoChain",i,j);
					}
					if(itemCode== 35){
						AddItem("InfernoChainLock",i,j);
					}
					if(itemCode== 40){
						AddItem("SoftRock1",i,j);
					}
					if(itemCode== 41){
						AddItem("SoftRock2",i,j);
					}
					if(itemCode== 42){
						AddItem("SoftRockChain",i,j);
					}
					if(itemCode== 43){
						AddItem("SoftRockChainLock",i,j);
					}
					if(itemCode== 44){
						AddItem("HardRock1",i,j);
					}
					if(itemCode== 45){
						AddItem("HardRock2",i,j);
					}
					if(itemCode== 46){
						AddItem("HardRock3",i,j);
					}
					if(itemCode== 47){
						AddItem("HardRockChain",i,j);
					}
					if(itemCode== 48){
						AddItem("HardRockChainLock",i,j);
					}
					if(itemCode== 49){
						AddItem("Blaze",i,j);
					}
					if(itemCode== 50){
						AddItem("BlazeChain",i,j);
					}
					if(itemCode== 51){
						AddItem("BlazeChainLock",i,j);
					}
					if(itemCode == 52){
						AddItem("SoftBoulder",i,j);
					}
					if(itemCode == 54){
						AddItem("HardBoulder",i,j);
					}
					if(itemCode==56){
						AddItem("Skull",i,j);
					}
					if(itemCode==57){
						AddItem("SkullChain",i,j);
					}
					if(itemCode==58){
						AddItem("SkullChainLock",i,j);
					}
					if(itemCode== 59){
						AddItem("FireSkull",i,j);
					}
					if(itemCode== 60){
						AddItem("FireSkullChain",i,j);
					}
					if(itemCode== 61){
						AddItem("FireSkullChainLock",i,j);
					}
					if(itemCode== 62){
						AddItem("InfernoSkull",i,j);
					}
					if(itemCode== 63){
						AddItem("InfernoSkullChain",i,j);
					}
					if(itemCode== 64){
						AddItem("InfernoSkullChainLock",i,j);
					}
					if(itemCode== 65){
						AddItem("BlazeSkull",i,j);
					}
					if(itemCode== 66){
						AddItem("BlazeSkullChain",i,j);
					}
					if(itemCode== 67){
						AddItem("BlazeSkullChainLock",i,j);
					}
					// Ghost, spider, bat and angry-block codes become 1 after the item is added,
					// so the jewel section below also places a jewel in that cell.
					if(itemCode == 68){
						AddItem("BlackGhost",i,j);
						itemCode = 1;
					}
					if(itemCode == 69){
						AddItem("PurpleGhost",i,j);
						itemCode = 1;
					}
					if(itemCode == 70){
						AddItem("PurpleGhostInferno",i,j);
						itemCode = 1;
					}
					if(itemCode == 71){
						AddItem("PurpleGhostBlaze",i,j);
						itemCode = 1;
					}
					if(itemCode == 72){
						AddItem("WanderingSpider",i,j);
						itemCode = 1;
					}
					if(itemCode == 73){
						AddItem("WanderingSpiderHard",i,j);
						itemCode = 1;
					}
					if(itemCode == 74){
						AddItem("Bat",i,j);
						itemCode = 1;
					}
					if(itemCode == 75){
						AddItem("AngryWall",i,j);
						itemCode = 1;
					}
					if(itemCode == 76){
						AddItem("AngryRock",i,j);
						itemCode = 1;
					}
					if(itemCode == 77){
						AddItem("AngryRockChain",i,j);
						itemCode = 1;
					}
					if(itemCode == 78){
						AddItem("AngryRockChainLock",i,j);
						itemCode = 1;
					}
					if(itemCode == 79){
						AddItem("BlackGhostSythe",i,j);
						itemCode = 1;
					}

					// Codes 80 to 89: even codes make a torch (86 and 88 make the inferno torch)
					// and odd codes make a switch. Each keeps the full code in Code.
					if(itemCode >= 80 && itemCode < 90){
						if(itemCode % 2 == 0){
							string torchName = "Torch";
							if(itemCode > 85){
								torchName = "InfernoTorch";
							}
							GameObject block = Instantiate(ResourceManager.current.LoadGameObject("Blocks/"+torchName), new Vector3(i,j,0), Quaternion.identity);
							Torch torch = block.GetComponent<Torch>();
							torch.Code = itemCode;
							torch.SetLocation(i,j);

							level.SetBlockLocation(torch,i,j);
							level.AddTorch(torch);
						}else{
							GameObject block = Instantiate(ResourceManager.current.LoadGameObject("Blocks/Switch"), new Vector3(i,j,0), Quaternion.identity);
							TorchSwitch torchSwitch = block.GetComponent<TorchSwitch>();
							torchSwitch.SetLocation(i,j);
							torchSwitch.Code = itemCode;
							torchSwitch.Init();
							level.SetBlockLocation(torchSwitch,i,j);
							level.AddTorchSwitch(torchSwitch);
						}
					}
					// Teleporters use the first prefab for odd codes and the second for even
					// codes. On pre-spawn levels the cell is treated as code 1, so a jewel is
					// placed on it.
					if((itemCode >= 100 && itemCode <110) || (itemCode >= 200 && itemCode <210) ||
					(itemCode >= 300 && itemCode <310)){
						GameObject myTeleportPrefab = TeleporterPrefabs[0];
						if(itemCode % 2 == 0){
							myTeleportPrefab = TeleporterPrefabs[1];
						}
						GameObject teleportObject = Instantiate(myTeleportPrefab) ;
						teleportObject.transform.position = new Vector3(i, j, 0);
						Teleporter teleporter = teleportObject.GetComponent<Teleporter>();
						teleporter.Code = itemCode;
						teleporter.Column = i;
						teleporter.Row = j;

						level.AddTeleporter(teleporter);

						if(level.PreSpawnLevel){
							//Empty cell with teleporter
							itemCode = 1;
						}
					}
					// The piece index is the code minus 90, so 93 gives index 3. Lock setting 1
					// adds a chain and 2 adds a chain lock; the next three blocks do the same for
					// puzzle sets 2 to 4 with bases 190, 290 and 390.
					if(itemCode >= 90 && itemCode < 100 ){
						GameObject block = Instantiate(ResourceManager.current.LoadPuzzle(level.PuzzleType), new Vector3(i,j,1), Quaternion.identity);
						Puzzle puzzle = block.GetComponent<Puzzle>();
						puzzle.SetLocation(i,j);
						puzzle.SetIndex(itemCode - 90);
						puzzle.SetDegree(level.PuzzleDegree);
						if(level.PuzzleLock == 1){
							puzzle.AddChain();
						}
						if(level.PuzzleLock == 2){
							puzzle.AddChainLock();
						}
						level.SetBlockLocation(puzzle,i,j);
					}
					if(itemCode == 111){
						AddItem("BlackGhostSytheFire" ,i,j);
						itemCode = 1;
					}
					if(itemCode == 112){
						AddItem("BlackGhostSytheInferno" ,i,j);
						itemCode = 1;
					}
					if(itemCode == 113){
						AddItem("BlackGhostSytheBlaze" ,i,j);
						itemCode = 1;
					}
					if(itemCode >= 190 && itemCode < 200 ){
						GameObject block = Instantiate(ResourceManager.current.LoadPuzzle(level.PuzzleType2), new Vector3(i,j,1), Quaternion.identity);
						Puzzle puzzle = block.GetComponent<Puzzle>();
						puzzle.SetLocation(i,j);
						puzzle.SetIndex(itemCode - 190);
						puzzle.SetDegree(level.PuzzleDegree2);
						if(level.PuzzleLock2 == 1){
							puzzle.AddChain();
						}
						if(level.PuzzleLock2 == 2){
							puzzle.AddChainLock();
						}
						level.SetBlockLocation(puzzle,i,j);
					}
					if(itemCode >= 290 && itemCode < 300 ){
						GameObject block = Instantiate(ResourceManager.current.LoadPuzzle(level.PuzzleType3), new Vector3(i,j,1), Quaternion.identity);
						Puzzle puzzle = block.GetComponent<Puzzle>();
						puzzle.SetLocation(i,j);
						puzzle.SetIndex(itemCode - 290);
						puzzle.SetDegree(level.PuzzleDegree3);
						if(level.PuzzleLock3 == 1){
							puzzle.AddChain();
						}
						if(level.PuzzleLock3 == 2){
							puzzle.AddChainLock();
						}
						level.SetBlockLocation(puzzle,i,j);
					}
					if(itemCode >= 390 && itemCode < 400 ){
						GameObject block = Instantiate(ResourceManager.current.LoadPuzzle(level.PuzzleType4), new Vector3(i,j,1), Quaternion.identity);
						Puzzle puzzle = block.GetComponent<Puzzle>();
						puzzle.SetLocation(i,j);
						puzzle.SetIndex(itemCode - 390);
						puzzle.SetDegree(level.PuzzleDegree4);
						if(level.PuzzleLock4 == 1){
							puzzle.AddChain();
						}
						if(level.PuzzleLock4 == 2){
							puzzle.AddChainLock();
						}
						level.SetBlockLocation(puzzle,i,j);
					}
				}

				// Places a jewel in every fixed-colour or positive cell that is coded 20 or less
				// and currently empty.
				if((itemCode <= -3 && itemCode >=-8) || itemCode >= 1){

					// On a reshuffle every such cell gets code 1, so chains, bombs, fruit and
					// power-ups from the map are not recreated.
					if(itemCode <= 20 && level.IsCellEmpty(i,j)){
						if(!initial){
							itemCode = 1;
						}
						if(itemCode==10 || itemCode == 6 || itemCode == 9 || itemCode==12 || itemCode==13 || itemCode==14){
							AddItem("Chain",i,j);
						}
						if(itemCode == 11 || itemCode == 7 ){
							AddItem("ChainLock",i,j);
						}

						if(itemCode==15){
							AddItem("Web",i,j);
						}
						// The diagonal order guarantees the two cells below and the two to the
						// left were filled in earlier slices. Excluding a colour that either pair
						// shares prevents a ready-made three in a column or a row; if (i,j-1) and
						// (i,j-2) are both red, red is not picked.
						string ignore1 = string.Empty;
						string ignore2 = string.Empty;

						Jewel JewelDown = PoolManager.current.GetJewelAtCoordination(i, j-1);
						Jewel JewelDown2 = PoolManager.current.GetJewelAtCoordination(i, j-2);

						if(JewelDown && JewelDown2 && JewelDown.MyGameObject.tag == JewelDown2.MyGameObject.tag){
							ignore1 = JewelDown.MyGameObject.tag;
						}

						Jewel JewelLeft = PoolManager.current.GetJewelAtCoordination(i-1, j);
						Jewel JewelLeft2 = PoolManager.current.GetJewelAtCoordination(i-2, j);

						if(JewelLeft && JewelLeft2 && JewelLeft.MyGameObject.tag == JewelLeft2.MyGameObject.tag){
							ignore2 = JewelLeft.MyGameObject.tag;
						}

						string[] ignoreColors = {ignore1,ignore2};
						string color = PoolManager.current.GetRandomColor(ignoreColors, level.JewelTypes);
						// Codes -3 to -8 override the random colour. The map is then reset to 1 so
						// later reshuffles treat the cell as plain.
						switch(itemCode) {
							case -3:
								color = "blue";
								break;
							case -4:
								color = "green";
								break;
							case -5:
								color = "red";
								break;
							case -6:
								color = "pink";
								break;
							case -7:
								color = "yellow";
								break;
							case -8:
								color = "white";
								break;
						}
						if(itemCode <= -3 && itemCode >= -8) {
							itemCode = 1;
							level.setLevelMapCodeAtLocation(1, i, j);
						}

                        Jewel jewel = PoolManager.current.GetPooledJewel(color);
						// Codes 4 and 14 place an orb instead; 14 has also received a chain above.
						if(itemCode == 4 || itemCode == 14){
							jewel = PoolManager.current.GetPooledJewel("orb");
						}
						// A bomb takes the chosen colour and starts its countdown. Its cell is
						// recoded 5→1, 6→10 and 7→11, matching the chain or chain lock already
						// added for 6 and 7.
						if(itemCode == 5 || itemCode == 6 || itemCode == 7){
							jewel = PoolManager.current.GetPooledBomb();
							jewel.tag = jewel.color = color;

							if(itemCode == 5){
								level.setLevelMapCodeAtLocation(1, i, j);
							}else if(itemCode == 6){
								level.setLevelMapCodeAtLocation(10, i, j);
							}else if(itemCode == 7){
								level.setLevelMapCodeAtLocation(11, i, j);
							}
							jewel.BombPref.SetColor(color);
							jewel.MyGameObject.SetActive(true);
							jewel.BombPref.CountDown();
						}
						// Bananas placed from the map are subtracted from BananaLeft, so
						// DropJewels drops correspondingly fewer.
						if(itemCode == 8 || itemCode == 9){
							jewel = PoolManager.current.GetPooledFruit("banana");
							level.setLevelMapCodeAtLocation(1, i, j);
							level.BananaLeft -= 1;
							if(itemCode == 9){
								level.setLevelMapCodeAtLocation(10, i, j);
							}
						}
						jewel.column = i;
						jewel.row = j;
                        jewel.MyTransform.position = new Vector2(jewel.column,jewel.row);
                        jewel.MyGameObject.SetActive(true);

						// Placed jewels appear directly in their cells and count as landed; they
						// do not fall.
						jewel.IsLanded = true;
						if(GameMode != GameModes.LevelCleared){
							if(itemCode == 2 || itemCode == 12){
								//SilverBooster
								LastSilverVertical = !LastSilverVertical;
								jewel.SetPowerUp(1,LastSilverVertical);
							}else if(itemCode == 3 || itemCode == 13){
								//GoldBooster
								jewel.SetPowerUp(2);
							}
						}
					}
				}
		   }

			// A reshuffle yields after each slice, so the refill animates diagonally; the initial
			// build completes in one frame.
			if(!initial){
				yield return null;
			}
		}
		// Tutorial hints for levels 1 to 30 are shown once per level, remembered under the
		// PlayerPrefs key tutorial-shown-<level>. Later levels with ShowHint always allow them,
		// and Hint mode also requires the level to be the last unlocked one.
		bool allowTutorial = false;
		if(initial){
			level.InitLevel();
           if (level.ShowHint)
            {
                if(level.LevelNumber <= 30){
					if(PlayerPrefs.GetString("tutorial-shown-"+level.LevelNumber,"no") == "no"){
						allowTutorial = true;
						PlayerPrefs.SetString("tutorial-shown-"+level.LevelNumber,"yes");
						PlayerPrefs.Save();
					}
				}else{
					allowTutorial = true;
				}
			}
		}
		

		// Re-enables landing, hints, refills and moves before checking, so a reshuffled board that
		// still has no move triggers another reshuffle.
		IsLanded = true;

		allowHint = true;
		GameRunning = true;
		AllowMove = true;
		CheckNoMoreMoves();
        if (level.ShowHint && initial && level.LevelNumber == ScoreManager.instance().GetLastUnlockedLevel() && allowTutorial)
        {
            GameMode = GameModes.Hint;
            GameObject HintManagerPrefab = Resources.Load("HintManager") as GameObject;
            GameObject hintObject = Instantiate(HintManagerPrefab);
            hintObject.GetComponent<HintManager>().HintHandObj = HintHandObj;
        }
        else
        {
            GameMode = GameModes.Play;
        }
		// On a reshuffle the camera is already in place, so the next Update sees the target
		// reached and clears the slide flag at once.
		SlideIn();
		yield return null;
	}
	/// <summary>
	/// Creates the block or ghost for an item name at a cell, registers it with the level and, for
	/// most names, writes its map code. The cases share one scope, so block, boxCrate and the other
	/// locals declared in early cases are reused by later ones.
	/// </summary>
	public void AddItem(string name,int column,int row){
		switch (name) {
			case "Crate":
				GameObject block = Instantiate(CratePrefabs[0], new Vector3(column, row, 1), Quaternion.identity);
				Crate boxCrate = block.GetComponent<Crate>();
				boxCrate.SetLocation(column, row);
				level.SetBlockLocation(boxCrate, column, row);
				level.setLevelMapCodeAtLocation(20, column, row);
			break;
			case "CrateChain":
				block = Instantiate(CratePrefabs[0], new Vector3(column, row, 1), Quaternion.identity);
				boxCrate = block.GetComponent<Crate>();
				boxCrate.SetLocation(column, row);
				boxCrate.AddChain();
				level.SetBlockLocation(boxCrate, column, row);
				level.setLevelMapCodeAtLocation(20, column, row);
			break;
			case "CrateChainLock":
				block = Instantiate(CratePrefabs[0], new Vector3(column, row, 1), Quaternion.identity);
				boxCrate = block.GetComponent<Crate>();
				boxCrate.SetLocation(column, row);
				boxCrate.AddChainLock();
				level.SetBlockLocation(boxCrate, column, row);
				level.setLevelMapCodeAtLocation(20, column, row);
			break;
			case "ColorCrate":
				block = Instantiate(CratePrefabs[1], new Vector3(column, row, 1), Quaternion.identity);
				boxCrate = block.GetComponent<Crate>();
				boxCrate.SetLocation(column, row);
				ColorCrate colorCrate = block.GetComponent<ColorCrate>();
				colorCrate.SetColor(level.GetRandomJewelColor());
				level.SetBlockLocation(boxCrate, column, row);
				level.setLevelMapCodeAtLocation(25, column, row);
			break;
			case "BlueColorCrate":
				block = Instantiate(CratePrefabs[1], new Vector3(column, row, 1), Quaternion.identity);
				boxCrate = block.GetComponent<Crate>();
				boxCrate.SetLocation(column, row);
				colorCrate = block.GetComponent<ColorCrate>();
				colorCrate.SetColor("blue");
				level.SetBlockLocation(boxCrate, column, row);
				level.setLevelMapCodeAtLocation(25, column, row);
			break;
			case "ColorCrateLock":
				block = Instantiate(CratePrefabs[1], new Vector3(column, row, 1), Quaternion.identity);
				boxCrate = block.GetComponent<Crate>();
				boxCrate.SetLocation(column, row);
				colorCrate = block.GetComponent<ColorCrate>();
				colorCrate.SetColor(level.GetRandomJewelColor());
				boxCrate.AddChain();
				level.SetBlockLocation(boxCrate, column, row);
				level.setLevelMapCodeAtLocation(25, column, row);
			break;
			case "ColorCrateChainLock":
				block = Instantiate(CratePrefabs[1], new Vector3(column, row, 1), Quaternion.identity);
				boxCrate = block.GetComponent<Crate>();
				boxCrate.SetLocation(column, row);
				colorCrate = block.GetComponent<ColorCrate>();
				colorCrate.SetColor(level.GetRandomJewelColor());
				boxCrate.AddChainLock();
				level.SetBlockLocation(boxCrate, column, row);
				level.setLevelMapCodeAtLocation(25, column, row);
			break;
			case "Chain":
				// Chain and ChainLock are placed over a jewel cell and leave its map code
				// unchanged.
				block = Instantiate(ChainPrefabs[0], new Vector3(column, row, 1), Quaternion.identity);
				boxCrate = block.GetComponent<Crate>();
				boxCrate.SetLocation(column, row);
				level.SetBlockLocation(boxCrate, column, row);
			break;
			case "ChainLock":
				block = Instantiate(ChainPrefabs[1], new Vector3(column, row, 1), Quaternion.identity);
				boxCrate = block.GetComponent<Crate>();
				boxCrate.SetLocation(column, row);
				level.SetBlockLocation(boxCrate, column, row);
			break;
			case "Fire":
				GameObject fireObject = Instantiate(FirePrefabs[0]);
				fireObject.transform.position = new Vector3(column,row,1);
				boxCrate = fireObject.GetComponent<Crate>();
				boxCrate.SetLocation(column,row);
				level.SetBlockLocation(boxCrate,column,row);
				level.setLevelMapCodeAtLocation(30, column, row);
			break;
			case "FireChain":
				fireObject = Instantiate(FirePrefabs[0]);
				fireObject.transform.position = new Vector3(column,row,1);
				boxCrate = fireObject.GetComponent<Crate>();
				boxCrate.SetLocation(column,row);
				boxCrate.AddChain();
				level.SetBlockLocation(boxCrate,column,row);
				level.setLevelMapCodeAtLocation(30, column, row);
			break;
			case "FireChainLock":
				fireObject = Instantiate(FirePrefabs[0]);
				fireObject.transform.position = new Vector3(column,row,1);
				boxCrate = fireObject.GetComponent<Crate>();
				boxCrate.SetLocation(column,row);
				boxCrate.AddChainLock();
				level.SetBlockLocation(boxCrate,column,row);
				level.setLevelMapCodeAtLocation(30, column, row);
			break;
			case "Inferno":
				fireObject = Instantiate(FirePrefabs[1]);
				fireObject.transform.position = new Vector3(column,row,1);
				boxCrate = fireObject.GetComponent<Crate>();
				boxCrate.SetLocation(column,row);
				level.SetBlockLocation(boxCrate,column,row);
				level.setLevelMapCodeAtLocation(33, column, row);
			break;
			case "InfernoChain":
				fireObject = Instantiate(FirePrefabs[1]);
				fireObject.transform.position = new Vector3(column,row,1);
				boxCrate = fireObject.GetComponent<Crate>();
				boxCrate.SetLocation(column,row);
				boxCrate.AddChain();
				level.SetBlockLocation(boxCrate,column,row);
				level.setLevelMapCodeAtLocation(33, column, row);
			break;
			case "InfernoChainLock":
				fireObject = Instantiate(FirePrefabs[1]);
				fireObject.transform.position = new Vector3(column,row,1);
				boxCrate = fireObject.GetComponent<Crate>();
				boxCrate.SetLocation(column,row);
				boxCrate.AddChainLock();
				level.SetBlockLocation(boxCrate,column,row);
				level.setLevelMapCodeAtLocation(33, column, row);
			break;
			case "SoftRock1":
				block = Instantiate(ResourceManager.current.LoadGameObject("Blocks/SoftRock"), new Vector3(column, row, 1), Quaternion.identity);
				boxCrate = block.GetComponent<Crate>();
				boxCrate.SetLocation(column, row);
				level.SetBlockLocation(boxCrate, column, row);
				// SoftRock1 gets one life; SoftRock2 keeps the prefab's own lives setting.
				boxCrate.SetLives(1);
				level.setLevelMapCodeAtLocation(40, column, row);
			break;
			case "SoftRock2":
				block = Instantiate(ResourceManager.current.LoadGameObject("Blocks/SoftRock"), new Vector3(column, row, 1), Quaternion.identity);
				boxCrate = block.GetComponent<Crate>();
				boxCrate.SetLocation(column, row);
				level.SetBlockLocation(boxCrate, column, row);
				level.setLevelMapCodeAtLocation(41, column, row);
			break;
			case "SoftRockChain":
				block = Instantiate(ResourceManager.current.LoadGameObject("Blocks/SoftRock"), new Vector3(column, row, 1), Quaternion.identity);
				boxCrate = block.GetComponent<Crate>();
				boxCrate.SetLocation(column, row);
				boxCrate.AddChain();
				level.SetBlockLocation(boxCrate, column, row);
				level.setLevelMapCodeAtLocation(41, column, row);
			break;
			case "SoftRockChainLock":
				block = Instantiate(ResourceManager.current.LoadGameObject("Blocks/SoftRock"), new Vector3(column, row, 1), Quaternion.identity);
				boxCrate = block.GetComponent<Crate>();
				boxCrate.SetLocation(column, row);
				boxCrate.AddChainLock();
				level.SetBlockLocation(boxCrate, column, row);
				level.setLevelMapCodeAtLocation(41, column, row);
			break;
			case "HardRock1":
				block = Instantiate(ResourceManager.current.LoadGameObject("Blocks/HardRock"), new Vector3(column, row, 1), Quaternion.identity);
				boxCrate = block.GetComponent<Crate>();
				boxCrate.SetLocation(column, row);
				boxCrate.SetLives(1);
				level.SetBlockLocation(boxCrate, column, row);
				level.setLevelMapCodeAtLocation(44, column, row);
			break;
			case "HardRock2":
				block = Instantiate(ResourceManager.current.LoadGameObject("Blocks/HardRock"), new Vector3(column, row, 1), Quaternion.identity);
				boxCrate = block.GetComponent<Crate>();
				boxCrate.SetLocation(column, row);
				boxCrate.SetLives(2);
				level.SetBlockLocation(boxCrate, column, row);
				level.setLevelMapCodeAtLocation(45, column, row);
			break;
			case "HardRock3":
				block = Instantiate(ResourceManager.current.LoadGameObject("Blocks/HardRock"), new Vector3(column, row, 1), Quaternion.identity);
				boxCrate = block.GetComponent<Crate>();
				boxCrate.SetLocation(column, row);
				level.SetBlockLocation(boxCrate, column, row);
				level.setLevelMapCodeAtLocation(46, column, row);
			break;
			case "HardRockChain":
				block = Instantiate(ResourceManager.current.LoadGameObject("Blocks/HardRock"), new Vector3(column, row, 1), Quaternion.identity);
				boxCrate = block.GetComponent<Crate>();
				boxCrate.SetLocation(column, row);
				boxCrate.AddChain();
				level.SetBlockLocation(boxCrate, column, row);
				level.setLevelMapCodeAtLocation(46, column, row);
			break;
			case "HardRockChainLock":
				block = Instantiate(ResourceManager.current.LoadGameObject("Blocks/HardRock"), new Vector3(column, row, 1), Quaternion.identity);
				boxCrate = block.GetComponent<Crate>();
				boxCrate.SetLocation(column, row);
				boxCrate.AddChainLock();
				level.SetBlockLocation(boxCrate, column, row);
				level.setLevelMapCodeAtLocation(46, column, row);
			break;
			case "Blaze":
				fireObject = Instantiate(FirePrefabs[2]);
				fireObject.transform.position = new Vector3(column,row,1);
				boxCrate = fireObject.GetComponent<Crate>();
				boxCrate.SetLocation(column,row);
				level.SetBlockLocation(boxCrate,column,row);
				level.setLevelMapCodeAtLocation(49, column, row);
			break;
			case "BlazeChain":
				fireObject = Instantiate(FirePrefabs[2]);
				fireObject.transform.position = new Vector3(column,row,1);
				boxCrate = fireObject.GetComponent<Crate>();
				boxCrate.AddChain();
				boxCrate.SetLocation(column,row);
				level.SetBlockLocation(boxCrate,column,row);
				level.setLevelMapCodeAtLocation(49, column, row);
			break;
			case "BlazeChainLock":
				fireObject = Instantiate(FirePrefabs[2]);
				fireObject.transform.position = new Vector3(column,row,1);
				boxCrate = fireObject.GetComponent<Crate>();
				boxCrate.AddChainLock();
				boxCrate.SetLocation(column,row);
				level.SetBlockLocation(boxCrate,column,row);
				level.setLevelMapCodeAtLocation(49, column, row);
			break;

			// Picks one of the 21 names uniformly and recurses; every name in the list is handled
			// by a case above.
			case "Mystery":
				string[] items = {"Crate","CrateChain","CrateChainLock",
					"Fire","FireChain","FireChainLock",
					"Inferno","InfernoChain","InfernoChainLock",
					"SoftRock1","SoftRock2","SoftRockChain",
					"SoftRockChainLock","HardRock1","HardRock2",
					"HardRock3","HardRockChain","HardRockChainLock",
					"Blaze","BlazeChain","BlazeChainLock"};
				string item = items[UnityEngine.Random.Range(0,items.Length)];			
				AddItem(item,column,row);
			break;
			// A boulder covers a 2 by 2 area. It is centred between four cells and registered in
			// each of them, while the map code is written only at its bottom-left cell.
			case "SoftBoulder":
				GameObject myObject = Resources.Load("Blocks/SoftBoulder") as GameObject;
				fireObject = Instantiate(myObject);
				fireObject.transform.position = new Vector3(column+0.5f,row+0.5f,1);
				boxCrate = fireObject.GetComponent<Crate>();
				boxCrate.SetLocation(column,row);
				level.SetBlockLocation(boxCrate,column,row);
				level.SetBlockLocation(boxCrate,column+1,row);
				level.SetBlockLocation(boxCrate,column,row+1);
				level.SetBlockLocation(boxCrate,column+1,row+1);
				level.setLevelMapCodeAtLocation(52, column, row);
			break;
			case "HardBoulder":
				myObject = Resources.Load("Blocks/HardBoulder") as GameObject;
				fireObject = Instantiate(myObject);
				fireObject.transform.position = new Vector3(column+0.5f,row+0.5f,1);
				boxCrate = fireObject.GetComponent<Crate>();
				boxCrate.SetLocation(column,row);
				level.SetBlockLocation(boxCrate,column,row);
				level.SetBlockLocation(boxCrate,column+1,row);
				level.SetBlockLocation(boxCrate,column,row+1);
				level.SetBlockLocation(boxCrate,column+1,row+1);
				level.setLevelMapCodeAtLocation(54, column, row);
			break;
			case "Skull":
				myObject = Resources.Load("Blocks/Skull") as GameObject;
				fireObject = Instantiate(myObject);
				fireObject.transform.position = new Vector3(column,row,1);
				boxCrate = fireObject.GetComponent<Crate>();
				boxCrate.SetLocation(column,row);
				level.SetBlockLocation(boxCrate,column,row);
				level.setLevelMapCodeAtLocation(55, column, row);
			break;
			case "SkullChain":
				myObject = Resources.Load("Blocks/Skull") as GameObject;
				fireObject = Instantiate(myObject);
				fireObject.transform.position = new Vector3(column,row,1);
				boxCrate = fireObject.GetComponent<Crate>();
				boxCrate.AddChain();
				// The chain added to a skull is reached through Child, and neighbouring hits are
				// enabled on it; for a chain lock, the second level of children is enabled as
				// well.
				boxCrate.Child.GetComponent<Crate>().AllowNeighborHit = true;
				boxCrate.SetLocation(column,row);
				level.SetBlockLocation(boxCrate,column,row);
				level.setLevelMapCodeAtLocation(56, column, row);
			break;
			case "SkullChainLock":
				myObject = Resources.Load("Blocks/Skull") as GameObject;
				fireObject = Instantiate(myObject);
				fireObject.transform.position = new Vector3(column,row,1);
				boxCrate = fireObject.GetComponent<Crate>();
				boxCrate.AddChainLock();
				boxCrate.Child.GetComponent<Crate>().AllowNeighborHit = true;
				boxCrate.Child.GetComponent<Crate>().Child.GetComponent<Crate>().AllowNeighborHit = true;
				boxCrate.SetLocation(column,row);
				level.SetBlockLocation(boxCrate,column,row);
				level.setLevelMapCodeAtLocation(56, column, row);
			break;
			case "FireSkull":
				myObject = Resources.Load("Blocks/FireSkull") as GameObject;
				fireObject = Instantiate(myObject);
				fireObject.transform.position = new Vector3(column,row,1);
				boxCrate = fireObject.GetComponent<Crate>();
				boxCrate.SetLocation(column,row);
				level.SetBlockLocation(boxCrate,column,row);
				level.setLevelMapCodeAtLocation(56, column, row);
			break;
			case "FireSkullChain":
				myObject = Resources.Load("Blocks/FireSkull") as GameObject;
				fireObject = Instantiate(myObject);
				fireObject.transform.position = new Vector3(column,row,1);
				boxCrate = fireObject.GetComponent<Crate>();
				boxCrate.AddChain();
				boxCrate.SetLocation(column,row);
				level.SetBlockLocation(boxCrate,column,row);
				level.setLevelMapCodeAtLocation(56, column, row);
			break;
			case "FireSkullChainLock":
				myObject = Resources.Load("Blocks/FireSkull") as GameObject;
				fireObject = Instantiate(myObject);
				fireObject.transform.position = new Vector3(column,row,1);
				boxCrate = fireObject.GetComponent<Crate>();
				boxCrate.AddChainLock();
				boxCrate.SetLocation(column,row);
				level.SetBlockLocation(boxCrate,column,row);
				level.setLevelMapCodeAtLocation(56, column, row);
			break;
			case "InfernoSkull":
				myObject = Resources.Load("Blocks/InfernoSkull") as GameObject;
				fireObject = Instantiate(myObject);
				fireObject.transform.position = new Vector3(column,row,1);
				boxCrate = fireObject.GetComponent<Crate>();
				boxCrate.SetLocation(column,row);
				level.SetBlockLocation(boxCrate,column,row);
				level.setLevelMapCodeAtLocation(57, column, row);
			break;
			case "InfernoSkullChain":
				myObject = Resources.Load("Blocks/InfernoSkull") as GameObject;
				fireObject = Instantiate(myObject);
				fireObject.transform.position = new Vector3(column,row,1);
				boxCrate = fireObject.GetComponent<Crate>();
				boxCrate.AddChain();
				boxCrate.SetLocation(column,row);
				level.SetBlockLocation(boxCrate,column,row);
				level.setLevelMapCodeAtLocation(57, column, row);
			break;
			case "InfernoSkullChainLock":
				myObject = Resources.Load("Blocks/InfernoSkull") as GameObject;
				fireObject = Instantiate(myObject);
				fireObject.transform.position = new Vector3(column,row,1);
				boxCrate = fireObject.GetComponent<Crate>();
				boxCrate.AddChainLock();
				boxCrate.SetLocation(column,row);
				level.SetBlockLocation(boxCrate,column,row);
				level.setLevelMapCodeAtLocation(57, column, row);
			break;
			case "BlazeSkull":
				myObject = Resources.Load("Blocks/BlazeSkull") as GameObject;
				fireObject = Instantiate(myObject);
				fireObject.transform.position = new Vector3(column,row,1);
				boxCrate = fireObject.GetComponent<Crate>();
				boxCrate.SetLocation(column,row);
				level.SetBlockLocation(boxCrate,column,row);
				level.setLevelMapCodeAtLocation(58, column, row);
			break;
			case "BlazeSkullChain":
				myObject = Resources.Load("Blocks/BlazeSkull") as GameObject;
				fireObject = Instantiate(myObject);
				fireObject.transform.position = new Vector3(column,row,1);
				boxCrate = fireObject.GetComponent<Crate>();
				boxCrate.AddChain();
				boxCrate.SetLocation(column,row);
				level.SetBlockLocation(boxCrate,column,row);
				level.setLevelMapCodeAtLocation(58, column, row);
			break;
			case "BlazeSkullChainLock":
				myObject = Resources.Load("Blocks/BlazeSkull") as GameObject;
				fireObject = Instantiate(myObject);
				fireObject.transform.position = new Vector3(column,row,1);
				boxCrate = fireObject.GetComponent<Crate>();
				boxCrate.AddChainLock();
				boxCrate.SetLocation(column,row);
				level.SetBlockLocation(boxCrate,column,row);
				level.setLevelMapCodeAtLocation(58, column, row);
			break;
			// Ghosts are registered separately from blocks and leave code 1, so their cell still
			// holds a jewel.
			case "BlackGhost":
				GameObject blackGhostObject = Resources.Load("Blocks/BlackGhost") as GameObject;
				GameObject ghostObject = Instantiate(blackGhostObject);
				ghostObject.transform.position = new Vector3(column,row,1);
				Ghost ghost = ghostObject.GetComponent<Ghost>();
				ghostObject.GetComponent<BlackGhost>().EnableSythe(false);
				ghost.SetLocation(column,row);
				level.SetGhostLocation(ghost,column,row);
				level.setLevelMapCodeAtLocation(1, column, row);
			break;
			case "BlackGhostSythe":
				blackGhostObject = Resources.Load("Blocks/BlackGhost") as GameObject;
				ghostObject = Instantiate(blackGhostObject);
				ghostObject.transform.position = new Vector3(column,row,1);
				ghost = ghostObject.GetComponent<Ghost>();
				BlackGhost blackGhost = ghostObject.GetComponent<BlackGhost>();
				blackGhost.EnableSythe(true);
				ghost.SetLocation(column,row);
				level.SetGhostLocation(ghost,column,row);
				level.setLevelMapCodeAtLocation(1, column, row);
			break;
			case "BlackGhostSytheFire":
				blackGhostObject = Resources.Load("Blocks/BlackGhost") as GameObject;
				ghostObject = Instantiate(blackGhostObject);
				ghostObject.transform.position = new Vector3(column,row,1);
				ghost = ghostObject.GetComponent<Ghost>();
				blackGhost = ghostObject.GetComponent<BlackGhost>();
				blackGhost.EnableSythe(true);
				blackGhost.EnableFire(1);
				ghost.SetLocation(column,row);
				level.SetGhostLocation(ghost,column,row);
				level.setLevelMapCodeAtLocation(1, column, row);
			break;
			case "BlackGhostSytheInferno":
				blackGhostObject = Resources.Load("Blocks/BlackGhost") as GameObject;
				ghostObject = Instantiate(blackGhostObject);
				ghostObject.transform.position = new Vector3(column,row,1);
				ghost = ghostObject.GetComponent<Ghost>();
				blackGhost = ghostObject.GetComponent<BlackGhost>();
				blackGhost.EnableSythe(true);
				blackGhost.EnableFire(2);
				ghost.SetLocation(column,row);
				level.SetGhostLocation(ghost,column,row);
				level.setLevelMapCodeAtLocation(1, column, row);
			break;
			case "BlackGhostSytheBlaze":
				blackGhostObject = Resources.Load("Blocks/BlackGhost") as GameObject;
				ghostObject = Instantiate(blackGhostObject);
				ghostObject.transform.position = new Vector3(column,row,1);
				ghost = ghostObject.GetComponent<Ghost>();
				blackGhost = ghostObject.GetComponent<BlackGhost>();
				blackGhost.EnableSythe(true);
				blackGhost.EnableFire(3);
				ghost.SetLocation(column,row);
				level.SetGhostLocation(ghost,column,row);
				level.setLevelMapCodeAtLocation(1, column, row);
			break;
			case "PurpleGhost":
				GameObject purpleGhostObject = Resources.Load("Blocks/PurpleGhost") as GameObject;
				ghostObject = Instantiate(purpleGhostObject);
				ghostObject.transform.position = new Vector3(column,row,1);
				ghost = ghostObject.GetComponent<Ghost>();
				ghost.SetLocation(column,row);
				level.SetGhostLocation(ghost,column,row);
				level.setLevelMapCodeAtLocation(1, column, row);
			break;
			case "PurpleGhostInferno":
				purpleGhostObject = Resources.Load("Blocks/PurpleGhost") as GameObject;
				ghostObject = Instantiate(purpleGhostObject);
				ghostObject.transform.position = new Vector3(column,row,1);
				PurpleGhost purpleGhost = ghostObject.GetComponent<PurpleGhost>();
				purpleGhost.IsInferno = true;
				ghost = ghostObject.GetComponent<Ghost>();
				ghost.SetLocation(column,row);
				level.SetGhostLocation(ghost,column,row);
				level.setLevelMapCodeAtLocation(1, column, row);
			break;
			case "PurpleGhostBlaze":
				purpleGhostObject = Resources.Load("Blocks/PurpleGhost") as GameObject;
				ghostObject = Instantiate(purpleGhostObject);
				ghostObject.transform.position = new Vector3(column,row,1);
				purpleGhost = ghostObject.GetComponent<PurpleGhost>();
				purpleGhost.IsBlaze = true;
				ghost = ghostObject.GetComponent<Ghost>();
				ghost.SetLocation(column,row);
				level.SetGhostLocation(ghost,column,row);
				level.setLevelMapCodeAtLocation(1, column, row);
			break;
			case "Web":
				GameObject chainObject = Instantiate(WebPrefab);
				chainObject.transform.position = new Vector3(column,row,1);
				Crate chain = chainObject.GetComponent<Crate>();
				chain.SetLocation(column,row);
				level.SetBlockLocation(chain,column,row);
				level.setLevelMapCodeAtLocation(15, column, row);
			break;
			case "WanderingSpider":
				GameObject WanderingSpiderObject = Resources.Load("Blocks/WanderingSpider") as GameObject;

				GameObject spiderObject = Instantiate(WanderingSpiderObject);
				Spider spiderScript = spiderObject.GetComponent<Spider>();
				// The wandering spider is reduced to one hit point; the hard variant keeps the
				// prefab's own value.
				spiderScript.MakeOneHitPoint();
				spiderObject.transform.position = new Vector3(column,row,1);
				ghost = spiderObject.GetComponent<Ghost>();
				ghost.SetLocation(column,row);
				level.SetGhostLocation(ghost,column,row);
				level.setLevelMapCodeAtLocation(1, column, row);
				break;
			case "WanderingSpiderHard":
				WanderingSpiderObject = Resources.Load("Blocks/WanderingSpider") as GameObject;
				spiderObject = Instantiate(WanderingSpiderObject);
				spiderObject.transform.position = new Vector3(column,row,1);
				ghost = spiderObject.GetComponent<Ghost>();
				ghost.SetLocation(column,row);
				level.SetGhostLocation(ghost,column,row);
				level.setLevelMapCodeAtLocation(1, column, row);
				break;
			case "Bat":
				GameObject BatObject = Resources.Load("Blocks/Bat") as GameObject;
				GameObject BatClone = Instantiate(BatObject);
				BatClone.transform.position = new Vector3(column,row,1);
				ghost = BatClone.GetComponent<Ghost>();
				ghost.SetLocation(column,row);
				level.SetGhostLocation(ghost,column,row);
				level.setLevelMapCodeAtLocation(1, column, row);
				break;
			case "AngryWall":
				block = Instantiate(ResourceManager.current.LoadGameObject("Blocks/AngryWall"), new Vector3(column, row, 1), Quaternion.identity);
				boxCrate = block.GetComponent<Crate>();
				boxCrate.SetLocation(column, row);
				level.SetBlockLocation(boxCrate, column, row);
				// Angry walls start with two lives and angry rocks with three.
				boxCrate.SetLives(2);
				level.setLevelMapCodeAtLocation(75, column, row);
			break;
			case "AngryRock":
				block = Instantiate(ResourceManager.current.LoadGameObject("Blocks/AngryRock"), new Vector3(column, row, 1), Quaternion.identity);
				boxCrate = block.GetComponent<Crate>();
				boxCrate.SetLocation(column, row);
				level.SetBlockLocation(boxCrate, column, row);
				boxCrate.SetLives(3);
				level.setLevelMapCodeAtLocation(76, column, row);
			break;
			case "AngryRockChain":
				block = Instantiate(ResourceManager.current.LoadGameObject("Blocks/AngryRock"), new Vector3(column, row, 1), Quaternion.identity);
				boxCrate = block.GetComponent<Crate>();
				boxCrate.SetLocation(column, row);
				boxCrate.AddChain();
				level.SetBlockLocation(boxCrate, column, row);
				boxCrate.SetLives(3);
				level.setLevelMapCodeAtLocation(76, column, row);
			break;
			case "AngryRockChainLock":
				block = Instantiate(ResourceManager.current.LoadGameObject("Blocks/AngryRock"), new Vector3(column, row, 1), Quaternion.identity);
				boxCrate = block.GetComponent<Crate>();
				boxCrate.SetLocation(column, row);
				boxCrate.AddChainLock();
				level.SetBlockLocation(boxCrate, column, row);
				boxCrate.SetLives(3);
				level.setLevelMapCodeAtLocation(76, column, row);
			break;
		}
	}
	/// <summary>
	/// Hits the block in the cell directly and, when neighbors is set, the four orthogonal blocks
	/// with the neighbour flag. It then passes the power-up to any ghost in the cell. A block
	/// registered in several cells, such as a boulder, can be hit more than once by one call.
	/// </summary>
	public void OnHit(Jewel jewel,int column,int row,bool neighbors, int powerup = 0){
		Block block = level.GetBlockAtLocation(column,row);
		if(block != null){
			block.OnHit(jewel,false, powerup);
		}
		if(neighbors){
			block = level.GetBlockAtLocation(column-1,row);
			if(block != null){
				block.OnHit(jewel,true, powerup);
			}
			block = level.GetBlockAtLocation(column+1,row);
			if(block != null){
				block.OnHit(jewel,true, powerup);
			}
			block = level.GetBlockAtLocation(column,row-1);
			if(block != null){
				block.OnHit(jewel,true, powerup);
			}
			block = level.GetBlockAtLocation(column,row+1);
			if(block != null){
				block.OnHit(jewel,true, powerup);
			}

		}
		Ghost ghost = level.GetGhostAtLocation(column,row);
		if(ghost != null){
			ghost.OnHit(powerup);
		}
	}
	/// <summary>
	/// Ends a timed level; Update opens the end window once the slide-out finishes.
	/// </summary>
	public void OnTimeUp(){
		GameMode = GameModes.TimeUp;
		gameHeader.SlideOut();
		shouldSlideOut = true;
	}
	/// <summary>
	/// Pausing stops Update's gameplay while the extra-moves board is shown.
	/// </summary>
	public void OnOutOfMoves(){
		GameMode = GameModes.Paused;
		StartCoroutine(_OnOutOfMoves());
	}
	IEnumerator _OnOutOfMoves(){

		GameObject LoadingObject = Instantiate(Resources.Load("LoadingBoard")as GameObject);
		LoadingObject.transform.parent = GameCamera.transform;
		// The board is scaled to the grid: a 7-cell grid gets scale 1.
		LoadingObject.transform.localPosition = new Vector3( 0,0,10 );
		LoadingObject.transform.localScale = new Vector3( level.getGridLength()/7.0f,level.getGridLength()/7.0f,1 );
		LoadingBoard extraMoves = LoadingObject.GetComponent<LoadingBoard>();
		bool allowVideoExtraMoves = false;
		if(MyAdRotator.current != null){
			allowVideoExtraMoves = MyAdRotator.current.AllowVideoExtraMoves;
		}
		if(allowVideoExtraMoves){
			extraMoves.SetBoard(9);
		}else{
			extraMoves.SetBoard(4);
		}

		// Waits until the board object is destroyed, since Unity's null check turns false then.
		while(LoadingObject){
			yield return null;
		}
		// If the board put the game back into Play the level continues; otherwise the level ends
		// as out of moves and slides out.
		if(GameMode != GameModes.Play ){
			GameMode = GameModes.OutOfMoves;
			gameHeader.SlideOut();
			shouldSlideOut = true;
		}
        yield return null;
	}
	/// <summary>
	/// Repeated calls do nothing unless forced, so the slide-out and header animation start once.
	/// </summary>
	public void OnMissionFailed(bool force){
		if(GameMode != GameModes.MissionFailed || force){
			GameMode = GameModes.MissionFailed;
			gameHeader.SlideOut();
			shouldSlideOut = true;
		}
	}
	/// <summary>
	/// Each of the four puzzle sets is checked and revealed independently, so one call can reveal
	/// several.
	/// </summary>
	public void OnPuzzleResolve(){
		if(level.IsPuzzleSolved()){
			level.RevealPuzzles();
		}
		if(level.IsPuzzle2Solved()){
			level.RevealPuzzles2();
		}
		if(level.IsPuzzle3Solved()){
			level.RevealPuzzles3();
		}
		if(level.IsPuzzle4Solved()){
			level.RevealPuzzles4();
		}
	}
	/// <summary>
	/// Adds one jewel above each column whose top cell is empty, unless refills are blocked by the
	/// flags or by jewel locks.
	/// </summary>
	void DropJewels(){

		if(!GameRunning || !AllowMove || Jewel.JewelLockIds != string.Empty) return;
		for(int i=0;i < level.Columns;i++){
			// Top cells coded 100 or more are skipped, so those cells get no new jewels from
			// above.
			if(level.IsCellEmpty(i,level.Rows-1) && level.getLevelMapItemAtLocation(i,level.Rows-1) < 100){
				//get random type
				string type = PoolManager.current.GetRandomColor(new string[0],level.JewelTypes);
				Jewel jewel = PoolManager.current.GetPooledJewel(type);
				if(level.BombDropInterval > 0){
					// The counter spans all columns and drops. With an interval of 5, the 5th,
					// 10th and 15th dropped jewels become bombs.
					bombDropCounter ++ ;
					if(bombDropCounter % level.BombDropInterval == 0){
						// DropBomb
						jewel = PoolManager.current.GetPooledBomb();
					}
				}
				// A banana replaces the jewel only while bananas remain and none is on the board,
				// so at most one falls at a time.
				if(level.BananaLeft > 0 && PoolManager.current.GetActiveFruitCount() == 0){
					// DropBanana
					jewel = PoolManager.current.GetPooledFruit("banana");
					level.BananaLeft -= 1;
				}



				if(jewel != null){
					jewel.column = i;
					jewel.row = level.Rows -1;
                    // The logical row is the top row, but the jewel starts one unit above it so it
                    // visibly falls in.
                    jewel.MyTransform.position = new Vector2(jewel.column, level.Rows);
                    jewel.MyGameObject.SetActive(true);
					if(jewel.IsBomb){

						jewel.tag = jewel.color = type;
						jewel.BombPref.SetColor(type);
						jewel.MyGameObject.SetActive(true);
						jewel.BombPref.CountDown();

					}else{
						// Every TimeBonusInterval non-bomb drops, a jewel carries a time bonus and
						// the countdown restarts; bananas count toward it.
						if(level.TimeBonusInterval > 0){
							//DropTimeBonus
							level.TimeBonusLeft --;
							if(level.TimeBonusLeft == 0){
								jewel.AddTimeBonus();
								level.TimeBonusLeft = level.TimeBonusInterval;
							}
						}
					}
				}
				// Marking the board unsettled lets the next OnJewelLand start a new match round.
				IsLanded = false;
			}
		}

	}
	/// <summary>
	/// Reshuffles on request, with the same flag clearing that CheckNoMoreMoves uses.
	/// </summary>
	public void ForceReSpawn(){
		GameRunning = false;
		AllowMove = false;
		IsLanded = false;
		StartCoroutine(Spawn(false));
	}
	public void OnGamePause(bool paused){
		if(paused){
			HintHandObj.SetActive(false);
		}
	}
	/// <summary>
	/// Only one shop is open at a time. It is attached to the camera and centred horizontally,
	/// keeping the prefab's y and z.
	/// </summary>
	public void OpenShop(){
		if(shopInstanceObject){
			return;
		}
		GameObject shopPrefab = (GameObject)Resources.Load("Shop");
		shopInstanceObject = Instantiate(shopPrefab);
		shopInstanceObject.transform.parent = GameCamera.transform;
		shopInstanceObject.transform.localPosition = new Vector3(0,shopInstanceObject.transform.localPosition.y,shopInstanceObject.transform.localPosition.z);
	}
	/// <summary>
	/// Only one inventory is open at a time, so a call while one is open ignores boosterId.
	/// </summary>
	public void OpenInventory(int boosterId){
		if(inventoryInstanceObject){
			return;
		}
		GameObject inventoryPrefab = (GameObject)Resources.Load("Inventory");
		inventoryInstanceObject = Instantiate(inventoryPrefab);
		inventoryInstanceObject.transform.parent = GameCamera.transform;
		inventoryInstanceObject.transform.localPosition = new Vector3(0,inventoryInstanceObject.transform.localPosition.y,inventoryInstanceObject.transform.localPosition.z);
		Inventory inventoryObject = inventoryInstanceObject.GetComponent<Inventory>();
		inventoryObject.SetBooster(boosterId);
	}
	/// <summary>
	/// Applies the active booster to the tapped jewel. Lightning works on any jewel, while the
	/// silver, gold and orb boosters skip bombs, fruit and jewels that already have a power-up.
	/// Each use is recorded with its booster index from 0 to 4.
	/// </summary>
	private void processBooster(Jewel jewel, string booster){
		if(!jewel){
			return;
		}
		if(booster == "Lightening"){
			AddThunderBolt(jewel.column,jewel.row);
			ScoreManager.instance().OnBoosterUse(0);
			Header.current.ShowBoosterCounts();
			Header.current.HighlightBooster(0);
			Header.current.CancelBoosters();
		}
		if(jewel.IsBomb || jewel.IsFruit || jewel.PowerUp > 0){
			return;
		}
		if(booster == "SilverBooster"){
			AddSilverBooster(jewel.column,jewel.row);
			ScoreManager.instance().OnBoosterUse(1);
			Header.current.ShowBoosterCounts();
			Header.current.HighlightBooster(1);
		}
		if(booster == "GoldBooster"){
			AddGoldBooster(jewel.column,jewel.row);
			ScoreManager.instance().OnBoosterUse(2);
			Header.current.ShowBoosterCounts();
			Header.current.HighlightBooster(2);
		}
		if(booster == "OrbBooster"){
			AddOrbBooster(jewel.column,jewel.row);
			ScoreManager.instance().OnBoosterUse(3);
			Header.current.ShowBoosterCounts();
			Header.current.HighlightBooster(3);
		}
		Header.current.CancelBoosters();
	}
	/// <summary>
	/// Needs both a pooled thunderbolt and a jewel in the cell; otherwise nothing happens.
	/// </summary>
	void AddThunderBolt(int column,int row){
		GameObject thunderboltObj = PoolManager.current.GetPooledThunderbolt();
		if(thunderboltObj){
			Jewel jewel = level.GetJewel(column,row);
			if(jewel){
				thunderboltObj.transform.position = new Vector3(column,row,0);
				thunderboltObj.SetActive(true);
				jewel.OnHit(null,0.2f);
				SoundManager.current.PlayBombExplosionSound();
			}
		}
	}
	void AddSilverBooster(int column,int row){
		Jewel jewel = level.GetJewel(column,row);
		if(jewel){
			LastSilverVertical = !LastSilverVertical;
			jewel.SetPowerUp(1,LastSilverVertical);
		}
	}
	void AddGoldBooster(int column,int row){
		Jewel jewel = level.GetJewel(column,row);
		if(jewel){
			jewel.SetPowerUp(2);
		}
	}
	void AddOrbBooster(int column,int row){
		Jewel jewel = level.GetJewel(column,row);
		if(jewel){
			jewel.SetPowerUp(3);
		}
	}
	/// <summary>
	/// The storm is recorded as booster index 4 and plays over several frames after this returns.
	/// </summary>
	public void AddStorm(){
		ScoreManager.instance().OnBoosterUse(4);
		Header.current.ShowBoosterCounts();
		Header.current.HighlightBooster(4);
		StartCoroutine(_ShowStorm());
		Header.current.CancelBoosters();
	}
	/// <summary>
	/// Sweeps nine columns, one every 0.2 s. On step i, even rows hit column i and odd rows hit
	/// column 8 - i, so step 0 hits (0,0), (8,1), (0,2) and so on. AllowMove is off during each
	/// wave so refills wait for it.
	/// </summary>
	private IEnumerator _ShowStorm()
	{
		for (int i = 0; i < 9; i++)
		{
			AllowMove = false;
			for (int j = 0; j < 9; j++)
			{
				Jewel jewel = level.GetJewel(i, j);
				if (j % 2 == 1)
				{
					jewel = level.GetJewel(9 - (i + 1), j);
				}

				if (jewel)
				{
					GameObject thunderboltObj = PoolManager.current.GetPooledThunderbolt();
					if (thunderboltObj)
					{
						thunderboltObj.transform.position = new Vector3(jewel.column, jewel.row, 0);
						thunderboltObj.SetActive(true);
						jewel.OnHit(null);
					}
				}
			}

			SoundManager.current.PlayBombExplosionSound();
			yield return new WaitForSeconds(.2f);
			AllowMove = true;
		}
		yield return null;
	}
}
