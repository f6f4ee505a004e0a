/**
 * Components those are on prefab for pooling system
 **/
using System.Collections;
using UnityEngine;

public class TimedObject : MonoBehaviour
{
    public float lifeTime;

    /// <summary>
    /// Runs on every enable, so a reused pooled object gets a full lifeTime again.
    /// </summary>
    void OnEnable()
    {
        StartCoroutine(SelfDestroy());
    }

    IEnumerator SelfDestroy()
    {
        yield return new WaitForSeconds(lifeTime);
        Singleton<PoolManager>.instance.DestroyObject(gameObject);
    }
}
