// Stand-in for Unity's UnityEngine.UI.Text: holds its string, no drawing.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        public string text = "";
    }
}
