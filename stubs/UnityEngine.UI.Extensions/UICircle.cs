// Stand-in for UI Extensions' UICircle: a circle graphic that holds the padding it is given, no drawing.
namespace UnityEngine.UI.Extensions
{
    public class UICircle : MaskableGraphic
    {
        public int padding;

        public void SetPadding(int value)
        {
            padding = value;
            SetVerticesDirty();
        }
    }
}
