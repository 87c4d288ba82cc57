/*
 * Shows and edits sound and music settings and the Facebook login state, and closes itself. Start
 * sizes each volume bar from SoundManager. Update then eases the bars toward the current volumes
 * and hit-tests each click or touch against collider names to pick a handler. Any closing action
 * clears IsFocused so that later input is ignored, then ends in OnAccept. OnAccept waits for the
 * accept button's resize effect, saves the sound settings, gives input back to the main menu and
 * destroys the panel.
 */
using System.Collections;
using UnityEngine;

public class SettingsPanel : MonoBehaviour
{
	// Current and max for all sounds in game
	public GameObject SoundVolumeBar;
	public GameObject SoundMute;
	
	// Current and max for music in game
	public GameObject MusicVolumeBar;
	public GameObject MusicMute;
	
	/// <summary>
	/// Start turns on exactly one of these two buttons, based on whether SocialManager reports a
	/// login.
	/// </summary>
	public GameObject FacebookConnectButton;
	public GameObject FacebookLogoutButton;
	
	public GameObject AcceptButton;
	
	// Check if a resize effect is running on a button
	private bool IsResizeEffectRunning;
	
	private AudioSource clickSound;
	/// <summary>
	/// Cleared when a closing action begins. Nothing here sets it back, because OnAccept destroys
	/// the panel.
	/// </summary>
	private bool IsFocused = true;
	
	private void Awake()
	{
		clickSound = GetComponent<AudioSource>();
	}
	
	// Use this for initialization
	void Start()
	{
		// Volume divided by 100 gives the bar's x scale, so a volume of 60 gives 0.6.
		SoundVolumeBar.transform.localScale = new Vector3(SoundManager.current.SoundVolume / 100f, 1, 1);
		MusicVolumeBar.transform.localScale = new Vector3(SoundManager.current.MusicVolume / 100f, 1, 1);
		
		// Display sound volume
		SoundMute.SetActive(SoundManager.current.SoundVolume == 0);
		MusicMute.SetActive(SoundManager.current.MusicVolume == 0);
		
		// Check if user logged in already
		if(SocialManager.current.IsLoggedIn()) {
			FacebookConnectButton.SetActive(false);
			FacebookLogoutButton.SetActive(true);
		} else {
			FacebookConnectButton.SetActive(true);
			FacebookLogoutButton.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		if(!IsFocused) {
			return;
		}
		
		// Check for the escape key on android and windows phone devices
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WP8Player)
		{
			// On these platforms, the Escape key acts like the Close button.
			if(IsFocused && Input.GetKeyDown(KeyCode.Escape))
			{
				IsFocused = false;
				clickSound.Play();
				StartCoroutine(OnAccept());
				return;
			}
		}
		
		// Lerp with a factor of 7*deltaTime moves each bar part of the way toward its target every
		// frame. At 60 fps the factor is about 0.117, so a bar at 0.4 heading for 0.6 reaches
		// about 0.423 after one frame.
		SoundVolumeBar.transform.localScale = new Vector3(Mathf.Lerp(SoundVolumeBar.transform.localScale.x, SoundManager.current.SoundVolume / 100f, 7 * Time.deltaTime), 1, 1);
		MusicVolumeBar.transform.localScale = new Vector3(Mathf.Lerp(MusicVolumeBar.transform.localScale.x, SoundManager.current.MusicVolume / 100f, 7 * Time.deltaTime), 1, 1);

		bool isClick = false;
		Vector3 clickPosition = new Vector3(0f,0f,0f);
		if (Input.GetMouseButtonDown(0))
		{
			clickPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			isClick = true;
		}
		
		// The touch check runs after the mouse check, so if both happen in one frame, the touch
		// position is used.
		if (Input.touchCount == 1)
		{
			if (Input.GetTouch(0).phase == TouchPhase.Began) {
                isClick = true;
                clickPosition = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
            }
		}
		
		if(isClick) {
			Collider2D hit = Physics2D.OverlapPoint(new Vector2(clickPosition.x,clickPosition.y));
			if(hit != null) {
				// Each handler is chosen by the GameObject name of the collider under the click
				// point.
				if(hit.gameObject.name == "Close") {
					IsFocused = false;
					clickSound.Play();
					StartCoroutine(OnAccept());
				}
				
				if(hit.gameObject.name == "FacebookConnect") {
					IsFocused = false;
					StartCoroutine(OnFacebookConnect());
				}
				
				if(hit.gameObject.name == "FacebookLogout") {
					IsFocused = false;
					StartCoroutine(OnFacebookLogout());
				}
				
				if(hit.gameObject.name == "SoundAdd") {
					AddSoundVolume();
				}
				
				if(hit.gameObject.name == "SoundReduce") {
					ReduceSoundVolume();
				}
				
				if(hit.gameObject.name == "SoundButton") {
					MuteSound();
				}
				
				if(hit.gameObject.name == "MusicAdd") {
					AddMusicVolume();
				}
				
				if(hit.gameObject.name == "MusicReduce") {
					ReduceMusicVolume();
				}
				
				if(hit.gameObject.name == "MusicButton") {
					MuteMusic();
				}
			}
		}
	}
	
