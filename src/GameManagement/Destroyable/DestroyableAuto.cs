/*
 * Breaks a mesh object into physics chunks when it is hit by a weapon its DestroyableInfo allows,
 * then removes the chunks and itself. DestroyDestroyable checks the weapon, hides this object and
 * the listed components, and fires the event. It then spawns chunks from precomputed data when
 * that data's source mesh matches the current mesh, or otherwise cuts the mesh at runtime around
 * random points. Both paths pass the chunks to WaitAndDeleteChunks, which waits, shrinks them, and
 * destroys them and finally this object. The _isDestroyed flag blocks repeat hits and is cleared
 * again when a hit is rejected or the runtime input fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welveren.MeshDemolisher;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

namespace GameManagement.Destroyable
{
    [RequireComponent(typeof(AudioSourceExtended))]
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    [DisallowMultipleComponent]
    public class DestroyableAuto : MonoBehaviour, IDestroyable
    {
        [SerializeField] private DestroyableInfo destroyableInfo;
        /// <summary>
        /// Number of random points handed to MeshDemolisher; used only by the runtime path.
        /// </summary>
        [SerializeField, Range(2, 50)] private int fracturePointCount = 10;
        [SerializeField] private Material interiorMaterial;
        /// <summary>
        /// A uniform local scale given to every chunk after it is reparented; it replaces any scale
        /// the chunk had.
        /// </summary>
        [SerializeField, Range(0.1f, 1f)] private float chunkScale = 0.6f;
        /// <summary>
        /// Seconds the chunks stay at full size before the 5-second shrink begins.
        /// </summary>
        [SerializeField] private float splicePartsLifeTime = 10;
        [SerializeField] private float explosionForce = 100f;
        [SerializeField] private float explosionRadius = 2f;
        [SerializeField] private AudioClip badHitClip;

        public DestroyableInfo DestroyableInfo => destroyableInfo;

        /// <summary>
        /// Also loads data serialized under the field name "OnDestroyed".
        /// </summary>
        [FormerlySerializedAs("OnDestroyed")] [SerializeField]
        public UnityEvent OnDestroyedByWeapon;

        [SerializeField] private GameObject objectInside;
        /// <summary>
        /// If left at identity, the inner object takes this object's rotation instead.
        /// </summary>
        [SerializeField] private Quaternion overrideRotation;
        [SerializeField] private Vector3 positionOffset;
        [SerializeField] private List<Component> alsoDisableThese;

        [Header("Editor Precompute")]
        [SerializeField] private DestroyablePartData _precomputedParts;

        private bool _isDestroyed;
        /// <summary>
        /// Static, so one demolisher is shared by every DestroyableAuto. It is created on the first
        /// runtime demolition.
        /// </summary>
        private static MeshDemolisher _meshDemolisher;

        public void ExecuteBadHit()
        {
            if (badHitClip != null)
                GetComponent<AudioSourceExtended>().PlayOneShot(badHitClip);
        }

        public void DestroyDestroyable(PickupInfo weapon)
        {
            if (_isDestroyed) return;
            // Set immediately, so further hits, including any made from the event listeners
            // invoked below, return early.
            _isDestroyed = true;

            // Validation checks
            if (destroyableInfo != null && destroyableInfo.canBeDestroyedWith != null &&
                destroyableInfo.canBeDestroyedWith.All(x => x.Weapon != weapon))
            {
                // Rejected when every entry names a different weapon; an empty list therefore
                // rejects all weapons. A null info or null list lets any weapon through. Clearing
                // the flag lets a later hit with a listed weapon still work.
                ExecuteBadHit();
                _isDestroyed = false;
                return;
            }

            // Hiding comes before spawning, so the intact object is never drawn alongside its
            // chunks.
            DisableSelfComponents();
            OnDestroyedByWeapon.Invoke();
            MeshFilter currentFilter = GetComponent<MeshFilter>();
            MeshRenderer currentMeshRenderer = GetComponent<MeshRenderer>();

            // === Decide: precomputed or runtime ===
            if (_precomputedParts != null && _precomputedParts.sourceMesh == currentFilter.sharedMesh)
            {
                // === PRECOMPUTED PATH ===
                SpawnPrecomputedChunks(currentMeshRenderer);
            }
            else
            {
                // === RUNTIME PATH ===
                SpawnRuntimeChunks(currentFilter, currentMeshRenderer);
                // A failed validation resets _isDestroyed; nothing is spawned or played then.
                if (!_isDestroyed) return;
            }

            // Spawn inner object
            if (objectInside != null)
            {
                Quaternion finalRotation = overrideRotation == Quaternion.identity
                    ? transform.rotation
                    : overrideRotation;

                // Parented to this object's parent, so it survives when this object is destroyed.
                Instantiate(objectInside,
                    transform.position + positionOffset,
                    finalRotation,
                    transform.parent);
            }

            // The check above found the weapon's entry; with no info or no weapon list there is no
            // sound.
            var destructionSound = destroyableInfo != null && destroyableInfo.canBeDestroyedWith != null
                ? destroyableInfo.canBeDestroyedWith.Find(x => x.Weapon == weapon).DestroySound
                : null;
            GetComponent<AudioSourceExtended>().PlayOneShot(destructionSound);
        }

// === PRECOMPUTED PATH: instant spawn from cached data ===
        private void SpawnPrecomputedChunks(MeshRenderer currentMeshRenderer)
        {
            List<GameObject> spawnedChunks = new List<GameObject>(_precomputedParts.chunks.Length);
            // Materials map to submeshes by index. An exterior chunk gets this object's first
            // material on submesh 0 and the interior material on submesh 1; an inner chunk gets
            // only the interior material.
            Material exteriorMaterial = currentMeshRenderer.sharedMaterial;

            foreach (var chunkData in _precomputedParts.chunks)
            {
                GameObject chunk = new GameObject("Chunk");
                var chunkFilter = chunk.AddComponent<MeshFilter>();
                chunkFilter.sharedMesh = chunkData.mesh;

                var chunkRenderer = chunk.AddComponent<MeshRenderer>();
                if (chunkData.isExterior)
                {
                    chunkRenderer.materials = new Material[] { exteriorMaterial, interiorMaterial };
                }
                else
                {
                    chunkRenderer.materials = new Material[] { interiorMaterial };
                }

                // Position using cached local offset
                chunk.transform.position = transform.TransformPoint(chunkData.localOffset);
                // Keeps its world position while becoming a sibling of this object, so destroying
                // this object does not take the chunks with it.
                chunk.transform.SetParent(transform.parent);
                // Set after reparenting, so the scale is relative to the new parent.
                chunk.transform.localScale = Vector3.one * chunkScale;

                // A MeshCollider on a non-kinematic Rigidbody must be convex.
                chunk.AddComponent<MeshCollider>().convex = true;
                var rb = chunk.AddComponent<Rigidbody>();
                rb.useGravity = true;
                rb.collisionDetectionMode = CollisionDetectionMode.Continuous;

                chunk.layer = 3;
                // Pushes outward from this object's position; chunks farther away than
                // explosionRadius get no force.
                rb.AddExplosionForce(explosionForce, transform.position, explosionRadius);
                spawnedChunks.Add(chunk);
            }

            // The coroutine runs on this component, so this hidden object stays alive until the
            // coroutine destroys it.
            StartCoroutine(WaitAndDeleteChunks(spawnedChunks));
        }

// === RUNTIME PATH: best-effort demolition for unprocessed meshes ===
        private void SpawnRuntimeChunks(MeshFilter meshFilter, MeshRenderer meshRenderer)
        {
            // Generate fracture points (local space)
            Bounds localBounds = meshFilter.sharedMesh.bounds;
            List<Transform> transformPointsForChop = new List<Transform>(fracturePointCount);
            for (int i = 0; i < fracturePointCount; i++)
            {
                // Uniform within the mesh's local bounding box, so for shapes that do not fill
                // their box some points can fall outside the mesh itself.
                Vector3 localPoint = new Vector3(
                    Random.Range(localBounds.min.x, localBounds.max.x),
                    Random.Range(localBounds.min.y, localBounds.max.y),
                    Random.Range(localBounds.min.z, localBounds.max.z)
                );
                var pointObject = new GameObject("FracturePoint");
                // As children, the points share the mesh's local space, so the bounds coordinates
                // apply directly.
                pointObject.transform.SetParent(transform);
                pointObject.transform.localPosition = localPoint;
                transformPointsForChop.Add(pointObject.transform);
            }

            if (_meshDemolisher == null)
            {
                _meshDemolisher = new MeshDemolisher();
            }

            // On failure, the demolition is undone: the flag is cleared, the points are removed,
            // and the renderer and collider come back. DestroyDestroyable then returns before the
            // inner object or sound.
            if (!_meshDemolisher.VerifyDemolishInput(gameObject, transformPointsForChop))
            {
                Debug.LogError("[DestroyableAuto] MeshDemolisher input validation FAILED. Aborting demolition.");
                _isDestroyed = false;
                foreach (Transform p in transformPointsForChop) Destroy(p.gameObject);
                meshRenderer.enabled = true;
                if (TryGetComponent(out Collider c)) c.enabled = true;
                return;
            }

            List<GameObject> spawnedChunks = _meshDemolisher.Demolish(gameObject, transformPointsForChop, interiorMaterial);

            // The points serve only as input to the cut, so they are removed right after it.
            foreach (Transform p in transformPointsForChop)
                Destroy(p.gameObject);

            // Chunk post-processing
            foreach (GameObject chunk in spawnedChunks)
            {
                // Same post-processing as the precomputed path: sibling parenting, scale, convex
                // collider, rigidbody and explosion.
                chunk.transform.SetParent(transform.parent);
                chunk.transform.localScale = Vector3.one * chunkScale;
                chunk.AddComponent<MeshCollider>().convex = true;
                var rb = chunk.AddComponent<Rigidbody>();
                rb.useGravity = true;
                rb.collisionDetectionMode = CollisionDetectionMode.Continuous;
                chunk.layer = 3;
                rb.AddExplosionForce(explosionForce, transform.position, explosionRadius);
            }

            StartCoroutine(WaitAndDeleteChunks(spawnedChunks));
        }
        
        /// <summary>
        /// Listed entries are disabled only if they are Behaviours. Renderers and Colliders are not
        /// Behaviours, so listing one only logs an error; this object's own renderer and collider
        /// are handled below.
        /// </summary>
        private void DisableSelfComponents()
        {
            if (alsoDisableThese != null)
            {
                foreach (Component component in alsoDisableThese)
                {
                    if (component is Behaviour behaviour)
                    {
                        // Disabling a MonoBehaviour leaves its running coroutines going, so they
                        // are stopped explicitly.
                        if (behaviour is MonoBehaviour mb)
                            mb.StopAllCoroutines();
                        behaviour.enabled = false;
                    }
                    else
                    {
                        Debug.LogError($"Cannot disable type {component.GetType().Name}");
                    }
                }
            }

            if (TryGetComponent(out MeshRenderer meshRenderer))
                meshRenderer.enabled = false;

            // TryGetComponent returns only the first Collider, so any additional colliders stay
            // enabled.
            if (TryGetComponent(out Collider collider))
                collider.enabled = false;
        }

        private IEnumerator WaitAndDeleteChunks(List<GameObject> chunks)
        {
            // With no chunks, this object is removed at once without waiting.
            if (chunks == null || chunks.Count == 0)
            {
                Destroy(gameObject);
                yield break;
            }

            yield return new WaitForSeconds(splicePartsLifeTime);

            // The first chunk's scale drives every chunk, which holds because all chunks got the
            // same chunkScale. For example, 0.6 drops by 0.012 per step, 50 steps 0.1 seconds
            // apart, about 5 seconds down to near zero.
            Vector3 currentScale = chunks[0].transform.localScale;
            float scaleStep = currentScale.x / 50f;

            for (int i = 1; i <= 50; i++)
            {
                currentScale -= new Vector3(scaleStep, scaleStep, scaleStep);
                foreach (GameObject chunk in chunks)
                {
                    // Chunks already destroyed elsewhere compare equal to null and are skipped.
                    if (chunk != null)
                        chunk.transform.localScale = currentScale;
                }
                yield return new WaitForSeconds(0.1f);
            }

            foreach (GameObject chunk in chunks)
            {
                if (chunk != null)
                    Destroy(chunk);
            }

            // Destroying the host last also ends this coroutine; the object was kept alive only to
            // run it.
            Destroy(gameObject);
        }
    }
}
