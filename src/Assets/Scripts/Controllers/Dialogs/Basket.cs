/*
 * Bucket pickup in a quest chain. Activate enables its trigger collider. Interacting adds the
 * empty bucket to the inventory, activates the well and destroys the object. Its
 * Idle/Activated/Destroyed state is saved under a fixed key, so a reload re-enables the trigger or
 * removes the basket again.
 */
using UnityEngine;

public class Basket : Activator, IInteractable, ISavable
{
    public Activator well;

    private State state;

    public override void Activate()
    {
        EnableTrigger();
        state = State.Activated;
    }

    #region IInteractable implementation

    void IInteractable.Interact()
    {
        Singleton<InventoryController>.instance.AddItem("Granny_Bucket_Empty");
        Singleton<EffectsSpawner>.instance.SpawnText(transform.position, "подобран предмет: ведро", Color.white, true);
        well.Activate();
        // State is set before Destroy so that a Savable on this object, which saves in its
        // OnDestroy, records Destroyed.
        state = State.Destroyed;
        Destroy(gameObject);
    }

    #endregion

    #region ISavable implementation

    private void EnableTrigger()
    {
        gameObject.GetComponentInChildren<BoxCollider2D>().enabled = true;
    }

    void ISavable.SetLoadData(object loadData)
    {
        state = (State)loadData;
        if (state == State.Activated)
        {
            EnableTrigger();
        }
        else if (state == State.Destroyed)
        {
            Destroy(gameObject);
        }
    }

    object ISavable.GetSaveData()
    {
        return state;
    }

    string ISavable.SaveKey()
    {
        return "GrannyBasketDestroyed";
    }

    #endregion

    private enum State
    {
        Idle,
        Activated,
        Destroyed
    }
}
