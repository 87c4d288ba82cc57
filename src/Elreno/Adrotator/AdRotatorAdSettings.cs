/*
 * Holds ad identifiers and a few flags for AdMob, Chartboost, Amazon, Facebook and UnityAds, with
 * separate values for each platform. All are static fields of one class. They are not const or
 * readonly, so any code in the assembly can reassign them at runtime. Nothing here checks their
 * values.
 */
namespace Elreno.Adrotator {
	internal class AdRotatorAdSettings {
		
		/// <summary>
		/// Mutable static counter starting at 3; a change made at runtime is seen by every later
		/// reader in the assembly.
		/// </summary>
		internal static int RewardPerVideo = 3;
		
		//------------ AdMob settings ------------//
		internal static string Admob_Android_Banner_Id = "ADMOB_ANDROID_BANNER_ID";
		internal static string Admob_Android_Interstitial_Id = "ADMOB_ANDROID_INTERSTITIAL_ID";
		internal static string Admob_Android_Video_Id = "ADMOB_ANDROID_VIDEO_ID";

		//iOS Ads
		internal static string Admob_iOS_Banner_Id = "ADMOB_IOS_BANNER_ID";
		/// <summary>
		/// AdMob keeps one unit id per ad format on each platform, so the iOS ids must be set apart
		/// from the Android ones above.
		/// </summary>
		internal static string Admob_iOS_Interstitial_Id = "ADMOB_IOS_INTERSTITIAL_ID";
		internal static string Admob_iOS_Video_Id = "ADMOB_IOS_VIDEO_ID";
		//------------ /AdMob settings ------------//

		//------------ Chartboost settings ------------//
		internal static string Chartboost_Android_App_Id = "CHARTBOOST_ANDROID_APP_ID";
		internal static string Chartboost_Android_App_Signature = "CHARTBOOST_ANDROID_APP_SIGNATURE";
		
		/// <summary>
		/// Chartboost takes an id and a signature as a pair; Amazon builds get their own pair,
		/// separate from plain Android.
		/// </summary>
		internal static string Chartboost_Amazon_App_Id = "CHARTBOOST_AMAZON_APP_ID";
		internal static string Chartboost_Amazon_App_Signature = "CHARTBOOST_AMAZON_APP_SIGNATURE";
		
		internal static string Chartboost_iOS_App_Id = "CHARTBOOST_IOS_APP_ID";
		internal static string Chartboost_iOS_App_Signature = "CHARTBOOST_IOS_APP_SIGNATURE";
		//------------ /Chartboost settings ------------//
		
		//------------ Amazon settings ------------//
		internal static bool Amazon_Test_Mode = false;
		
		/// <summary>
		/// Amazon has a single app key per platform rather than per-format ids.
		/// </summary>
		internal static string Amazon_Android_App_Key = "AMAZON_ANDROID_APP_KEY";
		
		//iOS Ads
		internal static string Amazon_iOS_App_Key = "AMAZON_IOS_APP_KEY";
		//------------ /Amazon settings ------------//

		//------------ Facebook settings ------------//
		internal static string Facebook_Android_Banner_Id = "FACEBOOK_ANDROID_BANNER_ID";
		internal static string Facebook_Android_Interstitial_Id = "FACEBOOK_ANDROID_INTERSTITIAL_ID";
		
		// iOS Ads
		internal static string Facebook_iOS_Banner_Id = "FACEBOOK_IOS_BANNER_ID";
		internal static string Facebook_iOS_Interstitial_Id = "FACEBOOK_IOS_INTERSTITIAL_ID";

		/// <summary>
		/// Native LevelMap ids sit apart from the banner and interstitial ids, again with one value
		/// per platform.
		/// </summary>
		internal static string Facebook_Android_Native_LevelMap = "FACEBOOK_ANDROID_NATIVE_LEVELMAP_ID";
		internal static string Facebook_iOS_Native_LevelMap = "FACEBOOK_IOS_NATIVE_LEVELMAP_ID";

		//------------ /Facebook settings ------------//
		
		//------------ UnityAds settings ------------//
		internal static string UnityAds_Android_Game_ID = "UNITYADS_ANDROID_GAME_ID";
		internal static string UnityAds_Android_Picture_Zone_Id = "defaultVideoAndPictureZone";
		internal static string UnityAds_Android_Video_Zone_Id = "rewardedVideoZone";
		
		//iOS Ads
		internal static string UnityAds_iOS_Game_ID = "UNITYADS_IOS_GAME_ID";
		/// <summary>
		/// The iOS zone names repeat the Android ones exactly, so renaming a zone on one side means
		/// editing both.
		/// </summary>
		internal static string UnityAds_iOS_Picture_Zone_Id = "defaultVideoAndPictureZone";
		internal static string UnityAds_iOS_Video_Zone_Id = "rewardedVideoZone";
		//------------ /UnityAds settings ------------//
	}
}
