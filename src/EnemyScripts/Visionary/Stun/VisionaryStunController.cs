/*
 * Lets a hit from behind stun the enemy by pushing a StunnedActionContext onto the action
 * executor. A stun is refused while the enemy chases or is alerted, for attacks from the front or
 * sides, and for weapons whose configured duration is not positive. The read-only properties
 * inspect the top context only while the executor is in the stunned state.
 */
using EnemyScripts.Visionary.Actions;
using UnityEngine;

namespace EnemyScripts.Visionary.Stun
{
    [RequireComponent(typeof(VisionaryActionExecutor))]
    [DisallowMultipleComponent]
    public class VisionaryStunController : MonoBehaviour
    {
        private const float BehindDotThreshold = 0.5f;

        private VisionaryActionExecutor actionExecutor;

        public float RemainingStunTime
        {
            get
            {
                if (actionExecutor == null || actionExecutor.GetState() != VisionaryActionExecutor.StunnedState)
                    return 0f;
                
                return GetStunnedActionContext()?.RemainingStunTime ?? 0f;
            }
        }

        public bool IsStunned
        {
            get
            {
                if (actionExecutor == null || actionExecutor.GetState() != VisionaryActionExecutor.StunnedState)
                    return false;
                
                var context = GetStunnedActionContext();
                // Stunned only while the top context is a stun context that is not done and whose
                // stun is active.
                return context != null && !context.IsDone && context.IsStunActive;
            }
        }

        private StunnedActionContext GetStunnedActionContext()
        {
            return actionExecutor.PeekContext() as StunnedActionContext;
        }

        private void Awake()
        {
            actionExecutor = GetComponent<VisionaryActionExecutor>();
        }

        /// <summary>
        /// Можно ли оглушить пришельца если атаковать его со спины в его текущем состоянии?
        /// </summary>
        public bool TryStun(PickupInfo weapon, Vector3 attackerPosition)
        {
            if (actionExecutor == null) return false;
            if (!CanStunFromState()) return false;
            if (!IsAttackFromBehind(attackerPosition)) return false;
            
            float stunDuration = StunSettings.Instance.GetStunDuration(weapon);

            if (stunDuration <= 0f) return false;
            
            var stunContext = new StunnedActionContext
            {
                StunDuration = stunDuration
            };
            
            // There is no Stunned-to-Stunned transition, so the old stun is popped first; the new
            // stun then runs its own full duration instead of adding to the old one.
            if (actionExecutor.GetState() == VisionaryActionExecutor.StunnedState)
            {
                actionExecutor.Pop();
            }
            
            // The result is the executor's verdict: false when the current state does not permit
            // Stunned.
            return actionExecutor.Push(stunContext);
        }

        public bool CanStunFromState()
        {
            if (actionExecutor == null) return false;
            
            var currentState = actionExecutor.GetState();
            // Chase and Alert are also the states from which the state machine refuses Stunned.
            return currentState != VisionaryActionExecutor.ChaseState && 
                   currentState != VisionaryActionExecutor.AlertState;
        }

        public bool IsAttackFromBehind(Vector3 attackerPosition)
        {
            Vector3 directionToAttacker = (attackerPosition - transform.position).normalized;
            float dot = Vector3.Dot(transform.forward, directionToAttacker);

            // A dot product below -0.5 puts the attacker more than 120 degrees from the enemy's
            // forward, a 60 degree cone behind it: straight behind gives -1 and counts, straight
            // to the side gives 0 and does not. An attacker at the enemy's own position normalizes
            // to zero, gives 0 and is not behind.
            return dot < -BehindDotThreshold;
        }

        public float GetStunDuration(PickupInfo weapon)
        {
            // A null weapon gives 0 without asking the stun settings.
            if (weapon == null) return 0f;
            return StunSettings.Instance.GetStunDuration(weapon);
        }

        public bool CanBeStunned(PickupInfo weapon, Vector3 attackerPosition)
        {
            // Uses the same state and direction checks as TryStun, but judges the weapon by
            // StunSettings.CanStun rather than by a positive duration, and pushes nothing.
            return CanStunFromState() && 
                   IsAttackFromBehind(attackerPosition) &&
                   StunSettings.Instance.CanStun(weapon);
        }
    }
}
