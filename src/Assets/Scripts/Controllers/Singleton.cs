/*
 * Exposes the live instance of T through a static property set in Awake. A second instance throws,
 * and OnDestroy clears the property, so subclasses that override Awake or OnDestroy must call the
 * base.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T instance { get; private set; }

    protected virtual void Awake()
    {
        if (instance == null) {
            instance = this as T;
        }
        else {
            throw new System.Exception("bad singleton");
        }
    }

    protected virtual void OnDestroy()
    {
        instance = null;
    }
}
