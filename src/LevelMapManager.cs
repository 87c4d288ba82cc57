/*
 * Drives one chapter's level map scene. Start indexes the level markers under LevelsHolder by
 * level number and shows those up to the last reachable level, with their stars. It also sets
 * chests, gates, bridges and story pirates to match saved progress. When the scene opens right
 * after the newest level was finished (LevelFactory.UnlockLevelEffect), Start runs
 * ShowLevelComplete, which animates the stars, plays that level's dialogue or landmark sequence,
 * walks avatar and camera to the next level and reveals it. DemoMode is shared state: while it is
 * true, taps on levels and friends are ignored, CreateAvatars does nothing and PlayStoryIntro
 * waits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class LevelMapManager : MonoBehaviour {
	
	/// <summary>
	/// Static, so it keeps its value across scene reloads for the rest of the process; it is set
	/// before the intro starts, so the chapter 1 intro plays at most once per run.
	/// </summary>
	public static bool IsIntroPlayed = false;
	public GameObject GameCamera;
	public GameObject UICanvas;
	
	/// <summary>
	/// Story pirate slots; Start and ShowLevelComplete test fixed indices 0 to 3 per chapter, and a
	/// null or destroyed entry skips that slot's story step.
	/// </summary>
	public GameObject[] MapPirates;
	public GameObject AvatarPrefab;
	/// <summary>
	/// Only index 0 is instantiated: it is the player's pirate figure during the intro, and
	/// whenever there is no profile picture.
	/// </summary>
	public GameObject[] PiratePrefabs;
	/// <summary>
	/// 1 covers levels 1 to 150 and 2 covers 151 to 350; this range clamps lastLevel and avatar
	/// positions and filters which friends get avatars.
	/// </summary>
	public int Chapter = 1;
	
	/// <summary>
	/// Never moved between calls to CreateAvatars: that method destroys it and builds a new one at
	/// the old one's position.
	/// </summary>
	private MapAvatar myAvatar;
	/// <summary>
	/// Searched by UserId, so repeated CreateAvatars calls move existing friend avatars instead of
	/// creating duplicates.
	/// </summary>
	private List<MapAvatar> friendAvatars = new List<MapAvatar>();
	
	public GameObject LevelsHolder;
	
	public GameObject[] LevelStarsEffects;
	public GameObject LevelUnlockEffect;
	public GameObject LastLevelEffect;
	public GameObject ChestOpenEffect;
	
	public GameObject ChestClosed;
	public GameObject ChestOpen;
	public GameObject StatueGem;
	public GameObject BridgeClosed;
	public GameObject BridgeOpen;
	public GameObject BridgeCloseEffect;
	
	public GameObject LevelKey;
	public GameObject GateDoor;
	public GameObject[] GateDustEffects;
	/// <summary>
	/// Indexed directly by LevelMapLevel.LevelNumber, so marker numbers must be below 1000; slots
	/// without a marker stay null.
	/// </summary>
	LevelMapLevel[] levels = new LevelMapLevel[1000];
	/// <summary>
	/// Cleared when a level load, a challenge or a return starts, so later taps and the return
	/// button are ignored; only ChallengeFriend sets it back, since the other two leave the scene.
	/// </summary>
	bool AllowClick = true;
	/// <summary>
	/// Copy taken in Start, still valid after the static UnlockLevelEffect is reset to -1, so later
	/// checks still know which level was just finished.
	/// </summary>
	int unlockEffectLevel = -1;
	
	public GameObject SkipButton;
	/// <summary>
	/// ShowLevelComplete clears it briefly so a queued PlayStoryIntro can start and CreateAvatars
	/// can run, then sets it again to keep level taps blocked.
	/// </summary>
	bool DemoMode = false;
	/// <summary>
	/// Reset when a touch begins and set when it moves, so lifting the finger loads a level only if
	/// the map was not dragged.
	/// </summary>
	bool hasMoved = false;
	/// <summary>
	/// The level the map centres on: the last unlocked level, or the just-finished one, clamped to
	/// the chapter's range.
	/// </summary>
	int lastLevel = 0;
	
	public GameObject ReturnButton;
	
	/// <summary>
	/// A later instance overwrites it, so it refers to the manager of the most recently awakened
	/// map.
	/// </summary>
	public static LevelMapManager current = null;
	/// <summary>
	/// Either "Intro" or "Story"; the skip handler in Update picks its path from this value.
	/// </summary>
	string currentIntro = string.Empty;
	
	/// <summary>
	/// Pirate figure parented to the player's avatar; SkipIntro drives it as a Captain, and
	/// SkipStoryIntro destroys it.
	/// </summary>
	GameObject pirateInstance;
	
	/// <summary>
	/// Callers poll this and take its destruction as the end of the dialogue.
	/// </summary>
	GameObject DialogueObj;
	
	public GameObject[] GhostChests;
	public GameObject[] SpiderChests;
	public GameObject[] BatChests;
	public GameObject[] GateGems;
	public GameObject GemAppeareffect;
	
	public GameObject[] Lever;
	public GameObject LavaGate;
	public GameObject LavaWaterfall;
	
	void Awake() {
		// Set in Awake rather than Start, so other scripts can already use it in their own Start.
		current = this;
	}
	
	void Start () {
		// Hidden until setup is done; the last line of Start shows it again only if no sequence
		// has taken over DemoMode.
		UICanvas.SetActive(false);
		StartCoroutine(SetBackgroundSoundVolumes());
		
		// Children without a LevelMapLevel are skipped; each marker lands at its own level number.
		foreach (Transform t in LevelsHolder.transform)
		{
			LevelMapLevel lvl = t.GetComponent<LevelMapLevel>();
			if(lvl) levels[lvl.LevelNumber] = lvl;
		}
		
		unlockEffectLevel = LevelFactory.UnlockLevelEffect;
		lastLevel = ScoreManager.instance().GetLastUnlockedLevel();
		
		// A pending unlock effect overrides saved progress, so the map opens on the level just
		// finished rather than the one it unlocked.
		if(unlockEffectLevel>0) lastLevel = unlockEffectLevel;
		
		if(Chapter==1 && lastLevel>150) lastLevel = 150;
		// Example: in chapter 2, progress of 120 gives 151 and progress of 400 gives 350.
		if(Chapter==2)
		{
			if(lastLevel<151) lastLevel = 151;
			if(lastLevel>350) lastLevel = 350;
		}
		
		for(int i=1; i<1000; i++)
		{
			if(levels[i])
			{
				if(i<=lastLevel)
				{
					// The just-finished level starts with no stars so ShowLevelComplete can add
					// them one by one.
					if(i==unlockEffectLevel)
					{
						levels[i].ShowStars(0);
					}
					else 
					{
						levels[i].ShowStars(ScoreManager.instance().GetLevelStars(i));
					}
					levels[i].gameObject.SetActive(true);
					
				}
				else
				{
					levels[i].gameObject.SetActive(false);
				}
			}
		}
		
		// The marker for lastLevel gets the current-level effect.
		if(levels[lastLevel])
		{
			LastLevelEffect.transform.position = levels[lastLevel].transform.position;
			LastLevelEffect.SetActive(true);
		}
		
		// The camera keeps its own z and only takes the x and y of the marker.
		GameCamera.transform.position = new Vector3(levels[lastLevel].transform.position.x, levels[lastLevel].transform.position.y, GameCamera.transform.position.z);
		
		// Cleared when a story dialogue plays on this visit; the avatars are then built after the
		// dialogue, by SkipStoryIntro or inside ShowLevelComplete.
		bool weHaveToCreateManAvatars = true;
		
		if(Chapter==1)
		{
			// Below 49 the level 48 sequence has not happened yet: the chest is closed, there is
			// no gem and the bridge is open. On the visit that finishes 48, lastLevel is 48, so
			// this state is shown and then animated.
			if(lastLevel<49)
			{
				ChestOpen.SetActive(false);
				ChestClosed.SetActive(true);
				StatueGem.SetActive(false);
				BridgeOpen.SetActive(true);
				BridgeClosed.SetActive(false);
			}
			else
			{
				ChestOpen.SetActive(true);
				ChestClosed.SetActive(false);
				StatueGem.SetActive(true);
				BridgeOpen.SetActive(false);
				BridgeClosed.SetActive(true);
			}
			
			// The key and a raised gate last until level 90's sequence; from 91 on, the gate
			// starts at y 20, the height that sequence slides it down to.
			if(lastLevel<91)
			{
				LevelKey.SetActive(true);
				GateDoor.transform.localPosition = new Vector3(12.6f, 21f, 0f);
			}
			else
			{
				LevelKey.SetActive(false);
				GateDoor.transform.localPosition = new Vector3(12.6f, 20f, 0f);
			}
			
			// This checks saved progress, not lastLevel, so only a player who has unlocked nothing
			// beyond level 1 sees the intro.
			if(ScoreManager.instance().GetLastUnlockedLevel()==1 && !IsIntroPlayed)
			{
				IsIntroPlayed = true;
				StartCoroutine(PlayIntro());	
			}
			
			// Either trigger suppresses avatars: the visit right after finishing 16, or any visit
			// while 17 is still the last unlocked level, so the dialogue repeats until the player
			// passes it.
			if(unlockEffectLevel==16 || ScoreManager.instance().GetLastUnlockedLevel()==17)
			{
				if(MapPirates[0]) weHaveToCreateManAvatars = false;
			}
			
			// This dialogue is started from ShowLevelComplete, so only the visit that just
			// finished level 37 is affected.
			if(unlockEffectLevel==37)
			{
				if(MapPirates[1]) weHaveToCreateManAvatars = false;
			}
			
			if(unlockEffectLevel==47 || ScoreManager.instance().GetLastUnlockedLevel()==48)
			{
				if(MapPirates[2]) weHaveToCreateManAvatars = false;
			}
			
			// When the level 48 sequence runs, it plays a second dialogue for slot 1 after the
			// camera reaches level 49.
			if(unlockEffectLevel==48)
			{
				if(MapPirates[1]) weHaveToCreateManAvatars = false;
			}
			
			if(unlockEffectLevel==77 || ScoreManager.instance().GetLastUnlockedLevel()==78)
			{
				if(MapPirates[3]) weHaveToCreateManAvatars = false;
			}
			
			// Story pirates are hidden once the player has gone past their dialogue stage; Roger
			// stays on the visit that plays his stage 48 gem dialogue.
			if(ScoreManager.instance().GetLastUnlockedLevel()>=18 && MapPirates[0] != null)
			{
				MapPirates[0].SetActive(false);
			}
			
			if(ScoreManager.instance().GetLastUnlockedLevel()>=49 && unlockEffectLevel!=48 && MapPirates[1] != null)
			{
				MapPirates[1].SetActive(false);
			}
			
			if(ScoreManager.instance().GetLastUnlockedLevel()>=49 && MapPirates[2] != null)
			{
				MapPirates[2].SetActive(false);
			}
			
			if(ScoreManager.instance().GetLastUnlockedLevel()>=79 && MapPirates[3] != null)
			{
				MapPirates[3].SetActive(false);
			}
		}
		
		if(Chapter==2)
		{
			
			//Chests
			if(ScoreManager.instance().GetLastUnlockedLevel()>210 && LevelFactory.UnlockLevelEffect!=210)
			{
				GhostChests[0].SetActive(false);
				GhostChests[1].SetActive(true);
				GateGems[0].SetActive(true);
			}
			else
			{
				GhostChests[0].SetActive(true);
				GhostChests[1].SetActive(false);
			}
			
			if(ScoreManager.instance().GetLastUnlockedLevel()>230 && LevelFactory.UnlockLevelEffect!=230)
			{
				SpiderChests[0].SetActive(false);
				SpiderChests[1].SetActive(true);
				GateGems[1].SetActive(true);
			}
			else
			{
				SpiderChests[0].SetActive(true);
				SpiderChests[1].SetActive(false);
			}
			
			if(ScoreManager.instance().GetLastUnlockedLevel()>250 && LevelFactory.UnlockLevelEffect!=250)
			{
				BatChests[0].SetActive(false);
				BatChests[1].SetActive(true);
				GateGems[2].SetActive(true);
				// Passing 250 also removes the gate door.
				GateDoor.SetActive(false);
			}
			else
			{
				BatChests[0].SetActive(true);
				BatChests[1].SetActive(false);
			}
			
			if(unlockEffectLevel==177)
			{
				if(MapPirates[0]) weHaveToCreateManAvatars = false;
			}
			
			// Unlike the other story steps, level 264's dialogue does not depend on any MapPirates
			// slot.
			if(unlockEffectLevel==264)
			{
				weHaveToCreateManAvatars = false;
			}
			
			
			
			if(ScoreManager.instance().GetLastUnlockedLevel()>=251 && LevelFactory.UnlockLevelEffect!=250 && MapPirates[0] != null)
			{
				MapPirates[0].SetActive(false);
			}
			
			if(unlockEffectLevel==273)
			{
				if(MapPirates[1]) weHaveToCreateManAvatars = false;
			}
			
			if(unlockEffectLevel==299)
			{
				if(MapPirates[2]) weHaveToCreateManAvatars = false;
			}
			
			if(unlockEffectLevel==300)
			{
				// On the visit that animates level 300, slot 2 is hidden at once and avatar
				// creation is skipped.
				if(MapPirates[2]){
					weHaveToCreateManAvatars = false;
					MapPirates[2].SetActive(false);
				}
			}
			
			if(ScoreManager.instance().GetLastUnlockedLevel()>300 && unlockEffectLevel!=300)
			{
				if(MapPirates[2] != null)
				{
					MapPirates[2].SetActive(false);
				}
				// Shows the end state of the level 300 sequence: lava waterfall on, lava gate
				// gone, lever moved from entry 0 to entry 3.
				if(Lever.Length>0)
				{
					LavaWaterfall.SetActive(true);
					LavaGate.SetActive(false);
					Lever[0].SetActive(false);
					Lever[3].SetActive(true);
				}
			}
		}

		if(weHaveToCreateManAvatars)
		{
			// If PlayIntro has already started, DemoMode is true and this call does nothing.
			CreateAvatars();
		}
		
		// Reset to -1 so that reopening the map later does not replay the sequence. DemoMode is
		// set before the coroutine starts, so the story dialogues queued below wait for it to
		// finish.
		if(LevelFactory.UnlockLevelEffect > 0 && LevelFactory.UnlockLevelEffect==lastLevel)
		{
			LevelFactory.UnlockLevelEffect = -1;
			DemoMode = true;
			StartCoroutine(ShowLevelComplete(lastLevel, ScoreManager.instance().GetLevelStars(lastLevel)));
		}
		if(Chapter==1)
		{
			// Each PlayStoryIntro hides the UI and waits until DemoMode clears, so a dialogue
			// queued on a level-complete visit plays after that sequence.
			if(unlockEffectLevel==16 || ScoreManager.instance().GetLastUnlockedLevel()==17)
			{
				if(MapPirates[0])
				{
					StartCoroutine(PlayStoryIntro("Crusty"));
				}
			}
			
			if(unlockEffectLevel==47 || ScoreManager.instance().GetLastUnlockedLevel()==48)
			{
				if(MapPirates[2])
				{
					StartCoroutine(PlayStoryIntro("LittlePete"));
				}
			}
			
			if(unlockEffectLevel==77 || ScoreManager.instance().GetLastUnlockedLevel()==78)
			{
				if(MapPirates[3])
				{
					StartCoroutine(PlayStoryIntro("MrWeb"));
				}
			}
		}
		// When a sequence or the intro runs, the UI is shown again by that sequence.
		if(!DemoMode) UICanvas.SetActive(true);
	}
	
	IEnumerator SetBackgroundSoundVolumes()
	{
		// Only sources whose clip is named "Waterfall" are touched: each starts muted and after
		// 0.05 s is set to SoundVolume/100, so a setting of 80 gives 0.8. They are handled one
		// after another.
		AudioSource[] sounds = FindObjectsOfType<AudioSource>();
		
		for(int i=0; i<sounds.Length; i++)
		{
			if(sounds[i].clip)
			{
				if(sounds[i].clip.name=="Waterfall")
				{
					sounds[i].volume = 0f;
					sounds[i].Play();
					yield return new WaitForSeconds(0.05f);
					sounds[i].volume = SoundManager.current.SoundVolume/100f;
					yield return null;
				}
			}
		}
		yield return null;
	}
	
	/// <summary>
	/// Chapter 1 opening cutscene: it hides level 1 and the markers, locks map dragging, parks the
	/// camera at a fixed point and walks a new avatar in from 14 units to the left. It then plays
	/// the captain's voice and speech, steps the avatar around over about 11.5 s of waits and hands
	/// over to SkipIntro.
	/// </summary>
	IEnumerator PlayIntro()
	{
		DemoMode = true;
		currentIntro = "Intro";
		SkipButton.SetActive(true);
		
		levels[1].gameObject.SetActive(false);
		LevelUnlockEffect.SetActive(false);
		LastLevelEffect.SetActive(false);
		GetComponent<LevelMapMove>().enabled = false;
		GameCamera.transform.position = new Vector3(-5f, -15.5f, GameCamera.transform.position.z);
		GameObject avatar = Instantiate(AvatarPrefab);
		// The avatar starts 14 units left of the camera centre and MoveAvatar walks it to the
		// centre.
		avatar.transform.position = new Vector3(GameCamera.transform.position.x-14, GameCamera.transform.position.y, 0f);
		myAvatar = avatar.GetComponent<MapAvatar>();
		myAvatar.SetIsFriend(false);
		myAvatar.SetName(string.Empty);
		myAvatar.SetLayerOrder(500);
		pirateInstance = Instantiate(PiratePrefabs[0]);
		pirateInstance.transform.parent = avatar.transform;
		pirateInstance.transform.localPosition = new Vector3(0.06f, 0f, 0f);
		pirateInstance.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
		
		SoundManager.current.PlayBoardMoveSound();
		myAvatar.MoveAvatar(new Vector3(GameCamera.transform.position.x, GameCamera.transform.position.y, 0f));
		
		yield return new WaitForSeconds(1f);
		
		AudioClip introSound = (AudioClip)Resources.Load("Sounds/CaptainIntro");
		Captain captain = pirateInstance.GetComponent<Captain>();
		captain.PlaySound(introSound);
		
		captain.Spell("e6 s7 e1 a3 e2 s9 s5 e3 a2 u5 s7 s2 a2 e2 o1 s9 e4 o5 s6 e4 o9", false);
		
		yield return new WaitForSeconds(3f);
		SoundManager.current.PlayBoardMoveSound();
		
		myAvatar.MoveAvatar(new Vector3(GameCamera.transform.position.x+1, GameCamera.transform.position.y-1, 0f));
		yield return new WaitForSeconds(1f);
		
		yield return new WaitForSeconds(3f);
		SoundManager.current.PlayBoardMoveSound();
		
		myAvatar.MoveAvatar(new Vector3(GameCamera.transform.position.x-1, GameCamera.transform.position.y-1, 0f));
		yield return new WaitForSeconds(1.5f);
		
		SoundManager.current.PlayBoardMoveSound();
		myAvatar.MoveAvatar(new Vector3(GameCamera.transform.position.x, GameCamera.transform.position.y, 0f));
		yield return new WaitForSeconds(2f);
		// Started as a new coroutine. The skip button instead stops all coroutines, this one
		// included, before starting SkipIntro, so both paths end the same way.
		StartCoroutine(SkipIntro());
		
	}
	
	/// <summary>
	/// Shared ending of the intro: it quiets the captain, sends the avatar to level 1, gives back
	/// map control and pans there. Once IsCinematic clears, it reveals level 1 with the effects and
	/// hands input back.
	/// </summary>
	IEnumerator SkipIntro()
	{
		SkipButton.SetActive(false);
		pirateInstance.GetComponent<Captain>().Idle();
		pirateInstance.GetComponent<Captain>().StopSounds();
		
		SoundManager.current.PlayBoardMoveSound();
		myAvatar.MoveAvatar(GetLevelAvatarPosition(1, false));
		
		GetComponent<LevelMapMove>().enabled = true;
		LevelMapMove.current.MoveCamera(new Vector2(levels[1].transform.position.x, levels[1].transform.position.y));
		// MoveCamera pans over several frames; the reveal waits until IsCinematic turns false.
		while (LevelMapMove.current.IsCinematic) 
		{
			yield return null;
		}
		
		SoundManager.current.PlayItemRevealSound(0);
		yield return new WaitForSeconds(0.6f);
		LevelUnlockEffect.transform.position = levels[1].transform.position;
		LastLevelEffect.transform.position = levels[1].transform.position;
		LevelUnlockEffect.SetActive(true);
		levels[1].ShowStars(0);
		levels[1].gameObject.SetActive(true);
		LastLevelEffect.SetActive(true);
		
		UICanvas.SetActive(true);
		DemoMode = false;
		yield return null;
	}
	
	/// <summary>
	/// Waits for any running sequence, then claims DemoMode. The dialogue prefab is parented to the
	/// camera at local z 1 so it stays in view. Polling every 0.1 s ends when the dialogue object
	/// is destroyed, by itself or by a skip, and then state is restored.
	/// </summary>
	IEnumerator PlayStoryIntro(string intro)
	{
		// Hidden before the wait, so nothing can be tapped while the dialogue is queued.
		UICanvas.SetActive(false);
		while (DemoMode) 
		{
			yield return null;
		}
		DemoMode = true;
		yield return new WaitForSeconds(0.5f);
		SoundManager.current.PlayBoardMoveSound();
		currentIntro = "Story";
		SkipButton.SetActive(true);
		GetComponent<LevelMapMove>().enabled = false;
		DialogueObj = Instantiate(Resources.Load("LevelMap/Dialogue") as GameObject);
		DialogueObj.transform.parent = GameCamera.transform;
		DialogueObj.transform.localPosition = new Vector3(0f,0f,1f);
		Dialogue dialogue = DialogueObj.GetComponent<Dialogue>();
		dialogue.ShowIntro(intro);
		while (DialogueObj)
		{
			yield return new WaitForSeconds(0.1f);
		}
		SkipStoryIntro();
		yield return null;
	}
	
	/// <summary>
	/// Runs when the skip button is tapped and again when PlayStoryIntro sees the dialogue gone, so
	/// it may run twice for one dialogue. The destroys are guarded; CreateAvatars replaces the
	/// player avatar where it stands and reuses existing friend avatars.
	/// </summary>
	public void SkipStoryIntro()
	{
		SkipButton.SetActive(false);
		// Removes the figure so CreateAvatars can build a fresh one, or use the profile picture
		// instead.
		if(pirateInstance) Destroy(pirateInstance);
		if(DialogueObj) Destroy(DialogueObj.gameObject);
		SoundManager.current.PlayBoardMoveSound();
		GetComponent<LevelMapMove>().enabled = true;
		DemoMode = false;
		UICanvas.SetActive(true);
		CreateAvatars();
	}
	
	/// <summary>
	/// Moves the avatar to level 1, then after 6 s in all replays the star animation for levels 1
	/// to 150, starting one every 2 s.
	/// </summary>
	IEnumerator PlayDemoMode()
	{
		yield return new WaitForSeconds(1f);
		if(myAvatar != null)
		myAvatar.MoveAvatar(GetLevelAvatarPosition(1,false));
		
		yield return new WaitForSeconds(5f);
		for(int i=1; i<=150; i++)
		{
			StartCoroutine(ShowLevelComplete(i, ScoreManager.instance().GetLevelStars(i)));
			yield return new WaitForSeconds(2f);
		}
		yield return null;
	}
	
	// Update is called once per frame
	void Update () {
		// All input is ignored while a click is being handled or while the shop or daily spin
		// overlay is open.
		if (!AllowClick || Shop.IsShopActive || DailySpin.IsDailySpinActive) return;
		
		// On Android the hardware back key also arrives as Escape.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			AllowClick = false;
			StartCoroutine(GoBack());
			return;
		}
		
		bool mouseClick = false;
		Vector3 mousePosition = new Vector3(0f,0f,0f);
		
		// Only single-finger touches are read, so a second finger stops taps from being
		// recognised; mouse input is not read at all despite the variable name.
		if(Input.touchCount == 1)
		{
			if(Input.GetTouch(0).phase == TouchPhase.Began)
			{
				hasMoved = false;
			}
			// A finger that moves before it lifts is a drag of the map, so the tap is read when
			// the finger lifts.
			if(Input.GetTouch(0).phase == TouchPhase.Moved)
			{
				hasMoved = true;
			}
			if(Input.GetTouch(0).phase == TouchPhase.Ended)
			{
				mousePosition = (UnityEngine.Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position)); 
				mouseClick = true;
			}
		}
		
		if(mouseClick)
		{
			// The tapped object is found by its 2D collider at the world point and told apart by
			// GameObject name: "Foot" under a level marker, "Challenge" under a friend avatar, or
			// "SkipButton".
			Collider2D hit = Physics2D.OverlapPoint(new Vector2(mousePosition.x, mousePosition.y));
			if(hit != null)
			{
				// Level and challenge taps are blocked in DemoMode, but the skip button check sits
				// outside this guard so it works during intros and dialogues.
				if(!DemoMode)
				{
					if(hit.gameObject.name=="Foot")
					{
						LevelMapLevel LevelObj = hit.gameObject.transform.parent.GetComponent<LevelMapLevel>();
						if( LevelObj && !hasMoved)
						{
							AllowClick = false;
							StartCoroutine(LoadLevel(LevelObj.LevelNumber));
						}
					}
					
					if(hit.gameObject.name=="Challenge")
					{
						MapAvatar friendObj = hit.gameObject.transform.parent.GetComponent<MapAvatar>();
						// Only avatars with a UserId react; CreateAvatars sets one on friend
						// avatars only.
						if(friendObj.UserId!=string.Empty)
						{
							AllowClick = false;
							StartCoroutine(ChallengeFriend(friendObj.UserId, friendObj.FriendName));
						}
					}
				}
				
				if(hit.gameObject.name=="SkipButton")
				{
					if(currentIntro=="Intro") 
					{
						// Ends PlayIntro mid-script, along with any other coroutine on this
						// component, so its remaining moves cannot fight SkipIntro.
						StopAllCoroutines();
						StartCoroutine(SkipIntro());
					}
					if(currentIntro=="Story") 
					{
						// No coroutine is stopped here: PlayStoryIntro's poll loop sees the
						// destroyed dialogue and finishes by itself.
						SkipStoryIntro();
					}
					SoundManager.current.PlayClickSound();
				}
			}
		}
	}
	
	/// <summary>
	/// Does nothing without SocialManager.current. The player avatar is rebuilt on every call, at
	/// the old one's position or, the first time, at lastLevel's spot. Each friend then either
	/// moves an existing avatar whose stored Level differs, or gets a new avatar if their level
	/// falls inside this chapter.
	/// </summary>
	public void CreateAvatars()
	{
		if(DemoMode) return;
		
		if(SocialManager.current!=null)
		{
			Vector3 myPosition = GetLevelAvatarPosition(lastLevel, false);
			
			if(myAvatar!=null)
			{
				if(myAvatar.gameObject!=null)
				{
					myPosition = myAvatar.transform.position;
					GameObject.Destroy(myAvatar.gameObject);
					myAvatar = null;
				}
			}
			
			GameObject avatar = Instantiate(AvatarPrefab, myPosition, Quaternion.identity);
			myAvatar = avatar.GetComponent<MapAvatar>();
			myAvatar.SetIsFriend(false);
			myAvatar.SetName(string.Empty);
			myAvatar.SetLayerOrder(500);
			
			
			
			if(SocialManager.current.MyPicture != null)
			{
				myAvatar.PictureRenderer.sprite = SocialManager.current.MyPicture;
			}
			else 
			{
				// With no profile picture, the player is shown as the first pirate prefab, scaled
				// to 0.6 and shifted 0.06 to the right on the avatar.
				pirateInstance = Instantiate(PiratePrefabs[0]);
				pirateInstance.transform.parent = avatar.transform;
				pirateInstance.transform.localPosition = new Vector3(0.06f, 0f, 0f);
				pirateInstance.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
			}
			
			for(int i=0; i<SocialManager.current.friends.Count; i++)
			{
				FacebookFriend FriendData = SocialManager.current.friends[i];
				bool AvatarExists = false;
				Vector3 position = GetLevelAvatarPosition(FriendData.level, true);
				
				for(int j=0; j<friendAvatars.Count; j++)
				{
					if(friendAvatars[j].UserId==FriendData.userid)
					{
						
						if(friendAvatars[j].Level!=FriendData.level)
						{
							//we have to move him
							friendAvatars[j].MoveAvatar(position);
						}
						AvatarExists = true;
					}
				}
				
				if(!AvatarExists)
				{
					// Example: in chapter 1, friends at level 1 or at 200 get no avatar while a
					// friend at 75 does; chapter 2 accepts 151 to 350.
					if( (Chapter == 1 && FriendData.level>1 && FriendData.level<=150) || (Chapter == 2 && FriendData.level>=151 && FriendData.level<=350) ) 
					{
						GameObject friendavatar = Instantiate(AvatarPrefab, position, Quaternion.identity);
						MapAvatar friendAvatar = friendavatar.GetComponent<MapAvatar>();
						friendAvatar.PictureRenderer.sprite = FriendData.picture;
						friendAvatar.SetName(FriendData.name);
						// Sorting order i+6 stacks friends in list order, all below the player's
						// 500.
						friendAvatar.SetLayerOrder(i+6);
						friendAvatar.SetIsFriend(true);
						friendAvatar.UserId = FriendData.userid;
						friendAvatar.Level = FriendData.level;
						friendAvatars.Add(friendAvatar);
						friendAvatar.EnableChallenge();
					}
					
				}
			}
		}
	}
	
	/// <summary>
	/// The default spot is 1.4 below the marker. For levels between 1 and 350 (both excluded),
	/// eight candidate spots around the marker are tried in order: left, right, below, above, then
	/// the four diagonals. The first spot at least 1.5 from every marker wins. The level's own
	/// marker never blocks a spot, since each candidate is at least 1.5 from it, so only
	/// neighbouring markers can. Level 150 always goes 1.4 above its marker and level 210 to a
	/// fixed point.
	/// </summary>
	Vector3 GetLevelAvatarPosition(int level, bool isFriend)
	{
		
		// Example: in chapter 1, level 0 becomes 1 and 170 becomes 150, so levels[level] stays
		// within the chapter.
		if(Chapter==1) level = Mathf.Clamp(level, 1, 150);
		if(Chapter==2) level = Mathf.Clamp(level, 151, 350);
		
		Vector3 position = new Vector3(levels[level].transform.position.x, levels[level].transform.position.y - 1.4f, 0f);
		
		if(level>1 && level<350)
		{
			Vector3 BasePos = new Vector3(levels[level].transform.position.x, levels[level].transform.position.y, 0f);
			
			Vector3[] possiblePos = new Vector3[8];
			possiblePos[0] = new Vector3(BasePos.x-1.5f, BasePos.y, 0f);
			possiblePos[1] = new Vector3(BasePos.x+1.5f, BasePos.y, 0f);
			possiblePos[2] = new Vector3(BasePos.x, BasePos.y-1.5f, 0f);
			possiblePos[3] = new Vector3(BasePos.x, BasePos.y+1.7f, 0f);
			possiblePos[4] = new Vector3(BasePos.x+1.2f, BasePos.y+1.2f, 0f);
			possiblePos[5] = new Vector3(BasePos.x+1.2f, BasePos.y-1.2f, 0f);
			possiblePos[6] = new Vector3(BasePos.x-1.2f, BasePos.y+1.2f, 0f);
			possiblePos[7] = new Vector3(BasePos.x-1.2f, BasePos.y-1.2f, 0f);
			
			for(int i=0; i<possiblePos.Length; i++)
			{
				bool isFree = true;
				// All 1000 slots are scanned for each candidate; empty slots are skipped.
				for(int j=0; j<levels.Length;j++)
				{
					if(levels[j] != null)
					{
						if(Vector3.Distance(possiblePos[i], levels[j].transform.position)<1.5f)
						{
							isFree = false;
							break;
						}
					}
				}
				
				if(isFree)
				{
					position = possiblePos[i];
					break;
				}
			}	
		}
		
		if(level==150)
		{
			position = new Vector3(levels[level].transform.position.x, levels[level].transform.position.y +1.4f, 0f);
		}
		
		if(level==210)
		{
			position = new Vector3(8.52f, -5.38f, 0f);
		}
		
		return position;
	}
	
	public void OnReturnClick()
	{
		// Shares AllowClick with Update, so a second tap or Escape cannot start a second GoBack.
		if(AllowClick)
		{
			AllowClick = false;
			StartCoroutine(GoBack());
		}
	}
	
	/// <summary>
	/// Stores the level in LevelFactory.CurrentLevel and loads "GameLevel". On low-memory devices
	/// and the WP8 player this goes through the LevelLoader scene with Destination set; elsewhere a
	/// loading board is shown on the camera and the scene loads asynchronously after 1 s.
	/// AllowClick stays false because the scene is left.
	/// </summary>
	IEnumerator LoadLevel(int levelNumber)
	{
		SoundManager.current.PlayClickSound();
		UICanvas.SetActive(false);
		GetComponent<LevelMapMove>().enabled = false;
		yield return new WaitForSeconds(0.2f);
		
		if(Elreno.Adrotator.MyAdRotator.current!=null)
		{
		    Elreno.Adrotator.MyAdRotator.current.RequestInterstitials();
		}
		
		LevelFactory.CurrentLevel = levelNumber;
		
		if(JMUtil.IsLowMemoryDevice() || Application.platform == RuntimePlatform.WP8Player)
		{
			LevelLoader.Destination = "GameLevel";
			UnityEngine.SceneManagement.SceneManager.LoadScene("LevelLoader");
		}
		else
		{
			GameObject LoadingObject = Instantiate(Resources.Load("LoadingBoard") as GameObject);
			LoadingObject.transform.parent = Camera.main.transform;
			LoadingObject.transform.localPosition = new Vector3(0f, 0f, 10f);
			// The scale follows the camera's orthographic size relative to 8: size 8 gives 1 and
			// size 12 gives 1.5, so the board fills the same share of the screen at any zoom.
			float loadingScale = Camera.main.orthographicSize/8f;
			LoadingObject.transform.localScale = new Vector3(loadingScale, loadingScale, 1f);
			LoadingBoard loading = LoadingObject.GetComponent<LoadingBoard>();
			loading.SetBoard(1);
			yield return new WaitForSeconds(1f);
			UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("GameLevel");
		}
		yield return null;
	}
	
	/// <summary>
	/// The same loader split as LoadLevel, with "MenuLevel" as the target.
	/// </summary>
	IEnumerator GoBack()
	{
		SoundManager.current.PlayClickSound();
		
		yield return new WaitForSeconds(0.2f);
		if(JMUtil.IsLowMemoryDevice() || Application.platform == RuntimePlatform.WP8Player)
		{
			LevelLoader.Destination = "MenuLevel";
			UnityEngine.SceneManagement.SceneManager.LoadScene("LevelLoader");
		}
		else
		{
			UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("MenuLevel");
		}
		yield return null;
	}
	
	/// <summary>
	/// Order: stars first, then the dialogue for some levels (37, 177, 264, 273, 299), then
	/// landmark animations (48, 90, 210, 230, 250, 300). Then comes the walk to the next level,
	/// with extra steps after 48 and 90, and its reveal. Finishing 150 returns to the menu.
	/// </summary>
	IEnumerator ShowLevelComplete(int levelNumber, int starCount)
	{
		yield return new WaitForSeconds(0.2f);
		LastLevelEffect.SetActive(false);
		
		if(levels[levelNumber])
		{
			// For 3 stars: star 1, wait 0.5 s, star 2, wait 0.5 s, star 3 with no wait after it.
			for(int i=1; i<=starCount; i++)
			{
				levels[levelNumber].ShowStarUnlock(i);
				SoundManager.current.PlayStarSound();
				if(i<3)
				{
					yield return new WaitForSeconds(0.5f);
				}
			}
		}
		
		if(levelNumber==37)
		{
			if(MapPirates[1])
			{
				// DemoMode is cleared so the queued PlayStoryIntro can start, and the 1 s wait
				// lets it create DialogueObj before this loop polls. The avatar is then rebuilt
				// and awaited, so the later MoveAvatar calls have a target, and DemoMode is set
				// back to keep taps blocked.
				DemoMode = false;
				StartCoroutine(PlayStoryIntro("Roger"));
				yield return new WaitForSeconds(1f);
				while (DialogueObj)
				{
					yield return null;
				}
				CreateAvatars();
				while (!myAvatar) 
				{
					yield return null;
				}
				yield return new WaitForSeconds(0.1f);
				DemoMode = true;
			}
		}
		
		if(levelNumber==177)
		{
			if(MapPirates[0])
			{
				DemoMode = false;
				StartCoroutine(PlayStoryIntro("Explorer"));
				yield return new WaitForSeconds(1f);
				while (DialogueObj)
				{
					yield return null;
				}
				CreateAvatars();
				while (!myAvatar) 
				{
					yield return null;
				}
				yield return new WaitForSeconds(0.1f);
				DemoMode = true;
			}
		}
		
		if(levelNumber==264)
		{
			
			DemoMode = false;
			StartCoroutine(PlayStoryIntro("MysteryCaveLava"));
			yield return new WaitForSeconds(1f);
			while (DialogueObj)
			{
				yield return null;
			}
			CreateAvatars();
			while (!myAvatar) 
			{
				yield return null;
			}
			yield return new WaitForSeconds(0.1f);
			DemoMode = true;
			
		}
		
		if(levelNumber==273)
		{
			if(MapPirates[1])
			{
				DemoMode = false;
				StartCoroutine(PlayStoryIntro("Skeleton"));
				yield return new WaitForSeconds(1f);
				while (DialogueObj)
				{
					yield return null;
				}
				CreateAvatars();
				while (!myAvatar) 
				{
					yield return null;
				}
				yield return new WaitForSeconds(0.1f);
				DemoMode = true;
			}
		}
		
		if(levelNumber==299)
		{
			if(MapPirates[2])
			{
				DemoMode = false;
				StartCoroutine(PlayStoryIntro("Simon"));
				yield return new WaitForSeconds(1f);
				while (DialogueObj)
				{
					yield return null;
				}
				CreateAvatars();
				while (!myAvatar) 
				{
					yield return null;
				}
				yield return new WaitForSeconds(0.1f);
				DemoMode = true;
			}
		}
		
		if(levelNumber==48)
		{
			SoundManager.current.PlayItemRevealSound(1);
			yield return new WaitForSeconds(0.6f);
			// The level 48 chest opens where it stands, using the effect's placed position.
			ChestOpenEffect.SetActive(true);
			yield return new WaitForSeconds(0.25f);
			ChestOpen.SetActive(true);
			ChestClosed.SetActive(false);
			yield return new WaitForSeconds(2f);
		}
		
		if(levelNumber==90)
		{
			SoundManager.current.PlayItemRevealSound(2);
			yield return new WaitForSeconds(0.6f);
			// The chest effect is reused and moved onto the key.
			ChestOpenEffect.transform.position = LevelKey.transform.position;
			ChestOpenEffect.SetActive(true);
			yield return new WaitForSeconds(0.25f);
			LevelKey.SetActive(false);
			yield return new WaitForSeconds(2f);
		}
		
		// The camera pans to the ghost chest while the avatar walks to 1.5 above it. The chest
		// opens, then the gate gem is hidden before the camera pans to it, so it can pop in with
		// the gem effect.
		if(levelNumber==210)
		{
			yield return new WaitForSeconds(0.6f);
			
			LevelMapMove.current.MoveCamera(new Vector2(GhostChests[0].transform.position.x, GhostChests[0].transform.position.y));
			if(myAvatar!=null)
			{
				myAvatar.MoveAvatar(new Vector2(GhostChests[0].transform.position.x, GhostChests[0].transform.position.y + 1.5f));
				SoundManager.current.PlayWheelRotateSound();
			}
			while (LevelMapMove.current.IsCinematic) 
			{
				yield return null;
			}
			yield return new WaitForSeconds(0.5f);
			
			SoundManager.current.PlayItemRevealSound(2);
			yield return new WaitForSeconds(0.6f);
			ChestOpenEffect.transform.position = GhostChests[0].transform.position;
			ChestOpenEffect.SetActive(true);
			yield return new WaitForSeconds(0.2f);
			GhostChests[0].SetActive(false);
			GhostChests[1].SetActive(true);
			yield return new WaitForSeconds(1f);
			GateGems[0].SetActive(false);
			LevelMapMove.current.MoveCamera(new Vector2(GateGems[0].transform.position.x, GateGems[0].transform.position.y));
			if(myAvatar!=null)
			{
				myAvatar.MoveAvatar(new Vector2(GateGems[0].transform.position.x, GateGems[0].transform.position.y + 1.2f));
				SoundManager.current.PlayWheelRotateSound();
			}
			while (LevelMapMove.current.IsCinematic) 
			{
				yield return null;
			}
			yield return new WaitForSeconds(1f);
			SoundManager.current.PlayItemRevealSound(3);
			yield return new WaitForSeconds(0.6f);
			GemAppeareffect.transform.position = GateGems[0].transform.position;
			GemAppeareffect.SetActive(true);
			GateGems[0].SetActive(true);
			yield return new WaitForSeconds(0.6f);
		}
		
		// Same steps as level 210, using the spider chest and gate gem 1, with a 2 s pause after
		// the chest opens.
		if(levelNumber==230)
		{
			yield return new WaitForSeconds(0.6f);
			
			LevelMapMove.current.MoveCamera(new Vector2(SpiderChests[0].transform.position.x, SpiderChests[0].transform.position.y));
			if(myAvatar!=null)
			{
				myAvatar.MoveAvatar(new Vector2(SpiderChests[0].transform.position.x, SpiderChests[0].transform.position.y + 1.5f));
				SoundManager.current.PlayWheelRotateSound();
			}
			while (LevelMapMove.current.IsCinematic) 
			{
				yield return null;
			}
			yield return new WaitForSeconds(0.5f);
			
			SoundManager.current.PlayItemRevealSound(2);
			yield return new WaitForSeconds(0.6f);
			ChestOpenEffect.transform.position = SpiderChests[0].transform.position;
			ChestOpenEffect.SetActive(true);
			yield return new WaitForSeconds(0.2f);
			SpiderChests[0].SetActive(false);
			SpiderChests[1].SetActive(true);
			yield return new WaitForSeconds(2f);
			GateGems[1].SetActive(false);
			LevelMapMove.current.MoveCamera(new Vector2(GateGems[1].transform.position.x, GateGems[1].transform.position.y));
			if(myAvatar!=null)
			{
				myAvatar.MoveAvatar(new Vector2(GateGems[1].transform.position.x, GateGems[1].transform.position.y + 1.2f));
				SoundManager.current.PlayWheelRotateSound();
			}
			while (LevelMapMove.current.IsCinematic) 
			{
				yield return null;
			}
			yield return new WaitForSeconds(1f);
			SoundManager.current.PlayItemRevealSound(3);
			yield return new WaitForSeconds(0.6f);
			GemAppeareffect.transform.position = GateGems[1].transform.position;
			GemAppeareffect.SetActive(true);
			GateGems[1].SetActive(true);
			yield return new WaitForSeconds(0.6f);
		}
		
		// Like level 210 with the bat chest and gate gem 2. Map dragging is then locked while the
		// avatar walks to level 175's marker, the gate door opens and the gate dialogue plays.
		// Dragging comes back after the dialogue.
		if(levelNumber==250)
		{
			yield return new WaitForSeconds(0.6f);
			
			LevelMapMove.current.MoveCamera(new Vector2(BatChests[0].transform.position.x, BatChests[0].transform.position.y));
			if(myAvatar!=null)
			{
				myAvatar.MoveAvatar(new Vector2(BatChests[0].transform.position.x, BatChests[0].transform.position.y + 1.5f));
				SoundManager.current.PlayWheelRotateSound();
			}
			while (LevelMapMove.current.IsCinematic) 
			{
				yield return null;
			}
			yield return new WaitForSeconds(0.5f);
			
			SoundManager.current.PlayItemRevealSound(2);
			yield return new WaitForSeconds(0.6f);
			ChestOpenEffect.transform.position = BatChests[0].transform.position;
			ChestOpenEffect.SetActive(true);
			yield return new WaitForSeconds(0.2f);
			BatChests[0].SetActive(false);
			BatChests[1].SetActive(true);
			yield return new WaitForSeconds(1f);
			GateGems[2].SetActive(false);
			LevelMapMove.current.MoveCamera(new Vector2(GateGems[2].transform.position.x, GateGems[2].transform.position.y));
			if(myAvatar!=null)
			{
				myAvatar.MoveAvatar(new Vector2(GateGems[2].transform.position.x, GateGems[2].transform.position.y + 1.2f));
				SoundManager.current.PlayWheelRotateSound();
			}
			while (LevelMapMove.current.IsCinematic) 
			{
				yield return null;
			}
			yield return new WaitForSeconds(0.6f);
			SoundManager.current.PlayItemRevealSound(3);
			yield return new WaitForSeconds(0.6f);
			GemAppeareffect.transform.position = GateGems[2].transform.position;
			GemAppeareffect.SetActive(true);
			GateGems[2].SetActive(true);
			GetComponent<LevelMapMove>().enabled = false;
			yield return new WaitForSeconds(0.6f);
			if(myAvatar!=null)
			{
				myAvatar.MoveAvatar(new Vector2(levels[175].transform.position.x, levels[175].transform.position.y));
				SoundManager.current.PlayWheelRotateSound();
			}
			yield return new WaitForSeconds(0.6f);
			SoundManager.current.PlayItemRevealSound(2);
			yield return new WaitForSeconds(0.6f);
			ChestOpenEffect.transform.position = GateDoor.transform.position;
			ChestOpenEffect.SetActive(true);
			GateDoor.SetActive(false);
			// Cleared so the gate dialogue queued just below can claim DemoMode.
			DemoMode = false;
			yield return new WaitForSeconds(0.6f);
			StartCoroutine(PlayStoryIntro("ExplorerGateOpen"));
			yield return new WaitForSeconds(1f);
			while (DialogueObj)
			{
				yield return null;
			}
			GetComponent<LevelMapMove>().enabled = true;
			yield return new WaitForSeconds(0.5f);
		}
		
		if(levelNumber==300)
		{
			yield return new WaitForSeconds(0.2f);
			LevelMapMove.current.MoveCamera(new Vector2(Lever[0].transform.position.x, Lever[0].transform.position.y));
			if(myAvatar!=null)
			{
				myAvatar.MoveAvatar(new Vector2(Lever[0].transform.position.x, Lever[0].transform.position.y + 1.5f));
				SoundManager.current.PlayWheelRotateSound();
			}
			while (LevelMapMove.current.IsCinematic) 
			{
				yield return null;
			}
			yield return new WaitForSeconds(0.3f);
			SoundManager.current.PlayItemRevealSound(1);
			yield return new WaitForSeconds(0.5f);
			ChestOpenEffect.transform.position = Lever[0].transform.position;
			ChestOpenEffect.SetActive(true);
			yield return new WaitForSeconds(0.6f);
			SoundManager.current.PlayPuzzleTurnSound();
			// Steps through every Lever entry, 0.1 s apart, ending on the last one; on later
			// visits Start sets index 3 directly.
			for(int i=0; i<Lever.Length-1; i++)
			{
				Lever[i].SetActive(false);
				Lever[i+1].SetActive(true);
				yield return new WaitForSeconds(0.1f);
			}
			yield return new WaitForSeconds(0.4f);
			LevelMapMove.current.MoveCamera(new Vector2(LavaGate.transform.position.x, LavaGate.transform.position.y));
			if(myAvatar!=null)
			{
				myAvatar.MoveAvatar(new Vector2(LavaGate.transform.position.x, LavaGate.transform.position.y + 1.5f));
				SoundManager.current.PlayWheelRotateSound();
			}
			while (LevelMapMove.current.IsCinematic) 
			{
				yield return null;
			}
			yield return new WaitForSeconds(0.6f);
			SoundManager.current.PlayItemRevealSound(2);
			yield return new WaitForSeconds(0.5f);
			ChestOpenEffect.transform.position = LavaGate.transform.position;
			ChestOpenEffect.SetActive(true);
			yield return new WaitForSeconds(0.4f);
			LavaGate.SetActive(false);
			LavaWaterfall.SetActive(true);
			yield return new WaitForSeconds(0.4f);
		}
		
		// Runs only when a marker exists for the next level, since every step here addresses
		// levelNumber+1.
		if(levels[levelNumber+1] != null)
		{
			LevelMapMove.current.MoveCamera(new Vector2(levels[levelNumber+1].transform.position.x, levels[levelNumber+1].transform.position.y));
			if(myAvatar!=null)
			{
				myAvatar.MoveAvatar(GetLevelAvatarPosition(levelNumber+1, false));
				SoundManager.current.PlayWheelRotateSound();
			}
			while (LevelMapMove.current.IsCinematic) 
			{
				yield return null;
			}
			yield return new WaitForSeconds(0.25f);
			if(levelNumber==48)
			{
				if(MapPirates[1])
				{
					DemoMode = false;
					StartCoroutine(PlayStoryIntro("RogerGem"));
					yield return new WaitForSeconds(1f);
					while (DialogueObj)
					{
						yield return null;
					}
					CreateAvatars();
					while (!myAvatar) 
					{
						yield return null;
					}
					// CreateAvatars put the new avatar where the old one stood; snapping it to
					// level 49's spot keeps it beside that marker.
					myAvatar.transform.position = GetLevelAvatarPosition(levelNumber+1, false);
					yield return new WaitForSeconds(0.1f);
					DemoMode = true;
				}
				SoundManager.current.PlayItemRevealSound(2);
				yield return new WaitForSeconds(0.6f);
				LevelUnlockEffect.transform.position = StatueGem.transform.position;
				LevelUnlockEffect.SetActive(true);
				yield return new WaitForSeconds(0.2f);
				StatueGem.SetActive(true);
				yield return new WaitForSeconds(0.5f);
				// The camera visits level 51's marker (48+3) for the bridge, then returns to level
				// 49.
				LevelMapMove.current.MoveCamera(new Vector2(levels[levelNumber+3].transform.position.x, levels[levelNumber+3].transform.position.y));
				while (LevelMapMove.current.IsCinematic) 
				{
					yield return null;
				}
				SoundManager.current.PlayItemRevealSound(3);
				yield return new WaitForSeconds(0.6f);
				BridgeCloseEffect.SetActive(true);
				yield return new WaitForSeconds(0.25f);
				BridgeOpen.SetActive(false);
				BridgeClosed.SetActive(true);
				yield return new WaitForSeconds(1f);
				LevelMapMove.current.MoveCamera(new Vector2(levels[levelNumber+1].transform.position.x, levels[levelNumber+1].transform.position.y));
				while (LevelMapMove.current.IsCinematic) 
				{
					yield return null;
				}
			}
			if(levelNumber==90)
			{
				SoundManager.current.PlayItemRevealSound(3);
				yield return new WaitForSeconds(0.6f);
				ChestOpenEffect.transform.position = GateDoor.transform.position;
				ChestOpenEffect.SetActive(true);
				yield return new WaitForSeconds(0.5f);
				GateDustEffects[0].SetActive(true);
				GateDustEffects[1].SetActive(true);
				yield return new WaitForSeconds(0.5f);
				SoundManager.current.PlayItemRevealSound(4);
				// The gate slides down one world unit per second until its local y is 20 or lower;
				// starting from 21 this takes about a second and matches what Start sets from
				// level 91 on.
				while (GateDoor.transform.localPosition.y>20f) 
				{
					GateDoor.transform.localPosition -= new Vector3(0f, Time.deltaTime, 0f);
					yield return null;
				}
			}
			
			// No next level is revealed beyond LevelFactory.TotalLevels.
			if(levelNumber < LevelFactory.TotalLevels)
			{
				SoundManager.current.PlayItemRevealSound(0);
				yield return new WaitForSeconds(0.6f);
				LevelUnlockEffect.transform.position = levels[levelNumber+1].transform.position;
				LastLevelEffect.transform.position = levels[levelNumber+1].transform.position;
				LevelUnlockEffect.SetActive(true);
				levels[levelNumber+1].ShowStars(0);
				levels[levelNumber+1].gameObject.SetActive(true);
				LastLevelEffect.SetActive(true);
			}
		}
		
		// Level 150 ends chapter 1: the menu is loaded with the chapter 2 unlock flag set, and the
		// lines below still run before the scene changes.
		if(levelNumber==150)
		{
			yield return new WaitForSeconds(0.5f);
			MainMenu.showChapter2UnlockEffect = true;
			UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("MenuLevel");
		}
		
		UICanvas.SetActive(true);
		DemoMode = false;
		yield return null;
	}
	
	/// <summary>
	/// Calls SocialManager.ChallengeFriend after a 0.2 s delay, then lets taps through again after
	/// another second, since this path stays in the scene.
	/// </summary>
	IEnumerator ChallengeFriend(string friendId, string friendName)
	{
		SoundManager.current.PlayClickSound();
		yield return new WaitForSeconds(0.2f);
		
		SocialManager.current.ChallengeFriend(friendId, friendName);
		yield return new WaitForSeconds(1f);
		AllowClick = true;
		yield return null;
	}
}
