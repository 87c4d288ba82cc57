using System.Linq;
using Facebook.Unity;
using GameStart;
using UnityEngine;
using Xunit;

namespace GameTests
{
	public class SocialTests : GameTest
	{
		MapAvatar Friend(string name)
		{
			return Object.FindObjectsOfType<MapAvatar>().FirstOrDefault(a => a.FriendName == name);
		}

		// Job "Facebook": connecting from the settings panel signs in and loads the player's name and friends.
		[Fact]
		public void ConnectFromSettingsLoadsNameAndFriends()
		{
			Boot();
			Assert.False(SocialManager.current.IsLoggedIn());
			Do("tap Settings", "wait 1", "tap FacebookConnect", "wait 2");
			Assert.True(SocialManager.current.IsLoggedIn());
			Assert.Equal("Robin Harper", SocialManager.current.MyName);
			Assert.Contains("\"Robin Harper\"", Do("show"));
			Assert.Equal(new[] { "Sam", "Kim", "Alex" }, SocialManager.current.friends.Select(f => f.name));
			Assert.Equal(new[] { 12, 27, 0 }, SocialManager.current.friends.Select(f => f.level));
		}

		// Job "Facebook": a friend known to the server stands on the map at the friend's level.
		[Fact]
		public void FriendStandsOnTheMapAtHisLevel()
		{
			ReachLevel(3);
			Do("tap Settings", "wait 1", "tap FacebookConnect", "wait 2", "tap Play", "wait 3");
			MapAvatar sam = Friend("Sam");
			Assert.NotNull(sam);
			Assert.Equal(12, sam.Level);
			Assert.True(Vector3.Distance(sam.transform.position, Scenes.LevelPosition(12)) < 2f);
			Assert.Null(Friend("Alex"));
		}

		// Job "Facebook": "add friends" on the map signs in, invites friends, and their avatars (with pictures) come onto the open map.
		[Fact]
		public void AddFriendsOnTheMapInvitesAndShowsFriends()
		{
			ReachLevel(3);
			Do("tap Play", "wait 3");
			Assert.Null(Friend("Kim"));
			int records = FB.Records.Count;
			Do("click AddFriends", "wait 3");
			Assert.Contains(FB.Records.Skip(records), r => r.StartsWith("app request") && r.EndsWith("to 100000000000002,100000000000003,100000000000004"));
			MapAvatar kim = Friend("Kim");
			Assert.Equal(27, kim.Level);
			Assert.NotNull(kim.PictureRenderer.sprite);
			Assert.NotNull(SocialManager.current.MyPicture);
			// A picture that is not square keeps its size and its pixels inside the circle.
			Texture2D wide = new Texture2D(4, 2);
			wide.SetPixel(3, 0, Color.white);
			Texture2D round = SocialManager.current.LoadFacebookSprite(wide, false).texture;
			Assert.Equal(new[] { 4, 2 }, new[] { round.width, round.height });
			Assert.Equal(Color.white, round.GetPixel(3, 0));
			// Pictures that fail to download are not waited for: the friends still come onto the map.
			Save += "-second-device";
			ReachLevel(3);
			SocialManager.current.GraphURL = "http://127.0.0.1:9/";
			Do("tap Play", "wait 3", "click AddFriends", "wait 3");
			Assert.Equal(27, Friend("Kim")?.Level);
		}

		// Job "Facebook": a friend on the map is challenged ("Challenge"), a won level is shared ("FBShare").
		[Fact]
		public void ChallengeAFriendFromTheMap()
		{
			ReachLevel(14);
			Do("tap Settings", "wait 1", "tap FacebookConnect", "wait 2", "tap Play", "wait 3");
			int records = FB.Records.Count;
			Do("tap Challenge", "wait 2");
			Assert.Contains(FB.Records.Skip(records), r => r.StartsWith("feed share 100000000000001_") && r.Contains(" to=100000000000002 "));
			// A won level is shared from the level-end window; the win is forced as RateTests does (playing it out is long).
			PlayLevel(14);
			GameManager.current.GameMode = GameManager.GameModes.LevelCleared;
			GameManager.current.SlideOut();
			Do("wait 10", "tap FBShare", "wait 1");
			Assert.Contains(FB.Records.Skip(records), r => r.StartsWith("feed share") && r.Contains("completed level 14"));
		}

		// Job "Facebook": a player who connected before is signed in again at start; logging out from the settings panel lasts.
		[Fact]
		public void AutoLoginAtStartAndLogout()
		{
			Boot();
			Do("tap Settings", "wait 1", "tap FacebookConnect", "wait 2");
			Boot();
			Do("wait 1");
			Assert.True(SocialManager.current.IsLoggedIn());
			Assert.Equal("Robin Harper", SocialManager.current.MyName);
			Assert.Equal(3, SocialManager.current.friends.Count);
			Do("tap Settings", "wait 1", "tap FacebookLogout", "wait 2");
			Assert.False(SocialManager.current.IsLoggedIn());
			Assert.Equal("", SocialManager.current.MyName);
			Assert.Contains("tappable: Play (0, -1), Levels (0, -3), Settings (-3, -6), Connect", Do("show"));
			Boot();
			Do("wait 1");
			Assert.False(SocialManager.current.IsLoggedIn());
		}
	}
}
