/*
 * Drives first-person movement: each Update moves the player, turns the camera and then applies
 * gravity and jumping, using two separate CharacterController.Move calls. Speed is scaled by the
 * dragging and crouching modifiers. Crouching comes from the sit-down controller's state events,
 * which set IsStanding. Walking and looking are ignored while the inventory UI is open, but
 * gravity and jumping still run.
 */
using AiSoundDetect;
using CommonAbstractions;
using Stateless;
using UnityEngine;
using UnityEngine.Events;

[DisallowMultipleComponent]
[RequireComponent(typeof(PlayerSitDownController))]
[RequireComponent(typeof(CharacterController))]
public class PlayerController : MonoBehaviour, IStateChangeHandler<CrawlingState, CrawlingTrigger>
{
    /// <summary>
    /// A small constant downward push keeps the controller touching the ground, so isGrounded stays
    /// true while standing.
    /// </summary>
    private const float minimalDownforceVector = -0.5f;
    /// <summary>
    /// Caps the combined move vector: input (1, 1) with the downforce gives (1, -0.5, 1), whose
    /// length is 1.5, so it is scaled down to 1.2.
    /// </summary>
    private const float maxMoveVectorSize      = 1.2f;
    
    public float moveSpeed           = 3f;
    public float mouseSensitivity    = 2f;
    public float gravity             = -9.81f;
    public float maximumLookAngle    = 85f;
    public float jumpStrength        = 14f;

    public          Transform cameraTransform;
    private         float     xRotation;
    private         Vector3   playerVelocity = new(0f, minimalDownforceVector);
    
    [Header("Speed Modifiers")]
    public float DraggingSpeedModifier = 1f;
    public float CrouchingSpeedModifier = 1f;

    [Header("Audio")]
    public HearingSound footstepSound;

    [SerializeField]
    private AudioSourceExtended audioSourceExtended;

    /// <summary>
    /// False only while the sit-down state machine is in Crawling.
    /// </summary>
    public bool IsStanding { get; private set; } = true;

    public PlayerUIInventory uiInventory;

    private ObjectDragController objectDragController;
    private PlayerSitDownController sitDownController;
    private CharacterController controller;

    private float GetCurrentSpeedAfterModifiers()
    {
        return moveSpeed 
               * (objectDragController.IsAttached 
                   ? DraggingSpeedModifier 
                   : 1f)
               * (IsStanding 
                   ? 1f 
                   : CrouchingSpeedModifier);
    }

    private void Awake()
    {
        sitDownController = GetComponent<PlayerSitDownController>();
        controller = GetComponent<CharacterController>();
        objectDragController = GetComponentInChildren<ObjectDragController>();
        audioSourceExtended = GetComponent<AudioSourceExtended>();
        sitDownController.OnStateChanged.AddListener(HandleStateChange);
    }

    public void HandleStateChange(StateMachine<CrawlingState, CrawlingTrigger>.Transition transition)
    {
        IsStanding = transition.Destination != CrawlingState.Crawling;
    }

    void Update()
    {
        MovePlayer();
        RotateCamera();
        ApplyGravity();
    }

    void MovePlayer()
    {
        Vector3 move;
        if (!uiInventory.IsInInventory)
        {
            float horizontalInput = Input.GetAxis("Horizontal");
            float verticalInput = Input.GetAxis("Vertical");
            move = transform.right * horizontalInput + transform.forward * verticalInput;
        }
        else
        {
            move = Vector3.zero;
        }

        // The downforce is added before clamping, so standing still still moves down by 0.5 times
        // speed times deltaTime.
        move.y = minimalDownforceVector;
        move = Vector3.ClampMagnitude(move, maxMoveVectorSize);
        
        controller.Move(
            GetCurrentSpeedAfterModifiers() 
            * Time.deltaTime
            * move
        );

        // With no input the move length is exactly 0.5, so footsteps need horizontal input as well
        // as grounded, standing and silent audio.
        if (move.magnitude > 0.5f && controller.isGrounded && IsStanding && !audioSourceExtended.AudioSource.isPlaying)
        {
            audioSourceExtended.PlayOneShot(footstepSound);
        }
    }

    void RotateCamera()
    {
        if (uiInventory.IsInInventory)
        {
            return;
        }
        
        float mouseX = Input.GetAxis("Mouse X") * mouseSensitivity;
        float mouseY = Input.GetAxis("Mouse Y") * mouseSensitivity;

        xRotation -= mouseY;
        xRotation = Mathf.Clamp(xRotation, -maximumLookAngle, maximumLookAngle);
        cameraTransform.localRotation = Quaternion.Euler(xRotation, 0, 0);
        transform.Rotate(Vector3.up * mouseX);
    }

    void ApplyGravity()
    {
        if (controller.isGrounded)
        {
            if (Input.GetButtonDown("Jump"))
            {
                // The jump adds to the grounded downforce of -0.5, so a jumpStrength of 14 gives
                // 13.5 upward.
                playerVelocity.y += jumpStrength;
            }

            else
            {
                playerVelocity.y = minimalDownforceVector;
            }
        }
        else
        {
            playerVelocity.y += gravity * Time.deltaTime;
        }

        var flags = controller.Move(playerVelocity * Time.deltaTime);
        // Hitting a ceiling cancels the remaining upward speed.
        if (flags.HasFlag(CollisionFlags.Above))
        {
            playerVelocity.y = minimalDownforceVector;
        }
    }
}
