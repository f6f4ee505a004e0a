/*
 * Stores dialog variables as boxed ints in a string-keyed dictionary, where a missing key reads as
 * 0. The whole dictionary is saved and restored through ISavable under the key DialogContainer.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogContainer : Singleton<DialogContainer>, ISavable
{
    Dictionary<string, object> container;

    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();
        container = new Dictionary<string, object>();
    }

    public int GetInt(string key)
    {
        if (container.ContainsKey(key))
        {
            return (int)container[key];
        }
        else
        {
            return 0;
        }
    }

    public void SetInt(string key, int value)
    {
        container[key] = value;
    }

    public void IncInt(string key)
    {
        if (container.ContainsKey(key))
        {
            // The unboxing cast throws InvalidCastException if a non-int value was stored under
            // this key, for example through loaded data.
            container[key] = (int)container[key] + 1;
        }
        else { container[key] = 1; }
    }

    #region ISavable

    void ISavable.SetLoadData(object loadedData) {
        // The loaded object must be a Dictionary<string, object>, and it replaces the current
        // contents entirely.
        container = (Dictionary<string, object>)loadedData;
    }

    object ISavable.GetSaveData() {
        return container;
    }

    string ISavable.SaveKey() {
        return "DialogContainer";
    }

    #endregion

}
