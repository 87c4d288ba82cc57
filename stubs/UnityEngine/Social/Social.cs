// Stands in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms) and the
// platform game service behind it (sign-in, leaderboards, cloud save). Nothing leaves the process:
// the service signs in the local player, records what it is given, for tests to read, and prints a line for each score and save.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		private static ISocialPlatform active;
		public static ISocialPlatform Active
		{
			get { return active ?? (active = GameService.Instance); }
			set { active = value; }
		}
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Active.ReportScore(score, board, callback);
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
	}

	/// <summary>The game service: sign-in of the local player, leaderboard scores, one save per slot.</summary>
	public class GameService : ISocialPlatform, ILocalUser
	{
		public static readonly GameService Instance = new GameService();
		/// <summary>Every score reported while signed in: (board, score), oldest first.</summary>
		public static readonly List<KeyValuePair<string, long>> ReportedScores = new List<KeyValuePair<string, long>>();
		/// <summary>The last data saved to each cloud slot.</summary>
		public static readonly Dictionary<string, string> SavedGames = new Dictionary<string, string>();

		private bool signedIn;

		public ILocalUser localUser { get { return this; } }
		public bool authenticated { get { return signedIn; } }

		public void Authenticate(Action<bool> callback)
		{
			signedIn = true;
			if (callback != null) callback(true);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (signedIn)
			{
				ReportedScores.Add(new KeyValuePair<string, long>(board, score));
				EngineHost.Output("[social] score " + score + " to " + board);
			}
			if (callback != null) callback(signedIn);
		}

		/// <summary>Cloud save (the platform plugin's saved-game call): replaces the slot's data.</summary>
		public void SaveGame(string slot, string data, Action<bool> callback)
		{
			if (signedIn)
			{
				SavedGames[slot] = data;
				EngineHost.Output("[social] cloud save " + slot + " (" + data.Length + " bytes)");
			}
			if (callback != null) callback(signedIn);
		}
	}
}
