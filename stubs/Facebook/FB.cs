// Stands in for the Facebook SDK for Unity (Facebook.Unity): signs in as the user in Facebook/facebook-user.json
// (or the file FB.UserFile names), answers Graph reads about that user and friends in Graph's JSON form, and records
// and prints (Debug.Log) what is posted, shared, requested and logged. Callbacks come on a later frame, as the SDK's do.
// The access token is kept in PlayerPrefs, so a restart stays signed in and a new device does not.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Facebook.MiniJSON;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST, DELETE }

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
	}
	public interface IGraphResult : IResult { }
	public interface ILoginResult : IResult { }
	public interface IShareResult : IResult { }
	public interface IAppRequestResult : IResult { }

	class FBResult : IGraphResult, ILoginResult, IShareResult, IAppRequestResult
	{
		public string Error { get; private set; }
		public string RawResult { get; private set; }

		public FBResult(Dictionary<string, object> reply)
		{
			RawResult = Json.Serialize(reply);
			object err;
			if (reply.TryGetValue("error", out err)) Error = (string)((Dictionary<string, object>)err)["message"];
		}
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string TokenString { get; private set; }
		public string UserId { get; private set; }
		public DateTime ExpirationTime { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }

		public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
		{
			TokenString = tokenString;
			UserId = userId;
			ExpirationTime = expirationTime;
			Permissions = permissions;
		}
	}

	public static class FB
	{
		// The signed-in user's data file: id, name, first_name, gender, locale, friends [{id, name, first_name, and for
		// the game server stand-in level, stars, score, achievements}], and "cancel_login": true to cancel logins.
		public static string UserFile = Environment.GetEnvironmentVariable("FACEBOOK_USER_FILE")
			?? Path.Combine(AppContext.BaseDirectory, "Facebook", "facebook-user.json");
		// Everything posted, shared, requested and logged, in order.
		public static readonly List<string> Records = new List<string>();

		const string TokenKey = "facebook-standin-token";
		static Plugin plugin;

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			// onHideUnity is never called and authResponse is ignored; the SDK can call
			// onHideUnity around its dialogs.
			Later(() =>
			{
				IsInitialized = true;
				AccessToken.CurrentAccessToken = LoadToken();
				if (onInitComplete != null) onInitComplete();
			});
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			// No login dialog is shown: every requested permission is granted at once, and only
			// the data file's cancel_login flag cancels, whereas with the SDK the player decides.
			Later(() =>
			{
				Dictionary<string, object> user = LoadUser();
				Dictionary<string, object> reply = new Dictionary<string, object>();
				object cancel;
				if (user.TryGetValue("cancel_login", out cancel) && cancel is bool && (bool)cancel)
				{
					reply["cancelled"] = true;
					Record("login cancelled");
				}
				else
				{
					string id = (string)user["id"];
					List<string> granted = new List<string>(permissions ?? new[] { "public_profile" });
					// The token is the user id, a bar and a random hex string, so UserIdOfToken
					// can read the id back; Facebook's tokens carry no readable user id.
					AccessToken token = new AccessToken(id + "|" + Guid.NewGuid().ToString("N"), id, DateTime.UtcNow.AddDays(60), granted);
					AccessToken.CurrentAccessToken = token;
					PlayerPrefs.SetString(TokenKey, Json.Serialize(new Dictionary<string, object> {
						{ "token", token.TokenString }, { "user_id", id }, { "expires", token.ExpirationTime.Ticks }, { "permissions", granted } }));
					PlayerPrefs.Save();
					reply["access_token"] = token.TokenString;
					reply["user_id"] = id;
					reply["permissions"] = granted;
					Record("login as " + id + " " + user["name"] + " (" + string.Join(",", granted) + ")");
				}
				if (callback != null) callback(new FBResult(reply));
			});
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
			PlayerPrefs.SetString(TokenKey, string.Empty);
			PlayerPrefs.Save();
			Record("logout");
		}

		public static void ActivateApp()
		{
			Record("activate app");
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			string form = formData == null ? string.Empty : " " + Json.Serialize(formData);
			Later(() =>
			{
				Dictionary<string, object> reply = Graph(query, method, form);
				if (callback != null) callback(new FBResult(reply));
			});
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData)
		{
			Later(() =>
			{
				// The WWWForm's fields are ignored and only " (form)" is recorded, unlike the SDK,
				// which sends them with the request.
				Dictionary<string, object> reply = Graph(query, method, " (form)");
				if (callback != null) callback(new FBResult(reply));
			});
		}

		public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
		{
			// No share dialog appears and the share always succeeds with a made-up post id, where
			// with the SDK the player can cancel.
			Later(() =>
			{
				string postId = (IsLoggedIn ? AccessToken.CurrentAccessToken.UserId : "0") + "_" + NewId();
				Record("feed share " + postId + " to=" + toId + " link=" + link + " name=" + linkName + " caption=" + linkCaption
					+ " description=" + linkDescription + " picture=" + picture);
				if (callback != null) callback(new FBResult(new Dictionary<string, object> { { "id", postId } }));
			});
		}

		// The request goes to the ids in `to`, or, as if the player picked them in the dialog, to the first friends.
		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			// filters, excludeIds and data are ignored, and the ids in to are not checked against
			// the friends list.
			Later(() =>
			{
				List<string> recipients = new List<string>();
				if (to != null) recipients.AddRange(to);
				else
					foreach (object f in Friends(LoadUser()))
						if (recipients.Count < (maxRecipients ?? int.MaxValue)) recipients.Add((string)((Dictionary<string, object>)f)["id"]);
				string request = NewId();
				Record("app request " + request + " \"" + title + "\" \"" + message + "\" to " + string.Join(",", recipients));
				if (callback != null) callback(new FBResult(new Dictionary<string, object> { { "request", request }, { "to", recipients } }));
			});
		}

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			// Events and purchases are only recorded and logged; unlike the SDK, nothing is sent
			// to Facebook.
			Record("app event " + logEvent + " " + valueToSum + " " + Json.Serialize(parameters));
		}

		public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
		{
			Record("purchase " + logPurchase + " " + currency + " " + Json.Serialize(parameters));
		}

		// The user id a token was issued for (what a server learns from Graph's debug_token); null if none.
		internal static string UserIdOfToken(string token)
		{
			int bar = token == null ? -1 : token.IndexOf('|');
			return bar > 0 ? token.Substring(0, bar) : null;
		}

		internal static Dictionary<string, object> LoadUser()
		{
			return (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(UserFile));
		}

		static List<object> Friends(Dictionary<string, object> user)
		{
			object f;
			return user.TryGetValue("friends", out f) ? (List<object>)f : new List<object>();
		}

		static Dictionary<string, object> Graph(string query, HttpMethod method, string form)
		{
			Dictionary<string, object> user = LoadUser();
			string[] pq = query.Split(new[] { '?' }, 2);
			string[] path = pq[0].Trim('/').Split('/');
			Match fm = Regex.Match(pq.Length > 1 ? pq[1] : string.Empty, @"(?:^|&)fields=([^&]*)");
			string fields = fm.Success ? Uri.UnescapeDataString(fm.Groups[1].Value) : "id,name";

			// Only the signed-in user's own node (GET) and a POST to one of its edges are
			// answered; every other path fails with code 100, though real Graph would serve many
			// of them.
			if (!IsLoggedIn)
				return GraphError("An active access token must be used to query information about the current user.", "OAuthException", 2500);
			if (path[0] != "me" && path[0] != (string)user["id"])
				return GraphError("(#803) Some of the aliases you requested do not exist: " + path[0], "OAuthException", 803);
			if (method == HttpMethod.GET && path.Length == 1)
				return Node(user, fields, true);
			if (method == HttpMethod.POST && path.Length == 2)
			{
				if (!new List<string>(AccessToken.CurrentAccessToken.Permissions).Contains("publish_actions"))
					return GraphError("(#200) Requires extended permission: publish_actions", "OAuthException", 200);
				Record("graph post " + pq[0] + form);
				return path[1] == "scores" ? new Dictionary<string, object> { { "success", true } } : new Dictionary<string, object> { { "id", NewId() } };
			}
			return GraphError("Unsupported " + method + " request: " + query, "GraphMethodException", 100);
		}

		static Dictionary<string, object> Node(Dictionary<string, object> person, string fields, bool isMe)
		{
			Dictionary<string, object> node = new Dictionary<string, object>();
			foreach (string field in SplitTop(fields))
			{
				string name = Regex.Match(field, @"^[^.{(]*").Value.Trim();
				object v;
				// installed is true for every person, while Graph gives it only for people who use
				// the app.
				if (name == "friends" && isMe)
				{
					Match limit = Regex.Match(field, @"\.limit\((\d+)\)");
					Match sub = Regex.Match(field, @"\.fields\(([^()]*)\)");
					node[name] = FriendsEdge(person, sub.Success ? sub.Groups[1].Value : "id,name", limit.Success ? int.Parse(limit.Groups[1].Value) : 25);
				}
				else if (name == "installed") node[name] = true;
				else if (person.TryGetValue(name, out v) && !(v is List<object>)) node[name] = v;
			}
			return node;
		}

		static Dictionary<string, object> FriendsEdge(Dictionary<string, object> user, string fields, int limit)
		{
			List<object> all = Friends(user);
			List<object> data = new List<object>();
			for (int i = 0; i < all.Count && i < limit; i++) data.Add(Node((Dictionary<string, object>)all[i], fields, false));
			return new Dictionary<string, object> { { "data", data }, { "summary", new Dictionary<string, object> { { "total_count", all.Count } } } };
		}

		static List<string> SplitTop(string fields)
		{
			List<string> parts = new List<string>();
			int depth = 0, start = 0;
			for (int i = 0; i <= fields.Length; i++)
			{
				if (i == fields.Length || (fields[i] == ',' && depth == 0))
				{
					parts.Add(fields.Substring(start, i - start));
					start = i + 1;
				}
				else if (fields[i] == '(' || fields[i] == '{') depth++;
				else if (fields[i] == ')' || fields[i] == '}') depth--;
			}
			return parts;
		}

		static Dictionary<string, object> GraphError(string message, string type, int code)
		{
			return new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", message }, { "type", type }, { "code", code } } } };
		}

		static AccessToken LoadToken()
		{
			Dictionary<string, object> t = Json.Deserialize(PlayerPrefs.GetString(TokenKey, string.Empty)) as Dictionary<string, object>;
			if (t == null || new DateTime((long)t["expires"], DateTimeKind.Utc) < DateTime.UtcNow) return null;
			List<string> perms = new List<string>();
			foreach (object p in (List<object>)t["permissions"]) perms.Add((string)p);
			return new AccessToken((string)t["token"], (string)t["user_id"], new DateTime((long)t["expires"], DateTimeKind.Utc), perms);
		}

		static string NewId()
		{
			return Guid.NewGuid().ToString("N").Substring(0, 15);
		}

		static void Record(string what)
		{
			Records.Add(what);
			Debug.Log("[Facebook] " + what);
		}

		static void Later(Action a)
		{
			if (plugin == null)
			{
				GameObject go = new GameObject("UnityFacebookSDKPlugin");
				UnityEngine.Object.DontDestroyOnLoad(go);
				plugin = go.AddComponent<Plugin>();
			}
			plugin.Pending.Add(a);
		}

		// The SDK's own object: its replies reach the game on the next frame.
		class Plugin : MonoBehaviour
		{
			public List<Action> Pending = new List<Action>();

			void Update()
			{
				List<Action> due = Pending;
				Pending = new List<Action>();
				foreach (Action a in due) a();
			}
		}
	}
}