	private void MuteSound()
	{
		// A volume above 10 drops to 0, and any other volume jumps to 100. For example, both 0 and
		// 10 become 100.
		if(SoundManager.current.SoundVolume > 10)
		{
			SoundManager.current.SetSoundVolume(0);
		}else{
			SoundManager.current.SetSoundVolume(100);
		}
		
		SoundMute.SetActive(SoundManager.current.SoundVolume == 0);
		// The click sound's volume follows the new sound volume, so muting sound also silences the
		// click. The music handlers leave it unchanged.
		clickSound.volume = (SoundManager.current.SoundVolume / 100f);
		clickSound.Play();
	}
	
	private void AddSoundVolume()
	{
		// Each press changes the volume by a step of 20.
		SoundManager.current.SetSoundVolume(SoundManager.current.SoundVolume + 20);
		
		SoundMute.SetActive(SoundManager.current.SoundVolume == 0);
		clickSound.volume = (SoundManager.current.SoundVolume / 100f);
		clickSound.Play();
	}
	
	private void ReduceSoundVolume()
	{
		SoundManager.current.SetSoundVolume(SoundManager.current.SoundVolume - 20);

		SoundMute.SetActive(SoundManager.current.SoundVolume == 0);
		clickSound.volume = (SoundManager.current.SoundVolume / 100f);
		clickSound.Play();
	}
	
	private void MuteMusic()
	{
		if(SoundManager.current.MusicVolume > 10)
		{
			SoundManager.current.SetMusicVolume(0);
		}else{
			SoundManager.current.SetMusicVolume(100);
		}
		
		MusicMute.SetActive(SoundManager.current.MusicVolume == 0);
		clickSound.Play();
	}
	
	private void AddMusicVolume()
	{
		SoundManager.current.SetMusicVolume(SoundManager.current.MusicVolume + 20);
		
		MusicMute.SetActive(SoundManager.current.MusicVolume == 0);
		clickSound.Play();
	}
	
	private void ReduceMusicVolume()
	{
		SoundManager.current.SetMusicVolume(SoundManager.current.MusicVolume - 20);
		MusicMute.SetActive(SoundManager.current.MusicVolume == 0);
		clickSound.Play();
	}

	private IEnumerator OnFacebookConnect()
	{
		clickSound.Play();
		
		// The flag is set before the effect starts, so the wait loop below sees true on its first
		// check.
		IsResizeEffectRunning = true;
		StartCoroutine(AddResizeEffect(FacebookConnectButton));
		while(IsResizeEffectRunning) {
			yield return null;
		}
		
		// The callback rearranges the main menu, if it still exists, once login reports back.
		// OnAccept starts straight after the call, without waiting for that callback.
		SocialManager.current.Login((bool isConnected) =>
		{
			if (MainMenu.current != null && MainMenu.current.gameObject)
			{
				MainMenu.current.Arrange(true);
			}
		});
		
		StartCoroutine(OnAccept());
		yield return null;
	}
	
	private IEnumerator OnFacebookLogout()
	{
		clickSound.Play();
		// Logout runs before the button effect, while login runs only after its effect has
		// finished.
		SocialManager.current.Logout();
		
		IsResizeEffectRunning = true;
		StartCoroutine(AddResizeEffect(FacebookLogoutButton));
		while(IsResizeEffectRunning) {
			yield return null;
		}
		
		StartCoroutine(OnAccept());
		yield return null;
	}
	
	private IEnumerator AddResizeEffect(GameObject buttonObject)
	{
		// The button grows by 0.015 on each of 8 frames and then shrinks by the same amount on 8
		// more. This brings it back to its start scale, for example 1 to 1.12 to 1.
		for(int i=0;i<8;i++) {
			buttonObject.transform.localScale = new Vector3(buttonObject.transform.localScale.x + 0.015f, buttonObject.transform.localScale.y + 0.015f, 1f);
			yield return null;
		}
		
		for(int i=0;i<8;i++) {
			buttonObject.transform.localScale = new Vector3(buttonObject.transform.localScale.x - 0.015f, buttonObject.transform.localScale.y - 0.015f, 1f);
			yield return null;
		}
		
		IsResizeEffectRunning = false;
		yield return null;
	}

	private IEnumerator OnAccept()
	{
		IsResizeEffectRunning = true;
		StartCoroutine(AddResizeEffect(AcceptButton));
		while(IsResizeEffectRunning) {
			yield return null;
		}
		
		// The sound settings are saved and the main menu gets input back before the panel destroys
		// itself.
		SoundManager.current.Save();
		MainMenu.current.IsFocused = true;
		Destroy(gameObject);
		yield return null;
	}
}
