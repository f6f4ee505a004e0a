/*
 * Base state holding guarded transitions that StateMachine checks. OnEnter raises stateEnterEvent,
 * so overrides must call base to keep it firing.
 */
using UnityEngine;


public class Transition
{
    public TransitonCondition condition;
    public State toStateTransition;
}

public abstract class State
{
    public Transition[] transitions;

    public abstract void Update();

    public event StateEvent stateEnterEvent;

    public virtual void OnEnter()
    {
        if (stateEnterEvent != null)
            stateEnterEvent();
    }

    public virtual void OnExit()
    {
    }
}
