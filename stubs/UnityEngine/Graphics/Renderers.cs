// Stand-in for Unity's Renderer, MeshRenderer, SkinnedMeshRenderer and ParticleSystemRenderer: holders of their materials and settings; nothing is drawn.
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum SkinQuality { Bone1 = 1, Bone2 = 2 }

    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        bool[] owned = new bool[0];

        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public Material sharedMaterial
        {
            get => shared.Length > 0 ? shared[0] : null;
            set => sharedMaterials = new[] { value };
        }

        public Material[] sharedMaterials
        {
            get => (Material[])shared.Clone();
            set { shared = (Material[])value.Clone(); owned = new bool[shared.Length]; }
        }

        // Like Unity, reading material gives this renderer its own copy of the shared one; a missing one is a blank material.
        public Material material
        {
            get
            {
                if (shared.Length == 0) sharedMaterials = new[] { new Material() };
                return Own(0);
            }
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get => Enumerable.Range(0, shared.Length).Select(Own).ToArray();
            set => sharedMaterials = value;
        }

        Material Own(int i)
        {
            if (!owned[i] && shared[i] != null) shared[i] = new Material(shared[i]);
            owned[i] = true;
            return shared[i];
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public SkinQuality quality { get; set; }
    }

    public class ParticleSystemRenderer : Renderer { }
}
