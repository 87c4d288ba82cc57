/*
 * Drives a level-picker screen that shows levels twenty per page on a board. Awake builds a fixed
 * pool of twenty level items under MapRef, and SetPage reuses them, filling numbers and stars for
 * the current page and hiding the rest. Taps on the Next, Prev and Back colliders start coroutines
 * that slide the map off screen, change the page, slide it back in and shake the board, while
 * IsFocused blocks input until SlideIn reopens it. SelectLevel stores the chosen number in
 * LevelFactory.CurrentLevel and loads the game scene; Back and Escape return to the menu scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// all scenes
using UnityEngine.SceneManagement;

public class LevelSelection : MonoBehaviour
{

		public GameObject BoardRef;
		public GameObject MapRef;
		public GameObject NextButton;
		public GameObject PrevButton;
		public GameObject BackButton;
		public GameObject LevelPrefab;

		/// <summary>
		/// Taken by position from this object's AudioSources, so at least two must exist, click
		/// first and board sound second.
		/// </summary>
		private AudioSource clickSound;
		private AudioSource DropBoardSound;
		/// <summary>
		/// Cleared when a page turn or exit starts and set again at the start of SlideIn, so taps
		/// are accepted while the new page is still sliding in.
		/// </summary>
		private bool IsFocused = true;
		private List<LevelItem> levels = new List<LevelItem> ();
		/// <summary>
		/// One-based; page n shows levels (n - 1) * 20 + 1 to n * 20.
		/// </summary>
		private int page = 1;

		private float boardDropSpeed = 30.0f;
		/// <summary>
		/// Units per second for the map; the whole screen object moves at a twentieth of this.
		/// </summary>
		private float slideSpeed = 60.0f;

		// Use this for initialization
		void Awake ()
		{
				clickSound = GetComponents<AudioSource> () [0];
				DropBoardSound = GetComponents<AudioSource> () [1];
				// SoundVolume is on a 0 to 100 scale, so 80 becomes 0.8.
				clickSound.volume = SoundManager.current.SoundVolume / 100f;
				DropBoardSound.volume = SoundManager.current.SoundVolume / 100f;

				// Twenty items make one page; this count must agree with the 20 used in SetPage.
				for (int i = 0; i < 20; i++) {
						GameObject newLevel = Instantiate (LevelPrefab);
						newLevel.transform.parent = MapRef.transform;
						levels.Add (newLevel.GetComponent<LevelItem> ());
						newLevel.SetActive (false);
				}

				SetPage (1);
		}

		void Start ()
		{
				// Starts the board above the view at y 20 so DropBoard can bring it down.
				BoardRef.transform.localPosition = new Vector3 (BoardRef.transform.position.x, 20.0f, BoardRef.transform.position.z);
				StartCoroutine (DropBoard ());
		}
	
		// Update is called once per frame
		void Update ()
		{
				// back
				if (Input.GetKeyDown (KeyCode.Escape) && IsFocused) {
						IsFocused = false;
						clickSound.Play ();
						// Escape loads the menu at once, while Back first lifts the board in
						// ExitToMenu.
						SceneManager.LoadSceneAsync ("MenuLevel");
				}

				// detect click
				bool clicked = false;
				Vector3 clickPosition = new Vector3 (0, 0, 0);
				if (Input.GetMouseButtonDown (0)) {
						clickPosition = Camera.main.ScreenToWorldPoint (Input.mousePosition);
						clicked = true;
				}

				// touch
				if (Input.touchCount == 1) {
						if (Input.GetTouch (0).phase == TouchPhase.Began) {
								clickPosition = Camera.main.ScreenToWorldPoint (Input.GetTouch (0).position);
								clicked = true;
						}
				}

				// if click registered
				if (clicked && IsFocused) {
						// Only objects named Next, Prev or Back react here; level items are not
						// handled in this method.
						Collider2D checkHit = Physics2D.OverlapPoint (new Vector2 (clickPosition.x, clickPosition.y));
			
						if (checkHit != null) {
								if (checkHit.gameObject.name == "Next") {
										IsFocused = false;
										NextPage ();
								} else if (checkHit.gameObject.name == "Prev") {
										IsFocused = false;
										PrevPage ();
								} else if (checkHit.gameObject.name == "Back") {
										IsFocused = false;
										StartCoroutine (ExitToMenu ());
								}
						}
				}

		}

		public void SelectLevel (int level)
		{
				LevelFactory.CurrentLevel = level;
				clickSound.Play ();
				SceneManager.LoadScene ("GameLevel");
		}

		public void SetPage (int newPage)
		{
				int totalLevels = ScoreManager.instance ().GetTotalLevels ();

				page = newPage;
				if (page <= 1) {
						PrevButton.SetActive (false);
				} else {
						PrevButton.SetActive (true);
				}

				// calculate last page
				if (page > Mathf.CeilToInt ((totalLevels - 1) / 20)) {
						NextButton.SetActive (false);
				} else {
						NextButton.SetActive (true);
				}

				for (int i = 0; i < levels.Count; i++) {
						// Resets any scale left over from a pop-in animation.
						levels [i].gameObject.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
						// Page 2, item 0 gives level 21.
						int levelNo = (page - 1) * 20 + (i + 1);

						// set level
						if (levelNo <= totalLevels) {
								levels [i].gameObject.SetActive (true);
								levels [i].SetStars (ScoreManager.instance ().GetLevelStars (levelNo));
								levels [i].SetLevelNumber (levelNo);
						} else {
								levels [i].gameObject.SetActive (false);
						}
				}
		}

		public void NextPage ()
		{
				DropBoardSound.Play ();
				// Cancel any running slide or shake so two transitions never move the board at
				// once; the drop at scene start and a button's zoom run on to their end.
				StopCoroutine ("SlideIn");
				StartCoroutine (ButtonClickEffect (NextButton));
				StartCoroutine (ShowNextPage ());
		}

		public void PrevPage ()
		{
				DropBoardSound.Play ();
				StopCoroutine ("SlideIn");
				StartCoroutine (ButtonClickEffect (PrevButton));
				StartCoroutine (ShowPrevPage ());
		}

		private IEnumerator ShowNextPage ()
		{
				while (MapRef.transform.localPosition.x > -10.0f) {
						// Slides the map left until it is 10 units off, moves this whole object at
						// a twentieth of the speed, and tilts the board toward -2 degrees.
						transform.localPosition = new Vector3 (transform.localPosition.x - slideSpeed * Time.deltaTime / 20f, transform.localPosition.y, transform.localPosition.z);
						MapRef.transform.localPosition = new Vector3 (MapRef.transform.localPosition.x - slideSpeed * Time.deltaTime, MapRef.transform.localPosition.y, MapRef.transform.localPosition.z);
						BoardRef.transform.localRotation = Quaternion.Lerp (BoardRef.transform.localRotation, Quaternion.Euler (new Vector3 (0, 0, -2.0f)), Time.deltaTime * 10);
						yield return null;
				}
				// Jumps the map to +10 so the next page enters from the right.
				MapRef.transform.localPosition = new Vector3 (10.0f, MapRef.transform.localPosition.y, MapRef.transform.localPosition.z);
				page++;
				// Started by name so the string-based StopCoroutine calls in NextPage and PrevPage
				// can cancel it.
				StartCoroutine ("SlideIn", true);
				yield return null;
		}

		private IEnumerator ShowPrevPage ()
		{
				while (MapRef.transform.localPosition.x < 10.0f) {
						transform.localPosition = new Vector3 (transform.localPosition.x + slideSpeed * Time.deltaTime / 20f, transform.localPosition.y, transform.localPosition.z);
						MapRef.transform.localPosition = new Vector3 (MapRef.transform.localPosition.x + slideSpeed * Time.deltaTime, MapRef.transform.localPosition.y, MapRef.transform.localPosition.z);
						BoardRef.transform.localRotation = Quaternion.Lerp (BoardRef.transform.localRotation, Quaternion.Euler (new Vector3 (0, 0, 2.0f)), Time.deltaTime * 10);
						yield return null;
				}
				MapRef.transform.localPosition = new Vector3 (-10.0f, MapRef.transform.localPosition.y, MapRef.transform.localPosition.z);
				page--;
				StartCoroutine ("SlideIn", false);
				yield return null;
		}

		private IEnumerator SlideIn (bool leftSide)
		{
				// Fills the pool for the new page while the map is still off screen, then reopens
				// input.
				SetPage (page);
				IsFocused = true;
		
				float newXPosition = 0;
				// slide in
				if (leftSide) {
						// With leftSide true the map enters from +10 and moves left; the clamp
						// stops it exactly at 0.
						while (MapRef.transform.localPosition.x > 0) {
								newXPosition = MapRef.transform.localPosition.x - slideSpeed * Time.deltaTime;
								if (newXPosition < 0.0f) {
										newXPosition = 0.0f;
								}
								MapRef.transform.localPosition = new Vector3 (newXPosition, MapRef.transform.localPosition.y, MapRef.transform.localPosition.z);
								transform.localPosition = new Vector3 (transform.localPosition.x - slideSpeed * Time.deltaTime / 20f, transform.localPosition.y, transform.localPosition.z);
								yield return null;
						}
				} else {
						while (MapRef.transform.localPosition.x < 0) {
								newXPosition = MapRef.transform.localPosition.x + slideSpeed * Time.deltaTime;
								if (newXPosition > 0.0f) {
										newXPosition = 0.0f;
								}
			
								transform.localPosition = new Vector3 (transform.localPosition.x + slideSpeed * Time.deltaTime / 20f, transform.localPosition.y, transform.localPosition.z);
								MapRef.transform.localPosition = new Vector3 (newXPosition, MapRef.transform.localPosition.y, MapRef.transform.localPosition.z);
								yield return null;
						}
				}

				// shake board till it stops
				if (BoardRef.transform.eulerAngles.z < 5) {
						for (int i = 0; i < 10; i++) {
								BoardRef.transform.localRotation = Quaternion.Lerp (BoardRef.transform.localRotation, Quaternion.Euler (new Vector3 (0, 0, -2.0f)), 3.0f * Time.deltaTime);
								yield return null;
						}
				}
		
				// Two rounds, j = 3 then 2, swing toward +2 and then -2 for 10 frames each, with
				// the lerp rate shrinking so the swings die down.
				for (int j = 3; j > 1; j--) {
						for (int i = 0; i < 10; i++) {
								BoardRef.transform.localRotation = Quaternion.Lerp (BoardRef.transform.localRotation, Quaternion.Euler (new Vector3 (0, 0, 2.0f)), j * 1 * Time.deltaTime);
								yield return null;
						}
						for (int i = 0; i < 10; i++) {
								BoardRef.transform.localRotation = Quaternion.Lerp (BoardRef.transform.localRotation, Quaternion.Euler (new Vector3 (0, 0, -2.0f)), j * 1 * Time.deltaTime);
								yield return null;
						}
				}
		
				for (int i = 0; i < 20; i++) {
						BoardRef.transform.localRotation = Quaternion.Lerp (BoardRef.transform.localRotation, Quaternion.Euler (new Vector3 (0, 0, 0f)), 10.0f * Time.deltaTime);
						yield return null;
				}
				// Lerping alone may stop short of zero, so the rotation is snapped level.
				BoardRef.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, 0f));
		
				for (int i = 0; i < levels.Count; i++) {
						// Items at zero scale pop in one by one, 0.1 s apart, each growing over 30
						// frames.
						if (levels [i].transform.localScale.x == 0) {
								yield return new WaitForSeconds (0.1f);
								for (int j = 0; j < 30; j++) {
										levels [i].gameObject.transform.localScale = new Vector3 ((j / 30.0f), (j / 30.0f), (j / 30.0f));
										yield return null;
								}
								yield return null;
						}
				}
		
				yield return null;
		}

		private IEnumerator ButtonClickEffect (GameObject buttonObject)
		{
				// Eight frames grow the button by 0.015 each and eight shrink it back, a 0.12
				// peak. A negative x scale marks a mirrored button, so its width moves away from
				// zero while growing and back toward it while shrinking.
				float stepSize = 15f / 1000.0f;
				// zoom
				for (int i = 0; i < 8; i++) {
						float newWidth = buttonObject.transform.localScale.x + stepSize;
						if (buttonObject.transform.localScale.x < 0) {
								newWidth = buttonObject.transform.localScale.x - stepSize;
						}
						buttonObject.transform.localScale = new Vector3 (newWidth, buttonObject.transform.localScale.y + stepSize, 1);
						yield return null;
				}
		
				// unzoom
				for (int i = 0; i < 8; i++) {
						float newWidth = buttonObject.transform.localScale.x - stepSize;
						if (buttonObject.transform.localScale.x < 0) {
								newWidth = buttonObject.transform.localScale.x + stepSize;
						}
						buttonObject.transform.localScale = new Vector3 (newWidth, buttonObject.transform.localScale.y - stepSize, 1);
						yield return null;
				}
		
				yield return null;
		}

		private IEnumerator DropBoard ()
		{
				DropBoardSound.Play ();
				// Moves down at 30 units per second and clamps at 3.8 so the board lands exactly
				// there.
				while (BoardRef.transform.localPosition.y > 3.8f) {
						float newYPosition = BoardRef.transform.position.y - boardDropSpeed * Time.deltaTime;
						if (newYPosition < 3.8f) {
								newYPosition = 3.8f;
						}
						BoardRef.transform.localPosition = new Vector3 (BoardRef.transform.position.x, newYPosition, BoardRef.transform.position.z);
			
						yield return null;
				}
		
				yield return null;
		}

		private IEnumerator ExitToMenu ()
		{
				clickSound.Play ();
				StartCoroutine (ButtonClickEffect (BackButton));
				// The click effect runs on during this 0.2 s wait; then the board rises to y 20
				// before the menu scene loads.
				yield return new WaitForSeconds (0.2f);
				DropBoardSound.Play ();
				while (BoardRef.transform.localPosition.y < 20.0f) {
						BoardRef.transform.localPosition = new Vector3 (BoardRef.transform.position.x, BoardRef.transform.position.y + boardDropSpeed * Time.deltaTime, BoardRef.transform.position.z);
						yield return null;
				}
				SceneManager.LoadScene ("MenuLevel");
				yield return null;
		}

}
