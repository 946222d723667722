/*
 * Drives crouching through a Stateless state machine with four states: Standing, SittingDown,
 * Crawling and StandingUp. Awake builds the transitions. Update turns a Crouch press into a Toggle
 * trigger. While the machine is in a transitional state, Update moves changeAlpha toward 0 or 1
 * and resizes the CharacterController capsule and the head each frame. When the alpha reaches its
 * end, ExpectedHeightReached settles the machine in Crawling or Standing. A ceiling detected while
 * rising fires HeadHit and sends it back down.
 */
using Stateless;
using UnityEngine;

public class PlayerSitDownController : IStateMachineControllable<CrawlingState, CrawlingTrigger>
{
    CharacterController controller;
    /// <summary>
    /// Blend between crawling (0) and standing (1), shared by Update and UpdateHeightForNewAlpha;
    /// it starts at 1 to match the initial Standing state.
    /// </summary>
    float changeAlpha = 1.0f;

    public PlayerUIInventory uiInventory;
    public PlayerScripts.Takedown.TakedownController takedownController;
    public float capsuleStandingHeight = 2.0f;
    public float capsuleCrawlingHeight = 1.1f;
    public Transform headTransform;
    public float headStandingY = 0.706f;
    public float headCrawlingY = 0.706f;
    /// <summary>
    /// Alpha change per second; at 0.4 a full transition takes 1 / 0.4 = 2.5 seconds.
    /// </summary>
    public float changeSpeed = 0.4f;

    private void Awake()
    {
        StateMachine = new StateMachine<CrawlingState, CrawlingTrigger>(CrawlingState.Standing);
        controller = GetComponent<CharacterController>();

        StateMachine.Configure(CrawlingState.Standing)
            .Permit(CrawlingTrigger.Toggle, CrawlingState.SittingDown)
            .Permit(CrawlingTrigger.ForceCrouch, CrawlingState.SittingDown);

        StateMachine.Configure(CrawlingState.SittingDown)
            .Permit(CrawlingTrigger.Toggle, CrawlingState.StandingUp)
            .Permit(CrawlingTrigger.ForceStandUp, CrawlingState.StandingUp)
            .Permit(CrawlingTrigger.ExpectedHeightReached, CrawlingState.Crawling);

        StateMachine.Configure(CrawlingState.Crawling)
            .Permit(CrawlingTrigger.Toggle, CrawlingState.StandingUp)
            .Permit(CrawlingTrigger.ForceStandUp, CrawlingState.StandingUp);

        // HeadHit is permitted only here, so a blocked stand-up reverses into SittingDown.
        StateMachine.Configure(CrawlingState.StandingUp)
            .Permit(CrawlingTrigger.Toggle, CrawlingState.SittingDown)
            .Permit(CrawlingTrigger.ForceCrouch, CrawlingState.SittingDown)
            .Permit(CrawlingTrigger.HeadHit, CrawlingState.SittingDown)
            .Permit(CrawlingTrigger.ExpectedHeightReached, CrawlingState.Standing);

        ConfigureStateEntries();
    }

    void Update()
    {
        // Every state permits Toggle, so a press is accepted unless the inventory or a takedown
        // blocks it.
        if (Input.GetButtonDown("Crouch") && !uiInventory.IsInInventory && !takedownController.IsPerformingTakedown)
        {
            StateMachine.Fire(CrawlingTrigger.Toggle);
        }

        // If we are standing up we should see if anything is above us
        if (StateMachine.State == CrawlingState.StandingUp)
        {
            // The check runs on every frame of the rise, so a ceiling met partway turns the player
            // back; the SittingDown block below then runs in the same frame.
            if (SomethingPreventsFromStandingUp())
            {
                StateMachine.Fire(CrawlingTrigger.HeadHit);
            }
            else
            {
                // alpha from 0 to 1
                // 0 - fully crawling, 1 - stand up
                changeAlpha = Mathf.Clamp(changeAlpha + changeSpeed * Time.deltaTime, 0, 1);
                UpdateHeightForNewAlpha();
                if (changeAlpha >= 1)
                {
                    StateMachine.Fire(CrawlingTrigger.ExpectedHeightReached);
                }
            }
        }

        // do the same as when standing up but reversed
        if (StateMachine.State == CrawlingState.SittingDown)
        {
            changeAlpha = Mathf.Clamp(changeAlpha - changeSpeed * Time.deltaTime, 0, 1);
            UpdateHeightForNewAlpha();
            if (changeAlpha <= 0.0f)
            {
                StateMachine.Fire(CrawlingTrigger.ExpectedHeightReached);
            }
        }
    }
    void UpdateHeightForNewAlpha()
    {
        // Example with the defaults: alpha 0.5 gives a height of 1.1 + 0.5 × (2.0 - 1.1) = 1.55.
        float newHeight = Mathf.Lerp(capsuleCrawlingHeight, capsuleStandingHeight, changeAlpha);
        float delta = newHeight - controller.height;

        Vector3 headPosition = headTransform.localPosition;
        headPosition.y = Mathf.Lerp(headCrawlingY, headStandingY, changeAlpha);
        headTransform.localPosition = headPosition;

        // When the capsule grows, the controller is first moved up by the height gain through
        // Move, which respects collisions; when it shrinks, the height is set directly.
        if (delta >= 0)
        {
            controller.Move(new Vector3(0, delta, 0));
        }
        controller.height = newHeight;
    }

    bool SomethingPreventsFromStandingUp()
    {
        Vector3 controllerStartPosition = transform.position;
        // The ray starts at the pivot plus half the current height and covers half of the height
        // still to gain; at height 1.1 it starts 0.55 up and casts 0.45.
        controllerStartPosition.y += controller.height / 2;
        Ray ray = new Ray(controllerStartPosition, transform.up);

        // this is a distance we want to check to be above
        float checkDistance = (capsuleStandingHeight - controller.height) / 2;

        if (Physics.Raycast(ray, checkDistance))
        {
            return true;
        }

        return false;
    }

    // User actions

    public void ForceStandUp()
    {
        // Standing does not permit ForceStandUp, and StandingUp is already rising, so both are
        // skipped rather than firing a trigger those states would not handle.
        if (StateMachine.State != CrawlingState.Standing && StateMachine.State != CrawlingState.StandingUp)
        {
            StateMachine.Fire(CrawlingTrigger.ForceStandUp);
        }
    }
}
