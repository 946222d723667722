using Stateless;

/// <summary>
/// Helpers for Stateless machines.
/// </summary>
public static class StateMachineExtensions
{
    /// <summary>
    /// Fires the trigger only when the current state permits it (guards included); otherwise the
    /// state is left as it is. Returns whether it fired.
    /// </summary>
    public static bool FireIfCan<TState, TTrigger>(this StateMachine<TState, TTrigger> stateMachine, TTrigger trigger)
    {
        if (!stateMachine.CanFire(trigger))
        {
            return false;
        }

        stateMachine.Fire(trigger);
        return true;
    }
}
