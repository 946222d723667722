/*
 * Mirrors the rat's state machine into the Animator: each state change writes the destination
 * state, cast to an integer, to the Animator's "RatState" parameter.
 */
using UnityEngine;
using CommonAbstractions;
using Stateless;
using UnityEngine.Events;

[DisallowMultipleComponent]
[RequireComponent(typeof(Animator))] 
[RequireComponent(typeof(RatStateMachineControllable))]
public class RatAnimator : MonoBehaviour, IStateChangeHandler<RatState, RatTriggers>
{
    private Animator animator;
    private IStateMachineControllable<RatState, RatTriggers> stateMachineControllable;

    public void Start()
    {
        animator = GetComponent<Animator>();
        stateMachineControllable = GetComponent<IStateMachineControllable<RatState, RatTriggers>>();
        stateMachineControllable.OnStateChanged.AddListener(HandleStateChange);
    }

    public void HandleStateChange(StateMachine<RatState, RatTriggers>.Transition transition)
    {
        // The Animator's transitions see the enum's integer value, so reordering RatState members
        // changes which animation a state selects.
        animator.SetInteger("RatState", (int)transition.Destination);
    }
}
