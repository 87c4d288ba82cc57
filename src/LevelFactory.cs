/*
 * Global static level settings: chapter names, current and total level counts, with the chapter 1
 * name switching on low-memory devices.
 */
using UnityEngine;

public partial class LevelFactory
{
    public static int version = 1053;
    public static string Chapter1Name
    {
        get
        {
			// Evaluated on every read, not cached.
			if (JMUtil.IsLowMemoryDevice())
			{
            	return "LevelMapLow";
			}
			else
			{
				return "LevelMap";
			}
        }
    }
    public static string Chapter2Name
    {
        get
        {
            return "Chapter 2";
        }
    }

	public static int UnlockLevelEffect = -1;
	public static int CurrentLevel = 1;
	public static int TotalLevels = 302;
}
