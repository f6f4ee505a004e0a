/*
 * Runs one state at a time. Update takes the first transition whose condition holds, calls exit,
 * switches and calls enter, and skips that frame's state Update. Otherwise it updates the current
 * state.
 */
using UnityEngine;

public class StateMachine
{
    public State curState { get; private set; }

    public StateMachine(State curState)
    {
        this.curState = curState;        
    }

    public void Update()
    {
        foreach(Transition trans in curState.transitions) {
            if (trans.condition())
            {
                curState.OnExit();
                curState = trans.toStateTransition;
                curState.OnEnter();
                return;
            }
        }

        curState.Update();
    }
}
