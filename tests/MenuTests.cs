using UnityEngine;
using Xunit;

namespace GameTests
{
	public class MenuTests : GameTest
	{
		// The menu scene (jobs 30, 32): settings changed from the menu are applied to the menu music, saved on Close and kept
		// at the next start, after the back key has ended the app; Play reaches the chapter 1 map, whose waterfall plays at
		// the sound volume.
		[Fact]
		public void SettingsAreSavedAndPlayReachesTheMap()
		{
			Boot();
			Do("tap Settings", "wait 1", "tap SoundReduce", "tap SoundReduce", "tap SoundAdd", "tap MusicReduce", "tap MusicReduce",
				"tap MusicReduce", "wait 0.5");
			AudioSource music = MainMenu.current.GetComponent<AudioSource>();
			Assert.Equal(0.4f, music.volume, 3);
			Assert.False(PlayerPrefs.HasKey("Sound-Volume"));
			Do("tap Close", "wait 1");
			Assert.Null(Object.FindObjectOfType<SettingsPanel>());
			Assert.Equal(80, PlayerPrefs.GetInt("Sound-Volume"));
			Assert.Equal(40, PlayerPrefs.GetInt("Music-Volume"));

			// Mute and unmute: a muted sound comes back at full volume.
			Do("tap Settings", "wait 1", "tap SoundButton", "tap MusicButton", "tap MusicButton", "tap Close", "wait 1");
			Assert.Equal(0, PlayerPrefs.GetInt("Sound-Volume"));
			Assert.Equal(100, PlayerPrefs.GetInt("Music-Volume"));
			Do("tap Settings", "wait 1", "tap SoundButton", "tap SoundReduce", "tap Close", "wait 1");

			// The back key in the menu ends the app: the start reads no more commands, and the session time is saved.
			Do("key escape");
			Assert.True(EngineHost.HasQuit);
			Boot();
			Assert.True(PlayerPrefs.GetFloat("totalsessiontime") > 4);
			Assert.Equal(80, SoundManager.current.SoundVolume);
			Assert.Equal(1f, MainMenu.current.GetComponent<AudioSource>().volume, 3);
			Do("tap Play", "wait 2");
			Assert.Equal("LevelMap", Scene);
			Do("wait 1");
			AudioSource waterfall = GameObject.Find("Waterfall").GetComponent<AudioSource>();
			Assert.Equal(0.8f, waterfall.volume, 3);
		}
	}
}
