/*
 * Keeps a key-value store and a player start point that outlive scene loads, since its object is
 * kept across loads. Scene changes go through LoadeScene, which raises sceneWillUnload before
 * loading. On the engine's sceneLoaded it raises sceneDidLoaded and only then clears the start
 * override, so listeners of sceneDidLoaded still see a start point set before the load, while code
 * reading it later does not.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GlobalSaver : Singleton<GlobalSaver>
{
    public event System.Action sceneWillUnload;
    public event System.Action sceneDidLoaded;

    private Dictionary<string, object> data;
    private Vector3 startPoint;

    #region Public properties

    // set for the scene being loaded, by a teleporter
    public bool playerStartOverrided { get; private set; }

    public Vector3 playerStartPoint
    {
        get { return startPoint; }
        set
        {
            startPoint = value;
            playerStartOverrided = true;
        }
    }

    #endregion

    protected override void Awake()
    {
        base.Awake();
        data = new Dictionary<string, object>();
        DontDestroyOnLoad(gameObject);
        SceneManager.sceneLoaded += SceneLoaded;
    }

    public object GetData(string key)
    {
        object value;
        // A key never set gives null.
        data.TryGetValue(key, out value);
        return value;
    }

    public void SetData(string key, object value)
    {
        data[key] = value;
    }

    public void LoadeScene(string scene)
    {
        if (sceneWillUnload != null)
            sceneWillUnload();
        SceneManager.LoadScene(scene);
    }

    private void SceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (sceneDidLoaded != null)
            sceneDidLoaded();
        playerStartOverrided = false;
    }
}
