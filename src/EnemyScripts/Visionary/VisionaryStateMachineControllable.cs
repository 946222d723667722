using Stateless;
using UnityEngine;

/// <summary>
/// The visionary's body state, which the animator mirrors. Triggers are the states themselves:
/// firing a state moves there when the current state permits it. Walk, ActiveStanding and Chase
/// are fired every frame while they last, so they re-enter themselves; Sleep is left only by
/// ActiveStanding or FinishedByPlayer, and FinishedByPlayer is final.
/// </summary>
[DisallowMultipleComponent]
public class VisionaryStateMachineControllable : IStateMachineControllable<VisionaryState, VisionaryState>
{
    /// <summary>
    /// False while the visionary sleeps, which is how a stun shows.
    /// </summary>
    public bool NotSleeping => GetState() != VisionaryState.Sleep;

    private void Awake()
    {
        // Built in Awake, so the executor's first action in Start can already fire moves.
        StateMachine = new StateMachine<VisionaryState, VisionaryState>(VisionaryState.ActiveStanding);

        StateMachine.Configure(VisionaryState.ActiveStanding)
            .PermitReentry(VisionaryState.ActiveStanding)
            .Permit(VisionaryState.Walk, VisionaryState.Walk)
            .Permit(VisionaryState.AggressiveStanding, VisionaryState.AggressiveStanding)
            .Permit(VisionaryState.Chase, VisionaryState.Chase)
            .Permit(VisionaryState.Sleep, VisionaryState.Sleep)
            .Permit(VisionaryState.FinishedByPlayer, VisionaryState.FinishedByPlayer);

        StateMachine.Configure(VisionaryState.Walk)
            .Permit(VisionaryState.ActiveStanding, VisionaryState.ActiveStanding)
            .PermitReentry(VisionaryState.Walk)
            .Permit(VisionaryState.AggressiveStanding, VisionaryState.AggressiveStanding)
            .Permit(VisionaryState.Chase, VisionaryState.Chase)
            .Permit(VisionaryState.Sleep, VisionaryState.Sleep)
            .Permit(VisionaryState.FinishedByPlayer, VisionaryState.FinishedByPlayer);

        // The alert fires AggressiveStanding once when it starts, so it needs no re-entry.
        StateMachine.Configure(VisionaryState.AggressiveStanding)
            .Permit(VisionaryState.ActiveStanding, VisionaryState.ActiveStanding)
            .Permit(VisionaryState.Walk, VisionaryState.Walk)
            .Permit(VisionaryState.Chase, VisionaryState.Chase)
            .Permit(VisionaryState.Sleep, VisionaryState.Sleep)
            .Permit(VisionaryState.FinishedByPlayer, VisionaryState.FinishedByPlayer);

        StateMachine.Configure(VisionaryState.Chase)
            .Permit(VisionaryState.ActiveStanding, VisionaryState.ActiveStanding)
            .Permit(VisionaryState.Walk, VisionaryState.Walk)
            .Permit(VisionaryState.AggressiveStanding, VisionaryState.AggressiveStanding)
            .PermitReentry(VisionaryState.Chase)
            .Permit(VisionaryState.Sleep, VisionaryState.Sleep)
            .Permit(VisionaryState.FinishedByPlayer, VisionaryState.FinishedByPlayer);

        // While asleep every move is refused, so a stun cannot be walked out of; the recovery
        // fires ActiveStanding, and a takedown may still finish a sleeping visionary.
        StateMachine.Configure(VisionaryState.Sleep)
            .Permit(VisionaryState.ActiveStanding, VisionaryState.ActiveStanding)
            .Permit(VisionaryState.FinishedByPlayer, VisionaryState.FinishedByPlayer);

        // Final: permits nothing.
        StateMachine.Configure(VisionaryState.FinishedByPlayer);

        ConfigureStateEntries();
    }
}
