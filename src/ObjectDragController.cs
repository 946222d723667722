/*
 * Lets the player pick up a draggable object and carry it in front of the camera. On Interact,
 * AttachObject takes the object currently in view from the SphereColliderChecker, makes its
 * rigidbody kinematic, disables its collider and stops the checker from choosing new targets.
 * DetachObject reverses these steps, but only while the object can be placed. On each frame it is
 * attached, Update moves the object toward a point ahead of the camera and fires
 * onCanBePlacedChanged when placeability flips.
 */
using UI_Scripts.InventoryControl;
using UnityEngine;
using UnityEngine.Events;

[DisallowMultipleComponent]
public class ObjectDragController : MonoBehaviour
{
    public UnityEvent<GameObject, bool> onIsAttachedChanged;
    public UnityEvent<GameObject, bool> onCanBePlacedChanged;

    public Camera playerCamera;
    public SphereColliderChecker pickupRadius;

    public LayerMask ignoreLayersForViewCheck;
    
    private GameObject draggingObject;
    private Rigidbody objectRigidbody;
    private Vector3 previousDraggingObjectPosition;
    /// <summary>
    /// Last reported placeability; events fire only when it changes, and it is not reset on detach,
    /// so the next attach compares against the old value.
    /// </summary>
    private bool isCanBePlaced;
    
    public bool IsAttached => draggingObject != null && objectRigidbody != null;

    private bool GetCanBePlaced()
    {
        return draggingObject.IsInView(playerCamera, ignoreLayersForViewCheck);
    }

    private void Update()
    {
        if (IsAttached)
        {
            // The object is moved first, so the placeability check uses this frame's position.
            UpdateObjectPosition();

            var newCanBePlaced = GetCanBePlaced();
            if (isCanBePlaced != newCanBePlaced)
            {
                onCanBePlacedChanged.Invoke(draggingObject, newCanBePlaced);
                isCanBePlaced = newCanBePlaced; 
            }
        }

        if (Input.GetButtonDown("Interact"))
        {
            if (!IsAttached)
            {
                AttachObject();
            }
            else
            {
                DetachObject();
            }
        }
    }

    private void AttachObject()
    {
        var interactableObject = pickupRadius.GetCurrentInteractableInViewOrNull();
        var interactable = interactableObject?.GetComponent<InteractableComponent>();
        // A missing interactable also fails this test, since null differs from Draggable, so
        // nothing is attached.
        if (interactable?.type != InteractableType.Draggable)
        {
            return;
        }
        
        (interactable as DraggableComponent).StartDragging();
            
        draggingObject = interactableObject;
            
        objectRigidbody = draggingObject.GetComponent<Rigidbody>();
        objectRigidbody.isKinematic = true;
        draggingObject.SetActive(true);
        previousDraggingObjectPosition = draggingObject.transform.position;

        var objectCollider = draggingObject.GetComponent<Collider>();
        if (objectCollider != null)
        {
            // The carried object is removed from the checker's list and its collider disabled, so
            // it cannot be found again while carried.
            pickupRadius.OnTriggerExit(objectCollider);
            objectCollider.enabled = false;
        }
        pickupRadius.CanCheckForClosestObject = false;
        
        onIsAttachedChanged.Invoke(draggingObject, true);
    }

    private void DetachObject()
    {
        // When the object cannot be placed, pressing Interact keeps it attached without any event.
        if (!isCanBePlaced)
        {
            return;
        }

        draggingObject.GetComponent<DraggableComponent>().StopDragging();
        objectRigidbody.isKinematic = false;
        
        draggingObject.SetActive(true);
        var objectCollider = draggingObject.GetComponent<Collider>();
        if (objectCollider != null)
        {
            objectCollider.enabled = true;
        }

        draggingObject = null;
        objectRigidbody = null;
        pickupRadius.CanCheckForClosestObject = true;

        onIsAttachedChanged.Invoke(null, false);
    }

    private void UpdateObjectPosition()
    {
        if (playerCamera != null)
        {
            // Targets a point 2 units ahead; the Lerp factor 40 times deltaTime moves about two
            // thirds of the way per frame at 60 fps and snaps fully at 25 fps or lower.
            var newPosition = playerCamera.transform.position + playerCamera.transform.forward * 2f;
            var lerpedPosition = Vector3.Lerp(
                previousDraggingObjectPosition, 
                newPosition,
                40 * Time.deltaTime
            );
            draggingObject.transform.position = lerpedPosition;
            previousDraggingObjectPosition = lerpedPosition;
        }
    }
}
