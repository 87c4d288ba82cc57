// Stands in for the game's own server (SocialManager.APIURL) and the ad config address (AdRotatorConfig.ConfigURL):
// an HTTP server on 127.0.0.1. It checks each request's hash, keeps every player's progress (players.json in the data
// folder), and answers loginv2/saveprogress with "friendscore-", "progressdata-", "time-" and "giftbox-" tokens in the
// form SocialManager.ParseUserData reads. Gifts are entered in gifts.json in the data folder, each given once per player:
// [{"id": "welcome", "code": "500coins", "to": ""}]  ("to": a Facebook user id or device id; empty for every player).
// adconfig.txt in the data folder, else GameServer/adconfig.txt beside the program, is served at ConfigUrl.
// The Facebook stand-in's profile pictures (a blank image) are served at GraphUrl + "<id>/picture".
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;
using Facebook.MiniJSON;

namespace GameServerStandIn
{
	public static class GameServer
	{
		public static string ApiUrl, ConfigUrl, GraphUrl;
		// The cross-promotion icon it serves (a 1x1 PNG): the config's ngi- token is pointed at it, as no other host is reachable.
		static readonly byte[] Icon = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
		// The shared secret SocialManager signs with.
		public static string Secret = "YOUR_SERVER_SECRET";

		class Player
		{
			public int LastLevel, TotalStars, TotalScore;
			public SortedDictionary<int, int[]> Levels = new SortedDictionary<int, int[]>(); // level -> [stars, score]
			public List<string> GiftsGiven = new List<string>();
		}

		static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
		static HttpListener listener;
		static string folder;
		static Dictionary<string, Player> players;

		// Binds http://127.0.0.1:<free port>/ and returns that base URL; players.json and gifts.json live in dataFolder.
		public static string Start(string dataFolder)
		{
			folder = Path.GetFullPath(dataFolder);
			Directory.CreateDirectory(folder);
			string gifts = Path.Combine(folder, "gifts.json");
			if (!File.Exists(gifts)) File.WriteAllText(gifts, "[]");
			string store = Path.Combine(folder, "players.json");
			players = File.Exists(store) ? JsonSerializer.Deserialize<Dictionary<string, Player>>(File.ReadAllText(store), JsonOptions)
				: new Dictionary<string, Player>();

			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			string baseUrl = "http://127.0.0.1:" + port + "/";
			listener = new HttpListener();
			listener.Prefixes.Add(baseUrl);
			listener.Start();
			ApiUrl = baseUrl + "api";
			ConfigUrl = baseUrl + "adconfig";
			GraphUrl = baseUrl + "graph/";
			HttpListener l = listener;
			new Thread(() => Serve(l)) { IsBackground = true, Name = "GameServer" }.Start();
			return baseUrl;
		}

		public static void Stop()
		{
			if (listener != null) listener.Close();
			listener = null;
			ApiUrl = ConfigUrl = GraphUrl = null;
		}

		static void Serve(HttpListener l)
		{
			while (true)
			{
				HttpListenerContext ctx;
				try { ctx = l.GetContext(); }
				catch (Exception) { return; } // closed by Stop
				int status = 200;
				string reply;
				string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
				NameValueCollection form = HttpUtility.ParseQueryString(body);
				lock (players)
				{
					string path = ctx.Request.Url.AbsolutePath;
					try
					{
						if (path == "/api") reply = Api(form, ref status);
						else if (path == "/adconfig") reply = AdConfig(ref status);
						else if (path == "/newgame-icon.png") reply = null;
						else if (path.StartsWith("/graph/")) reply = null; // Facebook profile pictures (SocialManager.GraphURL)
						else { status = 404; reply = "not found"; }
					}
					catch (Exception e) // e.g. a mistyped gifts.json: report it and keep serving
					{
						Console.WriteLine("[GameServer] " + e.Message);
						status = 500;
						reply = "error-" + e.Message;
					}
				}
				byte[] bytes = reply == null ? Icon : Encoding.UTF8.GetBytes(reply);
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = reply == null ? "image/png" : "text/plain; charset=utf-8";
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
				ctx.Response.Close();
			}
		}

		static string AdConfig(ref int status)
		{
			string own = Path.Combine(folder, "adconfig.txt");
			string path = File.Exists(own) ? own : Path.Combine(AppContext.BaseDirectory, "GameServer", "adconfig.txt");
			if (File.Exists(path))
				return System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(path).Trim(), @"\bngi-\S*",
					"ngi-" + Base64(ConfigUrl.Replace("/adconfig", "/newgame-icon.png")));
			status = 404;
			return "no ad config";
		}

