/*
 * Runs towards the player at speed 8 every frame and gives up once the player has been out of
 * sight for 5 seconds in a row. Visibility comes from the executor's player detection, and each
 * sighting resets the timer. The timer lives in the handler, so a paused and resumed chase starts
 * its 5 seconds afresh.
 */
using CommonAbstractions;
using UnityEngine;
using UnityEngine.AI;
using EnemyScripts.Visionary.Actions.Contexts;

namespace EnemyScripts.Visionary.Actions.Handlers
{
    public class ChaseAction : IStackableAction<ChaseActionContext>
    {
        private const float ChaseSpeed = 8f;
        private const float ChaseTerminationTime = 5f;
        private float outOfViewTimer = 0f;
        private ChaseActionContext context;
        private const float DistanceThreshold = 0.1f;

        /// <summary>
        /// Reaching 5 seconds ends the chase, and the executor pops it on its next Update.
        /// </summary>
        public bool IsDone => outOfViewTimer >= ChaseTerminationTime;

        public void StartOrResumeAction(IActionContext actionContext)
        {
            context = (ChaseActionContext)actionContext;
            outOfViewTimer = 0f;
            context.Executor.navMeshAgent.speed = ChaseSpeed;
            context.Executor.navMeshAgent.stoppingDistance = DistanceThreshold;
        }

        public void Update()
        {
            if (context == null) return;
            
            if (context.Executor.playerDetection.IsPlayerCurrentlyVisible)
            {
                outOfViewTimer = 0f;
            }
            else
            {
                // The timer is counted before the IsDone check, so on the frame that reaches 5
                // seconds the agent is no longer steered.
                outOfViewTimer += Time.deltaTime;
            }
            
            if (IsDone)
                return;
            
            UpdateChase();
        }

        private void UpdateChase()
        {
            if (context.Executor.navMeshAgent == null || !context.Executor.navMeshAgent.isOnNavMesh)
                return;
            
            var playerTransform = context.Player.transform;
            // The destination is refreshed every frame so the agent follows a moving player.
            context.Executor.navMeshAgent.SetDestination(playerTransform.position);
            
            float distanceToTarget = GetDistanceToTarget(playerTransform.position);
            if (distanceToTarget <= DistanceThreshold)
            {
                context.Executor.UpdateAnimatorSpeed(0f, VisionaryState.Chase);
            }
            else
            {
                float velocity = context.Executor.navMeshAgent.velocity.magnitude;
                // Scaled by ChaseSpeed so that full speed gives 1: a speed of 4 units per second
                // becomes 0.5.
                float normalizedSpeed = velocity / ChaseSpeed;
                context.Executor.UpdateAnimatorSpeed(normalizedSpeed, VisionaryState.Chase);
            }
        }

        private float GetDistanceToTarget(Vector3 targetPosition)
        {
            if (context.Executor.navMeshAgent == null) 
                return float.MaxValue;
                
            Vector3 agentPos = context.Executor.navMeshAgent.transform.position;
            // Uses the target's height, so only the horizontal distance is compared with 0.1.
            Vector3 horizontalAgentPos = new Vector3(agentPos.x, targetPosition.y, agentPos.z);
            return Vector3.Distance(horizontalAgentPos, targetPosition);
        }

        public ChaseActionContext PauseAction()
        {
            if (context.Executor.navMeshAgent != null && context.Executor.navMeshAgent.isOnNavMesh)
            {
                context.Executor.navMeshAgent.ResetPath();
            }
            context.Executor.UpdateAnimatorSpeed(0f, VisionaryState.Chase);
            return context;
        }
    }
}
