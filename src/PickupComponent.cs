/*
 * Switches a pickup between world physics and being held. SetObjectInHand saves the rigidbody
 * settings and scale, turns off collision and physics, and applies the in-hand pose from
 * PickupInfo; SetObjectNotInHand puts the saved values back. The two calls must alternate, because
 * a second in-hand call would save the in-hand values over the originals.
 */
using UnityEngine;

public class PickupComponent : InteractableComponent
{
    public PickupInfo pickupInfo;
    
    private Collider myCollider;
    private Rigidbody myRigidbody;

    private CollisionDetectionMode prevCollisionDetectionMode;
    private Vector3 prevScale;
    private RigidbodyInterpolation prevInterpolationMode;
    private bool prevUseGravity;

    public override InteractableType type => InteractableType.Pickup;

    public void Awake()
    {
        base.Awake();

        myCollider = GetComponent<Collider>();
        myRigidbody = GetComponent<Rigidbody>();
    }

    public void SetObjectInHand()
    {
        myCollider.enabled = false;
        
        myRigidbody.isKinematic = true;

        // Each setting is saved just before it is overwritten so that it can be restored later.
        prevCollisionDetectionMode = myRigidbody.collisionDetectionMode;
        myRigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;

        prevInterpolationMode = myRigidbody.interpolation;
        myRigidbody.interpolation = RigidbodyInterpolation.None;

        prevUseGravity = myRigidbody.useGravity;
        myRigidbody.useGravity = false;

        transform.SetLocalPositionAndRotation(pickupInfo.localPosition, pickupInfo.localRotation);

        prevScale = this.transform.localScale;
        transform.localScale = pickupInfo.localScale;
    }

    public void SetObjectNotInHand()
    {
        myCollider.enabled = true;
        
        // isKinematic is not saved, so leaving the hand always makes the body non-kinematic.
        myRigidbody.isKinematic = false;
        myRigidbody.collisionDetectionMode = prevCollisionDetectionMode;
        myRigidbody.interpolation = prevInterpolationMode;
        myRigidbody.useGravity = prevUseGravity;

        transform.localScale = prevScale;
        // The position resets to the parent's origin, which is where Inventory keeps stored items
        // under the camera.
        transform.localPosition = Vector3.zero;
    }
}
