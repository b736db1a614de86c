// Stand-in for UI Extensions' UIGradient: a mesh effect that holds its two gradient colours, no drawing.
// In namespace UnityEngine.UI because its caller (GUITournamentInfo) imports only that one.
namespace UnityEngine.UI
{
    public class UIGradient : BaseMeshEffect
    {
        public Color m_color1 = Color.white;
        public Color m_color2 = Color.white;
    }
}
