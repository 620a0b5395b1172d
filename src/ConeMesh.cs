/*
 * Builds a cone mesh in Awake with its apex at the object's origin and its base circle height
 * units below, so the cone hangs down from the pivot. Each segment gets one side triangle and one
 * base-cap triangle, and Unity computes the normals.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class ConeMesh : MonoBehaviour
{
    public int sides = 8;
    public float radius = 1f;
    public float height = 5f;

    void Awake()
    {
        GetComponent<MeshFilter>().mesh = Build();
    }

    Mesh Build()
    {
        Mesh m = new Mesh();
        // Vertex 0 is the apex, vertices 1 to sides lie on the rim, and vertex sides + 1 is the
        // base centre. With 8 sides that gives 10 vertices and 48 triangle indices.
        Vector3[] vs = new Vector3[sides + 2];
        int[] tris = new int[sides * 6];

        vs[0] = Vector3.zero;
        vs[sides + 1] = new Vector3(0f, -height, 0f);

        for (int i = 0; i < sides; i++)
        {
            float a = Mathf.PI * 2f * i / sides;
            vs[i + 1] = new Vector3(Mathf.Cos(a) * radius, -height, Mathf.Sin(a) * radius);
        }

        for (int i = 0; i < sides; i++)
        {
            // Wraps the last segment back to the first rim vertex: with 8 sides, i = 7 gives n =
            // 0.
            int n = (i + 1) % sides;

            // Clockwise seen from outside, so the sides face outward.
            tris[i * 3 + 0] = 0;
            tris[i * 3 + 1] = n + 1;
            tris[i * 3 + 2] = i + 1;

            // The cap uses reversed winding so it faces away from the sides, downward.
            tris[sides * 3 + i * 3 + 0] = sides + 1;
            tris[sides * 3 + i * 3 + 1] = i + 1;
            tris[sides * 3 + i * 3 + 2] = n + 1;
        }

        m.vertices = vs;
        m.triangles = tris;
        // Rim vertices are shared by the sides and the cap, so their normals are averaged across
        // the faces that meet there.
        m.RecalculateNormals();
        return m;
    }
}
