using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Welveren.MeshDemolisher
{
    /*
     * This program is used for testing Delaunay Tetrahedralization.
     * Should not appear in the final build.
     */
    public class TextToMesh : MonoBehaviour
    {
        [Header("This script creates a mesh from a text file.\n" +
                "To create the mesh, right click on the script and click To Mesh.\n\n" +
                "Should only be used for testing the Delaunay Tetrahedralization Class.")]
        [SerializeField]
        private TextAsset inputMeshFile;
        // mesh file text format
        // number of input Vector3
        // number of tetra
        // Vector3 Vector3 Vector3 Vector3 ...
        // tetra tetra tetra tetra ...
        [SerializeField]
        private MeshFilter outputMeshFilter;

        /*
         * Creates a mesh based on the data text.
         */
        [ContextMenu("To Mesh")]
        public void ToMesh()
        {
            // Tokens are split on single spaces and newlines, so order is the two counts, then
            // vertex floats, then tetra indices.
            char[] delimiters = { ' ', '\n' };
            var tokens = inputMeshFile.text.Split(delimiters);
            int numVertices = int.Parse(tokens[0]);
            int numTetra = int.Parse(tokens[1]);

            // Index 2 is the first token after the two counts.
            int index = 2;
            List<Vector3> vertices = new List<Vector3>(numVertices);
            for (int i = 0; i < numVertices; ++i)
            {
                // The data uses a dot for decimals whatever the machine's culture.
                vertices.Add(new Vector3(float.Parse(tokens[index], CultureInfo.InvariantCulture), float.Parse(tokens[index + 1], CultureInfo.InvariantCulture), float.Parse(tokens[index + 2], CultureInfo.InvariantCulture)));
                index += 3;
            }
            // Each tetra record spans four tokens: the first is skipped and the next three become
            // one triangle.
            List<int> tris = new List<int>();
            for (int i = 0; i < numTetra; ++i)
            {
                tris.Add(int.Parse(tokens[index + 1]));
                tris.Add(int.Parse(tokens[index + 2]));
                tris.Add(int.Parse(tokens[index + 3]));
                index += 4;
            }

            var mesh = new Mesh();
            mesh.vertices = vertices.ToArray();
            mesh.triangles = tris.ToArray();
            outputMeshFilter.mesh = mesh;
        }
    }
}
