/*
 * Chases the parent's target with a stopping distance of 1, which is reset to 0 on exit. A new
 * target repaths at once. Movement of the same target repaths only after updatePeriod seconds
 * since the last request and while no path is pending, which throttles path requests. OnPlace is
 * called whenever the agent has no path and none pending.
 */
using UnityEngine;
using UnityEngine.AI;

public class PersueState : State
{

    PersueStateParent parent;
    Transform prevTarget;
    Vector3 prevPosition;

    float lastPathSeek;
    float pathUpdatePeriod;
    public PersueState(PersueStateParent parent, float updatePeriod)
    {
        pathUpdatePeriod = updatePeriod;
        this.parent = parent;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        parent.Agent().stoppingDistance = 1;
        prevTarget = parent.Target();
        prevPosition = prevTarget.position;
        UpdatePath();
    }

    public override void OnExit()
    {
        parent.Agent().stoppingDistance = 0;
    }

    void UpdatePath()
    {
        lastPathSeek = 0;
        parent.Agent().SetDestination(prevPosition);
    }

    public override void Update()
    {
        lastPathSeek += Time.deltaTime;
        Transform target = parent.Target();

        if (target != prevTarget)
        {
            prevTarget = target;
            prevPosition = prevTarget.position;
            UpdatePath();
            return;
        }

        if (lastPathSeek >= pathUpdatePeriod && !parent.Agent().pathPending)
        {
            if (!target.position.Equals(prevPosition))
            {
                prevPosition = target.position;
                UpdatePath();
                return;
            }
        }

        NavMeshAgent agent = parent.Agent();
        if (!parent.Agent().pathPending && !agent.hasPath)
        {
            parent.OnPlace();
        }

    }
}
