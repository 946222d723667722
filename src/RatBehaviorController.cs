using UnityEngine;
using NaughtyAttributes;
using UnityEngine.AI;
using UnityEngine.Serialization;

/// <summary>
///  ▸ Sits on the same GameObject that already carries RatStateMachine, NavMeshAgent, and MouseEscape scripts.
///  ▸ Reads state via GetState() and uses FireIfCan for all transitions.
/// </summary>
[DisallowMultipleComponent]
[RequireComponent(typeof(RatPlayerDetector))]
[RequireComponent(typeof(RatStateMachineControllable))]
[RequireComponent(typeof(MouseEscape))]
[RequireComponent(typeof(NavMeshAgent))]
[RequireComponent(typeof(Animator))]
public class RatBehaviorController : MonoBehaviour
{
    /// <summary>
    /// Drives the rat: calm wandering inside the patrol zone, fleeing through MouseEscape, and
    /// calming down after the player has been gone for timeToCalmDown.
    /// </summary>
    [Header("Patrol Zone")]
    [FormerlySerializedAs("_patrolZone")] [SerializeField] private RatPatrolZone patrolZone;
    [ShowNativeProperty] private Vector3 WanderCenter => patrolZone != null ? patrolZone.Center : Vector3.zero;

    [Header("Timing Settings")]
    [FormerlySerializedAs("_lookAroundDuration")] [SerializeField] private float lookAroundDuration = 1.5f;
    [FormerlySerializedAs("_timeToCalmDown")] [SerializeField] private float timeToCalmDown = 10f;

    [Header("Movement Settings")]
    [FormerlySerializedAs("_moveSpeed")] [SerializeField] private float moveSpeed = 1f;
    [FormerlySerializedAs("_distanceThreshold")] [SerializeField] private float distanceThreshold = 0.2f;
    [FormerlySerializedAs("_animatorSpeedParameter")] [SerializeField] private string animatorSpeedParameter = "SpeedMagnitude";
    
    // === Components ===
    private RatPlayerDetector playerDetector;
    private RatStateMachineControllable stateMachine;
    private MouseEscape mouseEscape;
    private NavMeshAgent navAgent;
    private Animator animator;

    [Header("Debug")]
    [SerializeField, ReadOnly] private float playerLeftTime;
    private Coroutine currentBehaviorCoroutine;
    private Coroutine escapeCoroutine;
    private float lookAroundStartTime;

    /// <summary>
    /// The enabled flag of MouseEscape is the single source of truth for escaping; every coroutine
    /// polls it.
    /// </summary>
    [ShowNativeProperty] private bool IsEscaping => mouseEscape != null && mouseEscape.enabled;

    private void Awake()
    {
        // Cache components that are guaranteed by [RequireComponent]
        playerDetector = GetComponent<RatPlayerDetector>();
        stateMachine = GetComponent<RatStateMachineControllable>();
        mouseEscape = GetComponent<MouseEscape>();
        navAgent = GetComponent<NavMeshAgent>();
        animator = GetComponent<Animator>();

        if (patrolZone == null)
        {
            Debug.LogError("[RatBehaviorController] No RatPatrolZone assigned on " + gameObject.name + ". Patrol behavior may not work correctly.", this);
        }
    }

    private void Start()
    {
        // Wire up detector events
        playerDetector.onPlayerEntered.AddListener(OnPlayerEnter);
        playerDetector.onPlayerExited.AddListener(OnPlayerExit);

        // Kick off initial calm behavior
        StartCalmBehavior();
    }

    private void OnDestroy()
    {
        if (playerDetector != null)
        {
            playerDetector.onPlayerEntered.RemoveListener(OnPlayerEnter);
            playerDetector.onPlayerExited.RemoveListener(OnPlayerExit);
        }

        if (currentBehaviorCoroutine != null)
        {
            StopCoroutine(currentBehaviorCoroutine);
        }

        if (escapeCoroutine != null)
        {
            StopCoroutine(escapeCoroutine);
        }
    }

