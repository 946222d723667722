using UnityEngine;

namespace UI_Scripts.InventoryControl
{
    /// <summary>
    /// Line-of-sight checks from a camera to an object.
    /// </summary>
    public static class GameObjectVisibilityExtensions
    {
        /// <summary>
        /// The point to look at: the centre of the object's enabled collider, else of its
        /// renderer, else its position.
        /// </summary>
        public static Vector3 GetVisibilityTargetPoint(this GameObject gameObject)
        {
            if (gameObject.TryGetComponent(out Collider collider) && collider.enabled)
            {
                return collider.bounds.center;
            }

            if (gameObject.TryGetComponent(out Renderer renderer))
            {
                return renderer.bounds.center;
            }

            return gameObject.transform.position;
        }

        /// <summary>
        /// Whether the ray from the camera to the target point meets nothing before it but the
        /// object itself or its children. Colliders on the ignored layers and triggers are looked
        /// through.
        /// </summary>
        public static bool IsInView(this GameObject gameObject, Camera camera, LayerMask ignoredLayers)
        {
            Vector3 origin = camera.transform.position;
            Vector3 toTarget = gameObject.GetVisibilityTargetPoint() - origin;
            float distance = toTarget.magnitude;

            if (distance <= Mathf.Epsilon)
            {
                return true;
            }

            if (!Physics.Raycast(
                    origin,
                    toTarget / distance,
                    out RaycastHit hit,
                    distance,
                    ~ignoredLayers.value,
                    QueryTriggerInteraction.Ignore))
            {
                // Nothing in the way; a held prop with its collider off ends here.
                return true;
            }

            return hit.collider.transform.IsChildOf(gameObject.transform);
        }
    }
}
