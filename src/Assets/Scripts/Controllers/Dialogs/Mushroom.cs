/*
 * Pickable item whose trigger collider is enabled by Activate, which also stores its index and the
 * callback to report to. Activate must run before Interact, or the callback is null.
 */
using UnityEngine;

public class Mushroom : MonoBehaviour, IInteractable
{
    public delegate void MushroomPicked(int index);

    private BoxCollider2D bc;
    private int index;
    private MushroomPicked callback;

    protected virtual void Awake()
    {
        bc = GetComponentInChildren<BoxCollider2D>();
    }

    public virtual void Activate(int index, MushroomPicked callback)
    {
        bc.enabled = true;
        this.index = index;
        this.callback = callback;
    }

    #region IInteractable implementation

    void IInteractable.Interact()
    {
        Singleton<EffectsSpawner>.instance.SpawnText(transform.position, "подобран предмет: гриб", Color.white, true);
        // Destroy takes effect at the end of the frame, so the inventory add and the callback
        // below still run.
        Destroy(gameObject);
        Singleton<InventoryController>.instance.AddItem("Granny_Mushroom");
        callback(index);
    }

    #endregion
}
