/*
 * A state that does nothing per frame and leaves all changes to its transitions.
 */
using UnityEngine;
using UnityEngine.AI;

public class IdleState : State
{
    public override void Update()
    {
        return;
    }
}
