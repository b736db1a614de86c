/*
 * Generates a rounded-box mesh for the object's MeshFilter: side walls around a rectangle with arc
 * corners, topped by a sloped rim and a flat cap. UpdateMesh clears the shared vertex and index
 * lists. AddBody, AddBodyTriangles, AddRoof and AddRoofTriangles then fill them in that order, and
 * the roof steps use verticeCountBody to find where roof vertices begin. Vertices are built in a
 * 0..1 space with corner radius, inset and roof height divided by the transform scale, so those
 * sizes hold in parent units after scaling. Colors and UVs are set last, after the final vertex
 * count is known.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class MeshRink : MonoBehaviour
{
    /// <summary>
    /// Every use divides this by the matching localScale axis, so corners keep this radius after
    /// the transform scales the mesh.
    /// </summary>
    public float cornerRadius = 0.1f;
    [Range(1, 100)]
    public int segmentCount = 5;
    /// <summary>
    /// Horizontal gap from the rim's outer edge to the raised cap's edge, divided by scale like
    /// cornerRadius; the cap's corners use radius cornerRadius - inset.
    /// </summary>
    public float inset = 0.1f;
    /// <summary>
    /// Walls take the rest of the height, so walls plus roof span the full scaled height.
    /// </summary>
    public float roofHeight = 0.1f;
    public float uvScale = 1;

    public Color topColor;
    /// <summary>
    /// bottomA colors the upper vertex of every wall pair and bottomB the lower one, giving a
    /// vertical gradient.
    /// </summary>
    public Color bottomA;
    public Color bottomB;
    Mesh mesh;
    MeshFilter meshFilter;
    List<Vector3> vertices = new List<Vector3>();
    List<int> tris = new List<int>();
    /// <summary>
    /// Captured at the start of each UpdateMesh and divided by everywhere, so a zero scale axis
    /// produces infinite coordinates.
    /// </summary>
    float scaleX, scaleY, scaleZ;
    /// <summary>
    /// Equals the body vertex count and the index of the first roof vertex; the roof and color
    /// steps use it to split body from roof.
    /// </summary>
    int verticeCountBody;
    /// <summary>
    /// Vertex count after the roof rim ring, which is also the index of the first cap vertex.
    /// </summary>
    int verticeCountRoofBottom;
    /// <summary>
    /// Scratch vectors shared by AddBody and AddRoof; each section overwrites only the coordinates
    /// it needs.
    /// </summary>
    Vector3 tempVertice;
    Vector3 tempCornerVertice;
    Vector3 cornerCenter;

    public void UpdateMesh()
    {
        Debug.Log("Update mesh");
        scaleX = transform.localScale.x;
        scaleY = transform.localScale.y;
        scaleZ = transform.localScale.z;
        // Shifts x and z to -0.5..0.5 and y so the mesh spans -0.5..0.5: with scaleY 2 and
        // roofHeight 0.1 the offset is 0.45, moving the wall bottom from -0.95 to -0.5 and the
        // roof top from 0.05 to 0.5.
        Vector3 centerOffset = new Vector3(-0.5f, (scaleY - roofHeight * 2) * 0.5f / scaleY, -0.5f);
        vertices = new List<Vector3>();
        tris = new List<int>();
        // Frees the previous generated mesh before replacing it; DestroyImmediate works in edit
        // mode, where Destroy does not.
        if (mesh != null) DestroyImmediate(mesh);
        mesh = new Mesh();
        // Requires a MeshFilter on the same GameObject, or the final sharedMesh assignment throws.
        meshFilter = GetComponent<MeshFilter>();
        AddBody();
        // Must run before AddRoof, because it reads vertices.Count as the body's vertex count.
        AddBodyTriangles();
        verticeCountBody = vertices.Count;
        AddRoof();
        AddRoofTriangles();
        // Applied after all geometry and before AddUV, so UVs come from the centered coordinates.
        for (int i = 0; i < vertices.Count; i++)
        {
            vertices[i] += centerOffset;
        }
        // Vertices are assigned before triangles so every index is in range when the triangles are
        // set.
        mesh.vertices = vertices.ToArray();
        mesh.triangles = tris.ToArray();
        AddColors();
        AddUV();
        mesh.RecalculateBounds();
        // Normals come first, since RecalculateTangents builds the tangents from them.
        mesh.RecalculateNormals();
        mesh.RecalculateTangents();
        meshFilter.sharedMesh = mesh;
    }

    /// <summary>
    /// Walks the outline from the z = 0 edge to the x = 1, z = 1 and x = 0 edges, with a corner
    /// after each, adding each point as a pair: upper vertex at y = 0, lower one below it. Pairs
    /// are consecutive, which AddBodyTriangles relies on. With segmentCount 5 it adds 8 * 5 + 8 =
    /// 48 vertices.
    /// </summary>
    void AddBody()
    {
        // The lower wall edge sits at -1 + roofHeight / scaleY, so wall plus roof measure exactly
        // 1 local unit.
        float roofHeightNormalized = roofHeight / scaleY;
        //add first two vertices
        tempVertice.x = cornerRadius / scaleX;
        tempVertice.y = 0;
        tempVertice.z = 0;
        vertices.Add(tempVertice);
        tempVertice.y = -1 + roofHeightNormalized;
        vertices.Add(tempVertice);
        tempVertice.y = 0;
        tempVertice.x = 1 - cornerRadius / scaleX;
        vertices.Add(tempVertice);
        tempVertice.y = -1 + roofHeightNormalized;
        vertices.Add(tempVertice);
        // The center lies cornerRadius / scaleZ inward; at angle 0 the direction (sin, -cos) is
        // (0, -1), so the arc starts exactly at the edge end.
        cornerCenter = tempVertice;
        cornerCenter.y = 0;
        cornerCenter.z += cornerRadius / scaleZ;
        //Add right corner
        Vector3 tempDir = Vector3.zero;
        // Only the segmentCount - 1 interior arc points are added, because the arc's end point is
        // the start of the next straight edge, added after the loop.
        float step = Mathf.PI / 2 / segmentCount;
        float angle = 0;
        tempCornerVertice = cornerCenter;
        for (int i = 0; i < segmentCount - 1; i++)
        {
            angle += step;
            tempDir.x = Mathf.Sin(angle) / scaleX;
            tempDir.z = -Mathf.Cos(angle) / scaleZ;
            tempCornerVertice = cornerCenter + tempDir * cornerRadius;
            vertices.Add(tempCornerVertice);
            tempCornerVertice.y = -1 + roofHeightNormalized;
            vertices.Add(tempCornerVertice);
            tempCornerVertice.y = 0;
        }
        //add two more vertices
        tempVertice = cornerCenter + Vector3.right * cornerRadius / scaleX;
        vertices.Add(tempVertice);
        tempVertice.y = -1 + roofHeightNormalized;
        vertices.Add(tempVertice);
        tempVertice.y = 0;
        // Straight edge length in local units: with cornerRadius 0.1 and scaleZ 2 it is 0.9,
        // running from z = 0.05 to 0.95.
        tempVertice.z += 1 - cornerRadius / scaleZ * 2;
        vertices.Add(tempVertice);
        tempVertice.y = -1 + roofHeightNormalized;
        vertices.Add(tempVertice);
        cornerCenter = tempVertice;
        cornerCenter.y = 0;
        cornerCenter.x -= cornerRadius / scaleX;
        //add top right corner
        angle = Mathf.PI / 2;
        for (int i = 0; i < segmentCount - 1; i++)
        {
            angle += step;
            tempDir.x = Mathf.Sin(angle) / scaleX;
            tempDir.z = -Mathf.Cos(angle) / scaleZ;
            tempCornerVertice = cornerCenter + tempDir * cornerRadius;
            vertices.Add(tempCornerVertice);
            tempCornerVertice.y = -1 + roofHeightNormalized;
            vertices.Add(tempCornerVertice);
            tempCornerVertice.y = 0;
        }
        // add two more vertices
        tempVertice = cornerCenter + Vector3.forward * cornerRadius / scaleZ;
        vertices.Add(tempVertice);
        tempVertice.y = -1 + roofHeightNormalized;
        vertices.Add(tempVertice);
        tempVertice.y = 0;
        tempVertice.x -= 1 - cornerRadius / scaleX * 2;
        vertices.Add(tempVertice);
        tempVertice.y = -1 + roofHeightNormalized;
        vertices.Add(tempVertice);
        cornerCenter = tempVertice;
        cornerCenter.y = 0;
        cornerCenter.z -= cornerRadius / scaleZ;
        //add top left corner
        angle = Mathf.PI;
        for (int i = 0; i < segmentCount - 1; i++)
        {
            angle += step;
            tempDir.x = Mathf.Sin(angle) / scaleX;
            tempDir.z = -Mathf.Cos(angle) / scaleZ;
            tempCornerVertice = cornerCenter + tempDir * cornerRadius;
            vertices.Add(tempCornerVertice);
            tempCornerVertice.y = -1 + roofHeightNormalized;
            vertices.Add(tempCornerVertice);
            tempCornerVertice.y = 0;
        }
        // add two more vertices
        tempVertice = cornerCenter + Vector3.left * cornerRadius / scaleX;
        vertices.Add(tempVertice);
        tempVertice.y = -1 + roofHeightNormalized;
        vertices.Add(tempVertice);
        tempVertice.y = 0;
        tempVertice.z -= 1 - cornerRadius / scaleZ * 2;
        vertices.Add(tempVertice);
        tempVertice.y = -1 + roofHeightNormalized;
        vertices.Add(tempVertice);
        cornerCenter = tempVertice;
        cornerCenter.y = 0;
        cornerCenter.x += cornerRadius / scaleX;
        //add bottom left corner
        angle = 3 * Mathf.PI / 2;
        for (int i = 0; i < segmentCount - 1; i++)
        {
            angle += step;
            tempDir.x = Mathf.Sin(angle) / scaleX;
            tempDir.z = -Mathf.Cos(angle) / scaleZ;
            tempCornerVertice = cornerCenter + tempDir * cornerRadius;
            vertices.Add(tempCornerVertice);
            tempCornerVertice.y = -1 + roofHeightNormalized;
            vertices.Add(tempCornerVertice);
            tempCornerVertice.y = 0;
        }
    }

    /// <summary>
    /// Follows the same outline as AddBody, but each pair is an outer vertex on the wall's top edge
    /// and an inner vertex raised to roofHeight / scaleY and moved inward by inset, forming the
    /// sloped rim. Copies of the inner vertices are then appended for the flat cap.
    /// </summary>
    void AddRoof()
    {
        //add first two vertices
        tempVertice.x = cornerRadius / scaleX;
        tempVertice.y = 0;
        tempVertice.z = 0;
        vertices.Add(tempVertice);
        tempVertice.z = inset / scaleZ;
        tempVertice.y = roofHeight / scaleY;
        vertices.Add(tempVertice);
        tempVertice.z = 0;
        tempVertice.y = 0;
        tempVertice.x = 1 - cornerRadius / scaleX;
        vertices.Add(tempVertice);
        tempVertice.y = roofHeight / scaleY;
        tempVertice.z = inset / scaleZ;
        vertices.Add(tempVertice);
        tempVertice.z = 0;
        tempVertice.y = 0;
        cornerCenter = tempVertice;
        cornerCenter.z += cornerRadius / scaleZ;
        //Add right corner
        Vector3 tempDir = Vector3.zero;
        float step = Mathf.PI / 2 / segmentCount;
        float angle = 0;
        tempCornerVertice = cornerCenter;
        for (int i = 0; i < segmentCount - 1; i++)
        {
            angle += step;
            tempDir.x = Mathf.Sin(angle) / scaleX;
            tempDir.z = -Mathf.Cos(angle) / scaleZ;
            tempCornerVertice = cornerCenter + tempDir * cornerRadius;
            vertices.Add(tempCornerVertice);
            // The inner arc shares the outer arc's center with radius cornerRadius - inset, so it
            // stays inset by the same amount at every angle.
            tempCornerVertice = cornerCenter + tempDir * (cornerRadius - inset);
            tempCornerVertice.y = roofHeight / scaleY;
            vertices.Add(tempCornerVertice);
        }
        //add two more vertices
        tempVertice = cornerCenter + Vector3.right * cornerRadius / scaleX;
        vertices.Add(tempVertice);
        // On straight edges the inner vertex moves inward along that edge's normal (+z, -x, -z, +x
        // on the four edges), and the shift is undone afterwards so the outer position can be
        // reused.
        tempVertice.x -= inset / scaleX;
        tempVertice.y = roofHeight / scaleY;
        vertices.Add(tempVertice);
        tempVertice.y = 0;
        tempVertice.x += inset / scaleX;
        tempVertice.z += 1 - cornerRadius / scaleZ * 2;
        vertices.Add(tempVertice);
        tempVertice.x -= inset / scaleX;
        tempVertice.y = roofHeight / scaleY;
        vertices.Add(tempVertice);
        tempVertice.x += inset / scaleX;
        cornerCenter = tempVertice;
        cornerCenter.y = 0;
        cornerCenter.x -= cornerRadius / scaleX;
        //add top right corner
        angle = Mathf.PI / 2;
        for (int i = 0; i < segmentCount - 1; i++)
        {
            angle += step;
            tempDir.x = Mathf.Sin(angle) / scaleX;
            tempDir.z = -Mathf.Cos(angle) / scaleZ;
            tempCornerVertice = cornerCenter + tempDir * cornerRadius;
            vertices.Add(tempCornerVertice);
            tempCornerVertice = cornerCenter + tempDir * (cornerRadius - inset);
            tempCornerVertice.y = roofHeight / scaleY;
            vertices.Add(tempCornerVertice);
        }
        // add two more vertices
        tempVertice = cornerCenter + Vector3.forward * cornerRadius / scaleZ;
        vertices.Add(tempVertice);
        tempVertice.y = roofHeight / scaleY;
        tempVertice.z -= inset / scaleZ;
        vertices.Add(tempVertice);
        tempVertice.y = 0;
        tempVertice.x -= 1 - cornerRadius / scaleX * 2;
        tempVertice.z += inset / scaleZ;
        vertices.Add(tempVertice);
        tempVertice.y = roofHeight / scaleY;
        tempVertice.z -= inset / scaleZ;
        vertices.Add(tempVertice);
        tempVertice.z += inset / scaleZ;
        cornerCenter = tempVertice;
        cornerCenter.y = 0;
        cornerCenter.z -= cornerRadius / scaleZ;
        //add top left corner
        angle = Mathf.PI;
        for (int i = 0; i < segmentCount - 1; i++)
        {
            angle += step;
            tempDir.x = Mathf.Sin(angle) / scaleX;
            tempDir.z = -Mathf.Cos(angle) / scaleZ;
            tempCornerVertice = cornerCenter + tempDir * cornerRadius;
            vertices.Add(tempCornerVertice);
            tempCornerVertice = cornerCenter + tempDir * (cornerRadius - inset);
            tempCornerVertice.y = roofHeight / scaleY;
            vertices.Add(tempCornerVertice);
        }
        // add two more vertices
        tempVertice = cornerCenter + Vector3.left * cornerRadius / scaleX;
        vertices.Add(tempVertice);
        tempVertice.y = roofHeight / scaleY;
        tempVertice.x += inset / scaleX;
        vertices.Add(tempVertice);
        tempVertice.x -= inset / scaleX;
        tempVertice.y = 0;
        tempVertice.z -= 1 - cornerRadius / scaleZ * 2;
        vertices.Add(tempVertice);
        tempVertice.y = roofHeight / scaleY;
        tempVertice.x += inset / scaleX;
        vertices.Add(tempVertice);
        tempVertice.x -= inset / scaleX;
        cornerCenter = tempVertice;
        cornerCenter.y = 0;
        cornerCenter.x += cornerRadius / scaleX;
        //add bottom left corner
        angle = 3 * Mathf.PI / 2;
        for (int i = 0; i < segmentCount - 1; i++)
        {
            angle += step;
            tempDir.x = Mathf.Sin(angle) / scaleX;
            tempDir.z = -Mathf.Cos(angle) / scaleZ;
            tempCornerVertice = cornerCenter + tempDir * cornerRadius;
            vertices.Add(tempCornerVertice);
            tempCornerVertice = cornerCenter + tempDir * (cornerRadius - inset);
            tempCornerVertice.y = roofHeight / scaleY;
            vertices.Add(tempCornerVertice);
        }
        verticeCountRoofBottom = vertices.Count;
        // The cap gets its own copies of the inner vertices, so RecalculateNormals doesn't blend
        // the flat cap's normals with the sloped rim's. With segmentCount 5 the rim uses indices
        // 48..95 and the cap 96..119.
        for (int i = verticeCountBody + 1; i < verticeCountRoofBottom; i += 2)
        {
            vertices.Add(vertices[i]);
        }
    }
    /// <summary>
    /// Joins each pair to the next with two triangles forming a quad, then closes the ring between
    /// the last pair and the first, giving one quad per pair.
    /// </summary>
    void AddBodyTriangles()
    {
        for (int i = 0; i < vertices.Count - 2; i += 2)
        {
            tris.Add(i + 3);
            tris.Add(i + 1);
            tris.Add(i);
            tris.Add(i);
            tris.Add(i + 2);
            tris.Add(i + 3);
        }
        // Closing quad between the last pair (Count - 2, Count - 1) and the first pair (0, 1).
        tris.Add(1);
        tris.Add(vertices.Count - 1);
        tris.Add(vertices.Count - 2);
        tris.Add(vertices.Count - 2);
        tris.Add(0);
        tris.Add(1);
    }
    /// <summary>
    /// Builds rim quads the same way as the body, over the roof ring only. It then closes the rim
    /// ring and fills the cap.
    /// </summary>
    void AddRoofTriangles()
    {
        for (int i = verticeCountBody; i < verticeCountRoofBottom - 2; i += 2)
        {
            tris.Add(i);
            tris.Add(i + 1);
            tris.Add(i + 3);
            tris.Add(i + 3);
            tris.Add(i + 2);
            tris.Add(i);
        }
        tris.Add(verticeCountRoofBottom - 2);
        tris.Add(verticeCountRoofBottom - 1);
        tris.Add(verticeCountBody + 1);
        tris.Add(verticeCountBody + 1);
        tris.Add(verticeCountBody);
        tris.Add(verticeCountRoofBottom - 2);
        // Fans the cap around its first vertex: each triangle takes two neighbouring cap vertices,
        // so 24 cap vertices give 22 triangles. One fan covers the cap because a rounded-rectangle
        // outline is convex.
        for (int i = verticeCountRoofBottom; i < vertices.Count - 2; i++)
        {
            tris.Add(i + 2);
            tris.Add(i + 1);
            tris.Add(verticeCountRoofBottom);
        }
    }
    /// <summary>
    /// Projects each vertex straight down onto x and z. Wall pairs share x and z, so the texture
    /// does not change up the walls. A vertex at x 0.5, z -0.5 with uvScale 2 gets (1, -1).
    /// </summary>
    void AddUV()
    {
        Vector2[] uvList = new Vector2[vertices.Count];
        for (int i = 0; i < vertices.Count; i++)
        {
            uvList[i] = new Vector2(vertices[i].x, vertices[i].z) * uvScale;
        }
        mesh.uv = uvList;
    }
    /// <summary>
    /// Array length matches the vertex count, as Mesh.colors requires. Even body indices are upper
    /// wall vertices and odd ones lower, matching the pair order from AddBody.
    /// </summary>
    void AddColors()
    {
        Color[] colors = new Color[vertices.Count];
        for (int i = 0; i < verticeCountBody; i += 2)
        {
            colors[i] = bottomA;
        }
        for (int i = 1; i < verticeCountBody; i += 2)
        {
            colors[i] = bottomB;
        }
        for (int i = verticeCountBody; i < vertices.Count; i++)
        {
            colors[i] = topColor;
        }
        mesh.colors = colors;
    }
}
