/*
 * Holds the enemy in an aggressive stand facing the player for two seconds, then hands over. If
 * the player is still visible it pushes a chase; if not, and the player was seen during the alert,
 * it pushes a sound check at the last seen position. Completion is stored in the context rather
 * than in the handler, so an alert that has finished stays finished when resumed under a later
 * action.
 */
using CommonAbstractions;
using EnemyScripts.Visionary.Actions.Contexts;
using UnityEngine;
using UnityEngine.AI;

namespace EnemyScripts.Visionary.Actions.Handlers
{
    public class VisionaryAlertAction : IStackableAction<VisionaryAlertActionContext>
    {
        private const float AlertDuration = 2f;
        private const float RotationSpeed = 5f;
        private VisionaryAlertActionContext context;
        private float elapsedTime;
        private bool wasStateSet;
        private Vector3 lastPlayerPosition = Vector3.zero;

        /// <summary>
        /// Reads the context, so a new handler built on resume sees the earlier result.
        /// </summary>
        public bool IsDone => context.IsDone;

        public void StartOrResumeAction(IActionContext actionContext)
        {
            context = (VisionaryAlertActionContext)actionContext;
            // A finished alert is not restarted, and the executor pops it on its next Update.
            if (!IsDone)
            {
                elapsedTime = 0f;
                context.IsDone = false;
                wasStateSet = false; 
                // Clearing the path stops the agent where it stands for the duration of the alert.
                context.Executor.navMeshAgent.ResetPath();
            }
        }

        public void Update()
        {
            if (IsDone || context == null || context.Player == null)
            {
                context.IsDone = true;
                return;
            }
            
            if (!wasStateSet)
            {
                context.Executor.stateMachineController.FireIfCan(VisionaryState.AggressiveStanding);
                wasStateSet = true;
            }

            RotateTowardsPlayer(context.Executor.transform);
            
            elapsedTime += Time.deltaTime;

            if (context.Executor.playerDetection.IsPlayerCurrentlyVisible)
            {
                lastPlayerPosition = context.Executor.playerDetection.DetectedPlayer.transform.position;
            }
            
            if (elapsedTime >= AlertDuration)
            {
                if (context.Executor.playerDetection.IsPlayerCurrentlyVisible)
                {
                    var chaseContext = new ChaseActionContext
                    {
                        Player = context.Executor.playerDetection.DetectedPlayer
                    };
                    // Push pauses this action and stacks the chase above it from inside this
                    // Update. IsDone is then set on the same context, which now sits under the
                    // chase, so this alert is not replayed when it comes back to the top.
                    context.Executor.Push(chaseContext);
                }
                else if (lastPlayerPosition != Vector3.zero)
                {
                    var soundContext = new SoundDetectedActionContext
                    {
                        SoundSourcePosition = lastPlayerPosition,
                        DetectionReason = AiSoundDetect.AIHearing.AiHearingReasonType.AlertCheckAction,
                        Executor = context.Executor
                    };
                    context.Executor.Push(soundContext);
                }
                // Set even when a Push was refused, so the alert ends either way.
                context.IsDone = true;
            }
        }

        public VisionaryAlertActionContext PauseAction()
        {
            // На этом этапе контекст не требует апдейта, так как он не хранит временных данных
            return context;
        }

        private void RotateTowardsPlayer(Transform selfTransform)
        {
            if (context.Player == null)
                return;

            Vector3 directionToPlayer = context.Player.transform.position - selfTransform.position;
            // Flattened so that only the yaw changes.
            directionToPlayer.y = 0;

            // Skips a near-zero direction, which has no defined facing for LookRotation.
            if (directionToPlayer.sqrMagnitude > 0.001f)
            {
                Quaternion targetRotation = Quaternion.LookRotation(directionToPlayer);
                // Slerp by 5 × deltaTime: at 60 fps each frame covers about 8% of the remaining
                // angle, so the turn eases in rather than snapping.
                selfTransform.rotation = Quaternion.Slerp(
                    selfTransform.rotation,
                    targetRotation,
                    RotationSpeed * Time.deltaTime
                );
            }
        }
    }
}
