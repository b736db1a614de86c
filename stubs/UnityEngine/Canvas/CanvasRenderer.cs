// Stand-in for Unity's CanvasRenderer: keeps the mesh that its Graphic last built; nothing is drawn.
namespace UnityEngine
{
    public class CanvasRenderer : Component
    {
        Mesh mesh;

        public void SetMesh(Mesh mesh)
        {
            this.mesh = mesh;
        }

        public Mesh GetMesh()
        {
            return mesh;
        }
    }
}
