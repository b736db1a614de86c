// Stands in for the Unity-side prototype adapters that Quantum's prototype generator writes from the game's simulation code.
namespace Quantum.Prototypes.Unity
{
  [System.Serializable]
  public class FallGirl_Prototype : IPrototypeAdapter<Quantum.Prototypes.FallGirl_Prototype> {
    public Quantum.Prototypes.FallGirl_Prototype Convert(EntityPrototypeConverter converter) {
      return new Quantum.Prototypes.FallGirl_Prototype();
    }
  }
}
