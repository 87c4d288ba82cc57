/*
 * Static helpers for a Unity game: MD5 hashing, device and platform queries, random IDs, UTF-8 and
 * Base64 conversion, a reversible integer encoding, picture URL building, MiniJSON response
 * parsing and a circular texture crop. The advertising ID is fetched through Android Java calls
 * and cached in a static field. GetDeviceId builds a persistent ID from GenerateUniqueId and MD5
 * and stores it in PlayerPrefs. EncryptInt and DecryptInt form a pair, and
 * DeserializePictureURLString passes its parsed object to DeserializePictureURLObject.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using System.Security.Cryptography;
using Facebook.MiniJSON;

public class JMUtil
{
	/// <summary>
	/// Cached advertising ID. While it is empty, every call to GetAdvertisingId repeats the Java
	/// lookup until an ID is obtained.
	/// </summary>
	static private string advertisingId = string.Empty;

	/// <summary>
	/// Returns the lowercase hex MD5 of the UTF-8 bytes. The 16 hash bytes give 32 characters, so
	/// the final PadLeft leaves the length as it is.
	/// </summary>
	static public string MD5(string strToEncrypt)
	{
		UTF8Encoding ue = new UTF8Encoding();
		byte[] bytes = ue.GetBytes(strToEncrypt);
		
		// hash bytes
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		byte[] hashBytes = md5.ComputeHash(bytes);
		
		// Convert the hash bytes to a string (base 16)
		string hashString = string.Empty;
		
		for (int i = 0; i < hashBytes.Length; i++)
		{
			// PadLeft keeps two digits per byte, so 0x0a becomes "0a" rather than "a".
			hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}

		return hashString.PadLeft(32, '0');
	}

	static public bool IsLowMemoryDevice()
	{
		// Either condition alone is enough: at most 768 MB of system memory, or a screen at most
		// 480 pixels tall.
		if (SystemInfo.systemMemorySize <= 768 || Screen.height <= 480)
		{
			return true;
		}
		
		return false; 
	}

	static public string GetAdvertisingId()
	{
		// The Java side is queried only while nothing is cached. A null id from getId leaves the
		// cache empty, so the lookup is tried again on the next call.
		if (advertisingId == string.Empty)
		{
			AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			if (unityPlayerClass != null)
			{
				AndroidJavaObject currentActivityObject = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
				AndroidJavaClass AdvertisingIdClientClass = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
				if (currentActivityObject != null && AdvertisingIdClientClass != null)
				{
					AndroidJavaObject infoObject = AdvertisingIdClientClass.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", currentActivityObject);
					if (infoObject != null)
					{
						string id = infoObject.Call<string>("getId");
						if (id != null)
						{
							advertisingId = id;
						}
					}
				}
			}
		}

		if (advertisingId == null)
		{
			advertisingId = string.Empty;
		}
		
		return advertisingId;
	}

	public static string GetOperatingSystem()
	{
		return SystemInfo.operatingSystem;
	}

	public static string GenerateUniqueId(int length)
	{
		string source = "0123456789abcdefghijklmnopqrstuvwxABCDEFGHIJKLMNOPQRSTUVWXYZ";
		string generated = "";

		for (int i = 0; i < length; i++)
		{
			// The integer Random.Range excludes its upper bound, so each index falls between 0 and
			// source.Length - 1. A length of 0 returns "".
			generated += source.Substring(UnityEngine.Random.Range(0, source.Length), 1);
		}

		return generated;
	}

	static public string ByteToString(byte[] data) 
	{
		return Encoding.UTF8.GetString(data);
	}

	static public byte[] StringToByte(string input)
	{
		return Encoding.UTF8.GetBytes(input);
	}
	
	static public int StrToInteger(string input, int defaultValue)
	{
		int result = defaultValue;
		// TryParse sets result to 0 when it fails, which is why the default is assigned again
		// below. For example, "12a" with default 5 returns 5.
		bool success = int.TryParse(input, out result);
		
		if (!success)
		{
			result = defaultValue;
		}
		
		return result;
	}

	static public string GetDeviceId()
	{
		string mashId = string.Empty;

		// mashId is always empty here, so the stored value is always read.
		if (mashId == string.Empty)
		{
			mashId = PlayerPrefs.GetString("JewelMashId", string.Empty);
		}

		if (mashId == string.Empty)
		{
			// 64 random characters plus a 32-character hash of the current time give a
			// 96-character ID. It is saved right away, so later calls return the same value.
			mashId = JMUtil.GenerateUniqueId (64) + JMUtil.MD5 (DateTime.Now.ToString ());
			PlayerPrefs.SetString("JewelMashId", mashId);
			PlayerPrefs.Save();
		}

		return mashId;
	}

	static public string GetPlatformTitle()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return "iOS";
		} 
		else if (Application.platform == RuntimePlatform.WP8Player)
		{
			return "WP8";
		} 
		else if (Application.platform == RuntimePlatform.Android)
		{
			return "Android";
		}
		
		// Every other platform, including desktop players, reports "Editor".
		return "Editor";
	}

	static public float GetiOSVersion()
	{
		float version = -1.0f;
		
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// The major version before the first dot is read, so "iPhone OS 10.3" gives 10. Outside
			// iOS the result is -1; when that part is not a number, 0.
			string osString = SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty);
			float.TryParse(osString.Split('.')[0], out version);
		}
		
		return version;
	}


	
	static public string Base64Encode(string input)
	{
		return Convert.ToBase64String(StringToByte(input));
	}
	
	static public string Base64Decode(string encoded)
	{
		byte[] data = Convert.FromBase64String(encoded);
		
		return ByteToString(data);
	}
	
	static public string EncryptInt(int raw)
	{
		// Builds "a raw b", where a and b are random values from 10000 to 89999, then encodes it
		// in Base64. For example, 42 may become the encoding of "12345 42 67890", so the same
		// value gives different strings.
		string encrypted = UnityEngine.Random.Range(10000, 90000) + " " + raw + " " + UnityEngine.Random.Range(10000, 90000);
		encrypted = Convert.ToBase64String(StringToByte(encrypted));
		
		return encrypted;
	}
	
	static public int DecryptInt(string encrypted, int defaultValue)
	{
		int raw = defaultValue;
		
		// An empty input, text that does not split into exactly three parts, or a bad Base64
		// string all return defaultValue. The Base64 case is also logged.
		if (encrypted != string.Empty)
		{
			try
			{
				byte[] ba = Convert.FromBase64String(encrypted);
				string decoded = ByteToString(ba);
				// " "[0] is the space character.
				string[] chunks = decoded.Split(" "[0]);

				if (chunks.Length == 3)
				{
				
					if (int.TryParse(chunks[1], out raw))
					{
						raw = int.Parse(chunks[1]);
					}
					else
					{
						// A failed TryParse has set raw to 0, so the default is restored here.
						raw = defaultValue;
					}
				}
			}
			catch (FormatException e) 
			{
				Debug.Log(e.Message + ": '" + encrypted + "'");
			}
		}
		
		
		return raw;
	}

	static public string GetPictureURL(string graphURL, string facebookID, int? width = null, int? height = null)
	{
		// A null width or height adds nothing to the string, giving "width=&height=".
		string url = graphURL + facebookID + "/picture?width=" + width + "&height=" + height + "&redirect=true";
		
		return url;
	}
	
	static public Dictionary<string, string> RandomFriend(List<object> friends)
	{
		// Needs a non-empty list. Each entry must be a dictionary holding id, first_name and
		// picture.data.url, or a cast or lookup throws.
		Dictionary<string, object> dict = (Dictionary<string, object>)(friends[UnityEngine.Random.Range(0, friends.Count)]);
		Dictionary<string, string> entry = new Dictionary<string, string>();
		
		entry["id"] = (string)(dict["id"]);
		entry["first_name"] = (string)(dict["first_name"]);

		Dictionary<string, object> pictureObj =	(Dictionary<string, object>)dict["picture"];
		Dictionary<string, object> dataObj = (Dictionary<string, object>)pictureObj["data"];
		entry["image_url"] = (string)dataObj["url"];
		
		return entry;
	}

	static public Dictionary<string, string> DeserializeJSONProfile(string response)
	{
		var responseObject = Json.Deserialize(response) as Dictionary<string, object>;

		object nameH;
		var profile = new Dictionary<string, string>();

		// Only keys present in the response are copied, so the profile may lack any of name,
		// locale or gender.
		if (responseObject.TryGetValue("name", out nameH)) {
			profile["name"] = (string)nameH;
		} 

		if (responseObject.TryGetValue("locale", out nameH)) {
			profile["locale"] = (string)nameH;
		} 
		
		if (responseObject.TryGetValue("gender", out nameH)) {
			profile["gender"] = (string)nameH;
		} 

		return profile;
	}

	static public List<object> DeserializeScores(string response)
	{
		var responseObject = Json.Deserialize(response) as Dictionary<string, object>;
		object nameH;
		var data = new List<object>();

		// A response without "data" gives an empty list.
		if (responseObject.TryGetValue("data", out nameH))
		{
			data = (List<object>)nameH;
		}

		return data;

	}

	static public List<object> DeserializeJSONFriends(string response)
	{
		var responseObject = Json.Deserialize(response) as Dictionary<string, object>;
		object nameH;
		var friendsList = new List<object>();

		if (responseObject.TryGetValue("invitable_friends", out nameH))
		{
			// Invitable friends come first. Entries from "friends" are appended after them, or to
			// an empty list when the first key is absent.
			friendsList = (List<object>)((Dictionary<string, object>)nameH)["data"];
		}

		if (responseObject.TryGetValue("friends", out nameH))
		{
			friendsList.AddRange((List<object>)((Dictionary<string, object>)nameH)["data"]);
		}

		return friendsList;
	}

	static public string DeserializePictureURLString(string response)
	{
		return(DeserializePictureURLObject(Json.Deserialize(response)));
	}
	
	static public string DeserializePictureURLObject(object pictureObj)
	{
		// pictureObj must be a dictionary whose "data" is a dictionary. A missing url returns
		// null.
		Dictionary<string, object> dataObj = (Dictionary<string, object>)((Dictionary<string, object>)pictureObj)["data"];
		object urlH = null;
		
		if (dataObj.TryGetValue("url", out urlH))
		{
			return(string)urlH;
		}
		
		return null;
	}

	/// <summary>
	/// Builds a w by h texture that keeps the pixels within radius r of (cx, cy) and makes the rest
	/// transparent. Source pixels are read by the same flat index, so the source rows are taken as
	/// w wide.
	/// </summary>
	static public Texture2D CalculateTexture(int h, int w, float r, float cx, float cy, Texture2D sourceTex ) 
	{
		Color[] _color = sourceTex.GetPixels(0, 0, sourceTex.width, sourceTex.height);
		Texture2D tex = new Texture2D( w, h );
		
		for(int i = 0; i < h*w; i++){
			// Integer division already floors. With w = 4, i = 6 gives y = 1 and x = 2.
			int y = Mathf.FloorToInt(i/w);
			int x = Mathf.FloorToInt(i-(y*w));
			
			if(r*r >= ((x-cx) * (x-cx) + (y-cy) * (y-cy))){
				tex.SetPixel(x,y,_color[i]);
			} else {
				tex.SetPixel(x,y,Color.clear);
			}
		}
		// Apply commits the SetPixel changes to the texture. Without it the texture shows none of
		// them.
		tex.Apply();
		
		return tex;
	}
}    