		static string Api(NameValueCollection f, ref int status)
		{
			string action = f["action"], token = f["token"] ?? string.Empty;
			string expected;
			if (action == "loginv2")
				expected = MD5(token + Secret + f["friends"] + f["lastlevel"] + f["totalstars"] + f["totalscore"] + f["coins"]
					+ f["totalspent"] + f["adviews"] + f["sessiontime"] + f["sessions"]);
			else if (action == "saveprogress")
				expected = MD5(Secret + token + f["level"] + f["lastlevel"] + f["stars"] + f["totalstars"] + f["score"] + f["totalscore"]
					+ f["coins"] + f["totalspent"] + f["adviews"] + f["sessiontime"] + f["sessions"]);
			else if (action == "logout")
				expected = MD5(Secret + token);
			else if (action == "error")
			{
				Console.WriteLine("[GameServer] error report (level " + f["level"] + ", " + f["platform"] + " " + f["version"] + "): " + f["message"]);
				return "ok";
			}
			else
			{
				status = 400;
				return "error-unknown action";
			}

			if (f["hash"] != expected || (action == "saveprogress" && f["progresssign"] != MD5(f["progress"] + Secret)))
			{
				Console.WriteLine("[GameServer] " + action + ": bad hash");
				status = 403;
				return "error-bad hash";
			}
			if (action == "logout") return "ok";

			string fbId = Facebook.Unity.FB.UserIdOfToken(token);
			Player device = Record("device-" + f["jmid"]), me = fbId == null ? device : Record(fbId);
			if (action == "saveprogress") Save(me, f);

			List<string> reply = new List<string>();
			foreach (string friend in (f["friends"] ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries))
			{
				string score = FriendScore(friend);
				if (score != null) reply.Add(score);
			}
			if (action == "loginv2" && me.Levels.Count > 0) reply.Add("progressdata-" + Base64(Progress(me)));
			int now = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			reply.Add("time-" + Base64(now.ToString()) + "-" + MD5(Secret + now));
			foreach (object g in (List<object>)Json.Deserialize(File.ReadAllText(Path.Combine(folder, "gifts.json"))))
			{
				Dictionary<string, object> gift = (Dictionary<string, object>)g;
				string id = (string)gift["id"], code = (string)gift["code"];
				object to;
				string who = gift.TryGetValue("to", out to) ? (string)to : string.Empty;
				if ((who == string.Empty || who == fbId || who == f["jmid"]) && !me.GiftsGiven.Contains(id) && !device.GiftsGiven.Contains(id))
				{
					me.GiftsGiven.Add(id);
					if (device != me) device.GiftsGiven.Add(id);
					reply.Add("giftbox-" + code + "-" + MD5(Secret + now + f["salt"] + code));
				}
			}
			File.WriteAllText(Path.Combine(folder, "players.json"), JsonSerializer.Serialize(players, JsonOptions));
			return string.Join("!", reply);
		}

		static Player Record(string key)
		{
			Player p;
			if (!players.TryGetValue(key, out p)) players[key] = p = new Player();
			return p;
		}

		// Keeps, per level, more stars or at equal stars the higher score, as ScoreManager.RestoreProgress does.
		static void Save(Player p, NameValueCollection f)
		{
			foreach (string entry in (f["progress"] ?? string.Empty).Split('-'))
			{
				string[] parts = entry.Split(',');
				if (parts.Length != 3) continue;
				int level = DecodeInt(parts[0]), stars = DecodeInt(parts[1]), score = DecodeInt(parts[2]);
				if (level <= 0 || stars <= 0) continue;
				int[] old;
				if (!p.Levels.TryGetValue(level, out old) || old[0] < stars || (old[0] == stars && old[1] < score))
					p.Levels[level] = new[] { stars, score };
			}
			p.LastLevel = Math.Max(p.LastLevel, Int(f["lastlevel"]));
			p.TotalStars = Math.Max(p.TotalStars, Int(f["totalstars"]));
			p.TotalScore = Math.Max(p.TotalScore, Int(f["totalscore"]));
		}

		static string Progress(Player p)
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<int, int[]> l in p.Levels)
				sb.Append(EncodeInt(l.Key) + "," + EncodeInt(l.Value[0]) + "," + EncodeInt(l.Value[1]) + "-");
			return sb.ToString();
		}

		// From the progress held for that player, else from the Facebook stand-in's data file; null if neither knows.
		static string FriendScore(string id)
		{
			int level = 0, stars = 0, score = 0, achievements = 0;
			Player p;
			Dictionary<string, object> entry = null;
			if (File.Exists(Facebook.Unity.FB.UserFile))
				foreach (object o in (Facebook.Unity.FB.LoadUser()["friends"] as List<object>) ?? new List<object>())
					if ((string)((Dictionary<string, object>)o)["id"] == id) entry = (Dictionary<string, object>)o;
			if (players.TryGetValue(id, out p))
			{
				level = p.LastLevel;
				stars = p.TotalStars;
				score = p.TotalScore;
			}
			else if (entry != null && entry.ContainsKey("level"))
			{
				level = Int(entry["level"]);
				stars = Int(entry.GetValueOrDefault("stars"));
				score = Int(entry.GetValueOrDefault("score"));
			}
			else return null;
			if (entry != null) achievements = Int(entry.GetValueOrDefault("achievements"));
			return "friendscore-" + id + "-" + level + "-" + stars + "-" + score + "-" + achievements;
		}

		// JMUtil.EncryptInt / DecryptInt's encoding: Base64 of "<random> <value> <random>".
		static string EncodeInt(int v)
		{
			return Base64(Random.Shared.Next(10000, 90000) + " " + v + " " + Random.Shared.Next(10000, 90000));
		}

		static int DecodeInt(string s)
		{
			try
			{
				string[] parts = Encoding.UTF8.GetString(Convert.FromBase64String(s)).Split(' ');
				return parts.Length == 3 ? Int(parts[1]) : 0;
			}
			catch (FormatException) { return 0; }
		}

		static int Int(object v)
		{
			int i;
			return v != null && int.TryParse(v.ToString(), out i) ? i : 0;
		}

		static string Base64(string s)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
		}

		static string MD5(string s)
		{
			return Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(s)));
		}
	}
}
