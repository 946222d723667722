// Stand-in for the engine's rendering (UnityEngine, UnityEngine.Rendering, UnityEngine.Rendering.Universal):
// renderers, meshes, materials, shaders, property blocks, lights, cameras, the screen, gizmos, text assets,
// rendering layers and primitives. Nothing is drawn; what the scripts read back is computed plainly from
// the objects in the scene (mesh boxes, a perspective camera on a 1920x1080 screen).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>The screen the game would draw on: 1920x1080 pixels.</summary>
    public static class Screen
    {
        /// <summary>Width in pixels.</summary>
        public static int width => 1920;

        /// <summary>Height in pixels.</summary>
        public static int height => 1080;
    }

    /// <summary>A shader, known by name only.</summary>
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();
        private static readonly Dictionary<int, string> propertyNames = new Dictionary<int, string>();

        private Shader()
        {
        }

        /// <summary>The shader of that name (one object per name); null for an empty name.</summary>
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (!shaders.TryGetValue(name, out var shader) || shader.destroyed)
            {
                shader = new Shader { name = name };
                shaders[name] = shader;
            }
            return shader;
        }

        /// <summary>A stable id for a property name.</summary>
        public static int PropertyToID(string name)
        {
            name ??= "";
            if (!propertyIds.TryGetValue(name, out var id))
            {
                id = propertyIds.Count + 1;
                propertyIds[name] = id;
                propertyNames[id] = name;
            }
            return id;
        }
    }

    /// <summary>A material: a shader with property values and keywords.</summary>
    public class Material : Object
    {
        // The tables are replaced, never changed in place, so a shallow copy (Instantiate) never shares edits.
        private Shader materialShader;
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        private Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        private HashSet<string> keywords = new HashSet<string>();
        private int queue = -1;

        private Material()
        {
        }

        /// <summary>A material with the shader.</summary>
        public Material(Shader shader)
        {
            materialShader = shader;
        }

        /// <summary>A copy of another material, with its shader, values and keywords.</summary>
        public Material(Material source)
        {
            if (source is null) return;
            materialShader = source.materialShader;
            floats = new Dictionary<string, float>(source.floats);
            vectors = new Dictionary<string, Vector4>(source.vectors);
            keywords = new HashSet<string>(source.keywords);
            queue = source.queue;
            name = source.name;
        }

        /// <summary>The main colour ("_Color"); white until set.</summary>
        public Color color
        {
            get => vectors.TryGetValue("_Color", out var v) ? ToColor(v) : Color.white;
            set => SetColor("_Color", value);
        }

        /// <summary>The render queue; the geometry queue (2000) until set.</summary>
        public int renderQueue
        {
            get => queue < 0 ? 2000 : queue;
            set => queue = value;
        }

        /// <summary>Sets a float property.</summary>
        public void SetFloat(string name, float value) => floats = new Dictionary<string, float>(floats) { [name] = value };

        /// <summary>Sets an int property (kept as a float, as the engine does).</summary>
        public void SetInt(string name, int value) => SetFloat(name, value);

        /// <summary>Sets a colour property.</summary>
        public void SetColor(string name, Color value) => SetVector(name, value);

        /// <summary>Sets a vector property.</summary>
        public void SetVector(string name, Vector4 value) => vectors = new Dictionary<string, Vector4>(vectors) { [name] = value };

        /// <summary>Turns a shader keyword on.</summary>
        public void EnableKeyword(string keyword) => keywords = new HashSet<string>(keywords) { keyword };

        /// <summary>Turns a shader keyword off.</summary>
        public void DisableKeyword(string keyword)
        {
            var set = new HashSet<string>(keywords);
            set.Remove(keyword);
            keywords = set;
        }

        internal static Color ToColor(Vector4 v) => new Color(v.x, v.y, v.z, v.w);
    }

    /// <summary>Per-renderer property values that override its materials' values.</summary>
    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();

        /// <summary>Sets a float value.</summary>
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);

        /// <summary>Sets a float value by id.</summary>
        public void SetFloat(int nameID, float value) => values[nameID] = value;

        /// <summary>A float value, 0 if unset.</summary>
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));

        /// <summary>A float value by id.</summary>
        public float GetFloat(int nameID) => values.TryGetValue(nameID, out var v) && v is float f ? f : 0f;

        /// <summary>Sets a vector value.</summary>
        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);

        /// <summary>Sets a vector value by id.</summary>
        public void SetVector(int nameID, Vector4 value) => values[nameID] = value;

        /// <summary>A vector value, zero if unset.</summary>
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));

        /// <summary>A vector value by id.</summary>
        public Vector4 GetVector(int nameID) => values.TryGetValue(nameID, out var v) && v is Vector4 x ? x : Vector4.zero;

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            values.Clear();
            if (other == null) return;
            foreach (var pair in other.values) values[pair.Key] = pair.Value;
        }
    }

    /// <summary>A mesh: vertices, normals, UVs and triangles in one or more sub-meshes.</summary>
    public sealed class Mesh : Object
    {
        // Arrays are replaced, never changed in place, so a shallow copy (Instantiate) never shares edits.
        private Vector3[] meshVertices = new Vector3[0];
        private Vector3[] meshNormals = new Vector3[0];
        private Vector2[][] meshUvs = new Vector2[8][];
        private int[][] subMeshes = { new int[0] };
        private Bounds meshBounds;

        /// <summary>An empty mesh.</summary>
        public Mesh()
        {
        }

        /// <summary>A copy of the vertices; setting them also fits the bounds to them.</summary>
        public Vector3[] vertices
        {
            get => (Vector3[])meshVertices.Clone();
            set
            {
                meshVertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        /// <summary>A copy of the normals.</summary>
        public Vector3[] normals
        {
            get => (Vector3[])meshNormals.Clone();
            set => meshNormals = value == null ? new Vector3[0] : (Vector3[])value.Clone();
        }

        /// <summary>A copy of the first UV channel.</summary>
        public Vector2[] uv
        {
            get => meshUvs[0] == null ? new Vector2[0] : (Vector2[])meshUvs[0].Clone();
            set => SetUvChannel(0, value);
        }

        /// <summary>All the triangles' indices, sub-mesh after sub-mesh; setting makes one sub-mesh.</summary>
        public int[] triangles
        {
            get => subMeshes.SelectMany(s => s).ToArray();
            set
            {
                if (!CheckIndices(value)) return;
                subMeshes = new[] { value == null ? new int[0] : (int[])value.Clone() };
                RecalculateBounds();
            }
        }

        /// <summary>The box around the vertices in the mesh's own space.</summary>
        public Bounds bounds
        {
            get => meshBounds;
            set => meshBounds = value;
        }

        /// <summary>Fits the bounds to the vertices.</summary>
        public void RecalculateBounds()
        {
            if (meshVertices.Length == 0)
            {
                meshBounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            var min = meshVertices[0];
            var max = meshVertices[0];
            foreach (var v in meshVertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            var b = new Bounds();
            b.SetMinMax(min, max);
            meshBounds = b;
        }

        /// <summary>Sets each vertex normal to the area-weighted sum of its triangles' normals.</summary>
        public void RecalculateNormals()
        {
            var result = new Vector3[meshVertices.Length];
            foreach (var tris in subMeshes)
            {
                for (var i = 0; i + 2 < tris.Length; i += 3)
                {
                    var a = tris[i];
                    var b = tris[i + 1];
                    var c = tris[i + 2];
                    var n = Vector3.Cross(meshVertices[b] - meshVertices[a], meshVertices[c] - meshVertices[a]);
                    result[a] += n;
                    result[b] += n;
                    result[c] += n;
                }
            }
            for (var i = 0; i < result.Length; i++) result[i] = result[i].normalized;
            meshNormals = result;
        }

        private void SetUvChannel(int channel, Vector2[] values)
        {
            if (channel < 0 || channel >= meshUvs.Length) return;
            var list = (Vector2[][])meshUvs.Clone();
            list[channel] = values == null ? null : (Vector2[])values.Clone();
            meshUvs = list;
        }

        private bool CheckIndices(int[] indices)
        {
            if (indices == null) return true;
            if (indices.Length % 3 != 0)
            {
                Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
                return false;
            }
            if (indices.Any(i => i < 0 || i >= meshVertices.Length))
            {
                Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                return false;
            }
            return true;
        }
    }

    /// <summary>Holds the mesh that the object's renderer draws.</summary>
    public sealed class MeshFilter : Component
    {
        [SerializeField]
        private Mesh filterMesh;

        [NonSerialized]
        private Mesh ownedMesh;

        /// <summary>The mesh, shared with whatever else uses it.</summary>
        public Mesh sharedMesh
        {
            get => filterMesh;
            set => filterMesh = value;
        }

        /// <summary>This object's own mesh: the first read copies a shared mesh, as the engine does.</summary>
        public Mesh mesh
        {
            get
            {
                if (filterMesh == null) return null;
                if (!ReferenceEquals(filterMesh, ownedMesh))
                {
                    var copy = (Mesh)Instantiate(filterMesh);
                    copy.name = filterMesh.name + " Instance";
                    filterMesh = copy;
                    ownedMesh = copy;
                }
                return filterMesh;
            }
            set
            {
                filterMesh = value;
                ownedMesh = value;
            }
        }
    }

    /// <summary>Draws the object; holds its materials, rendering layers and property block.</summary>
    public class Renderer : Component
    {
        [SerializeField]
        private bool rendererEnabled = true;

        [SerializeField]
        private Material[] rendererMaterials = new Material[0];

        [SerializeField]
        private uint layerMask = 1;

        [NonSerialized]
        private Material ownedMaterial;

        [NonSerialized]
        private MaterialPropertyBlock block;

        /// <summary>Whether the renderer draws.</summary>
        public bool enabled
        {
            get => rendererEnabled;
            set => rendererEnabled = value;
        }

        /// <summary>A copy of the material array; setting stores a copy.</summary>
        public Material[] materials
        {
            get => (Material[])rendererMaterials.Clone();
            set => rendererMaterials = value == null ? new Material[0] : (Material[])value.Clone();
        }

        /// <summary>The first material, shared with whatever else uses it.</summary>
        public Material sharedMaterial
        {
            get => rendererMaterials.Length > 0 ? rendererMaterials[0] : null;
            set => SetFirst(value);
        }

        /// <summary>The first material as this renderer's own: the first read copies a shared one.</summary>
        public Material material
        {
            get
            {
                var first = sharedMaterial;
                if (first is null) return null;
                if (!ReferenceEquals(first, ownedMaterial))
                {
                    var copy = new Material(first) { name = first.name + " (Instance)" };
                    SetFirst(copy);
                    ownedMaterial = copy;
                }
                return ownedMaterial;
            }
            set
            {
                SetFirst(value);
                ownedMaterial = value;
            }
        }

        /// <summary>The rendering layers the renderer is on (bit i = layer i).</summary>
        public uint renderingLayerMask
        {
            get => layerMask;
            set => layerMask = value;
        }

        /// <summary>The world box of the MeshFilter's mesh through the transform, or a unit box at the position.</summary>
        public Bounds bounds
        {
            get
            {
                var filter = gameObject.GetComponent<MeshFilter>();
                var mesh = filter != null ? filter.sharedMesh : null;
                if (mesh == null) return new Bounds(transform.position, Vector3.one);
                var local = mesh.bounds;
                var b = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
                for (var i = 0; i < 8; i++)
                {
                    var corner = new Vector3(
                        (i & 1) == 0 ? local.min.x : local.max.x,
                        (i & 2) == 0 ? local.min.y : local.max.y,
                        (i & 4) == 0 ? local.min.z : local.max.z);
                    b.Encapsulate(transform.TransformPoint(corner));
                }
                return b;
            }
        }

        /// <summary>Copies the renderer's property block into the given one (empty if none is set).</summary>
        public void GetPropertyBlock(MaterialPropertyBlock properties) => properties.CopyFrom(block);

        /// <summary>Stores a copy of the block; null removes it.</summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null)
            {
                block = null;
                return;
            }
            block = new MaterialPropertyBlock();
            block.CopyFrom(properties);
        }

        private void SetFirst(Material value)
        {
            if (rendererMaterials.Length == 0)
            {
                rendererMaterials = new[] { value };
                return;
            }
            var copy = (Material[])rendererMaterials.Clone();
            copy[0] = value;
            rendererMaterials = copy;
        }
    }

    /// <summary>Draws the MeshFilter's mesh.</summary>
    public class MeshRenderer : Renderer
    {
    }

    /// <summary>The kind of a light.</summary>
    public enum LightType
    {
        Spot = 0,
        Point = 2
    }

    /// <summary>A light; it lights nothing, its values are kept.</summary>
    public sealed class Light : Behaviour
    {
        [SerializeField]
        private LightType lightType = LightType.Point;

        [SerializeField]
        private float lightIntensity = 1f;

        [SerializeField]
        private float lightRange = 10f;

        [SerializeField]
        private float lightSpotAngle = 30f;

        /// <summary>The kind of light.</summary>
        public LightType type
        {
            get => lightType;
            set => lightType = value;
        }

        /// <summary>The brightness.</summary>
        public float intensity
        {
            get => lightIntensity;
            set => lightIntensity = value;
        }

        /// <summary>The reach of a point or spot light.</summary>
        public float range
        {
            get => lightRange;
            set => lightRange = value;
        }

        /// <summary>The cone angle of a spot light, in degrees.</summary>
        public float spotAngle
        {
            get => lightSpotAngle;
            set => lightSpotAngle = value;
        }
    }

    /// <summary>A perspective camera on the 1920x1080 screen.</summary>
    public sealed class Camera : Behaviour
    {
        [SerializeField]
        private float fov = 60f;

        [SerializeField]
        private float near = 0.3f;

        /// <summary>The enabled camera on an active object tagged MainCamera, or null.</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in Engine.LiveObjects())
                {
                    if (!go.activeInHierarchy || !go.CompareTag("MainCamera")) continue;
                    foreach (var c in go.components)
                    {
                        if (c is Camera cam && !cam.destroyed && cam.enabled) return cam;
                    }
                }
                return null;
            }
        }

        /// <summary>The screen's width in pixels.</summary>
        public int pixelWidth => Screen.width;

        /// <summary>The screen's height in pixels.</summary>
        public int pixelHeight => Screen.height;

        /// <summary>Width over height.</summary>
        public float aspect => (float)pixelWidth / pixelHeight;

        /// <summary>Viewport coordinates (0..1 across the view) with z the depth along the camera's forward.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var depth = local.z;
            var d = Mathf.Abs(depth) < 1e-6f ? (depth < 0 ? -1e-6f : 1e-6f) : depth;
            var tanHalf = Mathf.Tan(fov * 0.5f * Mathf.Deg2Rad);
            var x = 0.5f + local.x / (d * tanHalf * aspect) * 0.5f;
            var y = 0.5f + local.y / (d * tanHalf) * 0.5f;
            return new Vector3(x, y, depth);
        }

        /// <summary>The ray from the camera through the screen pixel, starting on the near plane.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            var tanHalf = Mathf.Tan(fov * 0.5f * Mathf.Deg2Rad);
            var vx = position.x / pixelWidth;
            var vy = position.y / pixelHeight;
            var local = new Vector3((vx - 0.5f) * 2f * tanHalf * aspect, (vy - 0.5f) * 2f * tanHalf, 1f);
            var direction = transform.rotation * local;
            return new Ray(transform.position + direction * near, direction);
        }
    }

    /// <summary>Editor drawing helpers; they draw nothing here.</summary>
    public static class Gizmos
    {
        /// <summary>The colour of the next drawings.</summary>
        public static Color color { get; set; } = Color.white;

        /// <summary>Draws nothing.</summary>
        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        /// <summary>Draws nothing.</summary>
        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        /// <summary>Draws nothing.</summary>
        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }

    /// <summary>A text file asset.</summary>
    public class TextAsset : Object
    {
        private string content;

        /// <summary>An empty text asset.</summary>
        public TextAsset() : this("")
        {
        }

        /// <summary>A text asset holding the text.</summary>
        public TextAsset(string text)
        {
            content = text ?? "";
        }

        /// <summary>The text.</summary>
        public string text => content;
    }

    /// <summary>A set of rendering layers (bit i = layer i); the names are those the host declares.</summary>
    [Serializable]
    public struct RenderingLayerMask
    {
        private static readonly Dictionary<string, int> layerIndices = new Dictionary<string, int>();

        [SerializeField]
        private uint m_Bits;

        /// <summary>A mask with these bits.</summary>
        public RenderingLayerMask(uint bits)
        {
            m_Bits = bits;
        }

        /// <summary>Declares a rendering layer's name, as the project's settings do.</summary>
        public static void DefineLayer(int index, string name)
        {
            foreach (var pair in layerIndices.Where(p => p.Value == index).ToList()) layerIndices.Remove(pair.Key);
            layerIndices[name] = index;
        }

        /// <summary>The mask of the named layers; unknown names add nothing.</summary>
        public static uint GetMask(params string[] renderingLayerNames)
        {
            uint mask = 0;
            foreach (var n in renderingLayerNames ?? new string[0])
            {
                if (n != null && layerIndices.TryGetValue(n, out var i)) mask |= 1u << i;
            }
            return mask;
        }

        /// <summary>The mask's bits.</summary>
        public static implicit operator uint(RenderingLayerMask mask) => mask.m_Bits;

        /// <summary>A mask with these bits.</summary>
        public static implicit operator RenderingLayerMask(uint bits) => new RenderingLayerMask(bits);
    }

    /// <summary>The built-in shapes.</summary>
    public enum PrimitiveType
    {
        Sphere = 0,
        Capsule = 1,
        Cylinder = 2,
        Cube = 3,
        Plane = 4
    }

    /// <summary>GameObject's part that makes the built-in shapes.</summary>
    public sealed partial class GameObject
    {
        /// <summary>A new object named after the shape, with a MeshFilter holding its mesh, a MeshRenderer with the default material and a collider.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = PrimitiveMeshes.Get(type);
            go.AddComponent<MeshRenderer>().sharedMaterial = PrimitiveMeshes.DefaultMaterial;
            switch (type)
            {
                case PrimitiveType.Cube:
                    go.AddComponent<BoxCollider>();
                    break;
                case PrimitiveType.Sphere:
                    go.AddComponent<SphereCollider>();
                    break;
                case PrimitiveType.Capsule:
                case PrimitiveType.Cylinder:
                    go.AddComponent<CapsuleCollider>();
                    break;
                default:
                    go.AddComponent<MeshCollider>().sharedMesh = go.GetComponent<MeshFilter>().sharedMesh;
                    break;
            }
            return go;
        }
    }

    /// <summary>The meshes and the material of the built-in shapes, one of each, made on first use.</summary>
    internal static class PrimitiveMeshes
    {
        private static readonly Dictionary<PrimitiveType, Mesh> meshes = new Dictionary<PrimitiveType, Mesh>();
        private static Material defaultMaterial;

        internal static Material DefaultMaterial
        {
            get
            {
                if (defaultMaterial == null)
                {
                    defaultMaterial = new Material(Shader.Find("Universal Render Pipeline/Lit")) { name = "Default-Material" };
                }
                return defaultMaterial;
            }
        }

        internal static Mesh Get(PrimitiveType type)
        {
            if (meshes.TryGetValue(type, out var mesh) && mesh != null) return mesh;
            var b = new Builder();
            switch (type)
            {
                case PrimitiveType.Cube:
                    BuildCube(b);
                    break;
                case PrimitiveType.Sphere:
                    BuildRounded(b, 0f);
                    break;
                case PrimitiveType.Capsule:
                    BuildRounded(b, 0.5f);
                    break;
                case PrimitiveType.Cylinder:
                    BuildCylinder(b);
                    break;
                case PrimitiveType.Plane:
                    BuildPlane(b);
                    break;
                default:
                    BuildQuad(b);
                    break;
            }
            mesh = b.ToMesh(type.ToString());
            meshes[type] = mesh;
            return mesh;
        }

        /// <summary>Unit cube: 6 faces of 4 vertices, 2 triangles each.</summary>
        private static void BuildCube(Builder b)
        {
            var faces = new[] { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back };
            foreach (var n in faces)
            {
                var u = Mathf.Abs(n.y) > 0.5f ? Vector3.right : Vector3.up;
                var v = Vector3.Cross(n, u);
                var c = n * 0.5f;
                var i0 = b.Add(c - u * 0.5f - v * 0.5f, n, new Vector2(0, 0));
                var i1 = b.Add(c + u * 0.5f - v * 0.5f, n, new Vector2(1, 0));
                var i2 = b.Add(c + u * 0.5f + v * 0.5f, n, new Vector2(1, 1));
                var i3 = b.Add(c - u * 0.5f + v * 0.5f, n, new Vector2(0, 1));
                b.Quad(i0, i1, i2, i3, n);
            }
        }

        /// <summary>Sphere of radius 0.5 (halfLength 0), or a capsule of radius 0.5 and height 2 (halfLength 0.5).</summary>
        private static void BuildRounded(Builder b, float halfLength)
        {
            const int segments = 12;
            const int halfStacks = 4;
            var rings = new List<(float phi, float offset)>();
            for (var i = 0; i <= halfStacks; i++) rings.Add((Mathf.PI * 0.5f * i / halfStacks, halfLength));
            for (var i = halfLength > 0 ? 0 : 1; i <= halfStacks; i++) rings.Add((Mathf.PI * 0.5f * (1 + (float)i / halfStacks), -halfLength));
            var rowStart = new List<int>();
            for (var r = 0; r < rings.Count; r++)
            {
                var (phi, offset) = rings[r];
                rowStart.Add(b.Count);
                for (var s = 0; s <= segments; s++)
                {
                    var theta = 2f * Mathf.PI * s / segments;
                    var n = new Vector3(Mathf.Sin(phi) * Mathf.Cos(theta), Mathf.Cos(phi), Mathf.Sin(phi) * Mathf.Sin(theta));
                    b.Add(n * 0.5f + Vector3.up * offset, n, new Vector2((float)s / segments, 1f - (float)r / (rings.Count - 1)));
                }
            }
            for (var r = 0; r + 1 < rings.Count; r++)
            {
                for (var s = 0; s < segments; s++)
                {
                    var a = rowStart[r] + s;
                    var c = rowStart[r + 1] + s;
                    var hint = b.Normal(a) + b.Normal(c + 1);
                    if (r > 0) b.Triangle(a, a + 1, c + 1, hint);
                    if (r + 2 < rings.Count) b.Triangle(a, c + 1, c, hint);
                }
            }
        }

        /// <summary>Cylinder of radius 0.5 from y -1 to 1, with caps.</summary>
        private static void BuildCylinder(Builder b)
        {
            const int segments = 16;
            for (var s = 0; s < segments; s++)
            {
                var t0 = 2f * Mathf.PI * s / segments;
                var t1 = 2f * Mathf.PI * (s + 1) / segments;
                var n0 = new Vector3(Mathf.Cos(t0), 0, Mathf.Sin(t0));
                var n1 = new Vector3(Mathf.Cos(t1), 0, Mathf.Sin(t1));
                var u0 = (float)s / segments;
                var u1 = (float)(s + 1) / segments;
                var a = b.Add(n0 * 0.5f + Vector3.down, n0, new Vector2(u0, 0));
                var c = b.Add(n1 * 0.5f + Vector3.down, n1, new Vector2(u1, 0));
                var d = b.Add(n1 * 0.5f + Vector3.up, n1, new Vector2(u1, 1));
                var e = b.Add(n0 * 0.5f + Vector3.up, n0, new Vector2(u0, 1));
                b.Quad(a, c, d, e, n0 + n1);
            }
            foreach (var side in new[] { 1f, -1f })
            {
                var n = Vector3.up * side;
                var centre = b.Add(n, n, new Vector2(0.5f, 0.5f));
                var ring = new int[segments + 1];
                for (var s = 0; s <= segments; s++)
                {
                    var t = 2f * Mathf.PI * s / segments;
                    var p = new Vector3(Mathf.Cos(t) * 0.5f, side, Mathf.Sin(t) * 0.5f);
                    ring[s] = b.Add(p, n, new Vector2(0.5f + p.x, 0.5f + p.z));
                }
                for (var s = 0; s < segments; s++) b.Triangle(centre, ring[s], ring[s + 1], n);
            }
        }

        /// <summary>Plane of 10x10 units in XZ facing up: 11x11 vertices, 200 triangles.</summary>
        private static void BuildPlane(Builder b)
        {
            const int cells = 10;
            for (var z = 0; z <= cells; z++)
            {
                for (var x = 0; x <= cells; x++)
                {
                    b.Add(new Vector3(5f - x, 0, 5f - z), Vector3.up, new Vector2((float)x / cells, (float)z / cells));
                }
            }
            for (var z = 0; z < cells; z++)
            {
                for (var x = 0; x < cells; x++)
                {
                    var i = z * (cells + 1) + x;
                    b.Quad(i, i + 1, i + cells + 2, i + cells + 1, Vector3.up);
                }
            }
        }

        /// <summary>Quad of 1x1 units in XY facing -Z.</summary>
        private static void BuildQuad(Builder b)
        {
            var n = Vector3.back;
            var i0 = b.Add(new Vector3(-0.5f, -0.5f, 0), n, new Vector2(0, 0));
            var i1 = b.Add(new Vector3(0.5f, -0.5f, 0), n, new Vector2(1, 0));
            var i2 = b.Add(new Vector3(0.5f, 0.5f, 0), n, new Vector2(1, 1));
            var i3 = b.Add(new Vector3(-0.5f, 0.5f, 0), n, new Vector2(0, 1));
            b.Quad(i0, i1, i2, i3, n);
        }

        /// <summary>Collects vertices and triangles, winding each triangle to face its outward hint.</summary>
        private sealed class Builder
        {
            private readonly List<Vector3> positions = new List<Vector3>();
            private readonly List<Vector3> normals = new List<Vector3>();
            private readonly List<Vector2> uvs = new List<Vector2>();
            private readonly List<int> indices = new List<int>();

            public int Count => positions.Count;

            public Vector3 Normal(int i) => normals[i];

            public int Add(Vector3 p, Vector3 n, Vector2 uv)
            {
                positions.Add(p);
                normals.Add(n);
                uvs.Add(uv);
                return positions.Count - 1;
            }

            public void Triangle(int a, int b, int c, Vector3 outward)
            {
                var n = Vector3.Cross(positions[b] - positions[a], positions[c] - positions[a]);
                if (n.sqrMagnitude < 1e-12f) return;
                if (Vector3.Dot(n, outward) < 0) (b, c) = (c, b);
                indices.Add(a);
                indices.Add(b);
                indices.Add(c);
            }

            public void Quad(int a, int b, int c, int d, Vector3 outward)
            {
                Triangle(a, b, c, outward);
                Triangle(a, c, d, outward);
            }

            public Mesh ToMesh(string name)
            {
                var mesh = new Mesh { name = name };
                mesh.vertices = positions.ToArray();
                mesh.normals = normals.ToArray();
                mesh.uv = uvs.ToArray();
                mesh.triangles = indices.ToArray();
                return mesh;
            }
        }
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>Blend factors of a shader's blending.</summary>
    public enum BlendMode
    {
        SrcAlpha = 5,
        OneMinusSrcAlpha = 10
    }
}

namespace UnityEngine.Rendering.Universal
{
    /// <summary>The render pipeline's extra data on a light; it holds nothing here.</summary>
    [DisallowMultipleComponent]
    public class UniversalAdditionalLightData : MonoBehaviour
    {
    }
}
