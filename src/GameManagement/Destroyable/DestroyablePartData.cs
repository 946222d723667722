/*
 * An asset holding chunk meshes cut ahead of time for one source mesh. DestroyableAuto uses it
 * only when sourceMesh is the very mesh its MeshFilter holds.
 */
using System;
using UnityEngine;

namespace GameManagement.Destroyable
{
    [CreateAssetMenu(fileName = "DestroyablePartData", menuName = "Fetidity/DestroyablePartData")]
    public class DestroyablePartData : ScriptableObject
    {
        public Mesh sourceMesh;
        public ChunkData[] chunks;

        [Serializable]
        public class ChunkData
        {
            public Mesh mesh;
            public Vector3 localOffset;  // offset from destroyable's local space
            /// <summary>
            /// Exterior chunks get both the outer and interior materials; the others get only the
            /// interior material.
            /// </summary>
            public bool isExterior;
        }
    }
}
