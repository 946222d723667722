using UnityEngine;
using Stateless;

[DisallowMultipleComponent]
[RequireComponent(typeof(RatPlayerDetector))]
public class RatStateMachineControllable :  IStateMachineControllable<RatState, RatTriggers>
{
    public void Awake()
    {
        // Starts in Still, which is the only state that permits both wandering triggers.
        StateMachine = new StateMachine<RatState, RatTriggers>(RatState.Still);

        StateMachine.Configure(RatState.Still)
            .Permit(RatTriggers.SelectedToGo, RatState.Going)
            .Permit(RatTriggers.StartLooksAround, RatState.LooksAround)
            // If the rat is still and the player appears, it runs away
            .PermitIf(
                RatTriggers.PlayerFound,
                RatState.RunningFromPlayer,
                () => IsPlayerInside
            );

        // LooksAround permits nothing else, so the player cannot interrupt it; the controller
        // finishes it before fleeing.
        StateMachine.Configure(RatState.LooksAround)
            .Permit(RatTriggers.FinishLooksAround, RatState.Still);

        StateMachine.Configure(RatState.Going)
            .Permit(RatTriggers.FinishWalk, RatState.Still)
            // If the rat is walking and the player appears, it runs away
            .PermitIf(
                RatTriggers.PlayerFound,
                RatState.RunningFromPlayer,
                () => IsPlayerInside
            );

        // While running from the player, allow re-entry on continued detection,
        // and allow CalmDown → Still once player leaves.
        StateMachine.Configure(RatState.RunningFromPlayer)
            .PermitReentry(RatTriggers.PlayerFound)
            .PermitIf(
                RatTriggers.CalmDown,
                RatState.Still,
                () => !IsPlayerInside
            );

        ConfigureStateEntries();
    }

    /// <summary>
    /// Reads the detector on each guard check instead of caching it.
    /// </summary>
    private bool IsPlayerInside => GetComponent<RatPlayerDetector>().IsPlayerInside;
}
