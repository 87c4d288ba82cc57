/*
 * Holds per-level best stars and scores, plus booster counts, in memory. They are loaded from
 * PlayerPrefs on first access through instance() and written back as JMUtil-encoded strings under
 * keys of the form levelN-score, levelN-stars and boosterN. The level arrays are indexed by level
 * number with slot 0 unused, so the loops start at 1. Completions and failures are also reported
 * to SocialManager, and GetProgressData and RestoreProgress turn the level table into one string
 * and merge such a string back in.
 */
using UnityEngine;

/// <summary>
/// Writes the completed and failed levels
/// </summary>
public class ScoreManager
{
    private static ScoreManager current;
	/// <summary>
	/// 401 slots hold levels 1 to 400.
	/// </summary>
	private int[] levelStars = new int[401];
	private int[] levelScores = new int[401];
	private int[] boosters = new int[10];
	/// <summary>
	/// Encoded copy of each booster count; reads decode from here and refresh boosters, so every
	/// write must update both arrays.
	/// </summary>
	private string[] boosterRefs = new string[10];
	
	public static ScoreManager instance(){
		if(current == null){
			current = new ScoreManager();
			current.init();
		}
		return current;
	}
	/// <summary>
	/// Loads the score and stars of each level and the count of each booster, then builds
	/// boosterRefs from the loaded counts.
	/// </summary>
	private void init(){
		for(int i=1;i<levelScores.Length;i++){
			levelScores[i] = JMUtil.DecryptInt(PlayerPrefs.GetString("level" + i + "-score", string.Empty),0);
            levelStars[i] = JMUtil.DecryptInt(PlayerPrefs.GetString("level" + i + "-stars", string.Empty), 0);
		}	
		
		for(int i=0; i< boosters.Length; i++){
			boosters[i] = JMUtil.DecryptInt(PlayerPrefs.GetString("booster" + i, string.Empty), 0);
			boosterRefs[i] = JMUtil.EncryptInt(boosters[i]);
		}
	}
	
	public void ResetAll(){
		for(int i=1;i<levelScores.Length;i++){
			levelScores[i] = 0;
			levelStars[i] = 0;
		}		
		for(int i=0;i<boosters.Length;i++){
			boosters[i] = 0;
			boosterRefs[i] = JMUtil.EncryptInt(boosters[i]);
		}
		SaveData();
	}

    public string GetProgressData()
    {
        // Emits an entry only for levels with at least one star, each written as encoded level,
        // stars and score joined by commas and ended with a hyphen. The split in RestoreProgress
        // therefore requires that encoded values contain neither character.
        string result = string.Empty;
        for(int i=1;i<levelStars.Length;i++){
			if(levelStars[i]> 0){
                result += JMUtil.EncryptInt(i) + "," + JMUtil.EncryptInt(levelStars[i]) + "," + JMUtil.EncryptInt(levelScores[i]) + "-";
			}
		}
		return result;
    }

    public void RestoreProgress(string progressData)
    {
        string[] levels = progressData.Split('-');
        foreach (string s in levels)
        {
            string[] levelinfo = s.Split(',');
            if (levelinfo.Length == 3)
            {
                int level = JMUtil.DecryptInt(levelinfo[0], 0);
                int stars = JMUtil.DecryptInt(levelinfo[1], 0);
                int score = JMUtil.DecryptInt(levelinfo[2], 0);

                // An entry is kept only for a level within 1 to TotalLevels, with 1 to 3 stars and
                // a positive score; the empty segment after the trailing hyphen already fails the
                // three-field test above.
                if (level > 0 && level <= LevelFactory.TotalLevels && stars > 0 && stars <= 3 && score > 0)
                {
                    bool isUpdated = false;
                    // Incoming data wins on more stars, or on equal stars with a higher score.
                    // Example: with 2 stars and 5000 stored locally, an incoming 2 and 6000
                    // replaces both, while an incoming 1 and 9000 is ignored.
                    if (GetLevelStars(level) < stars)
                    {
                        isUpdated = true;
                    }
                    else if (GetLevelStars(level) == stars && GetBestScore(level) < score)
                    {
                        isUpdated = true;
                    }

                    if (isUpdated)
                    {
                        levelStars[level] = stars;
                        levelScores[level] = score;
                    }
                }
            }
        }
        // Saves all levels and boosters whether or not anything changed.
        SaveData();
    }

    public void OnLevelCompleted(int level, int stars, int score)
    {
        // Score and stars are maximised separately, so the stored pair can come from different
        // runs; the server still receives this run's values.
        if (levelScores[level] < score) {
            levelScores[level] = score;
        }
        if (levelStars[level] < stars) {
            levelStars[level] = stars;
        }

        //Saving data in local
        PlayerPrefs.SetString("level" + level + "-score", JMUtil.EncryptInt(levelScores[level]));
        PlayerPrefs.SetString("level" + level + "-stars", JMUtil.EncryptInt(levelStars[level]));
        PlayerPrefs.Save();
        // sync with server
        SocialManager.current.SaveLevelProgress(level, stars, score, GameManager.current.getLevel().MovesLeft, GameManager.current.getLevel().TimeLeft, true, string.Empty);
        Leaderboards.current.SubmitLeaderBoardScore();

    }
    public void OnMissionFailed(int level, int stars, int score, int movesLeft, int timeLeft, string reason)
    {
        SocialManager.current.SaveLevelProgress(level, stars, score, movesLeft, timeLeft, false, reason);
    }
    public void SaveData()
    {
        //Saving data in local
        for(int i=1;i<levelStars.Length;i++){
            PlayerPrefs.SetString("level" + i + "-score", JMUtil.EncryptInt(levelScores[i]));
            PlayerPrefs.SetString("level" + i + "-stars", JMUtil.EncryptInt(levelStars[i]));
        }
		SaveBoosters();
        PlayerPrefs.Save();
    }
	
