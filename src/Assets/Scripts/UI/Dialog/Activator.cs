/*
 * A non-empty activationKey registers this object with DialogController at Start, so dialog
 * commands can trigger it by name. Activate forwards to every Activator beneath it when
 * activateChildren is set, and throws otherwise.
 */
using System;
using UnityEngine;

public class Activator : MonoBehaviour
{

    public bool activateChildren;
    public string activationKey;

    // Use this for initialization
    protected virtual void Start()
    {
        if (activationKey != null && activationKey.Length > 0)
        Singleton<DialogController>.instance.RegisterActivator(activationKey, this);
    }

    public virtual void Activate()
    {
        if (activateChildren)
        {
            ActivateChildren();
        } else
        {
            throw new NotImplementedException();
        }
    }

    protected void ActivateChildren()
    {
        Activator[] list = GetComponentsInChildren<Activator>();
        // GetComponentsInChildren includes this object's own Activator, so skipping it prevents
        // endless recursion.
        foreach (Activator child in list) if (child != this) child.Activate();
    }

}
