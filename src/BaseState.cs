/*
 * Base for the states a BaseStateMachine runs; Active is true from EnterState until ExitState, so
 * overrides must call these base methods.
 */
using System;
using Engine;

public class BaseState
{
    public Boolean Active;

    public BaseState()
    {
    }

    public BaseStateMachine StateMachine { get; set; }

    public virtual void EnterState()
    {
        Active = true;
    }
    public virtual void ExitState()
    {
        Active = false;
    }
}
