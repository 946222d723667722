using UnityEngine;

namespace PlayerScripts.Cover
{
    /// <summary>
    /// Контроллер камеры вида от третьего лица
    /// </summary>
    public class ThirdPersonCameraController : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField] private float distance = 5f;           // Дистанция камеры от цели
        [SerializeField] private float minVerticalAngle = -30f; // Минимальный угол по X (вертикаль)
        [SerializeField] private float maxVerticalAngle = 60f;  // Максимальный угол по X (вертикаль)
        [SerializeField] private float rotationSensitivity = 2f;// Чувствительность мыши
        [SerializeField] private float smoothSpeed = 10f;       // Скорость интерполяции позиции
        [SerializeField] private float collisionRadius = 0.5f; // Радиус для Raycast-проверки
        [Header("Components")]
        [SerializeField] public Transform pivot;                // Точка вращения камеры
        [SerializeField] public Transform cameraTransform;      // Сама камера, которая будет двигаться по сфере
        [Header("Слой маска для лучевой проверки")]
        public LayerMask layerMaskValue = -1;

        private float currentHorizontalAngle = 0f;              // Текущий горизонтальный угол
        private float currentVerticalAngle = 0f;                // Текущий вертикальный угол
        private Transform previousParent;
        public void OnEnable()
        {
            // OnEnable runs before Start, so an unassigned camera is taken from the main camera here.
            if (cameraTransform == null && Camera.main != null) cameraTransform = Camera.main.transform;
            // The old parent is saved so DeactivateThirdPersonView can put the camera back.
            previousParent = cameraTransform.parent;
            cameraTransform.SetParent(transform, false);
            var childRenderers = cameraTransform.GetComponentsInChildren<MeshRenderer>();
            foreach (var renderer in childRenderers)
            {
                // Meshes under the camera are hidden while the third-person view is active.
                renderer.enabled = false;
            }
        }
        /// <summary>
        /// Мгновенно ставит камеру в расчётную позицию относительно pivot.
        /// </summary>
        public void SnapToPivot()
        {
            if (pivot == null || cameraTransform == null) return;

            // The camera looks at a point 1.6 units above the pivot; Update uses the same height.
            Vector3 lookAtPoint = pivot.position + Vector3.up * 1.6f;
            Vector3 desiredPosition = CalculateDesiredPosition(lookAtPoint);
            Vector3 finalPosition = HandleCollision(lookAtPoint, desiredPosition);

            cameraTransform.position = finalPosition;
            cameraTransform.LookAt(lookAtPoint);
        }

        /// <summary>
        /// Отключает контроллер третичного вида.
        /// </summary>
        public void DeactivateThirdPersonView()
        {
            // Возвращаем камеру обратно в предыдущее состояние.
            if(previousParent != null)
            {
                cameraTransform.SetParent(previousParent, false);
                cameraTransform.localPosition = Vector3.zero;
                cameraTransform.localRotation = Quaternion.identity;
            }
            else
            {
                // A camera that was at the scene root goes back there, so it is not deactivated
                // with this rig.
                cameraTransform.SetParent(null);
            }
            var childRenderers = cameraTransform.GetComponentsInChildren<MeshRenderer>();
            foreach (var renderer in childRenderers)
            {
                renderer.enabled = true;
            }

            // Disabling the object means OnEnable runs again on the next activation and re-parents
            // the camera.
            gameObject.SetActive(false); // reset.
        }

        private void Start()
        {
            if (cameraTransform == null)
            {
                var cam = Camera.main;
                if (cam != null) { cameraTransform = cam.transform; }
            }
        }

        public void InitializeAngle(Transform angleSource)
        {
            if (angleSource != null)
            {
                // Инвертируем угол (добавляем 180 градусов)
                currentHorizontalAngle = angleSource.eulerAngles.y + 180f;
                currentVerticalAngle = 0f; // Сбрасываем вертикальный угол
            }
        }

        private void Update()
        {
            if (pivot == null || cameraTransform == null) return;

            HandleRotationInput();
            UpdateCameraPosition();
        }

        /// <summary>
        /// Обработка ввода мыши (оси X и Y)
        /// </summary>
        private void HandleRotationInput()
        {
            // Получаем ввод мыши (без зажатой кнопки)
            float mouseX = Input.GetAxis("Mouse X") * rotationSensitivity;
            float mouseY = Input.GetAxis("Mouse Y") * rotationSensitivity;

            // Горизонтальное вращение (вокруг вертикальной оси)
            currentHorizontalAngle += mouseX;

            // Вертикальное вращение (обратная логика: движение вверх уменьшает угол по X)
            currentVerticalAngle -= mouseY;
            // The clamp keeps the vertical angle between the min and max, by default -30° to 60°.
            currentVerticalAngle = Mathf.Clamp(currentVerticalAngle, minVerticalAngle, maxVerticalAngle);
        }

        /// <summary>
        /// Обновление позиции камеры
        /// </summary>
        private void UpdateCameraPosition()
        {
            // Рассчитываем желаемую позицию камеры
            Vector3 lookAtPoint = pivot.position + Vector3.up * 1.6f;
            Vector3 desiredPosition = CalculateDesiredPosition(lookAtPoint);

            // --- ПРОВЕРКА КОЛЛИЗИИ ---
            Vector3 finalPosition = HandleCollision(lookAtPoint, desiredPosition);

            // Плавно перемещаем камеру
            cameraTransform.position = Vector3.Lerp(
                cameraTransform.position,
                finalPosition,
                smoothSpeed * Time.deltaTime
            );

            // Смотрим на цель
            cameraTransform.LookAt(lookAtPoint);
        }

        private Vector3 CalculateDesiredPosition(Vector3 lookAtPoint)
        {
            // Углы (Y: горизонтальный, X: вертикальный)
            float horizontalRad = currentHorizontalAngle * Mathf.Deg2Rad;
            float verticalRad = currentVerticalAngle * Mathf.Deg2Rad;

            // Spherical offset from the look point. Example: distance 5 at vertical 30° gives
            // about 4.33 horizontal and 2.5 up.
            float horizontalDistance = Mathf.Cos(verticalRad) * distance;
            float verticalOffset = Mathf.Sin(verticalRad) * distance;

            Vector3 offset = new Vector3(
                Mathf.Sin(horizontalRad) * horizontalDistance,
                verticalOffset,
                Mathf.Cos(horizontalRad) * horizontalDistance
            );

            return lookAtPoint + offset;
        }

        private Vector3 HandleCollision(Vector3 lookAtPoint, Vector3 desiredPosition)
        {
            // Вектор направления от цели к месту, где должна быть камера
            Vector3 direction = desiredPosition - lookAtPoint;
            float distanceToTarget = direction.magnitude;
            direction.Normalize();

            RaycastHit hit;

            // Используем Raycast или SphereCast. Raycast быстрее, SphereCast чище при углах.
            if (Physics.SphereCast(lookAtPoint, collisionRadius, direction, out hit, distanceToTarget, layerMaskValue))
            {
                // Столкновение! Камера должна остановиться на точке столкновения.
                // Смещаем позицию камеры назад по лучу на величину, близкую к реальной дистанции,
                // но чуть меньшую, чтобы избежать проникновения в стену.

                // Минимальное смещение, чтобы камера не застревала в объекте
                float correctedDistance = Mathf.Max(0.2f, hit.distance - collisionRadius);

                return lookAtPoint + (direction * correctedDistance);
            }
            else
            {
                // Столкновения нет, камера находится в желаемой позиции
                return desiredPosition;
            }
        }
    }
}
