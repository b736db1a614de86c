// Stand-in for Unity's Light: holds its shadow setting; nothing is lit.
namespace UnityEngine
{
    public enum LightShadows { None, Soft }

    public class Light : Behaviour
    {
        public LightShadows shadows { get; set; } = LightShadows.Soft;
    }
}
