/*
 * Removes a barrier object when activated and keeps that fact as a saved bool; loading true
 * removes the barrier again.
 */
using UnityEngine;

public class Dante : Activator, ISavable
{
    public GameObject barrier;
    private bool activated;

    public override void Activate()
    {
        activated = true;
        Destroy(barrier);
    }

    #region ISavable implementation

    void ISavable.SetLoadData(object loadData)
    {
        activated = (bool)loadData;
        if (activated)
            Destroy(barrier);
    }

    object ISavable.GetSaveData()
    {
        return activated;
    }

    string ISavable.SaveKey()
    {
        return "Dante";
    }

    #endregion
}
