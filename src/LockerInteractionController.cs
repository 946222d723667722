/*
 * Runs a combination-lock minigame. While no lock is being opened, Update keeps tracking the
 * locker in view through the SphereColliderChecker. Pressing Interact on an unopened locker calls
 * TryStartLockerOpen, which disables the PlayerController, spawns a copy of the lock as a child
 * and frees the cursor. While opening, a mouse ray outlines the hovered dial, a scroll turns it to
 * the neighbouring stand, and each stand it settles on rewrites one decimal digit of currentValue.
 * ExitOpening restores control and resets the state; only a full match with lockValue marks the
 * locker open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent((typeof(SphereColliderChecker)))]
public class LockerInteractionController : MonoBehaviour
{
    /// <summary>
    /// Each entry is a dial stand index and the local Z angle in degrees it rests at; neighbouring
    /// entries are 36 degrees apart, and 345 plus 36 wraps to 21.
    /// </summary>
    private static readonly List<(int, float)> Stands = new()
    {
        (0, 345),
        (1, 21),
        (2, 57),
        (3, 93),
        (4, 129),
        (5, 165),
        (6, 201),
        (7, 237),
        (8, 273),
        (9, 309),
    };

    private readonly Quaternion rotationShift = new(1.4901158e-08f, -0.70710677f, -4.4703473e-08f, 0.7071068f);
    /// <summary>
    /// Local offset of the spawned lock copy from this transform; it is also written as
    /// localPosition after spawning.
    /// </summary>
    private readonly Vector3    positionShift = new(0.04f, -0.04f, 0f);

    public AudioClip simpleRotateSound;
    public AudioClip goodRotateSound;
    
    private SphereColliderChecker sphereColliderChecker;
    private InteractableLocker    currentLocker;
    private AudioSource           audioSource;

    [SerializeField]
    public GameObject lockerPrefabCopy;

    private GameObject instantiatedObj;
    private GameObject prevLookedAtObject;

    /// <summary>
    /// Update switches between tracking mode and dial mode on this flag.
    /// </summary>
    public bool IsOpening;
    /// <summary>
    /// Decimal number built from the digits the dials have been turned to; it is set to 0 on each
    /// start and exit.
    /// </summary>
    private int  currentValue;
    /// <summary>
    /// Holds +1, -1 or 0; a non-zero value means a dial is turning, which blocks hover changes, new
    /// scroll turns and exiting.
    /// </summary>
    private int  rotationDirection;
    /// <summary>
    /// Stand index at which the turning dial stops.
    /// </summary>
    private int  nextStand;

    private void Awake()
    {
        sphereColliderChecker = GetComponent<SphereColliderChecker>();
        audioSource = GetComponentInParent<AudioSource>();
    }

    private void Update()
    {
        // The locker is not re-queried while opening, so the target cannot change in the middle of
        // the puzzle.
        if (currentLocker == null || !IsOpening)
        {
            currentLocker = GetLockerInView();
        }

        if (currentLocker != null && !currentLocker.eventProvider.openLocker && Input.GetButtonDown("Interact") && !IsOpening)
        {
            TryStartLockerOpen();
        }
        else if (IsOpening)
        {
            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // Hover only changes while no dial is turning; this raycast has no layer mask, so any
            // collider can block it.
            if (rotationDirection == 0 && Physics.Raycast(ray, out var hit)) 
            {
                var hitGameObject = hit.collider.gameObject;
                // Dials are recognised by name, and the rest of the name is later parsed as the
                // digit place.
                if (hitGameObject.name.Contains("RotatingElem") && hitGameObject != prevLookedAtObject)
                {
                    if (prevLookedAtObject != null)
                    {
                        prevLookedAtObject.GetComponent<Outline>().enabled = false;
                    }

                    hitGameObject.GetComponent<Outline>().enabled = true;
                    prevLookedAtObject = hitGameObject;
                }
            }

            var scroll = Input.GetAxis("Mouse ScrollWheel");

            if(scroll != 0f && rotationDirection == 0 && prevLookedAtObject != null)
            {
                rotationDirection = scroll > 0f ? 1 : -1;
                // The int cast truncates, so 20.9 becomes 20, which still falls within 2 degrees
                // of the stand at 21.
                var currentZAngle = (int)prevLookedAtObject.transform.localEulerAngles.z % 360;
                if (currentZAngle < 0)
                {
                    currentZAngle += 360;
                }

                // Needs the dial to rest within 2 degrees of some stand when the scroll starts.
                var currentStand = Stands.First(x => Math.Abs(x.Item2 - currentZAngle) < 2).Item1;
                // Wraps around the ten stands: stand 9 plus 1 gives 0, and stand 0 minus 1 gives
                // -1, which becomes 9.
                nextStand = (currentStand + rotationDirection) % Stands.Count;
                if (nextStand < 0)
                {
                    nextStand += Stands.Count;
                }

                // The turning click is skipped while any sound is still playing.
                if (!audioSource.isPlaying)
                {
                    audioSource.PlayOneShot(simpleRotateSound);
                }
            }

            if (rotationDirection != 0)
            {
                // Turns at 40 degrees per second, so one 36-degree step takes about 0.9 seconds.
                prevLookedAtObject.transform.Rotate(
                    0, 
                    0,
                    rotationDirection * 40f * Time.deltaTime,
                    Space.Self
                );

                var currentZAngle = (int)prevLookedAtObject.transform.localEulerAngles.z % 360;
                if (currentZAngle < 0)
                {
                    currentZAngle += 360;
                }

                // In its first frames the dial is still near its starting stand, so only a match
                // with nextStand stops it.
                if (Stands.Any(x => Math.Abs(x.Item2 - currentZAngle) < 2))
                {
                    var stand = Stands.FirstOrDefault(x => Math.Abs(x.Item2 - currentZAngle) < 2).Item1;
                    if (stand == nextStand)
                    {
                        rotationDirection = 0;
                        
                        // Stand 0 gives digit 0, stand 1 gives 9 and stand 3 gives 7.
                        var digit = (10 - stand) % 10;
                        // A dial named RotatingElem2 gives digitPlace 2 and placeValue 100.
                        var digitPlace = int.Parse(prevLookedAtObject.name.Replace("RotatingElem", string.Empty));
                        var placeValue = (int)Math.Pow(10, digitPlace); 
                        // Replaces one decimal digit: with digitPlace = 1, currentValue 452 and digit 7,
                        // 50 is removed and 70 added, giving 472.
                        currentValue -= currentValue / placeValue % 10 * placeValue;
                        currentValue += digit * placeValue;
                        // The confirming sound plays whenever this dial's digit equals the same
                        // digit of lockValue, even if other digits are still wrong.
                        if (currentLocker.lockValue / placeValue % 10 == digit)
                        {
                            audioSource.PlayOneShot(goodRotateSound);   
                        }
                        
                        // currentValue starts at 0, so dials that were never turned count as digit
                        // 0.
                        if (currentValue == currentLocker.lockValue)
                        {
                            ExitOpening(lockerOpened: true);
                        }
                    }
                }
            }
            else
            {
                // Leaving is only possible while no dial is turning.
                if (Input.GetButtonDown("Interact") || Input.GetButtonDown("Cancel"))
                {
                    ExitOpening(lockerOpened: false);
                }
            }
        }        
    }

    private InteractableLocker GetLockerInView()
    {
        var interactable = sphereColliderChecker.GetCurrentInteractableInViewOrNull();
        if (interactable == null)
            return null;

        return interactable.GetComponent<InteractableLocker>();
    }

    private void ExitOpening(bool lockerOpened)
    {
        GetComponentInParent<PlayerController>().enabled = true;
        Destroy(instantiatedObj);
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        IsOpening = false;
        currentValue = 0;
        rotationDirection = 0;
        prevLookedAtObject = null;
        nextStand = 0;
        
        if (lockerOpened && currentLocker != null)
        {
            // The locker is removed from the checker's list so it is no longer offered, and
            // openLocker blocks any restart, as checked in Update and TryStartLockerOpen.
            sphereColliderChecker.OnTriggerExit(currentLocker.GetComponent<Collider>());
            currentLocker.eventProvider.openLocker = true;
        }
    }

    private void TryStartLockerOpen()
    {
        if (currentLocker == null || currentLocker.eventProvider.openLocker)
        {
            return;
        }
        
        GetComponentInParent<PlayerController>().enabled = false;
        instantiatedObj = Instantiate(
            lockerPrefabCopy,
            transform.position + transform.rotation * positionShift,
            transform.rotation * rotationShift,
            transform
        );
        // Overwrites the spawn position, so the copy sits at positionShift in this transform's
        // local space.
        instantiatedObj.transform.localPosition = positionShift;

        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;

        IsOpening = true;
        currentValue = 0;
        rotationDirection = 0;
        prevLookedAtObject = null;
        nextStand = 0;
    }
}
