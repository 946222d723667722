// Stand-in for the engine's geometry values (UnityEngine): Bounds, Ray and Rect.
using System;

namespace UnityEngine
{
    /// <summary>An axis-aligned box.</summary>
    [Serializable]
    public struct Bounds
    {
        private Vector3 boundsCenter;
        private Vector3 boundsExtents;

        public Bounds(Vector3 center, Vector3 size)
        {
            boundsCenter = center;
            boundsExtents = size * 0.5f;
        }

        public Vector3 center { get => boundsCenter; set => boundsCenter = value; }
        public Vector3 extents { get => boundsExtents; set => boundsExtents = value; }
        public Vector3 size { get => boundsExtents * 2f; set => boundsExtents = value * 0.5f; }
        public Vector3 min { get => boundsCenter - boundsExtents; set => SetMinMax(value, max); }
        public Vector3 max { get => boundsCenter + boundsExtents; set => SetMinMax(min, value); }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            boundsExtents = (max - min) * 0.5f;
            boundsCenter = min + boundsExtents;
        }

        public void Encapsulate(Vector3 point) => SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));

        public void Encapsulate(Bounds other)
        {
            Encapsulate(other.min);
            Encapsulate(other.max);
        }

        public void Expand(float amount) => boundsExtents += Vector3.one * (amount * 0.5f);

        public bool Intersects(Bounds b) =>
            min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;

        public Vector3 ClosestPoint(Vector3 p) => Vector3.Max(min, Vector3.Min(max, p));
    }

    /// <summary>A half-line from an origin in a direction.</summary>
    public struct Ray
    {
        private Vector3 rayOrigin;
        private Vector3 rayDirection;

        public Ray(Vector3 origin, Vector3 direction)
        {
            rayOrigin = origin;
            rayDirection = direction.normalized;
        }

        public Vector3 origin { get => rayOrigin; set => rayOrigin = value; }
        public Vector3 direction { get => rayDirection; set => rayDirection = value.normalized; }
    }

    /// <summary>A 2D rectangle from its lower-left corner.</summary>
    [Serializable]
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Vector2 size => new Vector2(width, height);
        public Vector2 min => new Vector2(xMin, yMin);
        /// <summary>
        /// With a negative width these two swap so that xMin is always the smaller edge; Unity's
        /// xMin gives x and xMax gives x + width as they stand.
        /// </summary>
        public float xMin => Math.Min(x, x + width);
        public float xMax => Math.Max(x, x + width);
        public float yMin => Math.Min(y, y + height);
        public float yMax => Math.Max(y, y + height);

        /// <summary>
        /// Because the edges are ordered, a rectangle of negative size still contains points here,
        /// while Unity's one-argument Contains gives false for it.
        /// </summary>
        public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
    }
}
