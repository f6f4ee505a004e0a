/*
 * Tracks quests by id, each with an integer state and a closed flag, and saves the table through
 * ISavable under the key QuestController. TakeQuest must come first: CompleteQuest, SetState,
 * AdvanceQuest and GetState index the table directly and throw KeyNotFoundException for an id
 * never taken, while HasQuest, QuestOpened and QuestClosed simply return false for it. Taking a
 * quest again resets it to state 0 and open.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestController : Singleton<QuestController>, ISavable
{
    private Dictionary<string, Quest> quests;

    protected override void Awake()
    {
        base.Awake();
        quests = new Dictionary<string, Quest>();
    }

    public void TakeQuest(string id)
    {
        quests[id] = new Quest();
    }

    public void CompleteQuest(string id)
    {
        quests[id].closed = true;
    }

    public void SetState(string id, int state)
    {
        quests[id].state = state;
    }

    public void AdvanceQuest(string id)
    {
        quests[id].state++;
    }

    public int GetState(string id)
    {
        return quests[id].state;
    }

    public bool HasQuest(string id)
    {
        return quests.ContainsKey(id);
    }

    public bool QuestOpened(string id)
    {
        return HasQuest(id) && !quests[id].closed;
    }

    public bool QuestClosed(string id)
    {
        return HasQuest(id) && quests[id].closed;
    }

    #region ISavable implementation

    void ISavable.SetLoadData(object loadData)
    {
        quests = (Dictionary<string, Quest>)loadData;
    }

    object ISavable.GetSaveData()
    {
        return quests;
    }

    string ISavable.SaveKey()
    {
        return "QuestController";
    }

    #endregion

    private class Quest
    {
        public int state;
        public bool closed;
    }
}
