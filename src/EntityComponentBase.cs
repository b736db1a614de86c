/*
 * Two generic bases let a component declare its prototype type, and each reports that type as
 * PrototypeType. One holds the prototype directly, while the other holds an adapter that builds
 * the prototype when CreatePrototype is called.
 */
using System;
using Quantum;
using Quantum.Core;
using UnityEngine;
using UnityEngine.Serialization;

public abstract class EntityComponentBase<TPrototype> : EntityComponentBase where TPrototype : ComponentPrototype, new()
{
  public override Type PrototypeType => typeof(TPrototype);
  /// <summary>
  /// FormerlySerializedAs makes Unity load data saved under the old field name "prototype" into
  /// this field.
  /// </summary>
  [FormerlySerializedAs("prototype")] public TPrototype Prototype = new TPrototype();
  
  [Obsolete("Use Prototype field")]
  public TPrototype prototype => Prototype;

  public override ComponentPrototype CreatePrototype(EntityPrototypeConverter converter)
  {
    // Returns the stored instance itself and ignores the converter, so changes to the result also
    // change this component's data.
    return Prototype;
  }
}

public abstract class EntityComponentBase<TPrototype, TAdapter> : EntityComponentBase where TPrototype : ComponentPrototype, new()
                                                                                       where TAdapter : class, IPrototypeAdapter<TPrototype>, new()
{
  public override Type PrototypeType => typeof(TPrototype);
  
  [FormerlySerializedAs("prototype")] public TAdapter Prototype = new TAdapter();

  [Obsolete("Use Prototype field")]
  public TAdapter prototype => Prototype;

  public override ComponentPrototype CreatePrototype(EntityPrototypeConverter converter)
  {
    // The adapter receives the converter and produces the prototype.
    return Prototype.Convert(converter);
  }
}
