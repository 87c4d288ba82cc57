/*
 * Connects the game to Facebook and to the game's own server API, keeping the player's profile,
 * friends and server-side progress in step. The singleton from current runs Init, which either
 * starts Facebook setup (OnInitComplete, then OnLoggedIn when a session exists) or goes straight
 * to LoadUsersData. Both paths end in a signed form post whose reply goes through ParseUserData,
 * which updates friend scores, restored progress, server time and gift coins. Profile pictures
 * download in parallel and are tracked by picturesLoading, so LoadUsersData can wait for them
 * before map avatars are built. Level results go to the server through SaveLevelProgress and to
 * Facebook through PublishLevelCompleteAction and LogEvent.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using Facebook.Unity;
using UnityEngine.Advertisements;

using Elreno.Adrotator;

public class SocialManager : MonoBehaviour
{
	/// <summary>
	/// Backing field for current; it stays null until the first access to current creates the
	/// instance.
	/// </summary>
	public static SocialManager _current;
	
    // unity server API url
    public string APIURL = "https://www.game-host.example/jewelmash/server/api.php";
    /// <summary>
    /// Base of the challenger link used by LevelCompleteShare and ChallengeFriend; the query string
    /// is appended to it there.
    /// </summary>
    private string InviteLink = "https://www.game-host.example/jewelmash/opengraph/invites.php";
	private string LogoLink = "https://www.game-host.example/jewelmash/images/logo.jpg";
	// Profile pictures are read from <GraphURL><id>/picture
	public string GraphURL = "https://graph.facebook.com/v2.2/";
	
	/// <summary>
	/// When true, the first Init call starts the Facebook SDK instead of only loading server data.
	/// </summary>
	private bool AutoInitFacebook = true;
	/// <summary>
	/// Set only once an SDK init callback has run; IsLoggedIn and LogEvent do nothing
	/// Facebook-related until then.
	/// </summary>
	private bool IsFacebookInit = false;
	/// <summary>
	/// Makes sure FB.Init is started only once by Init, however often Init is called.
	/// </summary>
	private bool IsInitCalled = false;
    public Sprite MyPicture = null;
	
	/// <summary>
	/// Used as a prefix or suffix in every MD5 hash sent to or checked from the server, so it has
	/// to match what the server uses.
	/// </summary>
	private string secret = "YOUR_SERVER_SECRET";
	/// <summary>
	/// Used for both width and height of the picture request, so pictures are asked for as 128 by
	/// 128 squares.
	/// </summary>
	private int pictureWidth = 128;
	// Profile pictures still downloading; LoadUsersData waits for none once this is 0.
	private int picturesLoading = 0;
	
	/// <summary>
	/// Holds the Time.time value of the last level-complete story; 0 means none has been posted
	/// this run.
	/// </summary>
	public float LastStoryPublishTime = 0;
	
	/// <summary>
	/// Each value picks one branch in LogEvent, and the meaning of LogEvent's param changes with
	/// it.
	/// </summary>
	public enum AppEventName
    {
        Purchase,
        CoinSpend,
        AdView,
        AchievedLevel,
		RateGame
    }
    public delegate void ConnectionHandler(bool result);

	/// <summary>
	/// Level numbers that unlock a booster; the array index doubles as the booster id in the story
	/// link, so level 12 posts id 2.
	/// </summary>
	public static int[] BoosterUnlockLevels = new int[] { 3, 8, 12, 16, 23 };
	
	/// <summary>
	/// Lazily creates the manager from the "SocialManager" prefab in Resources and keeps it across
	/// scene loads, so every scene shares one instance and its cached profile.
	/// </summary>
	public static SocialManager current
	{
		get
		{
			if(_current == null)
			{
				GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("SocialManager"));
				_current = go.GetComponent<SocialManager>();
				DontDestroyOnLoad(go);

				// A login saved by OnLoggedIn makes the new instance reconnect to Facebook when
				// Init runs.
				if(PlayerPrefs.GetString("FacebookLogin", "no") == "yes")
				{
					// reconnect to facebook automatically
					_current.AutoInitFacebook = true;
				}
			}
			return _current;
		}
	}
	
	/// <summary>
	/// Must be called before login state is used: it either starts the SDK or, on later calls, only
	/// refreshes server data.
	/// </summary>
	public void Init()
	{
		// Are we connecting to faccebook auto?
		if(AutoInitFacebook && IsInitCalled == false)
		{
			// Disable this component until the facebook init is complete
			enabled = false;
			FB.Init(this.OnInitComplete, this.OnHideUnity);
			IsInitCalled = true;
		}
		else
		{
			StartCoroutine( LoadUsersData() );
			OnDataLoaded();
		}
	}
	
	private void OnDataLoaded()
	{
		if(MainMenu.current != null)
		{
			if(MainMenu.current.gameObject)
			{
			}
		}
	}
	
	/// <summary>
	/// The flag is written by OnLoggedIn, so it turns true after the first successful Facebook
	/// login and stays true across runs.
	/// </summary>
	public bool IsLoginRewarded()
	{
		if( PlayerPrefs.GetInt("FacebookReward", 0) == 1 )
			return true;
		return false;
	}
	
	/// <summary>
	/// Returns an empty string when logged out; server requests then still go out, carrying an
	/// empty token in the field and in the hash.
	/// </summary>
	public string GetAccessToken()
	{
		if( IsLoggedIn() )
		{
			return AccessToken.CurrentAccessToken.TokenString;
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Reports the result through callback rather than a return value. If the SDK is ready and a
	/// session exists, it answers at once; if not, it asks for read permissions; if the SDK is not
	/// ready, it initializes it first and then asks.
	/// </summary>
	public void Login(ConnectionHandler callback)
	{
		if(FB.IsInitialized)
		{
			if(FB.IsLoggedIn)
			{
				callback(FB.IsLoggedIn);
			}
			else
			{
				FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email", "user_friends" }, result =>
				{
					if(FB.IsLoggedIn)
					{
						OnLoggedIn();
		            	callback(true);
					}
					else
					{
						callback(false);
					}
		        });
				
				// Runs right after the login dialog is requested, without waiting for its result.
				FB.ActivateApp();
			}
		}
		else
		{
			FB.Init(()=>
			{
				// Set here as well because OnInitComplete does not run on this path, and
				// IsLoggedIn needs the flag.
				IsFacebookInit = true;
				FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email", "user_friends" }, result =>
				{
					if(FB.IsLoggedIn)
					{
						OnLoggedIn();
		            	callback(true);
					}
					else
					{
						callback(false);
					}
		        });
				
				FB.ActivateApp();
				
			}, this.OnHideUnity);
		}
	}
	
	public void Logout()
	{
		if( IsLoggedIn() )
		{
			StartCoroutine( _Logout() );
		}
	}
	
	/// <summary>
	/// Reads the token before FB.LogOut, because GetAccessToken returns empty once the session
	/// ends. The server logout is sent first and its reply is only awaited. After a half-second
	/// pause, the cached name, picture and friends are cleared.
	/// </summary>
	private IEnumerator _Logout()
	{
		string token = GetAccessToken();
		
		WWWForm form = new WWWForm();
		form.AddField("action", "logout");
        form.AddField("hash", JMUtil.MD5(secret + token));
        form.AddField("token", token);
		
		// send request
		WWW www = new WWW(APIURL, form);
		yield return www;
		
		FB.LogOut();
		
		yield return new WaitForSeconds(0.500f);
		
		MyPicture = null;
		MyName = string.Empty;
		friends = new List<FacebookFriend>();
		
		www.Dispose();
	}
	
	public string GetFBUserId()
	{
		if( IsLoggedIn() )
		{
	        return AccessToken.CurrentAccessToken.UserId;
		}
		return string.Empty;
	}
	
	
	/// <summary>
	/// Only runs with the publish_actions permission, and posts at most one kind of story in this
	/// order: a booster unlock story, then friend-beat stories, then a level-complete story. The
	/// leaderboard score is posted whenever publishing is allowed. The AchievedLevel event is
	/// logged in every case.
	/// </summary>
	public void PublishLevelCompleteAction(int levelNumber, int stars, int score)
	{
		if( IsLoggedIn() )
		{
			bool canPublish = false;
			foreach(string p in AccessToken.CurrentAccessToken.Permissions)
			{
				if(p == "publish_actions")
				{
					canPublish = true;
				}
			}
			
			if(canPublish)
			{
				bool didStory = false;
				
				// Publish level star story to facebook
				for(int b = 0; b < BoosterUnlockLevels.Length; b++)
				{
					// Both the finished level and LevelFactory.UnlockLevelEffect must equal the
					// booster level, so replaying an old booster level posts nothing.
					if(levelNumber == BoosterUnlockLevels[b] && LevelFactory.UnlockLevelEffect == levelNumber)
					{
						didStory = true;
				
						string linkRef = "booster-story";
						
						Dictionary<string,string> unlockData = new Dictionary<string, string>();
				        unlockData["booster"] = "https://www.game-host.example/jewelmash/opengraph/booster.php?id=" + b + "&ref=" + linkRef;
						unlockData["ref"] = linkRef;
				
				        FB.API("/me/jewelmash:unlock", HttpMethod.POST, delegate(IGraphResult shareResult) {
							if (!String.IsNullOrEmpty(shareResult.Error)) {
				        		LogError( "Facebook Share Booster Story Error : " + shareResult.Error );
							}
				        }, unlockData);
					}
				}
				
				if( !didStory )
				{
					// Publish personal level beat story to facebook
					for(int f = 0; f < friends.Count; f++)
					{
						FacebookFriend fn = friends[f];
						
						// One beat story is posted for every friend whose level equals the newly
						// unlocked level, so several friends can each get one. The check also
						// needs the unlocked level to be above 1.
						if(fn.level == LevelFactory.UnlockLevelEffect && LevelFactory.UnlockLevelEffect > 1)
						{
							string linkRef = "levelbeat-story";
							
							Dictionary<string,string> beatdata = new Dictionary<string, string>();
					        beatdata["profile"] = fn.userid;
					        beatdata["ref"] = linkRef;
							if(MyAdRotator.current.ExplicitSharing)
								beatdata["fb:explicitly_shared"] = "1";
					
					        FB.API("/me/jewelmash:beat", HttpMethod.POST, delegate(IGraphResult shareResult) {
								if (!String.IsNullOrEmpty(shareResult.Error)) {
					        		LogError( "Facebook Share Beat User Story Error : " + shareResult.Error );
								}
					        }, beatdata);
							
							didStory = true;
						}
					}
				}
				
				// Publish level complete story to facebook
				if(LevelFactory.UnlockLevelEffect > 1 && !didStory)
				{
					// don't post anymore to often !
					if( LastStoryPublishTime == 0f || LastStoryPublishTime < Time.time - 600f )
					{
						LastStoryPublishTime = Time.time;
						didStory = true;
						
						string linkRef = "complete-story";
						
						Dictionary<string,string> mydata = new Dictionary<string, string>();
				        mydata["level"] = "https://www.game-host.example/jewelmash/opengraph/levels.php?level=" + levelNumber + "&ref=" + linkRef;
				        mydata["ref"] = linkRef;
				
				        FB.API("/me/jewelmash:complete", HttpMethod.POST, delegate(IGraphResult shareResult) {
							if (!String.IsNullOrEmpty(shareResult.Error)) {
				        		LogError( "Facebook Share Level Complete Story Error : " + shareResult.Error );
							}
				        }, mydata);
					}
				}
				
				// publish score on leaderboard
				Dictionary<string,string>scoreData = new Dictionary<string, string>();
		        // The leaderboard value is the unlocked level number, not the score passed in.
		        scoreData["score"] = LevelFactory.UnlockLevelEffect.ToString();
				
		        FB.API("/me/scores", HttpMethod.POST, delegate(IGraphResult scoreResult) {
					if (!String.IsNullOrEmpty(scoreResult.Error)) {
		        		LogError( "Facebook Score API Error : " + scoreResult.Error );
					}
		        }, scoreData);
			}
		}
		
		LogEvent(AppEventName.AchievedLevel, levelNumber, string.Empty);
	}
	
	
	
	/// <summary>
	/// Saves the cloud leaderboard first, when it exists, and then sends the level result to the
	/// server in a coroutine.
	/// </summary>
	public void SaveLevelProgress(int levelNumber, int stars, int score, int moves, int seconds, bool result, string reason)
	{
		if(Leaderboards.current != null)
		{
			Leaderboards.current.SaveToCloud();
		}
		
		StartCoroutine( _SaveLevelProgress(levelNumber, stars, score, moves, seconds, result, reason) );
	}
	
	private IEnumerator _SaveLevelProgress(int levelNumber, int stars, int score, int moves, int seconds, bool result, string reason)
	{
		string token = GetAccessToken();
		
		// 1 means the level was won, 2 means it ended with reason "restart", and 0 covers every
		// other loss.
		int resultCode = 0;
		if(result)
			resultCode = 1;
		else if(reason == "restart")
			resultCode = 2;
		
		int lastLevel = ScoreManager.instance().GetLastUnlockedLevel();
		int totalStars = ScoreManager.instance().GetTotalCollectedStars();
		int totalScore = ScoreManager.instance().GetTotalScore();
		
		int totalSpent = SessionManager.current.LifeTimePurchases;
		int totalCoins = ShopManager.current.GetCoins();
		int totalAdViews = SessionManager.current.LifeTimeAdViews;
		
		int totalSessions = SessionManager.current.LifeTimeSessions;
		int sessionTime = Mathf.FloorToInt(SessionManager.current.LifeTimeSessionTime);
		
		string progressData = ScoreManager.instance().GetProgressData();
		
		WWWForm form = new WWWForm();
        form.AddField("action", "saveprogress");
		// A new 12-character salt goes with each request; ParseUserData gets the same value so
		// that giftbox records in this reply can be checked against it.
		string salt = JMUtil.GenerateUniqueId(12);
        form.AddField("salt", salt);

		// The concatenation order and the fields it includes must match the server's check
		// exactly; fields outside the hash are not covered by it.
		form.AddField("hash", JMUtil.MD5(secret + token + levelNumber + lastLevel + stars + totalStars + score + totalScore + totalCoins + totalSpent + totalAdViews + sessionTime + totalSessions));
        form.AddField("token", token);
		
		form.AddField("version", LevelFactory.version);
		form.AddField("platform", JMUtil.GetPlatformTitle());
		
		form.AddField("jmid", JMUtil.GetDeviceId());
		form.AddField("advertid", JMUtil.GetAdvertisingId());

		form.AddField("level", levelNumber);
		form.AddField("lastlevel", lastLevel);
		form.AddField("stars", stars);
		form.AddField("totalstars", totalStars);
		
		form.AddField("score", score);
		form.AddField("totalscore", totalScore);
		
		form.AddField("moves", moves);
		form.AddField("seconds", seconds);
		form.AddField("reason", reason);
		form.AddField("result", resultCode);
		
		form.AddField("totalspent", totalSpent);
		form.AddField("adviews", totalAdViews);
		form.AddField("extramoveadviews", SessionManager.current.LifeTimeExtraMoveAdViews);
		
		form.AddField("coins", totalCoins);
		form.AddField("giftcoins", SessionManager.current.LifeTimeGiftCoins);
		
		form.AddField("sessiontime", sessionTime);
		form.AddField("sessions", totalSessions);
		
		form.AddField("progress", progressData);
		// Signs the progress blob on its own, with the secret appended rather than prepended.
		form.AddField("progresssign", JMUtil.MD5(progressData + secret));
		
		form.AddField("booster1", SessionManager.current.Booster1Use);
		form.AddField("booster2", SessionManager.current.Booster2Use);
		form.AddField("booster3", SessionManager.current.Booster3Use);
		form.AddField("booster4", SessionManager.current.Booster4Use);
		form.AddField("booster5", SessionManager.current.Booster5Use);
		form.AddField("extramoves", SessionManager.current.ExtraMovesBought);
		form.AddField("purchases", SessionManager.current.LevelPurchases);
		
		form.AddField("promos", SessionManager.current.LifeTimePromoCoins);
		form.AddField("freespins", SessionManager.current.LifeTimeFreeSpins);
		form.AddField("paidspins", SessionManager.current.LifeTimePaidSpins);
		form.AddField("spinwins", SessionManager.current.LifeTimeSpinWins);
		
		// device info
		form.AddField("width", Screen.width);
		form.AddField("height", Screen.height);
		form.AddField("memory", SystemInfo.systemMemorySize);
		form.AddField("gpu", SystemInfo.graphicsMemorySize);
		
		// Builds a comma list with a trailing comma; friends with ids a and b give "a,b,". An
		// empty friends list sends an empty string.
		string friendIds = string.Empty;
		for(int i = 0; i < friends.Count; i++)
		{
			friendIds += friends[i].userid + ",";
		}
		form.AddField("friends", friendIds);
		
		// send request
		WWW www = new WWW(APIURL, form);
		yield return www;
		
		// The reply is parsed only when the request succeeded and returned text; any failure is
		// dropped silently.
		if( ( www.error == null ) && ( www.text != string.Empty ) )
		{
			ParseUserData(www.text, salt);
		}
		
		www.Dispose();
		yield return null;
		
	}
	
	/// <summary>
	/// Logs in first if needed, then opens a feed share whose link carries the player's Facebook id
	/// as challenger.
	/// </summary>
	public void LevelCompleteShare(int levelNumber)
	{
		Login(delegate(bool isConnected) {
			if(isConnected)
			{
				FB.FeedShare(string.Empty,
					new Uri(InviteLink + "/?challenger=" + (FB.IsLoggedIn ? GetFBUserId() : "guest") + "&ref=invite&platform=" + JMUtil.GetPlatformTitle()), 
					"I just completed level " + levelNumber + " in Jewel Mash!", 
					"Can you beat my score?", 
					"Come and play Jewel Mash with me.",
					new Uri(LogoLink),
					string.Empty,
					delegate(IShareResult result) { });
			}
		});
	}
	
	/// <summary>
	/// Both the init flag and the SDK session must be true.
	/// </summary>
	public bool IsLoggedIn()
	{
		if(!IsFacebookInit)
			return false;
		
		return FB.IsLoggedIn;
	}

	/// <summary>
	/// Runs once the SDK is ready. It re-enables the component, then loads the profile when a
	/// session exists; otherwise it loads server data as a guest, because OnLoggedIn starts
	/// LoadUsersData itself.
	/// </summary>
	void OnInitComplete()
    {
		enabled = true;
		IsFacebookInit = true;
		
		if( FB.IsLoggedIn )
		{
			OnLoggedIn();
		}
		else
		{
			StartCoroutine( LoadUsersData() );
		}
		
		FB.ActivateApp();
		OnDataLoaded();
    }
	
	/// <summary>
	/// Pauses game time while a Facebook view hides the game, and resumes it at normal speed when
	/// the game shows again.
	/// </summary>
	void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }
	
	public string MyName = string.Empty;
	public string MyGender = string.Empty;
	public string MyLocale = string.Empty;
	public List<FacebookFriend> friends = new List<FacebookFriend>();
	
	/// <summary>
	/// Saves the login and reward flags first, then asks the Graph API for the profile and up to 20
	/// friends. LoadUsersData starts at the end of the callback even when the query fails, so
	/// server data still loads.
	/// </summary>
	void OnLoggedIn()
	{
		PlayerPrefs.SetString("FacebookLogin", "yes");
		PlayerPrefs.SetInt("FacebookReward", 1);
		PlayerPrefs.Save();
		
		// get user info and friends
        string meQueryString = "/me?fields=id,name,first_name,gender,locale,friends.limit(20).fields(first_name,id,installed)";
        FB.API(meQueryString, HttpMethod.GET, delegate(IGraphResult result) {
			if (result.Error == null) 
			{
				if(result.RawResult != string.Empty)
				{
					// Deserialize result string to Json objects
					Dictionary<string, string> data = JMUtil.DeserializeJSONProfile(result.RawResult);
					
					if(data.ContainsKey("name"))
						MyName = data["name"];
					if(data.ContainsKey("gender"))
						MyGender = data["gender"];
					if(data.ContainsKey("locale"))
						MyLocale = data["locale"];
					
					StartCoroutine( LoadProfilePicture(GetFBUserId()) );
					
					// Replaces the list rather than adding to it, so friends from an earlier login
					// do not remain.
					friends = new List<FacebookFriend>();
					List<object> friendsList = JMUtil.DeserializeJSONFriends(result.RawResult);
					for(int s = 0; s < friendsList.Count; s++)
					{
						// Each entry is expected to carry first_name and id; an entry without them
						// throws and ends the loop.
						Dictionary<string, object> entry = (Dictionary<string, object>) friendsList[s];
						FacebookFriend friend = new FacebookFriend();
						
						friend.name = entry["first_name"].ToString();
						friend.userid = entry["id"].ToString();
						friend.achievements = 0;
						friend.level = 0;
						friend.score = 0;
						friend.stars = 0;
						friend.pictureLoaded = false;
						
						friends.Add(friend);
						
						StartCoroutine( LoadProfilePicture( friend.userid ) );
					}
				}
			} 
			else if (!String.IsNullOrEmpty(result.Error))
	        {
	           	LogError( "Facebook get profile Error : " + result.Error + " query:" + meQueryString );
	        }
			
			// load users active info
			StartCoroutine( LoadUsersData() );

        });
	}

	/// <summary>
	/// picturesLoading rises before the download and falls as soon as it finishes, whether or not
	/// it succeeded; LoadUsersData reads it to know when to stop waiting.
	/// </summary>
	private IEnumerator LoadProfilePicture(string id)
	{
		// Load Profile Picture
		picturesLoading++;
		WWW wwwPic = new WWW(JMUtil.GetPictureURL(GraphURL, id, pictureWidth, pictureWidth));
		yield return wwwPic;
		picturesLoading--;
		
		if (wwwPic.error == null)
		{
			// Compares against the current user id to decide whether the picture is the player's
			// own or a friend's.
			if(id == GetFBUserId())
			{
				MyPicture = LoadFacebookSprite(wwwPic.texture, false);
			}
			else
			{
				for(int i = 0; i < friends.Count; i++)
				{
					FacebookFriend friend = friends[i];
					
					if(friend.userid == id)
					{
						friend.picture = LoadFacebookSprite(wwwPic.texture, false);
						friend.pictureLoaded = true;
						// Stores the updated entry back at index i, where the avatar code and the
						// wait loop in LoadUsersData read it.
						friends[i] = friend;
					}
				}
			}
		}
		
		wwwPic.Dispose();
	}
	
	/// <summary>
	/// Sends the "loginv2" request with totals, device info and the friend id list, then applies
	/// the reply. This hash puts the token before the secret and includes the friend ids, unlike
	/// the one in _SaveLevelProgress.
	/// </summary>
	private IEnumerator LoadUsersData()
	{
		int lastLevel = ScoreManager.instance().GetLastUnlockedLevel();
		int totalStars = ScoreManager.instance().GetTotalCollectedStars();
		int totalScore = ScoreManager.instance().GetTotalScore();
		
		int totalSpent = SessionManager.current.LifeTimePurchases;
		int totalCoins = ShopManager.current.GetCoins();
		int totalAdViews = SessionManager.current.LifeTimeAdViews;
		
		int totalSessions = SessionManager.current.LifeTimeSessions;
		int sessionTime = Mathf.FloorToInt(SessionManager.current.LifeTimeSessionTime);
		
		string token = GetAccessToken();
		
		WWWForm form = new WWWForm();
        form.AddField("action", "loginv2");
		string salt = JMUtil.GenerateUniqueId(12);
        form.AddField("salt", salt);
		
        form.AddField("token", token);

		form.AddField("version", LevelFactory.version);
		form.AddField("platform", JMUtil.GetPlatformTitle());
		
		form.AddField("jmid", JMUtil.GetDeviceId());
		form.AddField("advertid", JMUtil.GetAdvertisingId());
		
		form.AddField("lastlevel", lastLevel);
		form.AddField("totalstars", totalStars);
		form.AddField("totalscore", totalScore);
		
		form.AddField("totalspent", SessionManager.current.LifeTimePurchases);
		form.AddField("adviews", SessionManager.current.LifeTimeAdViews);
		form.AddField("extramoveadviews", SessionManager.current.LifeTimeExtraMoveAdViews);
		
		form.AddField("coins", ShopManager.current.GetCoins());
		form.AddField("giftcoins", SessionManager.current.LifeTimeGiftCoins);
		
		form.AddField("sessiontime", sessionTime);
		form.AddField("sessions", totalSessions);
		
		form.AddField("promos", SessionManager.current.LifeTimePromoCoins);
		form.AddField("freespins", SessionManager.current.LifeTimeFreeSpins);
		form.AddField("paidspins", SessionManager.current.LifeTimePaidSpins);
		form.AddField("spinwins", SessionManager.current.LifeTimeSpinWins);
		
		// device info
		form.AddField("width", Screen.width);
		form.AddField("height", Screen.height);
		form.AddField("memory", SystemInfo.systemMemorySize);
		form.AddField("gpu", SystemInfo.graphicsMemorySize);
		
		string friendIds = string.Empty;
		for(int i = 0; i < friends.Count; i++)
		{
			friendIds += friends[i].userid + ",";
		}
		form.AddField("friends", friendIds);
		
		form.AddField("hash", JMUtil.MD5(token + secret + friendIds + lastLevel + totalStars + totalScore + totalCoins + totalSpent + totalAdViews + sessionTime + totalSessions));

		// send request
		WWW www = new WWW(APIURL, form);
		yield return www;
		
		if( ( www.error == null ) && ( www.text != string.Empty ) )
		{
			// get the data in the format friendscore-{userId}-{level}-{stars}-{score}-{achievements}
			
			ParseUserData(www.text, salt);
			
			// Polls once per frame until every friend picture and the player's picture are
			// present, or until no download is still running. For example, with three friends
			// where one download fails, the loop ends once picturesLoading drops to 0.
			bool picturesLoaded = false;
			while(!picturesLoaded)
			{
				picturesLoaded = true;
				
				for(int i = 0; i < friends.Count; i++)
				{
					if(!friends[i].pictureLoaded)
					{
						picturesLoaded = false;
					}
				}
				
				if(MyPicture == null)
				{
					picturesLoaded = false;
				}
				// A guest has no picture, and a failed download leaves one missing: with no
				// download still running there is nothing more to wait for.
				if(picturesLoading == 0)
				{
					picturesLoaded = true;
				}
				yield return null;
			}
			
			// Avatars are built only after the wait, so they can use the pictures that loaded.
			if(LevelMapManager.current != null)
			{
				if(LevelMapManager.current.gameObject)
				{
					LevelMapManager.current.CreateAvatars();
				}
			}
		}
		
		www.Dispose();
		yield return null;
	}
	
	/// <summary>
	/// The reply is a list of records separated by '!', each with fields separated by '-'. For
	/// example, "friendscore-42-14-30-52000-2" sets friend 42 to level 14, 30 stars, 52000 score
	/// and 2 achievements. Unknown records are ignored.
	/// </summary>
	public void ParseUserData(string friendsData, string salt)
	{
		string[] dataElements = friendsData.Split('!');

		for(int i = 0; i < dataElements.Length; i++)
		{
			// Score Data
			if(dataElements[i].ToString().StartsWith("friendscore-"))
			{
				string[] dataParts = dataElements[i].ToString().Split('-');
				// Records without exactly six parts are skipped; values that fail to parse become
				// 0.
				if(dataParts.Length == 6)
				{
					for(int f = 0; f < friends.Count; f++)
					{
						FacebookFriend friend = friends[f];
						
						if(friend.userid == dataParts[1])
						{
							friend.level = JMUtil.StrToInteger(dataParts[2], 0);
							friend.stars = JMUtil.StrToInteger(dataParts[3], 0);
							friend.score = JMUtil.StrToInteger(dataParts[4], 0);
							friend.achievements = JMUtil.StrToInteger(dataParts[5], 0);
							
							friends[f] = friend;
						}
					}
				}
			}
			
			// if someone opened the data file load it in
			if (dataElements [i].ToString ().StartsWith ("progressdata-")) 
			{
				string[] dataParts = dataElements [i].ToString ().Split ('-');
				// The blob has to be the only field after the prefix, so a record with more dashes
				// is skipped.
				if (dataParts.Length == 2) 
				{
					string progress = JMUtil.Base64Decode (dataParts [1]);
					if (progress != string.Empty) 
					{
						int lastLev = ScoreManager.instance().GetLastUnlockedLevel();
						ScoreManager.instance().RestoreProgress(progress);
						// A restore that lifts the last unlocked level by more than 10 resets the
						// spin timer; going from level 5 to level 16 triggers it, while going to
						// level 15 does not.
						if(ScoreManager.instance().GetLastUnlockedLevel() > (lastLev + 10))
						{
							SessionManager.current.ResetSpinTimer();
						}
					}
				}
			}
			
			// check the server time
			if(dataElements[i].ToString().StartsWith("time-"))
			{
				string[] dataParts = dataElements[i].ToString().Split('-');
				
				// The seconds value arrives Base64-encoded, and 86400 is used when it does not
				// parse.
				int seconds = JMUtil.StrToInteger(JMUtil.Base64Decode(dataParts[1]), 86400);
				// The time is applied only when the third field equals MD5 of the secret followed
				// by the decoded seconds.
				if( dataParts[2] == JMUtil.MD5(secret + seconds) )
				{
					// Check the servertime with the local time
					SessionManager.current.SetServerTime( seconds );
				}
			}
			
			// Get Gift Coins
			if(dataElements[i].ToString().StartsWith("giftbox-"))
			{
				string[] dataParts = dataElements[i].ToString().Split('-');
				// The gift is accepted only when its hash covers the current server time, this
				// request's salt and the gift name, so a gift record works only in the reply to
				// the request that sent that salt.
				if( dataParts[2] == JMUtil.MD5(secret + SessionManager.current.ServerTime + salt + dataParts[1]) )
				{
					// Check valid Gift type coins
					if( dataParts[1].EndsWith("coins") )
					{
						ShopManager.current.RedeemGift(dataParts[1]);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns null for a null texture. Friend textures become plain sprites; the other path first
	/// builds a new texture from the source with half-width and half-height arguments. Both use a
	/// centered pivot and 100 pixels per unit. Callers in this class always pass false, so every
	/// picture takes the second path.
	/// </summary>
	public Sprite LoadFacebookSprite(Texture texture, bool isFriend)
	{
		if(texture != null)
		{
			if(isFriend)
			{
				return Sprite.Create(
					(Texture2D) texture,
					new Rect(0, 0, texture.width, texture.height),
					new Vector2(0.5f, 0.5f), 100);
			}
			
			Texture2D tex = JMUtil.CalculateTexture(
				texture.height, 
				texture.width, 
				texture.width / 2f, 
				texture.width / 2f, 
				texture.height / 2f, 
				(Texture2D)texture);
			
			return Sprite.Create(
				tex,
				new Rect(0, 0, tex.width, tex.height),
				new Vector2(0.5f, 0.5f), 100);
		}
		
		return null;
	}
	
	/// <summary>
	/// Logs in first if needed, then opens the request dialog with at most 5 recipients.
	/// </summary>
	public void Invite()
    {
		Login(delegate(bool isConnected) {
			if(isConnected)
			{
				FB.AppRequest("Come Play Jewel Mash with me!", null, null, null, 5, string.Empty, "Invite Friends", delegate(IAppRequestResult result) { });
			}
		});
    }
	
	/// <summary>
	/// Posts to the given friend's feed, quoting the player's last unlocked level at the moment of
	/// sharing.
	/// </summary>
	public void ChallengeFriend(string friendId, string friendName)
    {
		Login(delegate(bool isConnected) {
			if(isConnected)
			{
				FB.FeedShare(friendId,
					new Uri(InviteLink + "/?challenger=" + (FB.IsLoggedIn ? GetFBUserId() : "guest") + "&ref=challenge&platform=" + JMUtil.GetPlatformTitle()), 
					"Hey " + friendName + "! I have reached level " + ScoreManager.instance().GetLastUnlockedLevel(), 
					"How is your treasure hunt going?", 
					"Come and play Jewel Mash with me.",
					new Uri(LogoLink),
					string.Empty,
					delegate(IShareResult result) { });
			}
		});
    }
	
	
	/// <summary>
	/// Sends the message only when error reporting is switched on in the config.
	/// </summary>
	public void LogError( string message )
	{
		if( AdRotatorConfig.current.ErrorReporting )
		{
			StartCoroutine( _LogError(message) );
		}
	}
	
	/// <summary>
	/// Fire-and-forget: the reply is awaited and disposed without being read.
	/// </summary>
	private IEnumerator _LogError( string message )
	{
		WWWForm form = new WWWForm();
		form.AddField("action", "error");
		form.AddField("message", message);
		form.AddField("version", LevelFactory.version);
		form.AddField("platform", JMUtil.GetPlatformTitle());
		form.AddField("jmid", JMUtil.GetDeviceId());
		
		form.AddField("level", LevelFactory.CurrentLevel);
		
		// send request
		WWW www = new WWW(APIURL, form);
		yield return www;
		www.Dispose();
	}


	/// <summary>
	/// Does nothing unless the SDK has initialized. param is the price in USD for Purchase, the
	/// credits spent for CoinSpend, and the value passed along for the other events. name is used
	/// only by Purchase and CoinSpend.
	/// </summary>
	public void LogEvent(AppEventName eventName, float param, string name)
	{
		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		eventParams["Level"] = LevelFactory.CurrentLevel;
		eventParams["Version"] = LevelFactory.version;
		
		if(IsFacebookInit)
		{
			if(eventName == AppEventName.Purchase)
			{
				eventParams["item"] = name;
				FB.LogPurchase(param, "USD", eventParams);
			}
			
			if(eventName == AppEventName.CoinSpend)
			{
				eventParams["booster"] = name;
				FB.LogAppEvent("fb_mobile_spent_credits", param, eventParams);
			}
			
			if(eventName == AppEventName.AdView)
			{
				FB.LogAppEvent("AdView", param, eventParams);
			}
			
			if(eventName == AppEventName.AchievedLevel)
			{
				FB.LogAppEvent("AchievedLevel", param, eventParams);
			}
			
			if(eventName == AppEventName.RateGame)
			{
				FB.LogAppEvent("RateGame", param, eventParams);
			}
		}
	}
	
	
	void QueryScores() 
	{
    }

	/// <summary>
	/// Waits for the end of the frame so the screen is fully rendered before it is read. It then
	/// encodes the screen as PNG and uploads it with a message to the player's photos.
	/// </summary>
	private IEnumerator TakeScreenshot(int levelNumber)
    {
        yield return new WaitForEndOfFrame();

        var width = Screen.width;
        var height = Screen.height;
        var tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        // Read screen contents into the texture
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();
        byte[] screenshot = tex.EncodeToPNG();

        var wwwForm = new WWWForm();
        wwwForm.AddBinaryData("image", screenshot, "JewelMash.png");
        wwwForm.AddField("message", "Ahoy, mateys! Check out my outrageous Jewel Mash score!");

        FB.API("/me/photos", HttpMethod.POST, FBResult => 
        {
        }, wwwForm);

        yield return null;
    }

}
