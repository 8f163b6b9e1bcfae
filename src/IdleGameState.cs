using System;
using Engine;

/// <summary>
/// Waiting state between spins: dragging is allowed, and the spin and double-or-nothing events are
/// handled until the state exits.
/// </summary>
public class IdleGameState : SlotsGameState
{
    public IdleGameState()
    {
    }

    public override void EnterState()
    {
        this.View.DragModeEnabled = true;
        this.View.OnSpin += this.UIBridge_Spin;
        this.GameLogic.OnDoubleOrNothing += this.TriggerDoubleOrNothing;

		// The secondary UI is enabled only when the user has no active MeltingStickySymbolBuff for
		// this machine and bet resource; Find returns null when no buff matches.
		if(UserManager.Instance.User.BuffManager.GetValidActiveBuffs(this.SlotMachine.Config.Name, this.SlotMachine.Config.BetResource).Find((Buff b)=>
		   { return b is MeltingStickySymbolBuff; }) == null)
		{
			this.GameLogic.SecondaryUIEnabled = true;
		}
		
        base.EnterState();
    }
    public override void ExitState()
    {
        this.View.OnSpin -= this.UIBridge_Spin;
        this.GameLogic.OnDoubleOrNothing -= this.TriggerDoubleOrNothing;
        // Turned off on every exit, so only IdleGameState leaves it enabled.
        this.GameLogic.SecondaryUIEnabled = false;
        base.ExitState();
    }

    private void UIBridge_Spin(object sender, EventArgs e)
    {
        // Under an AutoSpinSlotsStateMachine the spin event does nothing here.
        if (!(StateMachine is AutoSpinSlotsStateMachine))
        {
            this.AttemptSpin();
        }
    }

}
