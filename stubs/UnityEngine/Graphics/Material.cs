// Stand-in for Unity's Material: a holder of the colours, vectors and texture set on it; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
            colors = new Dictionary<string, Color>(source.colors);
            vectors = new Dictionary<string, Vector4>(source.vectors);
        }

        public void SetColor(string name, Color value) => colors[name] = value;
        public void SetVector(string name, Vector4 value) => vectors[name] = value;
    }
}
