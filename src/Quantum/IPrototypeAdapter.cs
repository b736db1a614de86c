/*
 * An implementing type builds a PrototypeType prototype through the supplied converter.
 */
namespace Quantum {
  public interface IPrototypeAdapter<PrototypeType> where PrototypeType : IPrototype {
    PrototypeType Convert(EntityPrototypeConverter converter);
  }
}
