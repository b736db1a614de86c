// Stand-in for Unity's UnityEngine.Rendering.ShadowCastingMode: how a renderer casts shadows (held, not drawn).
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}
