// Stand-in for Unity's UnityEngine.UI.Text: holds its string; its mesh is a quad a visible character, side by side across the rect, no drawing.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == value) return;
                m_Text = value ?? "";
                SetVerticesDirty();
            }
        }

        // Each quad's corners go top-left, top-right, bottom-right, bottom-left.
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Rect r = GetPixelAdjustedRect();
            float width = m_Text.Length > 0 ? r.width / m_Text.Length : 0;
            for (int i = 0; i < m_Text.Length; i++)
            {
                if (char.IsWhiteSpace(m_Text[i])) continue;
                float x0 = r.xMin + i * width, x1 = x0 + width;
                AddQuad(vh, new Vector3(x0, r.yMax), new Vector3(x1, r.yMax), new Vector3(x1, r.yMin), new Vector3(x0, r.yMin));
            }
        }
    }
}
