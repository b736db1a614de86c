// Stand-in for Unity's UnityEngine.UI.BaseMeshEffect: a component that edits the mesh of the Graphic beside it.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class BaseMeshEffect : UIBehaviour
    {
        protected Graphic graphic
        {
            get { return GetComponent<Graphic>(); }
        }

        public virtual void ModifyMesh(VertexHelper vh) { }
    }
}
