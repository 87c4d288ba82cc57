/*
 * Holds the studio's social page links and picks the store link for rating or updating the game by
 * runtime platform, returning an empty string on any other platform.
 */
using UnityEngine;

public class URLManager {

	public static string FacebookPageNativeURL = "fb://page/000000000000000";
	public static string FacebookPageURL = "http://www.facebook.com/000000000000000";

	public static string GooglePlusURL = "https://plus.google.com/000000000000000000000";

	public static string TwitterURL = "https://twitter.com/ExampleGameStudio";
	public static string TwitterNativeURL = "twitter://user?screen_name=ExampleGameStudio";

	public static string YouTubeURL = "https://www.youtube.com/ExampleGameStudio";

	/// <summary>
	/// Platforms are checked separately, and at most one matches, so the check order does not
	/// change the result.
	/// </summary>
	public static string GetRateURL()
	{
		string url = string.Empty;
		if(Application.platform == RuntimePlatform.Android)
		{
			url = "market://details?id=com.elreno.jewelmash";
		}
		
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// iPhone builds choose between two link forms by comparing JMUtil.GetiOSVersion with
			// 7.0.
			if(JMUtil.GetiOSVersion() >= 7.0f)
			{
				//iOS 7 and later
				url = "itms-apps://itunes.apple.com/app/id000000000";
			}
			else
			{
				//iOS 6 and earlier
				url = "http://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=000000000&pageNumber=0&sortOrdering=1&type=Purple+Software&mt=8"; 
			}
		}
		
		if(Application.platform == RuntimePlatform.WP8Player)
		{
			url = "http://windowsphone.com/s?appId=00000000-0000-0000-0000-000000000000";
		}
		
		return url;
	}

	/// <summary>
	/// Uses the same platform checks as GetRateURL; only the link forms for older iPhone versions
	/// and for WP8 differ.
	/// </summary>
	public static string GetUpdateURL()
	{
		string url = string.Empty;
		if(Application.platform == RuntimePlatform.Android)
		{
			url = "market://details?id=com.elreno.jewelmash";
		}
		
		if(Application.platform == RuntimePlatform.WP8Player)
		{
			url = "https://windowsphone.com/s?appId=00000000-0000-0000-0000-000000000000";
		}

		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if(JMUtil.GetiOSVersion() >= 7.0f)
			{
				//iOS 7 and later
				url = "itms-apps://itunes.apple.com/app/id000000000";
			}
			else
			{
				//iOS 6 and earlier
				url = "https://itunes.apple.com/app/id000000000";
			}
		}
		
		return url;
	}
}
