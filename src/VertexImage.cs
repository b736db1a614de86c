/*
 * Draws the graphic's pixel-adjusted rect as one quad of two triangles. Each corner is tinted by
 * the graphic's color multiplied by the color of the matching serialized corner Vertex, so the
 * colors blend across the quad.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class VertexImage : MaskableGraphic
{
    [Serializable]
    public class Vertex
    {
        public Vector2 position;
        public Color color;

        public Vertex (Vector2 position, Color color)
        {
            this.position = position;
            this.color = color;
        }
    }

    public Vertex vertexBottomLeft = new Vertex(new Vector2(-1, -1), Color.white);
    public Vertex vertexBottomRight = new Vertex(new Vector2(1, -1), Color.white);
    public Vertex vertexTopRight = new Vertex(new Vector2(1, 1), Color.white);
    public Vertex vertexTopLeft = new Vertex(new Vector2(-1, 1), Color.white);


    /// <summary>
    /// These are reused on every rebuild. Only position and color are written, so their other
    /// fields keep default values.
    /// </summary>
    private UIVertex m_v0;
    private UIVertex m_v1;
    private UIVertex m_v2;
    private UIVertex m_v3;

    Vector2 BilinearInterpolate (Vector2 pos, Vector2 v1, Vector2 v2, Vector2 v3, Vector2 v4)
    {
        var i1 = Vector2.LerpUnclamped(v1, v2, pos.x);
        var i2 = Vector2.LerpUnclamped(v4, v3, pos.x);
        var lerp = Vector2.LerpUnclamped(i1, i2, pos.y);
        return lerp;
    }

    protected override void OnPopulateMesh (VertexHelper vh)
    {
        // The helper may still hold earlier geometry. Clearing it ensures only these four vertices
        // are drawn.
        vh.Clear();

        var rect = GetPixelAdjustedRect();
        // The vertices are added in order as indices 0 to 3: top-left, top-right, bottom-right,
        // bottom-left. AddTriangle below relies on these indices.
        m_v0.position = new Vector2(rect.x, rect.yMax);
        m_v1.position = new Vector2(rect.xMax, rect.yMax);
        m_v2.position = new Vector2(rect.xMax, rect.y);
        m_v3.position = new Vector2(rect.x, rect.y);

        // Colors multiply per channel. With a graphic color of (1,1,1,0.5) and a white corner,
        // that corner is drawn at half alpha.
        m_v0.color = color * vertexTopLeft.color;
        m_v1.color = color * vertexTopRight.color;
        m_v2.color = color * vertexBottomRight.color;
        m_v3.color = color * vertexBottomLeft.color;

        vh.AddVert(m_v0);
        vh.AddVert(m_v1);
        vh.AddVert(m_v2);
        vh.AddVert(m_v3);
     
        // The triangles (1,3,0) and (2,1,3) split the quad along its top-right to bottom-left
        // diagonal.
        vh.AddTriangle(1 , 3 , 0);
        vh.AddTriangle(2 , 1 , 3);
    }
}