    private void Update()
    {
        animator.SetFloat(animatorSpeedParameter, navAgent.velocity.magnitude);
        // Count down after player leaves while fleeing
        if (IsEscaping && !playerDetector.IsPlayerInside)
        {
            // Grows only while escaping with the player outside; entering or exiting resets it to
            // 0, so calming needs a full uninterrupted 10 s by default.
            playerLeftTime += Time.deltaTime;
            if (playerLeftTime >= timeToCalmDown)
            {
                // Runs every frame until ToggleMouseEscape(false) makes IsEscaping false, which
                // ends this countdown.
                StartCalmBehavior();
            }
        }
    }

    /// <summary>
    /// Called when the player enters the detector.
    /// Starts escape logic immediately.
    /// </summary>
    public void OnPlayerEnter(GameObject player)
    {
        playerLeftTime = 0f;

        // If not already escaping, start escape coroutine
        if (!IsEscaping)
        {
            // A repeated entry while already fleeing only resets the calm timer and keeps the
            // current target.
            StartEscape(player);
        }
    }

    /// <summary>
    /// Called when the player exits the detector.
    /// Starts counting down the timer to calm down.
    /// </summary>
    public void OnPlayerExit()
    {
        playerLeftTime = 0f;
    }
    

    #region Calm Behavior

    /// <summary>
    /// Order matters: the escape coroutine is stopped before MouseEscape is disabled, so a pending
    /// EscapeBehaviorCoroutine cannot re-enable it afterwards.
    /// </summary>
    private void StartCalmBehavior()
    {
        // Stop any running escape
        if (escapeCoroutine != null)
        {
            StopCoroutine(escapeCoroutine);
            escapeCoroutine = null;
        }

        // Disable MouseEscape script
        ToggleMouseEscape(false);
        // Leaves RunningFromPlayer even when the rat calms down inside the zone, where no walk back
        // to the centre fires it.
        stateMachine.FireIfCan(RatTriggers.CalmDown);

        // Stop any previous calm behavior
        if (currentBehaviorCoroutine != null)
        {
            StopCoroutine(currentBehaviorCoroutine);
        }

        currentBehaviorCoroutine = StartCoroutine(CalmBehaviorCoroutine());
    }

