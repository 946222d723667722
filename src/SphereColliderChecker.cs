using System.Collections.Generic;
using CommonAbstractions;
using EnemyScripts.Visionary.Stun;
using NaughtyAttributes;
using Stateless;
using UI_Scripts.InventoryControl;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Keeps the interactables inside the trigger sphere and picks the closest one that is both in the
/// camera frame and unobstructed.
/// </summary>
public class SphereColliderChecker : MonoBehaviour, IStateChangeHandler<UIMode, UIModeTrigger>
{
    public UnityEvent<GameObject> onInteractableInView;
    public UnityEvent<GameObject> onInteractableExit; 
    
    public Camera mainCamera;
    public LayerMask ignoreLayersForViewCheck;

    private GameObject currentInteractableInView;

    public bool CanCheckForClosestObject = true;
    
    [SerializeField]
    [ReadOnly]
    private List<GameObject> elementsInCurrentInteractionArea = new(4);

    public GameObject GetCurrentInteractableInViewOrNull()
    {
        return currentInteractableInView;
    }

    void Update()
    {
        var closestObjectInViewAndInRange = CanCheckForClosestObject ? CheckClosestObject() : null;
        
        // Instance IDs compare reference identity; when checking is turned off the current object
        // is cleared with its exit event, and no enter event is sent.
        if (currentInteractableInView?.GetInstanceID() != closestObjectInViewAndInRange?.GetInstanceID())
        {
            if (currentInteractableInView != null)
            {
                onInteractableExit.Invoke(currentInteractableInView);
            }
            
            currentInteractableInView = closestObjectInViewAndInRange;
            
            if (currentInteractableInView != null && CanCheckForClosestObject)
            {
                onInteractableInView.Invoke(currentInteractableInView);
            }
        }
    }

    // Called when another object enters the trigger area
    public void OnTriggerEnter(Collider other)
    {
        // Only interactables and stunnable enemies are tracked; the same object can be added twice
        // if it has more than one collider.
        if (other.GetComponent<InteractableComponent>() != null || other.GetComponent<VisionaryStunController>() != null)
        {
            elementsInCurrentInteractionArea.Add(other.gameObject);
        }
    }

    // Called when another object exits the trigger area
    public void OnTriggerExit(Collider other)
    {
        elementsInCurrentInteractionArea.Remove(other.gameObject);
    }

    public void HandleStateChange(StateMachine<UIMode, UIModeTrigger>.Transition transition)
    {
        // Checking pauses while the inventory UI is open.
        CanCheckForClosestObject = transition.Destination != UIMode.Inventory;
    }
    
    // finds the nearest game object that is both in the game area and in player view right now
    private GameObject CheckClosestObject()
    {
        GameObject closestObject = null;
        var closestDistance = float.MaxValue; 
        // A destroyed object sends no exit message, so it is dropped here.
        elementsInCurrentInteractionArea.RemoveAll(x => x == null);

        foreach (var obj in elementsInCurrentInteractionArea)
        {
            var isInFrame = IsObjectInCameraFrame(obj); // logically, the first check
            var isVisible = obj.IsInView(mainCamera, ignoreLayersForViewCheck);
            if (isInFrame && isVisible)
            {
                var distance = Vector3.Distance(mainCamera.transform.position, obj.transform.position);
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closestObject = obj;
                }
            }
        }
        
        return closestObject;
    }

    private bool IsObjectInCameraFrame(GameObject obj)
    {
        var targetPoint = obj.GetVisibilityTargetPoint();
        var screenPos = mainCamera.WorldToViewportPoint(targetPoint);
        // Viewport coordinates inside 0..1 with positive depth mean the point is on screen and in
        // front of the camera.
        return screenPos.x is >= 0 and <= 1
               && screenPos.y is >= 0 and <= 1
               && screenPos.z > 0;
    }
}
