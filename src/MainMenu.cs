using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using Elreno.Adrotator;

/// <summary>
/// Controller of the first scene, "MenuLevel": starts the social/server side, opens the map, the
/// level picker and the settings, shows the update prompt and the chapter 2 unlock.
/// </summary>
public class MainMenu : MonoBehaviour
{
	public static MainMenu current;
	// Set by the map after level 150, just before it loads this scene.
	public static bool showChapter2UnlockEffect;
	// The update prompt is offered once per run.
	private static bool updatePromptShown;

	public GameObject SettingsPanelPrefab;
	public GameObject UpdatePrefab;
	public GameObject ConnectButton;
	public TextMesh PlayerName;
	public TextMesh StarsText;
	public GameObject Chapter2UnlockEffect;

	// False while a panel is open or a scene change has started; SettingsPanel sets it back.
	public bool IsFocused = true;

	private AudioSource music;
	private GameObject updatePrompt;

	void Awake()
	{
		music = GetComponent<AudioSource>();
		current = this;
	}

	void Start()
	{
		SocialManager.current.Init();

		OnVolumeChange();
		music.Play();

		ScoreManager scores = ScoreManager.instance();
		StarsText.text = scores.GetTotalCollectedStars() + "/" + scores.GetTotalPossibleStars();
		Arrange(false);

		if(showChapter2UnlockEffect)
		{
			showChapter2UnlockEffect = false;
			StartCoroutine(UnlockChapter2());
		}
		else
		{
			StartCoroutine(CheckUpdate());
		}
	}

	void OnDestroy()
	{
		// The overlay shown while leaving the menu goes away with it.
		Loading.Hide();
	}

	void Update()
	{
		// Auto-login, logout and the profile name arrive later; the layout follows them.
		bool loggedIn = SocialManager.current.IsLoggedIn();
		if(ConnectButton.activeSelf == loggedIn || PlayerName.text != (loggedIn ? SocialManager.current.MyName : string.Empty)) {
			Arrange(false);
		}

		// The update prompt takes the input (and Escape) while it is open.
		if(!IsFocused || updatePrompt) {
			return;
		}

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			IsFocused = false;
			Application.Quit();
			return;
		}

		bool isClick = false;
		Vector3 clickPosition = Vector3.zero;
		if(Input.GetMouseButtonDown(0))
		{
			clickPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			isClick = true;
		}
		if(Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began)
		{
			clickPosition = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
			isClick = true;
		}
		if(!isClick) {
			return;
		}

		Collider2D hit = Physics2D.OverlapPoint(new Vector2(clickPosition.x, clickPosition.y));
		if(hit == null) {
			return;
		}
		string hitName = hit.gameObject.name;
		if(hitName == "Play" || hitName == "Settings" || hitName == "Levels" || hitName == "Connect")
		{
			IsFocused = false;
			StartCoroutine(OnButton(hit.gameObject));
		}
	}

	private IEnumerator OnButton(GameObject button)
	{
		SoundManager.current.PlayClickSound();
		yield return StartCoroutine(Pulse(button));

		switch(button.name)
		{
		case "Play":
			// Chapter 2 once a level past 150 is unlocked, as the level windows choose.
			if(ScoreManager.instance().GetLastUnlockedLevel() <= 150) {
				StartCoroutine(OpenScene(LevelFactory.Chapter1Name));
			} else {
				StartCoroutine(OpenScene(LevelFactory.Chapter2Name));
			}
			break;
		case "Levels":
			StartCoroutine(OpenScene("LevelSelection"));
			break;
		case "Settings":
			Instantiate(SettingsPanelPrefab);
			break;
		case "Connect":
			SocialManager.current.Login((bool isConnected) =>
			{
				if(current != null) {
					current.Arrange(true);
				}
			});
			IsFocused = true;
			break;
		}
	}

	/// <summary>
	/// Shows the connect button while logged out, the player's name while logged in.
	/// </summary>
	public void Arrange(bool animate)
	{
		bool loggedIn = SocialManager.current.IsLoggedIn();
		ConnectButton.SetActive(!loggedIn);
		PlayerName.text = loggedIn ? SocialManager.current.MyName : string.Empty;
		if(animate) {
			StartCoroutine(Pulse(PlayerName.gameObject));
		}
	}

	public void OnVolumeChange()
	{
		music.volume = SoundManager.current.MusicVolume / 100f;
	}

	private IEnumerator UnlockChapter2()
	{
		IsFocused = false;
		yield return new WaitForSeconds(0.5f);
		Chapter2UnlockEffect.SetActive(true);
		SoundManager.current.PlayItemRevealSound(0);
		yield return new WaitForSeconds(3f);
		StartCoroutine(OpenScene(LevelFactory.Chapter2Name));
	}

	private IEnumerator CheckUpdate()
	{
		// The "newupdate" flag is known once the ad configuration has loaded.
		while(MyAdRotator.current != null && !MyAdRotator.current.IsReady) {
			yield return null;
		}
		if(MyAdRotator.current != null && MyAdRotator.current.IsUpdateAvailable && !updatePromptShown)
		{
			updatePromptShown = true;
			updatePrompt = Instantiate(UpdatePrefab);
		}
	}

	/// <summary>
	/// Fades out and loads the scene, through the LevelLoader scene on low-memory and WP8 devices.
	/// </summary>
	private IEnumerator OpenScene(string scene)
	{
		IsFocused = false;
		MenuTransition.current.FadeOut();
		Loading.Show();
		yield return new WaitForSeconds(0.35f);

		if(JMUtil.IsLowMemoryDevice() || Application.platform == RuntimePlatform.WP8Player)
		{
			LevelLoader.Destination = scene;
			SceneManager.LoadScene("LevelLoader");
		}
		else
		{
			SceneManager.LoadSceneAsync(scene);
		}
	}

	// Grows 8 frames and shrinks 8 frames, like the buttons of the other screens.
	private IEnumerator Pulse(GameObject target)
	{
		for(int i = 0; i < 16; i++)
		{
			float step = i < 8 ? 0.015f : -0.015f;
			target.transform.localScale = new Vector3(target.transform.localScale.x + step, target.transform.localScale.y + step, 1f);
			yield return null;
		}
	}
}
