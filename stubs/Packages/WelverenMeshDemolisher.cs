// Stand-in for the Welveren MeshDemolisher package: the Point3D that src/'s IPointLocation names and
// a plain demolisher that cuts a mesh into chunks, one per fracture point, by giving each triangle
// to the fracture point nearest to its centroid. Cut faces are not filled in.
using System.Collections.Generic;
using UnityEngine;

namespace Welveren.MeshDemolisher
{
    /// <summary>
    /// A point in three dimensions with double coordinates.
    /// </summary>
    public struct Point3D
    {
        public double x;
        public double y;
        public double z;
    }

    /// <summary>
    /// Cuts an object's mesh into chunk objects around fracture points.
    /// </summary>
    public class MeshDemolisher
    {
        /// <summary>
        /// True when the target has a MeshFilter whose mesh holds at least one triangle and at
        /// least one fracture point is given.
        /// </summary>
        public bool VerifyDemolishInput(GameObject target, List<Transform> points)
        {
            if (target == null)
            {
                return false;
            }

            MeshFilter filter = target.GetComponent<MeshFilter>();
            if (filter == null || filter.sharedMesh == null)
            {
                return false;
            }

            int[] triangles = filter.sharedMesh.triangles;
            if (triangles == null || triangles.Length < 3)
            {
                return false;
            }

            return CountPoints(points) > 0;
        }

        /// <summary>
        /// Cuts the target's mesh into chunks: each triangle goes to the fracture point nearest to
        /// its centroid, and each point that gets triangles becomes a new GameObject with those
        /// triangles, rendered with the target's material and the interior material. Each chunk
        /// sits where the target is (same parent, local position, rotation and scale), so its part
        /// of the mesh stays where it was. The target itself is left as it is. Returns no chunks when
        /// the input fails VerifyDemolishInput.
        /// </summary>
        public List<GameObject> Demolish(GameObject target, List<Transform> points, Material interiorMaterial)
        {
            List<GameObject> chunks = new List<GameObject>();
            if (!VerifyDemolishInput(target, points))
            {
                return chunks;
            }

            Transform targetTransform = target.transform;
            Mesh sourceMesh = target.GetComponent<MeshFilter>().sharedMesh;
            Vector3[] vertices = sourceMesh.vertices;
            int[] triangles = sourceMesh.triangles;

            MeshRenderer targetRenderer = target.GetComponent<MeshRenderer>();
            Material outerMaterial = targetRenderer != null ? targetRenderer.sharedMaterial : null;

            // The fracture points in the target's local space, where the vertices are.
            List<Vector3> centres = new List<Vector3>();
            foreach (Transform point in points)
            {
                if (point != null)
                {
                    centres.Add(targetTransform.InverseTransformPoint(point.position));
                }
            }

            // For each cell, the index in triangles of the first corner of each of its triangles.
            List<int>[] cellTriangles = new List<int>[centres.Count];
            for (int i = 0; i < cellTriangles.Length; i++)
            {
                cellTriangles[i] = new List<int>();
            }

            for (int t = 0; t + 2 < triangles.Length; t += 3)
            {
                Vector3 centroid = (vertices[triangles[t]] + vertices[triangles[t + 1]] + vertices[triangles[t + 2]]) / 3f;
                cellTriangles[NearestCentre(centres, centroid)].Add(t);
            }

            for (int cell = 0; cell < cellTriangles.Length; cell++)
            {
                if (cellTriangles[cell].Count == 0)
                {
                    continue;
                }

                Mesh chunkMesh = BuildCellMesh(vertices, triangles, cellTriangles[cell]);
                chunkMesh.name = $"{sourceMesh.name}_Chunk{chunks.Count}";

                GameObject chunk = new GameObject($"{target.name}_Chunk{chunks.Count}");
                chunk.transform.SetParent(targetTransform.parent, false);
                chunk.transform.localPosition = targetTransform.localPosition;
                chunk.transform.localRotation = targetTransform.localRotation;
                chunk.transform.localScale = targetTransform.localScale;

                MeshFilter chunkFilter = chunk.AddComponent<MeshFilter>();
                chunkFilter.sharedMesh = chunkMesh;

                MeshRenderer chunkRenderer = chunk.AddComponent<MeshRenderer>();
                chunkRenderer.materials = new Material[] { outerMaterial, interiorMaterial };

                chunks.Add(chunk);
            }

            return chunks;
        }

        private static int CountPoints(List<Transform> points)
        {
            int count = 0;
            if (points != null)
            {
                foreach (Transform point in points)
                {
                    if (point != null)
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        private static int NearestCentre(List<Vector3> centres, Vector3 position)
        {
            int nearest = 0;
            float nearestDistance = float.MaxValue;
            for (int i = 0; i < centres.Count; i++)
            {
                float distance = (centres[i] - position).sqrMagnitude;
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearest = i;
                }
            }

            return nearest;
        }

        /// <summary>
        /// A mesh of the given triangles alone, with only the vertices they use, renumbered in the
        /// order they are first met.
        /// </summary>
        private static Mesh BuildCellMesh(Vector3[] vertices, int[] triangles, List<int> triangleStarts)
        {
            Dictionary<int, int> newIndexOf = new Dictionary<int, int>();
            List<Vector3> cellVertices = new List<Vector3>();
            int[] cellTriangles = new int[triangleStarts.Count * 3];

            for (int i = 0; i < triangleStarts.Count; i++)
            {
                for (int corner = 0; corner < 3; corner++)
                {
                    int oldIndex = triangles[triangleStarts[i] + corner];
                    if (!newIndexOf.TryGetValue(oldIndex, out int newIndex))
                    {
                        newIndex = cellVertices.Count;
                        newIndexOf.Add(oldIndex, newIndex);
                        cellVertices.Add(vertices[oldIndex]);
                    }

                    cellTriangles[i * 3 + corner] = newIndex;
                }
            }

            Mesh mesh = new Mesh();
            mesh.vertices = cellVertices.ToArray();
            mesh.triangles = cellTriangles;
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return mesh;
        }
    }
}
