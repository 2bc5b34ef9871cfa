/*
 * Merges this object's mesh children into one combined mesh per stroke. Each CombineChildMesh call
 * gathers the children that are not stroke objects, appends their geometry to the current stroke's
 * mesh and destroys them. The stroke object in curStroke is reused across calls while the material
 * stays the same; a new one is made when there is none or the material differs. Passing
 * isStrokeEnd closes the stroke, so the next call with stamps starts a new combined object.
 */
using UnityEngine;
using System.Collections.Generic;

public class CombineMesh : MonoBehaviour
{
    private GameObject curStroke;
    private Material curMat;
    private List<GameObject> strokeList = new List<GameObject>();

    public void CombineChildMesh(Material mat, bool isStrokeEnd)
    {
        List<MeshFilter> stamps = new List<MeshFilter>();
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject child = transform.GetChild(i).gameObject;
            // Stroke objects are children too; skipping them keeps finished strokes from being
            // merged into the current one and destroyed.
            if (strokeList.Contains(child))
            {
                continue;
            }
            MeshFilter mf = child.GetComponent<MeshFilter>();
            if (mf != null && mf.mesh != null)
            {
                stamps.Add(mf);
            }
        }

        if (stamps.Count > 0)
        {
            if (curStroke == null || curMat != mat)
            {
                NewStroke(mat, stamps[0].gameObject.layer);
            }
            AddStamps(stamps);
        }

        if (isStrokeEnd)
        {
            // Only the reference is dropped: the object stays in strokeList, so later calls still
            // skip it.
            curStroke = null;
            curMat = null;
        }
    }

    void NewStroke(Material mat, int layer)
    {
        curStroke = new GameObject("CombinedMesh");
        curStroke.layer = layer;
        curStroke.transform.parent = transform;
        curStroke.transform.localPosition = Vector3.zero;
        curStroke.transform.localRotation = Quaternion.identity;
        curStroke.transform.localScale = Vector3.one;
        MeshFilter mf = curStroke.AddComponent<MeshFilter>();
        mf.mesh = new Mesh();
        curStroke.AddComponent<MeshRenderer>().material = mat;
        curMat = mat;
        strokeList.Add(curStroke);
    }

    void AddStamps(List<MeshFilter> stamps)
    {
        MeshFilter strokeFilter = curStroke.GetComponent<MeshFilter>();
        Transform strokeTrans = curStroke.transform;
        Mesh oldMesh = strokeFilter.mesh;

        List<Vector3> vertices = new List<Vector3>();
        List<Vector3> normals = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        List<int> triangles = new List<int>();
        // The stroke's own geometry goes first with no source transform, since it is already in
        // stroke space; the stamps' triangle indices are then offset past its vertices.
        AddMesh(oldMesh, null, strokeTrans, vertices, normals, uvs, triangles);

        for (int i = 0; i < stamps.Count; i++)
        {
            AddMesh(stamps[i].mesh, stamps[i].transform, strokeTrans, vertices, normals, uvs, triangles);

            GameObject stampGo = stamps[i].gameObject;
            stampGo.SetActive(false);
            // Destroy takes effect only at the end of the frame, so unparenting now keeps the
            // stamp out of childCount if CombineChildMesh runs again this frame.
            stampGo.transform.parent = null;
            Destroy(stamps[i].mesh);
            Destroy(stampGo);
        }

        Mesh mesh = new Mesh();
        mesh.vertices = vertices.ToArray();
        if (normals.Count == vertices.Count)
        {
            mesh.normals = normals.ToArray();
        }
        if (uvs.Count == vertices.Count)
        {
            mesh.uv = uvs.ToArray();
        }
        mesh.triangles = triangles.ToArray();
        strokeFilter.mesh = mesh;
        Destroy(oldMesh);
    }

    static void AddMesh(Mesh src, Transform from, Transform to, List<Vector3> vertices, List<Vector3> normals,
        List<Vector2> uvs, List<int> triangles)
    {
        if (src == null)
        {
            return;
        }
        Vector3[] srcVertices = src.vertices;
        if (srcVertices == null || srcVertices.Length == 0)
        {
            return;
        }
        Vector3[] srcNormals = src.normals;
        Vector2[] srcUvs = src.uv;
        int[] srcTriangles = src.triangles;
        bool hasNormals = srcNormals != null && srcNormals.Length == srcVertices.Length;
        bool hasUvs = srcUvs != null && srcUvs.Length == srcVertices.Length;
        // With 4 vertices already gathered, a source triangle 0,1,2 is stored as 4,5,6.
        int offset = vertices.Count;

        for (int i = 0; i < srcVertices.Length; i++)
        {
            Vector3 v = srcVertices[i];
            if (from == null)
            {
                vertices.Add(v);
            }
            else
            {
                vertices.Add(to.InverseTransformPoint(from.TransformPoint(v)));
            }

            if (hasNormals)
            {
                Vector3 n = srcNormals[i];
                if (from != null)
                {
                    // The normal is carried as the difference of two transformed points, so
                    // rotation and scale apply to it while the shared translation cancels;
                    // normalizing restores unit length.
                    n = to.InverseTransformPoint(from.TransformPoint(v + n)) - to.InverseTransformPoint(from.TransformPoint(v));
                    n = n.normalized;
                }
                normals.Add(n);
            }
            else
            {
                // A zero normal keeps the normals list the same length as the vertices.
                normals.Add(Vector3.zero);
            }

            uvs.Add(hasUvs ? srcUvs[i] : Vector2.zero);
        }

        if (srcTriangles != null)
        {
            for (int i = 0; i < srcTriangles.Length; i++)
            {
                triangles.Add(srcTriangles[i] + offset);
            }
        }
    }
}
