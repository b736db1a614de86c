/*
 * Plain serializable data holder grouping a physics material reference, a generic asset reference
 * and a trigger flag, with no behavior of its own.
 */
using Quantum;

[System.Serializable]
public class QuantumStaticColliderSettings
{
	public AssetRefPhysicsMaterial PhysicsMaterial;
	public AssetRef Asset;
	public bool Trigger;
}
