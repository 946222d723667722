/*
 * Listens to every sound played through AudioSourceExtended while this component is enabled, and
 * decides whether this enemy hears it. A sound passes four checks in order: a random roll against
 * its hear chance, a straight-line distance cap, a NavMesh path-length cap, and a curve that maps
 * path distance to the sound level needed. When a sound passes, or TriggerAlert is called from
 * outside, the target position is stored and the alert timer restarts. Update counts that timer
 * down and clears the detected flag when it runs out. onSoundDetected fires only when the enemy
 * goes from not alerted to alerted.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.AI;
using AiSoundDetect.Extra;

namespace AiSoundDetect
{
    [AddComponentMenu("AiSoundDetect/AIHearing")]
    public class AIHearing : MonoBehaviour
    {
        /// <summary>
        /// Heard sounds pass Sound; for TriggerAlert, the caller chooses the reason.
        /// </summary>
        public enum AiHearingReasonType
        {
            Sound,
            AlertCheckAction
        }

        /// <summary>
        /// Maps path distance to the minimum sound level needed; the default curve needs 10 at
        /// distance 0 and 0 at distance 10.
        /// </summary>
        [Header("Detection Settings")]
        [SerializeField, Tooltip("должно быть по возрастанию")]
        private AnimationCurve hearingCurve = new AnimationCurve(
            new Keyframe(0f, 10f),
            new Keyframe(10f, 0f)
        );
        /// <summary>
        /// Caps both the straight-line distance and the path distance.
        /// </summary>
        [SerializeField] private float maxHearingDistance = 50f;
        /// <summary>
        /// Seconds the alert lasts after the most recent sound or alert.
        /// </summary>
        [SerializeField] private float timeAlert = 5f;

        [Header("State")]
        [SerializeField, ReadOnlyInspector] private bool soundDetected;
        /// <summary>
        /// Holds a position, not an object.
        /// </summary>
        [SerializeField, ReadOnlyInspector] private Vector3 targetObj;

        public UnityEvent<GameObject, AiHearingReasonType> onSoundDetected;

        /// <summary>The spot of the last sound heard or alert raised, which the enemy goes to check.</summary>
        public Vector3 TargetPosition => targetObj;
        private float _alertTimer;
        private bool _wasAlerted;

        private const int navMeshAreaMask = NavMesh.AllAreas;

        private void OnEnable()
        {
            AudioSourceExtended.OnHearingSoundPlayed += OnSoundPlayed;
        }

        private void OnDisable()
        {
            AudioSourceExtended.OnHearingSoundPlayed -= OnSoundPlayed;
        }

        private void OnSoundPlayed(AudioSourceExtended emitter, HearingSound hearingSound)
        {
            // 1. Вероятность обнаружения
            if (Random.value > hearingSound.hearChance) return;

            // 2. Быстрая проверка по евклидовой дистанции (max чтобы отсечь лишнее)
            if (Vector3.Distance(
                    transform.position,
                    emitter.transform.position) > maxHearingDistance)
                return;


            // 3. Реальная навигационная дистанция (учитывает преграды)
            float navDistance = CalculateNavMeshPathDistance(
                transform.position,
                emitter.transform.position);

            // Если дистанция больше максимума - игнорируем
            if (navDistance > maxHearingDistance) return;

            // 4. Получаем требуемый уровень из анимационной кривой
            float requiredLevel = hearingCurve.Evaluate(navDistance);
            Debug.Log($"Required level {requiredLevel}, sound level {hearingSound.soundLevel}");
            // 5. Проверяем звук
            if (hearingSound.soundLevel < requiredLevel) return;

            // The target moves on every sound that passes, even while already alerted.
            targetObj = emitter.transform.position;

            // Repeated sounds during an alert only move the target and restart the timer; they do
            // not raise the event again.
            if (!soundDetected)
            {
                soundDetected = true;
                onSoundDetected?.Invoke(emitter.gameObject, AiHearingReasonType.Sound);
            }
            _alertTimer = timeAlert;
            _wasAlerted = true;
        }

        /// <summary>
        /// Passes this enemy's own object as the event source, where heard sounds pass the emitter;
        /// the spot to check is the given position, kept in TargetPosition.
        /// </summary>
        public void TriggerAlert(Vector3 position, AiHearingReasonType reason)
        {
            targetObj = position;
            if (!soundDetected)
            {
                soundDetected = true;
                onSoundDetected?.Invoke(gameObject, reason);
            }
            _alertTimer = timeAlert;
            _wasAlerted = true;
        }

        /// <summary>
        /// Snaps both points to the NavMesh within 1.5 units and sums the corner-to-corner lengths
        /// of the path between them. It returns float.MaxValue when snapping or pathfinding fails,
        /// which is always above maxHearingDistance, so the caller ignores that sound. Partial
        /// paths are still measured.
        /// </summary>
        private float CalculateNavMeshPathDistance(Vector3 from, Vector3 to)
        {
            // Найти ближайшие точки на NavMesh
            if (!NavMesh.SamplePosition(from, out var origin, 1.5f, navMeshAreaMask))
                return float.MaxValue;

            if (!NavMesh.SamplePosition(to, out var target, 1.5f, navMeshAreaMask))
                return float.MaxValue;

            // Рассчитать путь
            NavMeshPath path = new NavMeshPath();
            if (!NavMesh.CalculatePath(origin.position, target.position, navMeshAreaMask, path))
                return float.MaxValue;

            // Если путь недействителен
            if (path.status == NavMeshPathStatus.PathInvalid)
                return float.MaxValue;

            // Суммировать дистанции сегментов
            float totalDistance = 0f;
            var corners = path.corners;
            // With a single corner, the loop does not run and the distance is 0.
            for (int i = 1; i < corners.Length; i++)
            {
                totalDistance += Vector3.Distance(corners[i - 1], corners[i]);
            }

            return totalDistance;
        }

        /// <summary>
        /// Once the timer reaches zero, the next detection raises onSoundDetected again.
        /// </summary>
        private void Update()
        {
            if (_wasAlerted)
            {
                _alertTimer -= Time.deltaTime;
                if (_alertTimer <= 0f)
                {
                    soundDetected = false;
                    _wasAlerted = false;
                }
            }
        }

    }
}
