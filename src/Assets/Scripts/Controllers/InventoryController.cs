/*
 * Counts items by id and hands the count table to the save system through ISavable under the key
 * InventoryController. Through these methods a stored count never drops below one: removing the
 * last unit deletes the entry, a missing id reads as zero, and removing an absent item does
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class InventoryController : Singleton<InventoryController>, ISavable
{
    private Dictionary<string, int> items;

    protected override void Awake()
    {
        base.Awake();
        items = new Dictionary<string, int>();
    }

    public void AddItem(string id)
    {
        items[id] = ItemAmount(id) + 1;
    }

    public void RemoveItem(string id)
    {
        int amount = ItemAmount(id);
        if (amount > 1)
            items[id] = amount - 1;
        else
            items.Remove(id);
    }

    public void ReplaceItem(string oldId, string newId)
    {
        // With one a held, ReplaceItem("a", "b") leaves no a and one b.
        RemoveItem(oldId);
        AddItem(newId);
    }

    public bool HasItem(string id)
    {
        return ItemAmount(id) > 0;
    }

    public int ItemAmount(string id)
    {
        int amount;
        items.TryGetValue(id, out amount);
        return amount;
    }

    #region ISavable implementation

    void ISavable.SetLoadData(object loadData)
    {
        items = (Dictionary<string, int>)loadData;
    }

    object ISavable.GetSaveData()
    {
        // Returns the live table, so later changes show in whatever holds it.
        return items;
    }

    string ISavable.SaveKey()
    {
        return "InventoryController";
    }

    #endregion
}
