/*
 * Loops an enemy along waypoint transforms, waiting five seconds at each one, and never finishes
 * on its own, so it only gives way to pushed actions. Walking versus waiting is kept in the
 * context's IsOnTheWay and the current point in CurrentPointIndex. WorldLocation holds where the
 * enemy was, updated while walking, when waiting starts and on pause. On resume, a saved spot
 * farther than 0.2 away is walked back to first; after that the interrupted walk continues, or the
 * wait restarts at its full length.
 */
using CommonAbstractions;
using UnityEngine;
using EnemyScripts.Visionary.Actions.Contexts;

namespace EnemyScripts.Visionary.Actions.Handlers
{
    public class PatrolAction : IStackableAction<PatrolActionContext>
    {
        private const float TimeToWaitOnPoint = 5f;
        private const float DistanceThreshold = 0.2f;
        private const float MovementSpeed = 1f;

        private PatrolActionContext context;
        private float waitTimer;
        private bool isReturningToSavedLocation;

        /// <summary>
        /// Patrol never completes through the executor's Update; it stays on the stack until
        /// popped.
        /// </summary>
        public bool IsDone => false;

        /// <summary>
        /// With no context, null == false is false, so the handler counts as navigating.
        /// </summary>
        private bool IsWaiting => context?.IsOnTheWay == false;

        public void StartOrResumeAction(IActionContext actionContext)
        {
            context = (PatrolActionContext)actionContext;
            isReturningToSavedLocation = false;
            
            context.Executor.navMeshAgent.speed = MovementSpeed;
            context.Executor.navMeshAgent.stoppingDistance = DistanceThreshold;

            // When no location has been saved yet, the patrol starts straight at its current
            // point.
            if (context.WorldLocation != null)
            {
                float distance = Vector3.Distance(
                    context.Executor.navMeshAgent.transform.position, 
                    context.WorldLocation.Value
                );
                
                if (distance > DistanceThreshold)
                {
                    isReturningToSavedLocation = true;
                    // Return walk: Walk fires and the agent heads for the saved spot, and
                    // HandleReturnToSavedLocation resumes the normal cycle on arrival.
                    context.Executor.stateMachineController.FireIfCan(VisionaryState.Walk);
                    context.Executor.navMeshAgent.SetDestination(context.WorldLocation.Value);
                    return;
                }
            }
            
            if (context.IsOnTheWay)
            {
                StartMovingToNextPoint();
            }
            else
            {
                StartWaiting();
            }
        }

        public void Update()
        {
            // An empty or missing waypoint list makes the whole patrol idle, a pending return walk
            // included.
            if (context.Positions == null || context.Positions.Length == 0)
            {
                return;
            }

            if (isReturningToSavedLocation)
            {
                HandleReturnToSavedLocation();
                return;
            }

            if (IsWaiting)
            {
                HandleWaiting();
            }
            else
            {
                HandleNavigation();
            }
        }

        private void HandleReturnToSavedLocation()
        {
            if (context.Executor.navMeshAgent == null || !context.Executor.navMeshAgent.isOnNavMesh)
                return;

            // Full 3D distance here, unlike GetDistanceToTarget.
            float distanceToSavedLocation = Vector3.Distance(
                context.Executor.navMeshAgent.transform.position, 
                context.WorldLocation.Value
            );

            if (distanceToSavedLocation <= DistanceThreshold)
            {
                isReturningToSavedLocation = false;
                if (context.IsOnTheWay)
                {
                    StartMovingToNextPoint();
                }
                else
                {
                    StartWaiting();
                }
            }
            else
            {
                float velocity = context.Executor.navMeshAgent.velocity.magnitude;
                // MovementSpeed is 1, so the animator gets the raw speed: 0.6 units per second
                // stays 0.6.
                float normalizedSpeed = velocity / MovementSpeed;
                context.Executor.UpdateAnimatorSpeed(normalizedSpeed, VisionaryState.Walk);
            }
        }

        private void HandleWaiting()
        {
            // Counts down from TimeToWaitOnPoint. The zero speed sent to the animator fires no
            // state change, since StartWaiting has already set the standing state.
            waitTimer -= Time.deltaTime;
            
            // Анимация простоя
            context.Executor.UpdateAnimatorSpeed(0f);
            
            if (waitTimer <= 0f)
            {
                MoveToNextPoint();
            }
        }

