/// <summary>
/// Holds one current state; TransitionTo exits the old state, links the new one to this machine,
/// then enters it, and construction starts in InitLoadingGameState.
/// </summary>
public class BaseStateMachine
{
    public BaseStateMachine()
    {
        this.TransitionTo(new InitLoadingGameState());
    }

    public BaseState CurrentState { get; protected set; }

    public void TransitionTo(BaseState newState)
    {
        if (CurrentState != null)
            CurrentState.ExitState();

        CurrentState = newState;
        CurrentState.StateMachine = this;
        CurrentState.EnterState();
    }
}
