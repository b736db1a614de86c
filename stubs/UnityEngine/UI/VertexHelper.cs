// Stand-in for Unity's UnityEngine.UI.VertexHelper and UIVertex: a list of vertices and triangle indices.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color color;
    }

    public class VertexHelper
    {
        private readonly List<UIVertex> verts = new List<UIVertex>();
        private readonly List<int> indices = new List<int>();

        public int currentVertCount
        {
            get { return verts.Count; }
        }

        public void Clear()
        {
            verts.Clear();
            indices.Clear();
        }

        public void AddVert(UIVertex v)
        {
            verts.Add(v);
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            indices.Add(idx0);
            indices.Add(idx1);
            indices.Add(idx2);
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex = verts[i];
        }

        public void SetUIVertex(UIVertex vertex, int i)
        {
            verts[i] = vertex;
        }

        public void FillMesh(Mesh mesh)
        {
            mesh.vertices = verts.Select(v => v.position).ToArray();
            mesh.colors = verts.Select(v => v.color).ToArray();
            mesh.triangles = indices.ToArray();
        }
    }
}
