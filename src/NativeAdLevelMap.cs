/*
 * Shows a promoted game's icon from the ad rotator when a title and icon are set and it has not
 * been clicked before; clicking it opens the rotator's URL.
 */
using UnityEngine;
using UnityEngine.UI;
using Elreno.Adrotator;

public class NativeAdLevelMap : MonoBehaviour
{
    public static NativeAdLevelMap current;
    
    public GameObject NewGameObject;
    public Image NewGameIcon;
    
    void Awake()
    {
        current = this;
    }

    void Start()
    {
        bool allowClick = false;

        if (MyAdRotator.current != null)
        {
            // An empty code always allows the icon; otherwise a saved "yes" under NewGameClick
            // plus the code keeps it hidden.
            if (MyAdRotator.current.NewGameCode == string.Empty || PlayerPrefs.GetString("NewGameClick" + MyAdRotator.current.NewGameCode, "no") == "no")
            {
                allowClick = true;
            }

            if (MyAdRotator.current.NewGameTitle != string.Empty && MyAdRotator.current.NewGameIcon != null && allowClick)
            {
                NewGameIcon.sprite = MyAdRotator.current.NewGameIcon;
                NewGameObject.SetActive(true);
            }
        }
    }

    public void NewGameDownload()
    {
        string url = MyAdRotator.current.NewGameURL;

        if (MyAdRotator.current.NewGameCode != string.Empty)
        {
            // Saved at once so the icon stays hidden on later launches; with an empty code nothing
            // is stored and the icon stays.
            PlayerPrefs.SetString("NewGameClick" + MyAdRotator.current.NewGameCode, "yes");
            PlayerPrefs.Save();
            NewGameObject.SetActive(false);
        }

        Application.OpenURL(url);
    }
}
