using UnityEngine;

namespace PlayerScripts.Cover
{
    [DisallowMultipleComponent]
    public class CoverPathVisualizer : MonoBehaviour
    {
        private GameObject pathCylinder;
        private Material pathMaterial;
        private bool isInitialized = false;
        
        // Constants for path visualization
        private const float PathThickness = 0.03f;
        private const float PathHeight = 0.05f; // Высота над поверхностью
        private const float MaterialAlpha = 0.8f; // Прозрачность

        /// <summary>
        /// Repeat calls are ignored, so ShowPath can call this lazily.
        /// </summary>
        public void Initialize()
        {
            if (isInitialized)
            {
                return;
            }
            
            CreatePathCylinder();
            CreatePathMaterial();
            // Starts hidden until ShowPath gives it real endpoints.
            pathCylinder.SetActive(false);
            isInitialized = true;
        }

        private void CreatePathCylinder()
        {
            // Create cylinder
            pathCylinder = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
            pathCylinder.name = "CoverPathVisualizer";
            pathCylinder.transform.SetParent(transform);
            
            // Remove collider to avoid physics interactions
            Destroy(pathCylinder.GetComponent<Collider>());
            
            // Rotate to lie flat on ground (Y axis is up by default)
            // The cylinder primitive has Y as up, so we need to rotate it to X,Z axis
            pathCylinder.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
        }

        private void CreatePathMaterial()
        {
            // Try Unlit/Color shader first, fallback to Standard
            Shader shader = Shader.Find("Unlit/Color") ?? Shader.Find("Standard");
            
            pathMaterial = new Material(shader);
            pathMaterial.color = new Color(1f, 1f, 1f, MaterialAlpha); // White with 80% alpha
            
            // Enable transparency if using Standard shader
            if (shader.name == "Standard")
            {
                pathMaterial.SetFloat("_Mode", 3); // Transparent mode
                pathMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                pathMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                pathMaterial.SetInt("_ZWrite", 0); // Don't write to depth buffer
                pathMaterial.DisableKeyword("_ALPHATEST_ON");
                pathMaterial.EnableKeyword("_ALPHABLEND_ON");
                pathMaterial.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                pathMaterial.renderQueue = 3000; // Transparent queue
            }
            
            // Apply material to cylinder
            pathCylinder.GetComponent<Renderer>().material = pathMaterial;
        }

        /// <summary>
        /// Works even without an explicit Initialize call beforehand.
        /// </summary>
        public void ShowPath(Vector3 start, Vector3 end)
        {
            if (!isInitialized)
            {
                Initialize();
            }
            
            UpdatePath(start, end);
            pathCylinder.SetActive(true);
        }

        public void HidePath()
        {
            if (pathCylinder != null)
            {
                pathCylinder.SetActive(false);
            }
        }

        /// <summary>
        /// Does nothing before Initialize has created the cylinder.
        /// </summary>
        public void UpdatePath(Vector3 start, Vector3 end)
        {
            if (pathCylinder == null)
            {
                return;
            }
            
            // Calculate position (midpoint between start and end, slightly above ground)
            Vector3 midpoint = new Vector3(
                (start.x + end.x) * 0.5f,
                (start.y + end.y) * 0.5f + PathHeight, // Интерполяция высоты для поверхностей с перепадами высот
                (start.z + end.z) * 0.5f
            );
            pathCylinder.transform.position = midpoint;
            
            // Calculate direction and length
            Vector3 direction = new Vector3(end.x - start.x, 0, end.z - start.z).normalized; // Flatten to XZ plane
            // Horizontal distance between the endpoints; it sets the cylinder's Y scale below.
            float length = Vector3.Distance(new Vector3(start.x, 0, start.z), new Vector3(end.x, 0, end.z));
            
            // Calculate rotation to align cylinder with path direction
            if (direction != Vector3.zero)
            {
                // Look rotation: forward is the direction we want to align Z axis with
                Quaternion lookRotation = Quaternion.LookRotation(direction);
                // Apply the initial 90 degree rotation on X axis to make it horizontal
                pathCylinder.transform.rotation = lookRotation * Quaternion.Euler(90f, 0f, 0f);
            }
            
            // Set scale: X and Z = thickness, Y = length (since after rotation Y is along the path)
            float scaleLength = length > 0 ? length : 0.01f; // Minimum length to avoid zero scale
            pathCylinder.transform.localScale = new Vector3(
                PathThickness * 2f, // Thickness in X
                scaleLength * 0.5f, // Length in Y (after rotation this becomes path direction)
                PathThickness * 2f  // Thickness in Z
            );
        }

        /// <summary>
        /// The material was created by this script, so it is destroyed here with the cylinder.
        /// </summary>
        private void OnDestroy()
        {
            if (pathCylinder != null)
            {
                Destroy(pathCylinder);
                pathCylinder = null;
            }
            
            if (pathMaterial != null)
            {
                Destroy(pathMaterial);
                pathMaterial = null;
            }
        }
    }
}
