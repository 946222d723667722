/*
 * Keeps a Visionary enemy stunned for StunDuration seconds, then spins it once around before
 * reporting done. StartOrResumeAction resets the state, stops the nav agent and fires the Sleep
 * state. Each Update publishes IsStunActive and RemainingStunTime on the shared context, then
 * advances either the stun timer or the recovery spin. When the timer runs out, recovery resumes
 * the agent and fires ActiveStanding while the enemy turns 360 degrees, after which IsDone is set.
 */
using CommonAbstractions;
using EnemyScripts.Visionary.Actions;
using UnityEngine;

namespace EnemyScripts.Visionary.Stun
{
    public class StunnedAction : IStackableAction<StunnedActionContext>
    {
        /// <summary>
        /// False before any context is given, and true only once the context's flag is set.
        /// </summary>
        public bool IsDone => context?.IsDone == true;

        /// <summary>
        /// In degrees per second, so the full 360-degree recovery spin takes about 4 seconds.
        /// </summary>
        private const float RotationSpeed = 90f;

        private StunnedActionContext context;
        private float stunTimer;
        private bool isRecovering;
        private float recoveryRotation;
        private Transform headTransform;
        private Vector3 originalHeadLocalPosition;
        private Quaternion originalHeadLocalRotation;

        public void StartOrResumeAction(IActionContext actionContext)
        {
            // The cast throws if any other context type is passed in.
            context = (StunnedActionContext)actionContext;
            context.IsDone = false;
            isRecovering = false;
            recoveryRotation = 0f;
            StopNavMeshAgent();
            // A resumed stun restarts from zero, so the enemy gets the full StunDuration again.
            stunTimer = 0f;
            SetSleepAnimation();
        }

        public void Update()
        {
            if (context == null)
            {
                return;
            }

            context.IsStunActive = !isRecovering && !IsDone;
            // Computed before the timer advances, so the value lags by one frame; for example,
            // StunDuration 3 and stunTimer 1.2 give 1.8.
            context.RemainingStunTime = isRecovering ? 0f : Mathf.Max(0f, context.StunDuration - stunTimer);

            if (!isRecovering)
            {
                UpdateStunTimer();
                return;
            }

            UpdateRecoveryRotation();
        }

        public StunnedActionContext PauseAction()
        {
            // Because IsDone becomes true, the next Update reports IsStunActive as false.
            context.IsDone = true;
            return context;
        }

        private void RestoreHeadTransform()
        {
            if (headTransform == null)
            {
                return;
            }

            headTransform.localPosition = originalHeadLocalPosition;
            headTransform.localRotation = originalHeadLocalRotation;
        }

        private void StopNavMeshAgent()
        {
            if (context.Executor.navMeshAgent != null && context.Executor.navMeshAgent.isOnNavMesh)
            {
                context.Executor.navMeshAgent.ResetPath();
                context.Executor.navMeshAgent.isStopped = true;
            }
        }

        private void SetSleepAnimation()
        {
            context.Executor.stateMachineController.FireIfCan(VisionaryState.Sleep);
            context.Executor.UpdateAnimatorSpeed(0f, VisionaryState.Walk);
        }

        private void UpdateStunTimer()
        {
            stunTimer += Time.deltaTime;

            // A StunDuration of 0 or less starts recovery on the first Update.
            if (stunTimer >= context.StunDuration)
            {
                StartRecovery();
            }
        }

        private void StartRecovery()
        {
            isRecovering = true;
            recoveryRotation = 0f;
            RestoreHeadTransform();
            ResumeNavMeshAgent();
        }

        private void ResumeNavMeshAgent()
        {
            if (context.Executor.navMeshAgent != null && context.Executor.navMeshAgent.isOnNavMesh)
            {
                context.Executor.navMeshAgent.isStopped = false;
            }
        }

        private void UpdateRecoveryRotation()
        {
            context.Executor.stateMachineController.FireIfCan(VisionaryState.ActiveStanding);

            // The angle is checked before it is added, so the last step can overshoot; for
            // example, at 359 degrees a 1.5-degree step ends at 360.5.
            if (recoveryRotation < 360f)
            {
                float rotation = RotationSpeed * Time.deltaTime;
                context.Executor.transform.Rotate(0f, rotation, 0f);
                recoveryRotation += rotation;
            }
            else
            {
                // Set on the frame after the spin reaches 360 degrees.
                context.IsDone = true;
            }
        }
    }
}