	private void SaveBoosters(){
		for(int i=0;i<boosters.Length;i++){
			PlayerPrefs.SetString("booster" + i, JMUtil.EncryptInt(boosters[i]));
		}
	}
	
	public void SetBoosterCount(int boosterNumber, int count){
		// Changes memory only; the count reaches PlayerPrefs on the next SaveData or booster save.
		boosters[boosterNumber] = count;
		boosterRefs[boosterNumber] = JMUtil.EncryptInt(boosters[boosterNumber]);
	}
	
	public int GetBoosterCount(int boosterNumber){
		if(boosterNumber>=boosters.Length){
			return 0;
		}
		boosters[boosterNumber] = JMUtil.DecryptInt(boosterRefs[boosterNumber], 0);
		// Stored values outside 0 to 10000 are reported clamped, while the stored value itself
		// stays as decoded.
		return Mathf.Clamp(boosters[boosterNumber], 0, 10000);		
		
	}
	public void AddBooster(int boosterNumber, int addition){
		if(boosterNumber>=boosters.Length){
			return;
		}
		// The result is written to both arrays and saved at once.
		boosters[boosterNumber] =JMUtil.DecryptInt(boosterRefs[boosterNumber], 0);
		boosters[boosterNumber]+=addition;
		boosterRefs[boosterNumber] = JMUtil.EncryptInt(boosters[boosterNumber]);
		SaveBoosters();
		PlayerPrefs.Save();
	}

	public void OnBoosterUse(int boosterNumber)
	{
		if(boosterNumber>=boosters.Length){
			return;
		}
		boosters[boosterNumber] =JMUtil.DecryptInt(boosterRefs[boosterNumber], 0);
		boosters[boosterNumber]--;
		// Using a booster never drives the count below zero.
		if(boosters[boosterNumber] <0){
			boosters[boosterNumber] = 0;
		}
		boosterRefs[boosterNumber] = JMUtil.EncryptInt(boosters[boosterNumber]);
		SaveBoosters();
		PlayerPrefs.Save();
		
		// Only boosters 0 to 4 are tallied in the session, and only when a SessionManager exists.
		if(boosterNumber == 0 && SessionManager.current != null){
			SessionManager.current.Booster1Use ++;
		}
		if(boosterNumber == 1 && SessionManager.current != null){
			SessionManager.current.Booster2Use ++;
		}
		if(boosterNumber == 2 && SessionManager.current != null){
			SessionManager.current.Booster3Use ++;
		}
		if(boosterNumber == 3 && SessionManager.current != null){
			SessionManager.current.Booster4Use ++;
		}
		if(boosterNumber == 4 && SessionManager.current != null){
			SessionManager.current.Booster5Use ++;
		}
		
		
		
	}

    public int GetLastUnlockedLevel()
    {
		int lastLevel = 0;
		// Takes the highest level with any stars, even if earlier levels have none, and adds one.
		// Example: stars on levels 1 to 12 and on 15 give 16; no stars at all gives 1, and the
		// clamp keeps the result within 1 to TotalLevels.
		for(int i=1;i<levelStars.Length;i++){
			if(levelStars[i] > 0){
				lastLevel = i;
			}
		}
		lastLevel ++;
        lastLevel =Mathf.Clamp(lastLevel, 1, LevelFactory.TotalLevels);
		return lastLevel;
    }
	
	public int GetLevelStars(int level){
		return levelStars[level];
	}
	public int GetBestScore(int level){
		return levelScores[level];
	}
	public int GetTotalLevels(){
		return LevelFactory.TotalLevels;
	}

	public int GetTotalCollectedStars(){
		int result = 0;
		for(int i=1;i<levelStars.Length;i++){
			result += levelStars[i];
		}
		return result;
	}
	
	public int GetTotalChapterStars(int chapter){
		// Chapter 1 spans levels 1 to 150 and chapter 2 spans levels 151 to 350; any other chapter
		// gives 0.
		int result = 0;
		if(chapter == 1){
			for(int i=1;i<=150;i++){
				result += levelStars[i];
			}
		}
		if(chapter == 2){
			for(int i=151;i<=350;i++){
				result += levelStars[i];
			}
		}

		return result;
	}
	
	public int GetTotalPossibleStars(){
		return GetTotalLevels()*3;
	}
	
	public int GetTotalScore(){
		int result=0;
		for(int i=1;i<levelScores.Length;i++){
			result+= levelScores[i];
		}
		return result;
	}
}
