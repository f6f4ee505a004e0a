/*
 * Spawns a group of rats at its child transforms and hands them random waypoints. The number of
 * living rats is kept through ISavable, and when it reaches zero the Rabbit_Rats quest advances.
 * Activate starts with five rats; loading a save spawns as many rats as were stored.
 */
using UnityEngine;
using UnityEngine.AI;

public class RatController : Activator, ISavable
{
    public GameObject ratPrefab;
    public string saveID;

    private int amount;

    private Transform[] wayPoints;

    void Awake()
    {
        // Child transforms, in hierarchy order, are the waypoints. Rat i spawns at waypoint i, so
        // there must be at least as many children as rats.
        wayPoints = new Transform[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
            wayPoints[i] = transform.GetChild(i);
    }

    private void SpawnRats()
    {
        for (int i = 0; i < amount; i++)
        {
            GameObject rat = Instantiate(ratPrefab, wayPoints[i].position, Quaternion.identity);
            rat.GetComponent<Rat>().Initialize(this, i);
        }
    }

    public override void Activate()
    {
        amount = 5;
        SpawnRats();
    }

    public int GetNextWaypoint(int curIndex, out Vector3 destination)
    {
        // The int Random.Range excludes its upper bound, so this draws from Length-1 slots, and
        // shifting values at or above curIndex skips the current waypoint: with 5 waypoints and
        // curIndex 2, draws 0,1,2,3 map to 0,1,3,4.
        int random = Random.Range(0, wayPoints.Length - 1);
        if (random >= curIndex)
            random++;
        destination = wayPoints[random].position;
        return random;
    }

    public void RatDestroyed()
    {
        amount--;
        if (amount == 0)
            Singleton<QuestController>.instance.AdvanceQuest("Rabbit_Rats");
    }

    #region ISavable implementation

    void ISavable.SetLoadData(object loadData)
    {
        amount = (int)loadData;
        SpawnRats();
    }

    object ISavable.GetSaveData()
    {
        return amount;
    }

    string ISavable.SaveKey()
    {
        return saveID;
    }

    #endregion
}
