/*
 * Caches prefabs loaded from Resources by path, behind a lazily created singleton that persists
 * across scenes. LoadPuzzle maps a puzzle index to a path under Puzzles and goes through the same
 * cache. Each scene load clears the cache and asks Unity to unload assets that nothing references.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceManager : MonoBehaviour
{
    private static ResourceManager _current;
    private Dictionary<string, GameObject> gameObjectResources;
	
	/// <summary>
	/// First access creates a named host object, keeps it alive with DontDestroyOnLoad and calls
	/// init, so the cache exists before any load.
	/// </summary>
	public static ResourceManager current
    {
        get
        {
            if (_current == null)
            {
                GameObject singleton = new GameObject();
                singleton.name = "ResourceManager";
                DontDestroyOnLoad(singleton);
                _current = singleton.AddComponent<ResourceManager>();
                _current.init();
            }
            return _current;
        }
    }

    private void init()
    {
        gameObjectResources = new Dictionary<string, GameObject>();
    }

    /// <summary>
    /// Each path is loaded once; a null result is cached too, so a missing resource is not retried
    /// until the cache is cleared.
    /// </summary>
    public GameObject LoadGameObject(string path) {
        if (!gameObjectResources.ContainsKey(path)) {
            gameObjectResources[path] = (GameObject) Resources.Load(path);
        }
        return gameObjectResources[path];
    }
    
    public GameObject LoadPuzzle(int index)
    {
        string path = string.Empty;
        // Indexes outside 0 to 15 leave path empty, giving the bare path Puzzles/.
        switch (index)
        {
            case 0: path = "Ship"; break;
            case 1: path = "Skull"; break;
            case 2: path = "Chest"; break;
            case 3: path = "Dagger"; break;
            case 4: path = "Sword"; break;
            case 5: path = "Crate"; break;
            case 6: path = "Fire"; break;
            case 7: path = "Inferno"; break;
            case 8: path = "Switch"; break;
            case 9: path = "GemPuzzle"; break;
            case 10: path = "MysteryPuzzle"; break;
            case 11: path = "SwitchSmall"; break;
            case 12: path = "SkullReplace"; break;
            case 13: path = "Ghost"; break;
            case 14: path = "Bat"; break;
            case 15: path = "MysteryPuzzle2"; break;
        }
        return LoadGameObject("Puzzles/" + path);
    }

    /// <summary>
    /// Dropping the cached references first lets UnloadUnusedAssets free prefabs that only this
    /// cache was holding.
    /// </summary>
    public void UnloadAssets() {
        if (gameObjectResources != null)
        {
            gameObjectResources = new Dictionary<string, GameObject>();
        }
        Resources.UnloadUnusedAssets();
    }

    void OnLevelWasLoaded()
    {
        UnloadAssets();
    }
}
