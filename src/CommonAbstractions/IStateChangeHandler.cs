/*
 * A contract for receiving a Stateless transition, generic over the state and trigger types.
 */
using Stateless;

namespace CommonAbstractions
{
    public interface IStateChangeHandler<TState, TTrigger>
    {
        void HandleStateChange(StateMachine<TState, TTrigger>.Transition transition);
    }
}
