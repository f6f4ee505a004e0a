/*
 * Connects the ISavable components on its object to GlobalSaver. After a scene loads, each
 * component gets its stored data by key when there is any. The first of scene unload or
 * destruction of this object writes every component's data back, and the saved flag keeps that
 * write to a single time.
 */
using UnityEngine;

public class Savable : MonoBehaviour
{
    private ISavable[] savables;
    private bool saved;

    private void Awake()
    {
        savables = GetComponents<ISavable>();

        GlobalSaver.instance.sceneDidLoaded += SceneDidLoaded;
        GlobalSaver.instance.sceneWillUnload += SceneWillUnload;
    }

    private void OnDestroy()
    {
        // Destroying the object mid-scene, as a picked-up basket does, still records its final
        // state.
        if (!saved)
            SaveData();
        GlobalSaver.instance.sceneDidLoaded -= SceneDidLoaded;
        GlobalSaver.instance.sceneWillUnload -= SceneWillUnload;
    }

    private void SceneWillUnload()
    {
        if (!saved)
            SaveData();
    }

    private void SceneDidLoaded()
    {
        foreach (ISavable savable in savables)
        {
            object loadData = GlobalSaver.instance.GetData(savable.SaveKey());
            // Null means nothing is stored for the key yet, so the values set in Awake stay.
            if (loadData != null)
                savable.SetLoadData(loadData);
        }
    }

    private void SaveData()
    {
        saved = true;
        foreach (ISavable savable in savables)
        {
            object saveData = savable.GetSaveData();
            GlobalSaver.instance.SetData(savable.SaveKey(), saveData);
        }
    }
}
