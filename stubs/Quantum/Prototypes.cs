// Stand-in for Quantum's component prototypes (built-in and generated from the game's simulation): the values the authoring components fill in.
using System;
using Photon.Deterministic;

namespace Quantum.Prototypes
{
    [Serializable] public class AIBlock_Prototype : ComponentPrototype { }
    [Serializable] public class ArrowTrap_Prototype : ComponentPrototype { }
    [Serializable] public class BallSpawner_Prototype : ComponentPrototype { }
    [Serializable] public class BlockPhaseSpawner_Prototype : ComponentPrototype { }
    [Serializable] public class Bomb_Prototype : ComponentPrototype { }
    [Serializable] public class BotTrigger_Prototype : ComponentPrototype { }
    [Serializable] public class Bullet_Prototype : ComponentPrototype { }
    [Serializable] public class Cannon_Prototype : ComponentPrototype { }
    [Serializable] public class CaptureArea_Prototype : ComponentPrototype { }
    [Serializable] public class CharacterController2D_Prototype : ComponentPrototype { }
    [Serializable] public class CharacterController3D_Prototype : ComponentPrototype { }
    [Serializable] public class DoorObstacle_Prototype : ComponentPrototype { }
    [Serializable] public class FallGirl_Prototype : ComponentPrototype { }
    [Serializable] public class FallingPlatform_Prototype : ComponentPrototype { }
    [Serializable] public class FlippingObstacle_Prototype : ComponentPrototype { }
    [Serializable] public class Football_Prototype : ComponentPrototype { }
    [Serializable] public class FootballGoal_Prototype : ComponentPrototype { }
    [Serializable] public class ForceField_Prototype : ComponentPrototype { }
    [Serializable] public class HingeObstacle_Prototype : ComponentPrototype { }
    [Serializable] public class LaserSpawner_Prototype : ComponentPrototype { }
    [Serializable] public class MovingBlock_Prototype : ComponentPrototype { }
    [Serializable] public class NavMeshAvoidanceAgent_Prototype : ComponentPrototype { }
    [Serializable] public class NavMeshAvoidanceObstacle_Prototype : ComponentPrototype { }
    [Serializable] public class NavMeshSteeringAgent_Prototype : ComponentPrototype { }
    [Serializable] public class PathMovingObstacle_Prototype : ComponentPrototype { }
    [Serializable] public class PhysicsBody2D_Prototype : ComponentPrototype { }
    [Serializable] public class PhysicsBody3D_Prototype : ComponentPrototype { }
    [Serializable] public class PhysicsCallbacks2D_Prototype : ComponentPrototype { }
    [Serializable] public class PhysicsCallbacks3D_Prototype : ComponentPrototype { }
    [Serializable] public class PhysicsObstacle_Prototype : ComponentPrototype { }
    [Serializable] public class Powerup_Prototype : ComponentPrototype { }
    [Serializable] public class Pushable_Prototype : ComponentPrototype { }
    [Serializable] public class RocketTarget_Prototype : ComponentPrototype { }
    [Serializable] public class RotatingObstacle_Prototype : ComponentPrototype { }
    [Serializable] public class Ship_Prototype : ComponentPrototype { }
    [Serializable] public class SinkingPlatform_Prototype : ComponentPrototype { }
    [Serializable] public class SteppingObstacle_Prototype : ComponentPrototype { }
    [Serializable] public class SwingingObstacle_Prototype : ComponentPrototype { }
    [Serializable] public class View_Prototype : ComponentPrototype { }

    [Serializable]
    public class DynamicSurface_Prototype : ComponentPrototype
    {
        public AssetGuid Surface;
    }

    [Serializable]
    public class FollowObstacle_Prototype : ComponentPrototype
    {
        public int MapEntityIndex;
    }

    [Serializable]
    public class MapEntityIndex_Prototype : ComponentPrototype
    {
        public int Index;
    }

    [Serializable]
    public class MovingObstacle_Prototype : ComponentPrototype
    {
        public FPVector3 PointA;
        public FPVector3 PointB;
    }

    [Serializable]
    public class NavMeshPathfinder_Prototype : ComponentPrototype
    {
        public string InitialTargetNavMeshName;
        public AssetRefNavMesh InitialTargetNavMesh;
    }

    [Serializable]
    public class PhysicsCollider2D_Prototype : ComponentPrototype
    {
        public Shape2DConfig ShapeConfig;
        public bool IsTrigger;
        public int Layer;
    }

    [Serializable]
    public class PhysicsCollider3D_Prototype : ComponentPrototype
    {
        public Shape3DConfig ShapeConfig;
        public bool IsTrigger;
        public int Layer;
    }

    [Serializable]
    public class Transform2D_Prototype : ComponentPrototype
    {
        public FPVector2 Position;
        public FP Rotation;
    }

    [Serializable]
    public class Transform2DVertical_Prototype : ComponentPrototype
    {
        public FP Position;
        public FP Height;
    }

    [Serializable]
    public class Transform3D_Prototype : ComponentPrototype
    {
        public FPVector3 Position;
        public FPVector3 Rotation;
    }
}
