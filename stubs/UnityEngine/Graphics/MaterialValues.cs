// Stand-in for Unity's Material getters: read back the vectors and colours set on it (zero when unset).
namespace UnityEngine
{
    public partial class Material
    {
        public Vector4 GetVector(string name) => vectors.TryGetValue(name, out Vector4 value) ? value : default;
        public Color GetColor(string name) => colors.TryGetValue(name, out Color value) ? value : default;
    }
}
