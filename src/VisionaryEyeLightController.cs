/*
 * Drives the eye light's intensity from the action executor's state changes. Entering the chase or
 * alert state ramps the light up to the target over the alert time, and any other destination
 * fades it to zero over the fade time. Each handled change stops the running ramp and starts a new
 * one from the light's current intensity, so an interrupted fade or rise carries on without a
 * jump.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CommonAbstractions;
using Stateless;
using EnemyScripts.Visionary.Actions;

[DisallowMultipleComponent]
[RequireComponent(typeof(VisionaryActionExecutor))]
public class VisionaryEyeLightController : MonoBehaviour, IStateChangeHandler<string, string>
{
    [Header("Eye Light Settings")]
    [Tooltip("Источник света прозревающего для индикации.")]
    public Light eyeLight;
    [Tooltip("Целевая интенсивность света источника, которой хотим достигнуть при анимации.")]
    public float targetLightIntensity = 5f;
    [Tooltip("Общая продолжительность анимации нахождения игрока (в секундах).")]
    public float alertAnimationTime = 2.0f;
    [Tooltip("Продолжительность анимации затухания при потере игрока (в секундах).")]
    public float fadeAnimationTime = 1.5f;

    private VisionaryActionExecutor actionExecutor;
    private Coroutine activeAnimationCoroutine;

    void Start()
    {
        actionExecutor = GetComponent<VisionaryActionExecutor>();
        if (actionExecutor != null)
        {
            actionExecutor.OnStateChanged.AddListener(HandleStateChange);
        }
        else
        {
            Debug.LogWarning("VisionaryEyeLightController: VisionaryActionExecutor component not found.", this);
        }

        if (eyeLight != null)
        {
            // Starting at zero makes the first ramp rise from darkness rather than from the
            // light's scene value.
            eyeLight.intensity = 0f;
        }
        else
        {
            Debug.LogWarning("VisionaryEyeLightController: Eye Light is not assigned.", this);
        }
    }

    void OnDestroy()
    {
        if (actionExecutor != null)
        {
            actionExecutor.OnStateChanged.RemoveListener(HandleStateChange);
        }
    }

    public void HandleStateChange(StateMachine<string, string>.Transition transition)
    {
        // Without an assigned light, no coroutine is started and state changes have no effect.
        if (eyeLight == null) return;

        if (transition.Destination == VisionaryActionExecutor.ChaseState)
        {
            if (activeAnimationCoroutine != null) StopCoroutine(activeAnimationCoroutine);

            // The ramp starts from the current intensity. For example, a fade halted at 2 rises
            // from 2 to 5 over the full 2 seconds.
            activeAnimationCoroutine = StartCoroutine(AnimateLightIntensity(eyeLight.intensity, targetLightIntensity, alertAnimationTime));
        }
        else if (transition.Destination == VisionaryActionExecutor.AlertState)
        {
            if (activeAnimationCoroutine != null) StopCoroutine(activeAnimationCoroutine);

            activeAnimationCoroutine = StartCoroutine(AnimateLightIntensity(eyeLight.intensity, targetLightIntensity, alertAnimationTime));
        }
        else
        {
            if (activeAnimationCoroutine != null) StopCoroutine(activeAnimationCoroutine);

            activeAnimationCoroutine = StartCoroutine(AnimateLightIntensity(eyeLight.intensity, 0, fadeAnimationTime));
        }
    }

    private IEnumerator AnimateLightIntensity(float startIntensity, float endIntensity, float duration)
    {
        float timer = 0f;
        // The 0.01 floor stops a zero or negative duration from dividing by zero; such a ramp
        // reaches its end value after one frame.
        float safeDuration = Mathf.Max(duration, 0.01f);

        while (timer < safeDuration)
        {
            timer += Time.deltaTime;
            // Clamping stops the last frame from overshooting: a timer of 2.03 against a duration
            // of 2 gives 1, not 1.015.
            float fraction = Mathf.Clamp01(timer / safeDuration);
            if (eyeLight != null)
            {
                eyeLight.intensity = Mathf.Lerp(startIntensity, endIntensity, fraction);
            }
            yield return null;
        }

        if (eyeLight != null) eyeLight.intensity = endIntensity;
        // Clearing the handle means the next state change does not try to stop a coroutine that
        // has already finished.
        activeAnimationCoroutine = null;
    }
}
