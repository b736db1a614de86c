// Stand-in for Unity's Animator and its controllers: keeps the state each layer was told to play and the parameters set; no pose is computed.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public class AnimatorOverrideController : RuntimeAnimatorController { }

    public struct AnimatorStateInfo
    {
        public int shortNameHash;
    }

    public class Animator : Behaviour
    {
        // Created on first use, so a clone of an untouched prefab gets its own.
        Dictionary<int, int> layerStates;
        Dictionary<int, bool> bools;
        Dictionary<int, float> floats;

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        // FNV-1a over the UTF-16 code units; any stable hash will do, as only hashes from here are compared.
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name ?? "") h = (h ^ c) * 16777619;
                return (int)h;
            }
        }

        public void Play(string stateName) => Play(StringToHash(stateName), 0);
        public void Play(string stateName, int layer) => Play(StringToHash(stateName), layer);
        public void Play(int stateNameHash) => Play(stateNameHash, 0);
        public void Play(int stateNameHash, int layer)
        {
            if (layerStates == null) layerStates = new Dictionary<int, int>();
            layerStates[layer < 0 ? 0 : layer] = stateNameHash;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            int hash = 0;
            layerStates?.TryGetValue(layerIndex, out hash);
            return new AnimatorStateInfo { shortNameHash = hash };
        }

        public void SetBool(int id, bool value) => (bools ?? (bools = new Dictionary<int, bool>()))[id] = value;

        public void SetFloat(int id, float value) => (floats ?? (floats = new Dictionary<int, float>()))[id] = value;
    }
}
