/*
 * Forwards changes of the visionary's state machine to the Animator's integer "State" parameter
 * and skips transitions whose source and destination are the same state.
 */
using UnityEngine;
using CommonAbstractions;
using EnemyScripts.Visionary.Actions.Contexts;
using Stateless;
using UnityEngine.Events;

[DisallowMultipleComponent]
[RequireComponent(typeof(Animator))] 
[RequireComponent(typeof(VisionaryStateMachineControllable))]
public class VisionaryAnimator : MonoBehaviour, IStateChangeHandler<VisionaryState, VisionaryState>
{
    private Animator animator;
    private IStateMachineControllable<VisionaryState, VisionaryState> stateMachineControllable;

    public void Start()
    {
        animator = GetComponent<Animator>();
        stateMachineControllable = GetComponent<IStateMachineControllable<VisionaryState, VisionaryState>>();
        stateMachineControllable.OnStateChanged.AddListener(HandleStateChange);
    }

    public void HandleStateChange(StateMachine<VisionaryState, VisionaryState>.Transition transition)
    {
        // Re-entry transitions leave the parameter untouched; only a real change of state writes
        // the destination's enum value.
        if (transition.Source != transition.Destination)
        {
            animator.SetInteger("State", (int)transition.Destination);
        }
    }
}
