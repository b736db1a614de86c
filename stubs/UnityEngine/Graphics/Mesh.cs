// Stand-in for Unity's Mesh and MeshFilter: hold the geometry the code builds; nothing is drawn.
namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0 }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];

        public void MarkDynamic() { }
        public void SetVertices(Vector3[] inVertices) => vertices = (Vector3[])inVertices.Clone();
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) => triangles = (int[])indices.Clone();
        public void SetUVs(int channel, Vector2[] uvs) { if (channel == 0) uv = (Vector2[])uvs.Clone(); }
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
        public void RecalculateTangents() { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }
}
