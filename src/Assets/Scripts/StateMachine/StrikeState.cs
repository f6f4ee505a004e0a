/*
 * Stops the agent, waits hitDelay seconds and calls the parent's Hit. After the optional cooldown
 * it restarts the agent and calls the parent's Cooldown. The parent must be a MonoBehaviour
 * because the timing runs as a coroutine on it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StrikeState : State
{
    StrikeStateParent parent;
    float cooldown;
    float hitDelay;

    public StrikeState(StrikeStateParent parent, float hitDelay = 0.5f, float cooldown = 0)
    {
        this.cooldown = cooldown;
        this.parent = parent;
        this.hitDelay = hitDelay;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        parent.Agent().isStopped = true;
        (parent as MonoBehaviour).StartCoroutine(Cooldown());
    }

    public override void Update()
    {
        return;
    }

    IEnumerator Cooldown()
    {
        yield return new WaitForSeconds(hitDelay);
        parent.Hit();

        if (cooldown > 0)
        {
            yield return new WaitForSeconds(cooldown);
        }

        parent.Agent().isStopped = false;
        parent.Cooldown();


    }
}
