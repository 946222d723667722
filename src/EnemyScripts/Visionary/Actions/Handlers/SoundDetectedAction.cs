/*
 * Sends the enemy to a reported sound, snapped onto the navmesh, and then has it look around. Once
 * it is close enough, at the end of its path or after 20 seconds of walking, it stops and turns a
 * full circle at 90 degrees per second. It reports done 5 seconds after the look-around began.
 * Look-around progress is written into the context on pause and restored on resume, while walking
 * time restarts from zero on every resume.
 */
using CommonAbstractions;
using EnemyScripts.Visionary.Actions.Contexts;
using UnityEngine;
using UnityEngine.AI;

namespace EnemyScripts.Visionary.Actions.Handlers
{
    public class SoundDetectedAction : IStackableAction<SoundDetectedActionContext>
    {
        /// <summary>
        /// At 90 degrees per second the full turn takes 4 seconds, so the last second of
        /// LookAroundDuration is spent standing still.
        /// </summary>
        private const float LookAroundDuration = 5f;
        private const float DistanceThreshold = 1.2f;
        private const float MovementSpeed = 1f;
        private const float MaxNavigationTime = 20f;
        private const float RotationSpeed = 90f;
        
        private SoundDetectedActionContext context;
        private bool isLookingAround;
        private float lookAroundTimer;
        private float elapsedNavigationTime;
        /// <summary>
        /// Makes HandleLookAround fire ActiveStanding only on its first frame.
        /// </summary>
        private bool wasStateSet;
        private float totalRotation;

        public bool IsDone { get; private set; }

        public void StartOrResumeAction(IActionContext actionContext)
        {
            context = (SoundDetectedActionContext)actionContext;
            IsDone = false;
            
            elapsedNavigationTime = 0f;
            wasStateSet = false; 

            // A resumed look-around continues from its saved time and rotation; otherwise the walk
            // to the sound starts over.
            if (context.LookAroundStarted)
            {
                isLookingAround = true;
                lookAroundTimer = context.ElapsedLookAroundTime;
                totalRotation = context.ElapsedRotation;
            }
            else
            {
                isLookingAround = false;
                lookAroundTimer = 0f;
                totalRotation = 0f;
            }

            context.Executor.navMeshAgent.speed = MovementSpeed;
            context.Executor.navMeshAgent.stoppingDistance = DistanceThreshold;

            if (!isLookingAround)
            {
                SetDestinationOnNavMesh(context.SoundSourcePosition);
            }
        }

        public void Update()
        {
            if (context == null)
            {
                IsDone = true;
                return;
            }

            if (!isLookingAround)
            {
                HandleNavigation();
            }
            else
            {
                HandleLookAround();
            }
        }

        public SoundDetectedActionContext PauseAction()
        {
            if (context != null)
            {
                context.LookAroundStarted = isLookingAround;
                context.ElapsedLookAroundTime = lookAroundTimer;
                context.ElapsedRotation = totalRotation;
            }
            
            context.Executor.UpdateAnimatorSpeed(0f);
            return context;
        }

        private void HandleNavigation()
        {
            if (context.Executor.navMeshAgent == null || !context.Executor.navMeshAgent.isOnNavMesh)
                return;

            elapsedNavigationTime += Time.deltaTime;

            // Full 3D distance to the raw sound position.
            float distanceToTarget = Vector3.Distance(context.Executor.navMeshAgent.transform.position, context.SoundSourcePosition);
            // The agent stops DistanceThreshold short of the point snapped onto the navmesh, which
            // can lie away from the source itself.
            bool reachedSnappedPoint = !context.Executor.navMeshAgent.pathPending && context.Executor.navMeshAgent.hasPath &&
                                       context.Executor.navMeshAgent.remainingDistance <= DistanceThreshold;
    
            // Reaching the source or timing out switches to looking around; a further walk is not
            // tried, and the path is dropped so the agent stands still while it turns.
            if (distanceToTarget <= DistanceThreshold || reachedSnappedPoint || elapsedNavigationTime >= MaxNavigationTime)
            {
                context.Executor.navMeshAgent.ResetPath();
                isLookingAround = true;
                lookAroundTimer = 0f;
                totalRotation = 0f;
                
                wasStateSet = false; 
                return;
            }

            // A missing or invalid path is requested again on each frame until one holds.
            if (!context.Executor.navMeshAgent.hasPath || context.Executor.navMeshAgent.pathStatus == NavMeshPathStatus.PathInvalid)
            {
                SetDestinationOnNavMesh(context.SoundSourcePosition);
            }

            float velocity = context.Executor.navMeshAgent.velocity.magnitude;
            float normalizedSpeed = velocity / MovementSpeed;
            context.Executor.UpdateAnimatorSpeed(normalizedSpeed);

            // Any frame at 0.1 or below, such as one before the agent has sped up, fires
            // ActiveStanding and logs the distance; a faster frame has already fired Walk through
            // UpdateAnimatorSpeed.
            if (velocity <= 0.1f)
            {
                context.Executor.stateMachineController.FireIfCan(VisionaryState.ActiveStanding);
                Debug.LogWarning("Cant reach distance: " + distanceToTarget);
            }
        }

        private void SetDestinationOnNavMesh(Vector3 targetPosition)
        {
            // SamplePosition looks for the nearest navmesh point within 1.5 units, using the
            // agent's area mask; if none is found, the raw position is sent to the agent.
            if (NavMesh.SamplePosition(targetPosition, out NavMeshHit navMeshHit, 1.5f, context.Executor.navMeshAgent.areaMask))
            {
                context.Executor.navMeshAgent.SetDestination(navMeshHit.position);
            }
            else
            {
                context.Executor.navMeshAgent.SetDestination(targetPosition);
            }
        }

        private void HandleLookAround()
        {
            if (!wasStateSet)
            {
                context.Executor.stateMachineController.FireIfCan(VisionaryState.ActiveStanding);
                wasStateSet = true;
            }

            lookAroundTimer += Time.deltaTime;
            
            // Turning stops once 360 degrees is reached, and the last step can pass it: at 60 fps
            // each step is 1.5, so 359 becomes 360.5.
            if (totalRotation < 360f)
            {
                float rotationThisFrame = RotationSpeed * Time.deltaTime;
                context.Executor.transform.Rotate(0f, rotationThisFrame, 0f);
                totalRotation += rotationThisFrame;
            }

            // The finish is timed separately from the rotation.
            if (lookAroundTimer >= LookAroundDuration)
            {
                IsDone = true;
            }
        }

        public void OnDrawGizmosSelected()
        {
            // The sound position is drawn only while the enemy is still walking towards it.
            if (!isLookingAround)
            {
                Gizmos.color = Color.yellow;
                Gizmos.DrawSphere(context.SoundSourcePosition, 0.15f);
            }
        }
    }
}
