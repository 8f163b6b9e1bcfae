/*
 * Holds the next state until the view raises OnWaitComplete, then removes its own handler so it
 * acts only once, and transitions to that state.
 */
using Engine;
using System;

public class WaitGameState : SlotsGameState
{
	SlotsGameState Next;

	public WaitGameState(SlotsGameState next)
	{
		Next = next;
	}

	public override void EnterState()
	{
		base.EnterState();
		
		View.OnWaitComplete += new EventHandler(StateMachine_OnWaitComplete);
	}

	void StateMachine_OnWaitComplete(object sender, EventArgs e)
	{
		View.OnWaitComplete -= StateMachine_OnWaitComplete;
		StateMachine.TransitionTo(Next);
	}
}
