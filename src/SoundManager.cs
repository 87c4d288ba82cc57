/*
 * Plays the game's sound effects through one lazily created instance: the first read of current
 * instantiates the "SoundManager" prefab from Resources, runs init and keeps it across scene
 * loads. init takes three AudioSources by component order and applies the volumes saved in
 * PlayerPrefs, defaulting to 100. Most Play methods fire a one-shot clip at the main camera scaled
 * by SoundVolume, while the jewel land, jewel pop and wheel rotate sounds use the owned sources
 * whose volumes SetSoundVolume sets. Save writes both volumes back.
 */
using UnityEngine;


public class SoundManager : MonoBehaviour {

	static SoundManager _current;
	public static SoundManager current
	{
		get
		{
	        if (_current == null)
				 {
					 GameObject soundMgrObj = Instantiate(Resources.Load( "SoundManager") as GameObject);
					 _current = soundMgrObj.GetComponent<SoundManager>();

					 _current.init();
					 DontDestroyOnLoad(soundMgrObj);
				 }
	        return _current;
		}
	}

	/// <summary>
	/// Assigned from the prefab's AudioSource components in order 0, 1 and 2, so that order must
	/// match.
	/// </summary>
	AudioSource TockSound, JewelPopSound, WheelRotateSound;

	public AudioClip IncorrectMoveSound;
	public AudioClip BananaCollectSound;
	public AudioClip BombExplosionSound;
	public AudioClip CreateGoldSound;
	public AudioClip GoldExplodeSound;
	public AudioClip CreateSilverSound;
	public AudioClip SilverExplodeSound;
	public AudioClip ClickSound;
	public AudioClip BoardDropSound;
	public AudioClip BoardLandedSound;
	public AudioClip BoardMoveUpSound;
	public AudioClip BlockDestroySound;
	public AudioClip TimeBonusSound;
	public AudioClip OrbExplosionSound;
	public AudioClip OrbCreationSound;
	public AudioClip[] CreateFireSound;
	public AudioClip FireHitSound;

	public AudioClip PuzzleTurnSound;
	public AudioClip PuzzleRevealSound;
	public AudioClip WhipSound;

	public AudioClip CoinSound;
	public AudioClip BuyItemSuccessSound;
	
	public AudioClip[] ItemRevealSounds;

	public AudioClip StarSound;

	public AudioClip WebCreateSound;
	public AudioClip WebDestroySound;

	public AudioClip WallHealSound;

	public int SoundVolume = 100;
	public int MusicVolume = 100;

	public void init () {
		TockSound = GetComponents<AudioSource>()[0];
		JewelPopSound = GetComponents<AudioSource>()[1];
		WheelRotateSound = GetComponents<AudioSource>()[2];
		SetSoundVolume(PlayerPrefs.GetInt("Sound-Volume", 100));
		SetMusicVolume(PlayerPrefs.GetInt("Music-Volume", 100));
	}

	public void SetSoundVolume(int newSoundVolume)
	{
		// Clamped to 0 to 100. At 100 the tock source plays at 1/6, about 0.167, and the other two
		// at 0.5.
		SoundVolume = Mathf.Clamp(newSoundVolume, 0, 100);
		TockSound.volume = SoundVolume / 600.0f;
		JewelPopSound.volume = SoundVolume / 200.0f;
		WheelRotateSound.volume = SoundVolume / 200.0f;
	}

	public void SetMusicVolume(int newMusicVolume)
	{
		MusicVolume = Mathf.Clamp(newMusicVolume, 0, 100);
		
		// Lets the main menu react to the new music level when it exists.
		if(MainMenu.current != null && MainMenu.current.gameObject)
		{
			MainMenu.current.OnVolumeChange();
		}
	}

	public void PlayClickSound () {
		PlaySound (ClickSound);
	}

	public void PlayIncorrectMoveSound () {
		PlaySound (IncorrectMoveSound);
	}

	public void PlayTimeBonusSound () {
		PlaySound (TimeBonusSound);
	}

	public void PlayCreateSilverSound () {
		PlaySound (CreateSilverSound);
	}

	public void PlaySilverExplosionSound () {
		PlaySound (SilverExplodeSound);
	}

	public void PlayCreateGoldSound () {
		// The extra factor scales the effect volume: at volume 50 this plays at 0.5 × 0.4 = 0.2.
		PlaySound (CreateGoldSound, 0.4f);
	}

	public void PlayGoldExplosionSound () {
		PlaySound (GoldExplodeSound);
	}

	public void PlayBoardDropSound () {
		PlaySound (BoardDropSound);
	}

	public void PlayBoardLandedSound () {
		PlaySound (BoardLandedSound);
	}

	public void PlayBoardMoveUpSound () {
		PlaySound (BoardMoveUpSound);
	}

	public void PlayBrickSound () {
		PlaySound (BlockDestroySound);
	}

	public void PlayJewelLandSound () {
		TockSound.Play ();
	}
	
	public void PlayJewelPopSound () {
		JewelPopSound.Play ();
	}

	public void PlayBombExplosionSound () {
		PlaySound (BombExplosionSound);
	}

	public void PlayOrbCreationSound () {
		PlaySound (OrbCreationSound);
	}

	public void PlayOrbExplosionSound () {
		PlaySound (OrbExplosionSound);
	}

	/// <summary>
	/// index must fall inside CreateFireSound; PlayItemRevealSound has the same requirement for
	/// ItemRevealSounds.
	/// </summary>
	public void PlayCreateFireSound(int index) {
		PlaySound (CreateFireSound [index]);
	}

	public void PlayHitFireSound() {
		PlaySound (FireHitSound);
	}

	public void PlayPuzzleTurnSound() {
		PlaySound (PuzzleTurnSound);
	}

	public void PlayPuzzleRevealSound() {
		PlaySound (PuzzleRevealSound);
	}

	public void PlayBoardMoveSound() {
		PlaySound (WhipSound);
	}

	public void PlayStarSound() {
		PlaySound (StarSound);
	}

	public void PlayItemRevealSound(int index) {
		PlaySound (ItemRevealSounds [index]);
	}

	public void PlayWheelRotateSound() {
		WheelRotateSound.Play ();
	}

	public void PlaySound (AudioClip sound) {
		// Plays at the camera position with volume SoundVolume/100, so 0 is silent.
		AudioSource.PlayClipAtPoint (sound, Camera.main.transform.position, SoundVolume / 100.0f);
	}

	public void PlaySound (AudioClip sound, float volume) {
		AudioSource.PlayClipAtPoint (sound, Camera.main.transform.position, SoundVolume / 100.0f * volume);
	}

	public void PlayMusic (AudioClip sound) {
		// Uses the music setting rather than the effect setting.
		AudioSource.PlayClipAtPoint (sound, Camera.main.transform.position, MusicVolume / 100.0f);
	}

	public void Save()
	{
		PlayerPrefs.SetInt("Sound-Volume", SoundVolume);
		PlayerPrefs.SetInt("Music-Volume", MusicVolume);
		PlayerPrefs.Save();
	}
}
