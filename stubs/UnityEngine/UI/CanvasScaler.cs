// Stand-in for Unity's UnityEngine.UI.CanvasScaler: holds its width/height match, no scaling.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight;
    }
}
