// Stand-in for Unity's Material (continued): gives back the colours set on it.
namespace UnityEngine
{
    public partial class Material
    {
        public Color GetColor(string name) => colors.TryGetValue(name, out Color value) ? value : default;
    }
}