    private System.Collections.IEnumerator CalmBehaviorCoroutine()
    {
        // Exits once escaping begins, although ToggleMouseEscape normally stops this coroutine
        // directly.
        while (!IsEscaping)
        {
            // A 50/50 choice between looking around and walking, made anew each cycle.
            bool wantsToLookAround = Random.value < 0.5f;

            if (patrolZone != null)
            {
                if (patrolZone.IsPositionInBoundsIgnoreHeight(transform.position))
                {
                    if (wantsToLookAround)
                    {
                        yield return LookAroundCycle();
                    }
                    else
                    {
                        yield return WalkCycle();
                    }
                }
                else
                {
                    // A rat outside the zone (e.g. after fleeing) first returns to the centre
                    // before wandering again.
                    yield return ReturnToCenterCoroutine();
                }
            }
            else
            {
                Debug.LogError("Cant find patrol zone");
                yield return LookAroundCycle();
            }

            // Small pause before next decision
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Stay still and trigger "LooksAround" until elapsed >= lookAroundDuration.
    /// </summary>
    private System.Collections.IEnumerator LookAroundCycle()
    {
        // Recorded so an escape can wait out only the remainder of this look-around.
        lookAroundStartTime = Time.time;
        stateMachine.FireIfCan(RatTriggers.StartLooksAround);
        
        yield return new WaitForSeconds(lookAroundDuration);

        stateMachine.FireIfCan(RatTriggers.FinishLooksAround);
    }

    /// <summary>
    /// Fires "SelectedToGo", moves to a random point, waits until arrival, then "FinishWalk".
    /// </summary>
    private System.Collections.IEnumerator WalkCycle()
    {
        stateMachine.FireIfCan(RatTriggers.SelectedToGo);
        // On failure the rat stays where it is instead of walking towards the world origin.
        if (!patrolZone.TryGetRandomPoint(out Vector3 randomPoint)) randomPoint = transform.position;
        
        if (navAgent != null && navAgent.isActiveAndEnabled)
        {
            navAgent.speed = moveSpeed;
            navAgent.SetDestination(randomPoint);

            // pathPending is checked first because remainingDistance is not valid until the path
            // is computed.
            while (navAgent.pathPending || navAgent.remainingDistance > distanceThreshold)
            {
                if (IsEscaping)
                {
                    // Leaves without FinishWalk, since the escape has already moved the state on
                    // with PlayerFound.
                    yield break;
                }

                yield return null;
            }
        }
        else
        {
            yield return new WaitForSeconds(1f);
        }
        
        stateMachine.FireIfCan(RatTriggers.FinishWalk);
    }

    #endregion

    #region Escape Behavior

    private void StartEscape(GameObject player)
    {
        // Stop previous escape coroutine if running
        if (escapeCoroutine != null)
        {
            StopCoroutine(escapeCoroutine);
        }

        escapeCoroutine = StartCoroutine(EscapeBehaviorCoroutine(player));
    }

    private System.Collections.IEnumerator EscapeBehaviorCoroutine(GameObject player)
    {
        // The LooksAround state only permits FinishLooksAround, so PlayerFound would be refused
        // here; the look-around is finished first.
        if (stateMachine.GetState() == RatState.LooksAround)
        {
            float elapsed = Time.time - lookAroundStartTime;
            // e.g. a 1.5 s look-around that started 0.4 s ago waits 1.1 s more before fleeing.
            float remaining = Mathf.Max(0f, lookAroundDuration - elapsed);
            yield return new WaitForSeconds(remaining);
            stateMachine.FireIfCan(RatTriggers.FinishLooksAround);
            // One extra frame between finishing the look-around and firing PlayerFound.
            yield return null;
        }
        
        // Enable MouseEscape to run away from the given player
        ToggleMouseEscape(true, player);
    }

    private System.Collections.IEnumerator ReturnToCenterCoroutine()
    {
        // Stop escape logic so agent properly moves
        ToggleMouseEscape(false);
        // Prevents Update from calling StartCalmBehavior during the walk back.
        playerLeftTime = 0f;
        
        // Permitted only when the player is outside the detector; otherwise FireIfCan leaves the
        // state unchanged and SelectedToGo below may not apply.
        stateMachine.FireIfCan(RatTriggers.CalmDown);
        
        // Compute center: zone center on the NavMesh if assigned, else own position
        Vector3 targetCenter = patrolZone != null
            ? patrolZone.GetCenterOnNavMesh()
            : transform.position;

        stateMachine.FireIfCan(RatTriggers.SelectedToGo);

        if (navAgent != null && navAgent.isActiveAndEnabled)
        {
            navAgent.speed = moveSpeed;
            navAgent.SetDestination(targetCenter);

            while (navAgent.pathPending || navAgent.remainingDistance > distanceThreshold)
            {
                if (IsEscaping)
                    yield break;

                yield return null;
            }
        }

        stateMachine.FireIfCan(RatTriggers.FinishWalk);
    }

    private void ToggleMouseEscape(bool executeEscape, GameObject currentPlayer = null)
    {
        // On execute escape on routine
        if (executeEscape)
        {
            // The calm coroutine is stopped before enabling the escape so it cannot issue
            // competing SetDestination calls.
            if (currentBehaviorCoroutine != null)
            {
                StopCoroutine(currentBehaviorCoroutine);
                currentBehaviorCoroutine = null;
            }
            stateMachine.FireIfCan(RatTriggers.PlayerFound);
            if (currentPlayer == null) Debug.LogError("Player is null when triggered mouse escape logic");
            // Setting the player to null on disable also makes MouseEscape.Update skip, even while
            // it is enabled.
            mouseEscape.player = currentPlayer;
        }
        else
        {
            mouseEscape.player = null;
        }
        
        // Enable/Disable code running
        mouseEscape.enabled = executeEscape;        
    }
    #endregion
}
