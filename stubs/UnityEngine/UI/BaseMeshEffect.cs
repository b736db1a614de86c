// Stand-in for Unity's UnityEngine.UI.BaseMeshEffect: a component that edits the mesh of the Graphic beside it, which rebuilds when the effect is turned on or off.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class BaseMeshEffect : UIBehaviour
    {
        protected Graphic graphic
        {
            get { return GetComponent<Graphic>(); }
        }

        protected override void OnEnable()
        {
            if (graphic != null) graphic.SetVerticesDirty();
        }

        protected override void OnDisable()
        {
            if (graphic != null) graphic.SetVerticesDirty();
        }

        public virtual void ModifyMesh(VertexHelper vh) { }
    }
}
