/*
 * Keeps a single loading overlay across scenes, hidden until the static Show and Hide switch its
 * object on and off.
 */
using UnityEngine;

public class Loading : MonoBehaviour {

	private static bool IsInit;
	void Awake()
	{
		if (!IsInit) {
			IsInit = true;
			DontDestroyOnLoad (this);
			instance = this;
			gameObject.SetActive(false);
		} else {
			// A later load of the scene brings another copy; the first one is kept.
			Destroy(gameObject);
		}
	}

	void ShowLoading()
	{
		gameObject.SetActive(true);
	}

	void HideLoading()
	{
		gameObject.SetActive(false);
	}

	private static Loading instance = null;
	
	public static void Show()
	{
		if (getInstance()!= null)
		{
			getInstance().ShowLoading();
		}
	}
	
	public static void Hide()
	{
		if (getInstance()!= null)
		{
			getInstance().HideLoading();
		}
	}
	
	/// <summary>
	/// Looks for an object named "Loading" when no copy has run Awake yet; a null result makes Show
	/// and Hide do nothing.
	/// </summary>
	public static Loading getInstance() {
		if (instance == null)
		{
			GameObject loadingObject = GameObject.Find("Loading");
			if (loadingObject) {
				instance = loadingObject.GetComponent (typeof (Loading)) as Loading;
			}
		}
		return instance;
	}

}
