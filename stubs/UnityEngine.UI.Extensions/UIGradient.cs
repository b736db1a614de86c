// Stand-in for UI Extensions' UIGradient: a mesh effect that colours the vertices of the graphic beside it from m_color2
// to m_color1 across its rect, along m_angle (0: bottom to top).
// In namespace UnityEngine.UI because its caller (GUITournamentInfo) imports only that one.
namespace UnityEngine.UI
{
    public class UIGradient : BaseMeshEffect
    {
        public Color m_color1 = Color.white;
        public Color m_color2 = Color.white;
        public float m_angle;

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            var toGradient = UIGradientUtils.LocalPositionMatrix(graphic.rectTransform.rect, UIGradientUtils.RotationDir(m_angle));
            UIVertex vertex = new UIVertex();
            for (int i = 0; i < vh.currentVertCount; i++)
            {
                vh.PopulateUIVertex(ref vertex, i);
                Vector2 local = toGradient * (Vector2)vertex.position;
                vertex.color *= Color.Lerp(m_color2, m_color1, local.y);
                vh.SetUIVertex(vertex, i);
            }
        }
    }
}
