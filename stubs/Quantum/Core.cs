// Stand-in for Quantum's engine value types, assets, configs and prototype plumbing, as plain data.
using System;
using Photon.Deterministic;

namespace Quantum
{
    [Serializable]
    public struct PlayerRef : IEquatable<PlayerRef>
    {
        public int Index;

        public static implicit operator PlayerRef(int index) => new PlayerRef { Index = index };
        public static implicit operator int(PlayerRef player) => player.Index;

        public static bool operator ==(PlayerRef a, PlayerRef b) => a.Index == b.Index;
        public static bool operator !=(PlayerRef a, PlayerRef b) => a.Index != b.Index;
        public static bool operator ==(PlayerRef a, int b) => a.Index == b;
        public static bool operator !=(PlayerRef a, int b) => a.Index != b;
        public static bool operator ==(int a, PlayerRef b) => a == b.Index;
        public static bool operator !=(int a, PlayerRef b) => a != b.Index;

        public bool Equals(PlayerRef other) => Index == other.Index;
        public override bool Equals(object obj) => obj is PlayerRef p && p.Index == Index;
        public override int GetHashCode() => Index;
        public override string ToString() => "[Player " + Index + "]";
    }

    [Serializable]
    public struct EntityRef : IEquatable<EntityRef>
    {
        public int Index;
        public int Version;

        public static bool operator ==(EntityRef a, EntityRef b) => a.Index == b.Index && a.Version == b.Version;
        public static bool operator !=(EntityRef a, EntityRef b) => !(a == b);

        public bool Equals(EntityRef other) => this == other;
        public override bool Equals(object obj) => obj is EntityRef e && this == e;
        public override int GetHashCode() => HashCode.Combine(Index, Version);
        public override string ToString() => "[Entity " + Index + ":" + Version + "]";
    }

    [Serializable]
    public struct QBoolean
    {
        public int Value;

        public static implicit operator bool(QBoolean b) => b.Value != 0;
    }

    [Serializable]
    public struct AssetGuid : IEquatable<AssetGuid>
    {
        public long Value;

        public AssetGuid(long value) { Value = value; }

        public static explicit operator AssetGuid(long value) => new AssetGuid(value);

        public bool Equals(AssetGuid other) => Value == other.Value;
        public override bool Equals(object obj) => obj is AssetGuid g && g.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
    }

    [Serializable]
    public struct AssetRef
    {
        public AssetGuid Id;
    }

    [Serializable]
    public struct AssetRefPhysicsMaterial
    {
        public AssetGuid Id;
    }

    [Serializable]
    public struct AssetRefNavMesh
    {
        public AssetGuid Id;
    }

    [Serializable]
    public abstract class AssetObject
    {
        public AssetGuid Guid;
    }

    // The map of a level; UserAsset names the game's own map settings (MapConfig).
    [Serializable]
    public class Map : AssetObject
    {
        public AssetRef UserAsset;
    }

    // An entity view's settings; EntityViewAsset holds the prefab.
    [Serializable]
    public class EntityViewSettings : AssetObject
    {
    }

    // The component that gives an entity a view: the EntityViewSettings asset of its prefab.
    public struct View
    {
        public AssetRef Current;
    }

    // What a game starts with: the map to play (Map asset) and the game's own start values.
    [Serializable]
    public partial class RuntimeConfig
    {
        public AssetRef Map;
    }

    [Serializable]
    public class SimulationConfig : AssetObject
    {
        public PhysicsCommon.Config Physics;
        public Navigation.Config Navigation;
    }

    public static class PhysicsCommon
    {
        [Serializable]
        public class Config
        {
            public FP PenetrationCorrection;
            public AssetRefPhysicsMaterial DefaultPhysicsMaterial;
            public AssetRef DefaultCharacterController2D;
            public AssetRef DefaultCharacterController3D;
        }
    }

    public static class Navigation
    {
        [Serializable]
        public class Config
        {
            public AssetRef DefaultNavMeshAgent;
        }
    }

    [Serializable]
    public class CharacterController2DConfig : AssetObject
    {
        public FP PenetrationCorrection;
    }

    [Serializable]
    public class CharacterController3DConfig : AssetObject
    {
        public FP PenetrationCorrection;
    }

    public enum Shape2DType
    {
        None,
        Circle,
        Box,
    }

    public enum Shape3DType
    {
        None,
        Sphere,
        Box,
    }

    [Serializable]
    public class Shape2DConfig
    {
        public Shape2DType ShapeType;
        public FPVector2 PositionOffset;
        public FP CircleRadius;
        public FPVector2 BoxExtents;
    }

    [Serializable]
    public class Shape3DConfig
    {
        public Shape3DType ShapeType;
        public FPVector3 PositionOffset;
        public FP SphereRadius;
        public FPVector3 BoxExtents;
    }

    [Serializable]
    public struct MapStaticCollider2D
    {
    }

    [Serializable]
    public struct MapStaticCollider3D
    {
    }

    // Reflection targets kept from code stripping; nothing is stripped here.
    public static class FramePrinter
    {
        public static void EnsureNotStripped() { }
    }

    public static class FramePrinterGen
    {
        public static void EnsureNotStripped() { }
    }

    public interface IPrototype
    {
    }

    [Serializable]
    public abstract class ComponentPrototype : IPrototype
    {
    }

    public class EntityPrototypeConverter
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class LocalReferenceAttribute : Attribute
    {
    }
}

namespace Quantum.Core
{
    public abstract class FrameBase
    {
        public class EntitiesConfig
        {
            [Serializable]
            public struct ComponentBufferConfig
            {
            }
        }
    }
}

namespace Quantum.Inspector
{
    public enum DrawIfCompareOperator
    {
        Equal,
    }

    public enum DrawIfHideType
    {
        Hide,
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class DrawIfAttribute : Attribute
    {
        public DrawIfAttribute(string fieldName, long value, DrawIfCompareOperator compare, DrawIfHideType hide)
        {
            FieldName = fieldName;
            Value = value;
            Compare = compare;
            Hide = hide;
        }

        public string FieldName { get; }
        public long Value { get; }
        public DrawIfCompareOperator Compare { get; }
        public DrawIfHideType Hide { get; }
    }
}
