using UnityEngine;
using System.Collections;

/// <summary>
/// Prompt window behind the Resources prefabs "RateUs" (buttons "Rate" and "Later") and
/// "FacebookReward" (buttons "Connect" and "Later"). It drops in under the camera; "Later" or Escape
/// lifts it and destroys it.
/// </summary>
public class RateUs : MonoBehaviour
{
	/// <summary>
	/// True while either prompt is open; LevelEndWindow waits on it.
	/// </summary>
	public static bool IsRateActive = false;

	private DroppingWindow window;
	private bool allowClick = true;

	/// <summary>
	/// Set once the player chose to rate; the prompt is then never shown again.
	/// </summary>
	public static bool IsRated()
	{
		return PlayerPrefs.GetInt("RateUs", 0) == 1;
	}

	void Awake()
	{
		window = GetComponent<DroppingWindow>();
		transform.parent = Camera.main.transform;
	}

	void OnEnable()
	{
		IsRateActive = true;
	}

	void OnDisable()
	{
		IsRateActive = false;
	}

	void Start()
	{
		window.DropBoard();
	}

	void Update()
	{
		if (!allowClick || !window.isLanded)
			return;

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			allowClick = false;
			StartCoroutine(Close());
		}

		bool clicked = false;
		Vector3 clickPosition = Vector3.zero;
		if (Input.GetMouseButtonDown(0))
		{
			clickPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			clicked = true;
		}
		if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began)
		{
			clickPosition = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
			clicked = true;
		}
		if (!clicked)
			return;

		Collider2D hit = Physics2D.OverlapPoint(new Vector2(clickPosition.x, clickPosition.y));
		if (hit == null)
			return;
		string button = hit.gameObject.name;
		if (button != "Rate" && button != "Connect" && button != "Later")
			return;

		allowClick = false;
		hit.gameObject.GetComponent<Button>().ShowClickEffect();
		if (button == "Rate")
		{
			Rate();
		}
		if (button == "Connect")
		{
			SocialManager.current.Login(delegate(bool connected) { });
		}
		StartCoroutine(Close());
	}

	private void Rate()
	{
		string url = URLManager.GetRateURL();
		if (url != string.Empty)
		{
			Application.OpenURL(url);
		}
		SocialManager.current.LogEvent(SocialManager.AppEventName.RateGame, 1f, string.Empty);
		PlayerPrefs.SetInt("RateUs", 1);
		PlayerPrefs.Save();
	}

	private IEnumerator Close()
	{
		SoundManager.current.PlayClickSound();
		window.MoveUp();
		while (window.isMovingUp)
		{
			yield return null;
		}
		Destroy(gameObject);
	}
}
