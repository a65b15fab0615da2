/*
 * Turns a mesh inside out at start so it renders and collides from within. Every normal is
 * negated, every triangle's winding is reversed, and the result is then given to the MeshCollider.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshCollider))]
public class ReverseNormals : MonoBehaviour {
    void Start()
    {
        MeshFilter filter = GetComponent(typeof(MeshFilter)) as MeshFilter;
        if (filter != null)
        {
            Mesh mesh = filter.mesh;

            // Normals
            Vector3[] normals = mesh.normals;
            for (int i=0;i<normals.Length;i++)
                normals[i] = -normals[i];
            mesh.normals = normals;

            // Triangles
            for (int m=0;m<mesh.subMeshCount;m++)
            {
                int[] triangles = mesh.GetTriangles(m);
                // Swapping the first two indices reverses the winding: triangle (a, b, c) becomes
                // (b, a, c).
                for (int i=0;i<triangles.Length;i+=3)
                {
                    int t = triangles[i];
                    triangles[i] = triangles[i + 1];
                    triangles[i + 1] = t;
                }
                mesh.SetTriangles(triangles, m);
            }
        }
        GetComponent<MeshCollider>().sharedMesh = filter.mesh;
    }
}