        private void HandleNavigation()
        {
            if (context.Executor.navMeshAgent == null || !context.Executor.navMeshAgent.isOnNavMesh)
                return;

            var currentPointTransform = context.Positions[context.CurrentPointIndex];
            if (currentPointTransform == null) return;
            
            var targetPosition = currentPointTransform.position;

            // Re-issues the destination when the agent has no path and none is pending, or when
            // its destination is more than 0.2 from the waypoint, for example after the waypoint
            // transform moved.
            bool pathLost = !context.Executor.navMeshAgent.hasPath && !context.Executor.navMeshAgent.pathPending;
            bool destinationChangedInCode = Vector3.Distance(context.Executor.navMeshAgent.destination, targetPosition) > DistanceThreshold;

            if (pathLost || destinationChangedInCode)
            {
                context.Executor.navMeshAgent.SetDestination(targetPosition);
            }
            
            // Arrival is judged on horizontal distance only.
            float distanceToTarget = GetDistanceToTarget(currentPointTransform.position);

            if (distanceToTarget <= DistanceThreshold)
            {
                StartWaiting();
            }
            else
            {
                float velocity = context.Executor.navMeshAgent.velocity.magnitude;
                float normalizedSpeed = velocity / MovementSpeed; 
                context.Executor.UpdateAnimatorSpeed(normalizedSpeed);
                
                // Saving the position every frame means a pause knows exactly where the walk was
                // interrupted.
                context.WorldLocation = context.Executor.navMeshAgent.transform.position;
            }
        }

        private void StartWaiting()
        {
            waitTimer = TimeToWaitOnPoint;
            context.IsOnTheWay = false;
            
            // Saved so that after an interruption the enemy walks back to the spot where it was
            // waiting.
            context.WorldLocation = context.Executor.navMeshAgent.transform.position;
            context.Executor.stateMachineController.FireIfCan(VisionaryState.ActiveStanding);
        }

        private void MoveToNextPoint()
        {
            // Wraps around: with three waypoints, index 2 goes to 0.
            context.CurrentPointIndex = (context.CurrentPointIndex + 1) % context.Positions.Length;
            StartMovingToNextPoint();
        }

        private void StartMovingToNextPoint()
        {
            var nextPointTransform = context.Positions[context.CurrentPointIndex];
            // A destroyed or unset waypoint leaves IsOnTheWay unchanged and issues no destination.
            if (nextPointTransform == null) return;

            context.IsOnTheWay = true;
            
            context.Executor.stateMachineController.FireIfCan(VisionaryState.Walk);

            if (context.Executor.navMeshAgent != null && context.Executor.navMeshAgent.isOnNavMesh)
            {
                context.Executor.navMeshAgent.SetDestination(nextPointTransform.position);
            }
        }

        /// <summary>
        /// Gives the agent the target's height, so only horizontal distance counts: an agent at
        /// (0,3,0) and a waypoint at (0,0,0.1) are 0.1 apart, inside the 0.2 threshold.
        /// </summary>
        private float GetDistanceToTarget(Vector3 targetPosition)
        {
            Vector3 agentPos = context.Executor.navMeshAgent.transform.position;
            Vector3 horizontalAgentPos = new Vector3(agentPos.x, targetPosition.y, agentPos.z);
            return Vector3.Distance(horizontalAgentPos, targetPosition);
        }

        public PatrolActionContext PauseAction()
        {
            if (context.Executor.navMeshAgent != null && context.Executor.navMeshAgent.isOnNavMesh)
            {
                context.Executor.navMeshAgent.ResetPath();
            }
            context.Executor.UpdateAnimatorSpeed(0f);

            // During a return walk WorldLocation is kept, so the next resume still heads for the
            // original spot rather than for where the return walk was cut off.
            if (!isReturningToSavedLocation)
            {
                context.WorldLocation = context.Executor.navMeshAgent != null 
                    ? context.Executor.navMeshAgent.transform.position 
                    : Vector3.zero;
            }

            return context;
        }
    }
}
