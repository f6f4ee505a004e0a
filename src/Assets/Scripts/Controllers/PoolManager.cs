/*
 * Reuses GameObjects by tag instead of destroying them. DestroyObject parks an object that has a
 * Poolable under the PoolStorage child and files it by poolTag. InstantiateObject hands back the
 * most recently parked object with the prefab's tag, or instantiates a new one. Objects without
 * Poolable are destroyed and created normally.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : Singleton<PoolManager>
{
    private Transform poolStorage;
    private Dictionary<string, List<Poolable>> pool;

    protected override void Awake()
    {
        base.Awake();
        pool = new Dictionary<string, List<Poolable>>();
        poolStorage = transform.FindChild("PoolStorage");
    }

    public void DestroyObject(GameObject gameObject)
    {
        Poolable poolable = gameObject.GetComponent<Poolable>();
        if (poolable == null)
        {
            Destroy(gameObject);
            return;
        }

        poolable.OnEnterPool();
        // OnEnterPool throws for an object already pooled, so returning it twice fails before it
        // is added to the list a second time.
        poolable.gameObject.transform.SetParent(poolStorage);

        List<Poolable> poolablesList;
        if (!pool.TryGetValue(poolable.poolTag, out poolablesList))
        {
            poolablesList = new List<Poolable>();
            pool[poolable.poolTag] = poolablesList;
        }
        poolablesList.Add(poolable);
    }

    public GameObject InstantiateObject(GameObject prefab, Vector3 position)
    {
        Poolable poolable = prefab.GetComponent<Poolable>();
        // The tag is read from the prefab, so the prefab and its pooled instances have to share
        // it.
        if (poolable == null || !pool.ContainsKey(poolable.poolTag) || pool[poolable.poolTag].Count == 0)
        {
            GameObject gameObject = Instantiate(prefab, position, Quaternion.identity);
            if (poolable != null)
                gameObject.GetComponent<Poolable>().OnExitPool();
            return gameObject;
        }

        List<Poolable> poolablesList = pool[poolable.poolTag];
        // Taken from the end of the list: the last object returned is reused first, and the
        // removal is cheap.
        poolable = poolablesList[poolablesList.Count - 1];
        poolablesList.RemoveAt(poolablesList.Count - 1);
        poolable.OnExitPool();
        // Detached to the scene root before it is placed. Its rotation stays as it was when
        // pooled, while new instances get identity.
        poolable.transform.SetParent(null);
        poolable.transform.position = position;
        return poolable.gameObject;
    }
}
