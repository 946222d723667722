using System;
using EnemyScripts.Visionary.Actions;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The visionary's eyes, on a child of the enemy, looking along that child's forward. Each frame
/// the Player-tagged object counts as seen when it is within viewDistance, within half of viewAngle
/// of forward, and the ray towards it meets the player's own collider first; colliders of this
/// enemy are looked through. The events fire only when the sight changes.
/// </summary>
[DisallowMultipleComponent]
public class VisionaryPlayerDetection : MonoBehaviour
{
    private const string PlayerTag = "Player";

    [SerializeField] private float viewDistance = 10f;
    [SerializeField, Range(0f, 360f)] private float viewAngle = 90f;

    /// <summary>
    /// Raised with the player when it comes into sight.
    /// </summary>
    public UnityEvent<GameObject> onPlayerVisible = new UnityEvent<GameObject>();

    /// <summary>
    /// Raised when the player leaves sight.
    /// </summary>
    public UnityEvent onPlayerOutOfView = new UnityEvent();

    /// <summary>
    /// Whether the player was in sight at the last check.
    /// </summary>
    public bool IsPlayerCurrentlyVisible { get; private set; }

    /// <summary>
    /// The Player-tagged root while it is in sight, null otherwise.
    /// </summary>
    public GameObject DetectedPlayer { get; private set; }

    /// <summary>
    /// The enemy this sits on: the executor's object, or the root when there is none.
    /// </summary>
    private Transform ownBody;

    private void Awake()
    {
        VisionaryActionExecutor executor = GetComponentInParent<VisionaryActionExecutor>();
        ownBody = executor != null ? executor.transform : transform.root;
    }

    private void Update()
    {
        GameObject player = GameObject.FindGameObjectWithTag(PlayerTag);
        bool isVisible = player != null && CanSee(player);

        if (isVisible == IsPlayerCurrentlyVisible)
        {
            return;
        }

        IsPlayerCurrentlyVisible = isVisible;
        if (isVisible)
        {
            DetectedPlayer = player;
            onPlayerVisible.Invoke(player);
        }
        else
        {
            DetectedPlayer = null;
            onPlayerOutOfView.Invoke();
        }
    }

    private bool CanSee(GameObject player)
    {
        Vector3 origin = transform.position;
        Vector3 toPlayer = player.transform.position - origin;
        float distance = toPlayer.magnitude;

        if (distance > viewDistance)
        {
            return false;
        }

        if (distance <= Mathf.Epsilon)
        {
            return true;
        }

        if (Vector3.Angle(transform.forward, toPlayer) > viewAngle / 2f)
        {
            return false;
        }

        RaycastHit[] hits = Physics.RaycastAll(
            origin,
            toPlayer / distance,
            distance,
            Physics.DefaultRaycastLayers,
            QueryTriggerInteraction.Ignore);
        Array.Sort(hits, (left, right) => left.distance.CompareTo(right.distance));

        foreach (RaycastHit hit in hits)
        {
            Transform hitTransform = hit.collider.transform;
            if (ownBody != null && hitTransform.IsChildOf(ownBody))
            {
                continue;
            }

            // The first other collider decides: the player's own, or something in the way.
            return hitTransform.IsChildOf(player.transform);
        }

        return false;
    }
}
