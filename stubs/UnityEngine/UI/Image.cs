// Stand-in for Unity's UnityEngine.UI.Image: holds its sprite and fill amount, no drawing.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;

        public Sprite overrideSprite { get; set; }
    }
}
