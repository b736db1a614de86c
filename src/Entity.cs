using Photon.Deterministic;
using Quantum;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Auto generated.
/// </summary>
[DisallowMultipleComponent]
public sealed class EntityComponentAIBlock : EntityComponentBase<Quantum.Prototypes.AIBlock_Prototype> { }

/// <summary>
/// Auto generated.
/// </summary>
[DisallowMultipleComponent]
public sealed class EntityComponentArrowTrap : EntityComponentBase<Quantum.Prototypes.ArrowTrap_Prototype> { }

/// <summary>
/// Auto generated.
/// </summary>
[DisallowMultipleComponent]
public sealed class EntityComponentBallSpawner : EntityComponentBase<Quantum.Prototypes.BallSpawner_Prototype> { }

/// <summary>
/// Auto generated.
/// </summary>
[DisallowMultipleComponent]
public sealed class EntityComponentBlockPhaseSpawner : EntityComponentBase<Quantum.Prototypes.BlockPhaseSpawner_Prototype> { }

/// <summary>
/// Auto generated.
/// </summary>
[DisallowMultipleComponent]
public sealed class EntityComponentBomb : EntityComponentBase<Quantum.Prototypes.Bomb_Prototype> { }

/// <summary>
/// Auto generated.
/// </summary>
[DisallowMultipleComponent]
public sealed class EntityComponentBotTrigger : EntityComponentBase<Quantum.Prototypes.BotTrigger_Prototype> {
  /// <summary>
  /// Kept on the Unity component alongside the prototype data that is baked into the simulation
  /// entity.
  /// </summary>
  public List<BotSequence> sequenceRefs = new List<BotSequence>();
}

/// <summary>
/// Auto generated.
/// </summary>
[DisallowMultipleComponent]
public sealed class EntityComponentBullet : EntityComponentBase<Quantum.Prototypes.Bullet_Prototype> { }

/// <summary>
/// Auto generated.
/// </summary>
[DisallowMultipleComponent]
public sealed class EntityComponentCannon : EntityComponentBase<Quantum.Prototypes.Cannon_Prototype> { }

/// <summary>
/// Auto generated.
/// </summary>
[DisallowMultipleComponent]
public sealed class EntityComponentCaptureArea : EntityComponentBase<Quantum.Prototypes.CaptureArea_Prototype> { }
