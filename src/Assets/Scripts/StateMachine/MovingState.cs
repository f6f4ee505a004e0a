/*
 * Sends the parent's destination to its NavMeshAgent and resends it only when the destination
 * changes. It calls Arrived once the agent has neither a pending path nor a current one.
 */
using UnityEngine;
using UnityEngine.AI;

public class MovingState : State
{
    MoveStateParent parent;
    Vector3 prevDestination;

    public MovingState(MoveStateParent parent)
    {
        this.parent = parent;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        prevDestination = parent.Destination();
        parent.Agent().SetDestination(prevDestination);
    }

    public override void Update()
    {
        NavMeshAgent agent = parent.Agent();
        Vector3 dest = parent.Destination();

        if (!dest.Equals(prevDestination))
        {
            prevDestination = dest;
            agent.SetDestination(prevDestination);
        }

        if (!agent.pathPending && !agent.hasPath)
        {
            parent.Arrived();
        }
    }
}
