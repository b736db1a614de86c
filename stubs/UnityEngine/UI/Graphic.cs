// Stand-in for Unity's UnityEngine.UI.Graphic and MaskableGraphic: holders of colour and material, no drawing; the mesh is built in GraphicRebuild.cs.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class Graphic : UIBehaviour
    {
        public Material material;
        public bool raycastTarget = true;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public virtual Texture mainTexture
        {
            get { return null; }
        }

        public virtual void SetMaterialDirty() { }

        public Rect GetPixelAdjustedRect()
        {
            RectTransform rt = rectTransform;
            return rt != null ? rt.rect : Rect.zero;
        }
    }

    public class MaskableGraphic : Graphic { }
}
