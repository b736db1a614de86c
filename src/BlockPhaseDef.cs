using Photon.Deterministic;
using UnityEngine;

#if !QUANTUM_DEV
#pragma warning disable 1591
#endif

[CreateAssetMenu(menuName = "Quantum/BlockPhaseDef", order = -874)]
public class BlockPhaseDefAsset : AssetBase {
  public Quantum.BlockPhaseDef Settings;
  public override Quantum.AssetObject AssetObject { get { return Settings; } }

  public override void Reset() {
    if (Settings == null) {
      Settings = new Quantum.BlockPhaseDef();
    }
    base.Reset();
  }
}

public static class BlockPhaseDefAssetExts {
  public static BlockPhaseDefAsset GetUnityAsset(this Quantum.BlockPhaseDef data) {
    if (data != null) {
      return UnityDB.FindAsset<BlockPhaseDefAsset>(data);
    }
    return null;
  }
}
