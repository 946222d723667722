/*
 * Decides when an enemy has caught the player. Each enemy reported through InvokeFoundEvent joins
 * a watch list, and a single coroutine checks that list every frame for an enemy that is within
 * triggerDistance and in its chase state. Finding one fires onPlayerCaughtByEnemy once, which also
 * triggers the screamer when one is present, and clears the list; later reports are then ignored.
 * The check also stops and clears the list when every watched enemy has been destroyed.
 */
using EnemyScripts.Visionary.Actions;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

[RequireComponent(typeof(PlayerController))]
[RequireComponent(typeof(PlayerInput))]
public class FoundByEnemyController : MonoBehaviour
{
    [SerializeField, Tooltip("Minimum distance required for the enemy to catch the player")]
    private float triggerDistance = 1f;
    public UnityEvent<GameObject> onPlayerCaughtByEnemy;

    [SerializeField] private ScreamerController screamerController;

    private bool isPlayerCaught;
    private List<GameObject> enemies = new List<GameObject>();
    private Coroutine distanceCheckCoroutine;

    private void Awake()
    {
        if (screamerController == null)
        {
            screamerController = GetComponent<ScreamerController>();
        }

        if (screamerController != null)
        {
            // The enemy argument is ignored, so the screamer runs for any catch.
            onPlayerCaughtByEnemy.AddListener(_ => screamerController.TriggerScreamer());
        }
    }

    public void InvokeFoundEvent(GameObject enemy)
    {
        if (isPlayerCaught)
        {
            return;
        }

        if (enemy == null)
        {
            Debug.LogWarning("InvokeFoundEvent called with null enemy parameter");
            return;
        }

        // There is no duplicate check: reporting the same enemy twice only means it is tested
        // twice per frame.
        enemies.Add(enemy);

        // A running check sees the new entry on its next pass, so only one coroutine runs at a
        // time.
        if (distanceCheckCoroutine != null)
        {
            return;
        }

        distanceCheckCoroutine = StartCoroutine(CheckDistanceCoroutine());
    }

    private IEnumerator CheckDistanceCoroutine()
    {
        while (!isPlayerCaught)
        {
            // Unity's overloaded null comparison treats destroyed enemies as null here.
            if (!enemies.Where(x => x != null).Any())
            {
                StopDistanceCheck();
                yield break;
            }

            foreach (var enemy in enemies)
            {
                if (enemy == null)
                {
                    Debug.LogWarning("Enemy object was destroyed during distance check");
                    continue;
                }

                if (Vector3.Distance(transform.position, enemy.transform.position) <= triggerDistance)
                {
                    // Being close is not enough; the enemy must also be chasing, or the loop keeps
                    // watching.
                    VisionaryActionExecutor executor = enemy.GetComponent<VisionaryActionExecutor>();
                    if (executor != null && executor.GetState() == VisionaryActionExecutor.ChaseState)
                    {
                        isPlayerCaught = true;
                        onPlayerCaughtByEnemy.Invoke(enemy);
                        StopDistanceCheck();
                        yield break;
                    }
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Also called from inside the coroutine, which ends with yield break right after.
    /// </summary>
    private void StopDistanceCheck()
    {
        enemies.Clear();
        if (distanceCheckCoroutine != null)
        {
            StopCoroutine(distanceCheckCoroutine);
            distanceCheckCoroutine = null;
        }
    }

    /// <summary>
    /// Deactivation ends the coroutine, so its handle is dropped and the next report starts a new
    /// check.
    /// </summary>
    private void OnDisable()
    {
        distanceCheckCoroutine = null;
    }

    private void OnDestroy()
    {
        StopDistanceCheck();
    }
}
