/*
 * Runs in a loading scene. On start it shows a loading board, frees unused assets and memory, then
 * loads the scene whose name was placed in Destination beforehand.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelLoader : MonoBehaviour {
    /// <summary>
    /// Must be set to a scene name before this scene starts; it is static so the value survives the
    /// scene change.
    /// </summary>
    public static string Destination = string.Empty;

// Use this for initialization
	void Start () {
        StartCoroutine(LoadDestination());
	}
	
	IEnumerator LoadDestination()
    {
        GameObject LoadingObject = Instantiate(Resources.Load("LoadingBoard") as GameObject);
        LoadingObject.transform.localScale = new Vector3(1.3f, 1.3f, 1.0f);
        LoadingBoard loading = LoadingObject.GetComponent<LoadingBoard>();
        loading.SetBoard(1);
        // Waits one frame so the loading board is drawn before the unload and garbage collection,
        // which may stall.
        yield return null;
        Resources.UnloadUnusedAssets();
        GC.Collect();
        yield return new WaitForSeconds(0.5f);

        SceneManager.LoadScene(Destination);
    }
}
