/*
 * Tracks whether its object is in the pool and passes enter and exit notifications to every
 * IPoolable component on the same object, gathered once in Awake. Entering twice without an exit
 * throws; exiting is not checked.
 */
using UnityEngine;
using System;

public class Poolable : MonoBehaviour
{
    public string poolTag;

    private IPoolable[] children;

    public bool pooled { get; private set; }

    private void Awake()
    {
        pooled = false;
        children = GetComponents<IPoolable>();
    }

    public void OnEnterPool()
    {
        if (pooled)
            throw new Exception();

        pooled = true;
        foreach (IPoolable child in children)
            child.OnEnterPool();
    }

    public void OnExitPool()
    {
        pooled = false;
        foreach (IPoolable child in children)
            child.OnExitPool();
    }
}
