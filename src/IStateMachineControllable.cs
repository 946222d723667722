using System;
using System.Collections.Generic;
using System.Linq;
using Stateless;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Component that owns a Stateless machine. The subclass builds StateMachine and its Configure
/// calls in Awake or Start and then calls ConfigureStateEntries, after which every transition,
/// re-entries included, is raised through OnStateChanged.
/// </summary>
public abstract class IStateMachineControllable<TState, TTrigger> : MonoBehaviour, IStateMachineControllableBase
{
    /// <summary>
    /// The machine itself; null until the subclass assigns it.
    /// </summary>
    public StateMachine<TState, TTrigger> StateMachine { get; protected set; }

    /// <summary>
    /// Raised after each transition with its source, destination and trigger. Built by the field
    /// initializer, so listeners can be added in any Awake.
    /// </summary>
    public UnityEvent<StateMachine<TState, TTrigger>.Transition> OnStateChanged =
        new UnityEvent<StateMachine<TState, TTrigger>.Transition>();

    /// <summary>
    /// Joins the machine's transitions to OnStateChanged; call it once, after the Configure calls.
    /// </summary>
    protected void ConfigureStateEntries()
    {
        StateMachine.OnTransitioned(transition => OnStateChanged.Invoke(transition));
    }

    /// <summary>
    /// Fires the trigger only when the current state permits it (guards included); otherwise the
    /// state is left as it is. Returns whether it fired.
    /// </summary>
    public bool FireIfCan(TTrigger trigger)
    {
        return StateMachine.FireIfCan(trigger);
    }

    /// <summary>
    /// The current state.
    /// </summary>
    public TState GetState()
    {
        return StateMachine.State;
    }

    /// <summary>
    /// The states listed by GetCurrentStateDisplay: every value when TState is an enum, otherwise
    /// none, so subclasses with other state types override it.
    /// </summary>
    protected virtual List<TState> GetAllPossibleStates()
    {
        if (typeof(TState).IsEnum)
        {
            return Enum.GetValues(typeof(TState)).Cast<TState>().ToList();
        }

        return new List<TState>();
    }

    /// <summary>
    /// One line per possible state, the current one marked with "&gt; "; a current state missing
    /// from the list is shown first.
    /// </summary>
    public string GetCurrentStateDisplay()
    {
        if (StateMachine == null)
        {
            return string.Empty;
        }

        TState currentState = GetState();
        List<string> lines = new List<string>();
        bool currentStateListed = false;

        foreach (TState state in GetAllPossibleStates())
        {
            bool isCurrent = EqualityComparer<TState>.Default.Equals(state, currentState);
            currentStateListed |= isCurrent;
            lines.Add((isCurrent ? "> " : "  ") + state);
        }

        if (!currentStateListed)
        {
            lines.Insert(0, "> " + currentState);
        }

        return string.Join("\n", lines);
    }
}
