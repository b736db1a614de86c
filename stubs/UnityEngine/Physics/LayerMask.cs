// Stand-in for Unity's LayerMask: Unity's built-in layers plus the project layer the code names (its settings file is not here).
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "UI_3D" };

        public static int NameToLayer(string layerName) => Array.IndexOf(names, string.IsNullOrEmpty(layerName) ? null : layerName);
    }
}
