/*
 * Sets up a level background once, at start. The BackgroundName string chooses which rule applies,
 * and the last unlocked level from ScoreManager decides which BackgroundItems are shown. Then, on
 * devices JMUtil reports as low memory, each Effects object is destroyed. Nothing here runs after
 * Start, so a later unlock changes the background only when the scene loads again.
 */
using UnityEngine;

public class GameBackground : MonoBehaviour
{
    /// <summary>
    /// Index 0 is used by every case; Chest, Ghost, Spider and Bat also use index 1, so their
    /// arrays need at least two entries.
    /// </summary>
    public GameObject[] BackgroundItems;
    public GameObject[] Effects;
    /// <summary>
    /// Compared by exact, case-sensitive match; a name matching no case leaves BackgroundItems as
    /// placed in the scene.
    /// </summary>
    public string BackgroundName = string.Empty;
    void Start()
    {
        if (BackgroundName == "Bridge")
        {
            // The threshold is inclusive: at last unlocked level 49 item 0 shows, at 48 it is
            // hidden.
            if (ScoreManager.instance().GetLastUnlockedLevel() >= 49)
            {
                BackgroundItems[0].SetActive(true);
            }
            else
            {
                BackgroundItems[0].SetActive(false);
            }
        }
        if (BackgroundName == "Chest")
        {
            if (ScoreManager.instance().GetLastUnlockedLevel() >= 49)
            {
                BackgroundItems[0].SetActive(false);
                BackgroundItems[1].SetActive(true);
            }
            else
            {
                BackgroundItems[0].SetActive(true);
                BackgroundItems[1].SetActive(false);
            }

        }

        if (BackgroundName == "Gate")
        {
            // Opposite sense to Bridge: reaching 91 hides item 0, so at level 100 it is off and at
            // 90 it is on.
            if (ScoreManager.instance().GetLastUnlockedLevel() >= 91)
            {
                BackgroundItems[0].SetActive(false);
            }
            else
            {
                BackgroundItems[0].SetActive(true);
            }
        }

        if (BackgroundName == "Key")
        {
            if (ScoreManager.instance().GetLastUnlockedLevel() >= 91)
            {
                BackgroundItems[0].SetActive(false);
            }
            else
            {
                BackgroundItems[0].SetActive(true);
            }
        }

        if (BackgroundName == "Ghost")
        {
            if (ScoreManager.instance().GetLastUnlockedLevel() >= 211)
            {
                BackgroundItems[0].SetActive(false);
                BackgroundItems[1].SetActive(true);
            }
            else
            {
                BackgroundItems[0].SetActive(true);
                BackgroundItems[1].SetActive(false);
            }
        }

        if (BackgroundName == "Spider")
        {
            if (ScoreManager.instance().GetLastUnlockedLevel() >= 231)
            {
                BackgroundItems[0].SetActive(false);
                BackgroundItems[1].SetActive(true);
            }
            else
            {
                BackgroundItems[0].SetActive(true);
                BackgroundItems[1].SetActive(false);
            }
        }

        if (BackgroundName == "Bat")
        {
            if (ScoreManager.instance().GetLastUnlockedLevel() >= 251)
            {
                BackgroundItems[0].SetActive(false);
                BackgroundItems[1].SetActive(true);
            }
            else
            {
                BackgroundItems[0].SetActive(true);
                BackgroundItems[1].SetActive(false);
            }
        }

        // Effects are removed only on low-memory devices; elsewhere they stay as placed.
        if (JMUtil.IsLowMemoryDevice()) {
			for (int i = 0; i < Effects.Length; i++)
            {
				Destroy (Effects [i]);
				Resources.UnloadUnusedAssets ();
			}
		}

    }
}
