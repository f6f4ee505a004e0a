/*
 * Water source in the bucket chain. Activate enables its trigger; interacting swaps the empty
 * bucket for a full one and disables the trigger again. The saved value is just whether the
 * trigger is enabled, so a reload restores only a well that was armed and not yet used.
 */
using UnityEngine;

public class Well : Activator, IInteractable, ISavable
{
    public override void Activate()
    {
        GetComponentInChildren<BoxCollider2D>().enabled = true;
    }

    #region IInteractable implementation

    void IInteractable.Interact()
    {
        Singleton<EffectsSpawner>.instance.SpawnText(transform.position, "ведро наполнено", Color.white, false);
        Singleton<InventoryController>.instance.ReplaceItem("Granny_Bucket_Empty", "Granny_Bucket_Full");
        GetComponentInChildren<BoxCollider2D>().enabled = false;
    }

    #endregion

    #region ISavable implementation

    object ISavable.GetSaveData()
    {
        return GetComponentInChildren<BoxCollider2D>().enabled;
    }

    void ISavable.SetLoadData(object loadData)
    {
        bool activated = (bool)loadData;
        if (activated)
            GetComponentInChildren<BoxCollider2D>().enabled = true;
    }

    string ISavable.SaveKey()
    {
        return "Granny_Well";
    }

    #endregion
}
