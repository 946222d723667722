/*
 * Turns sounds heard by the sibling AIHearing into an investigation action on the Visionary's
 * action stack. Start looks up the three sibling components and subscribes only if all of them are
 * found; OnDestroy unsubscribes. When a sound arrives and the enemy is not sleeping, any running
 * sound investigation is popped. If the top state is then Patrol, a new investigation is pushed
 * toward the hearing component's target position, so a newer sound replaces an older one.
 */
using AiSoundDetect;
using EnemyScripts.Visionary.Actions;
using EnemyScripts.Visionary.Actions.Contexts;
using UnityEngine;

namespace EnemyScripts.Visionary
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(AIHearing))]
    [RequireComponent(typeof(VisionaryActionExecutor))]
    [RequireComponent(typeof(VisionaryStateMachineControllable))]
    public class VisionarySoundDetectionController : MonoBehaviour
    {
        private AIHearing hearing;
        private VisionaryActionExecutor actionExecutor;
        private VisionaryStateMachineControllable stateMachineControllable;

        /// <summary>
        /// If any lookup fails, the method logs and returns before subscribing, so the component
        /// never reacts to sounds.
        /// </summary>
        private void Start()
        {
            hearing = GetComponent<AIHearing>();
            actionExecutor = GetComponent<VisionaryActionExecutor>();
            stateMachineControllable = GetComponent<VisionaryStateMachineControllable>();

            if (hearing == null)
            {
                Debug.LogError($"VisionarySoundDetectionController: AIHearing not found on {gameObject.name}");
                return;
            }

            if (actionExecutor == null)
            {
                Debug.LogError($"VisionarySoundDetectionController: VisionaryActionExecutor not found on {gameObject.name}");
                return;
            }

            if (stateMachineControllable == null)
            {
                Debug.LogError($"VisionarySoundDetectionController: VisionaryStateMachineControllable not found on {gameObject.name}");
                return;
            }

            hearing.onSoundDetected.AddListener(OnSoundDetected);
        }

        private void OnDestroy()
        {
            if (hearing != null)
            {
                hearing.onSoundDetected.RemoveListener(OnSoundDetected);
            }
        }

        private void OnSoundDetected(GameObject soundSource, AIHearing.AiHearingReasonType reason)
        {
            // While the state machine reports sleeping, sounds are ignored entirely.
            if (!stateMachineControllable.NotSleeping)
            {
                return;
            }

            // Popping first lets a new sound restart an investigation at the new position,
            // provided the pop leaves Patrol on top.
            if (actionExecutor.GetState() == VisionaryActionExecutor.SoundDetectedState)
            {
                actionExecutor.Pop();
            }

            // Only Patrol is interrupted; in any other top state the sound changes nothing.
            if (actionExecutor.GetState() == VisionaryActionExecutor.PatrolState)
            {
                var soundContext = new SoundDetectedActionContext
                {
                    SoundSourcePosition = hearing.TargetPosition,
                    DetectionReason = reason
                };

                // Push can refuse the context; the log line appears only when it is accepted.
                if (actionExecutor.Push(soundContext))
                {
                    Debug.Log($"Pushed action to check the sound out because {reason.ToString()}");
                }
            }
        }
    }
}
