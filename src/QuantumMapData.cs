using System;
using UnityEngine;

/// <summary>
/// Bake flags against the map.
/// </summary>
[Serializable]
[Flags]
public enum QuantumMapDataBakeFlags {
  /// <summary>
  /// Each member is a separate bit, so members combine with |; for example, BakeMapData |
  /// BakeNavMesh is 3. None, which is 0, selects no step.
  /// </summary>
  None = 0,
  BakeMapData = 1 << 0,
  BakeNavMesh = 1 << 1,
  ImportUnityNavMesh = 1 << 2,
  BakeUnityNavMesh = 1 << 3,
  GenerateAssetDB = 1 << 4,
}

/// <summary>
/// Navigation link data
/// </summary>
[Serializable]
public struct MapNavMeshLink {
  public Vector3 Start;
  public Vector3 End;
  public Boolean Bidirectional;
  public Single CostOverride;
  public String RegionId;
}

/// <summary>
/// Navigation triangle data
/// </summary>
[Serializable]
public struct MapNavMeshTriangle {
  public String Id;
  public String[] VertexIds;
  public Int32[] VertexIds2;
  public Int32 Area;
  /// <summary>
  /// Id of the region this triangle is part of
  /// </summary>
  public String RegionId;
}
