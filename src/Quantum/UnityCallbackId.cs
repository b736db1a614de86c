/*
 * Numbers the Unity scene load and unload callbacks from 12 through 15.
 */
namespace Quantum
{
  using Photon.Deterministic;
  using UnityEngine;

  public enum UnityCallbackId
  {
    UnitySceneLoadBegin = 12,
    UnitySceneLoadDone = 13,
    UnitySceneUnloadBegin = 14,
    UnitySceneUnloadDone = 15,
  }
}
