using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Hands the total score and the saved progress to the platform's game service through the
/// engine's social API, signing the player in first when needed.
/// </summary>
public class Leaderboards {

	public const string TotalScoreBoard = "totalscore";
	public const string ProgressSlot = "progress";

	private static Leaderboards _current = null;
	public static Leaderboards current
	{
		get{
			if( _current == null )
			{
				_current = new Leaderboards();
			}
			return _current;
		}
	}

	public void SubmitLeaderBoardScore()
	{
		long score = ScoreManager.instance().GetTotalScore();
		SignIn( delegate( bool signedIn ) {
			if( signedIn )
			{
				Social.ReportScore( score , TotalScoreBoard , null );
			}
		});
	}

	public void SaveToCloud()
	{
		string progress = ScoreManager.instance().GetProgressData();
		SignIn( delegate( bool signedIn ) {
			if( signedIn )
			{
				GameService.Instance.SaveGame( ProgressSlot , progress , null );
			}
		});
	}

	private void SignIn( System.Action<bool> then )
	{
		if( Social.localUser.authenticated )
		{
			then( true );
		}
		else
		{
			Social.localUser.Authenticate( then );
		}
	}
}
