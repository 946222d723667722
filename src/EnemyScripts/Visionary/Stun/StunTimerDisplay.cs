/*
 * Shows the sibling VisionaryStunController's remaining stun time as floating text above this
 * object while it is stunned. Awake caches the controller, and Start caches the main camera and
 * builds a child TextMeshPro object once. After that, LateUpdate does one of two things each
 * frame: while stunned it writes the formatted time, places the text above this object and turns
 * it toward the camera; otherwise it hides the text. OnDestroy removes the text object.
 */
using TMPro;
using UnityEngine;

namespace EnemyScripts.Visionary.Stun
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(VisionaryStunController))]
    public class StunTimerDisplay : MonoBehaviour
    {
        [SerializeField] private float heightOffset = 2.5f;
        [SerializeField] private float textScale = 0.5f;
        [SerializeField] private Color textColor = Color.red;
        /// <summary>
        /// Passed to float.ToString, so "F1" gives one decimal place; for example, 2.347 seconds
        /// shows as "2.3".
        /// </summary>
        [SerializeField] private string timeFormat = "F1";

        private VisionaryStunController stunController;
        private TextMeshPro timerText;
        private Transform textTransform;
        private Camera mainCamera;
        /// <summary>
        /// Keeps LateUpdate idle until Start has built the text object.
        /// </summary>
        private bool isInitialized = false;

        private void Awake()
        {
            stunController = GetComponent<VisionaryStunController>();
        }

        private void Start()
        {
            // Read once here, so if no main camera exists at Start, BillboardToCamera does nothing
            // for the rest of this object's life.
            mainCamera = Camera.main;
            InitializeTextObject();
        }

        private void InitializeTextObject()
        {
            GameObject textObject = new GameObject("StunTimerText");
            textObject.transform.SetParent(transform);
            // This local offset is scaled by the parent's scale. UpdatePosition later replaces it
            // with a world-space offset on every stunned frame.
            textObject.transform.localPosition = Vector3.up * heightOffset;
            textObject.transform.localScale = Vector3.one * textScale;

            timerText = textObject.AddComponent<TextMeshPro>();
            timerText.alignment = TextAlignmentOptions.Center;
            timerText.fontSize = 10f;
            timerText.color = textColor;
            timerText.fontStyle = FontStyles.Bold;
            timerText.enableWordWrapping = false;
            timerText.richText = false;
            timerText.text = string.Empty;

            textTransform = textObject.transform;

            isInitialized = true;
        }

        /// <summary>
        /// Runs after every Update, so the text follows this object's final position for the frame.
        /// </summary>
        private void LateUpdate()
        {
            if (!isInitialized || stunController == null || timerText == null || textTransform == null)
                return;

            if (stunController.IsStunned)
            {
                timerText.text = stunController.RemainingStunTime.ToString(timeFormat);
                timerText.enabled = true;
                UpdatePosition();
                BillboardToCamera();
            }
            else
            {
                // Only the text component is disabled; the last string stays set until the next
                // stunned frame overwrites it.
                timerText.enabled = false;
            }
        }

        private void UpdatePosition()
        {
            if (textTransform == null)
                return;

            textTransform.position = transform.position + Vector3.up * heightOffset;
        }

        private void BillboardToCamera()
        {
            if (mainCamera == null || textTransform == null)
                return;

            Vector3 directionToCamera = mainCamera.transform.position - textTransform.position;
            // Flattening the direction turns the text only about the vertical axis, so it stays
            // upright.
            directionToCamera.y = 0f;

            // When the camera is almost straight above or below, the flat direction is near zero
            // and cannot give a rotation, so the previous rotation is kept.
            if (directionToCamera.sqrMagnitude > 0.001f)
            {
                Quaternion lookRotation = Quaternion.LookRotation(directionToCamera);
                // LookRotation points the text's forward axis at the camera. The extra half turn
                // makes it face away, so the readable side of the TextMeshPro text faces the
                // camera.
                textTransform.rotation = lookRotation * Quaternion.Euler(0f, 180f, 0f);
            }
        }

        private void OnDestroy()
        {
            // The text is a child object, so it is also destroyed along with this GameObject. This
            // call covers removing only this component, which would otherwise leave the text
            // object behind.
            if (timerText != null && timerText.gameObject != null)
            {
                Destroy(timerText.gameObject);
            }
        }
    }
}
