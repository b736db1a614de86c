// Stand-in for Quantum's Unity-side SDK helpers: asset wrappers and their database (the assets under Resources/DB), a level's map data, the entity view updater, authoring components, and conversions between Unity and fixed-point values.
using System;
using System.Collections.Generic;
using Photon.Deterministic;
using Quantum;
using UnityEngine;

public abstract class AssetBase : ScriptableObject
{
    public abstract AssetObject AssetObject { get; }

    public virtual void Reset() { }

    public virtual void Loaded() { }
}

// The asset database: the simulation finds assets here by guid (Frame.FindAsset), the view finds an asset's Unity wrapper.
// It holds every asset under Resources/DB, loaded on the first look-up.
public static class UnityDB
{
    public const string DatabasePath = "DB";

    static readonly Dictionary<AssetGuid, AssetObject> assets = new Dictionary<AssetGuid, AssetObject>();
    static readonly Dictionary<AssetObject, AssetBase> wrappers = new Dictionary<AssetObject, AssetBase>();

    static void Load()
    {
        if (assets.Count > 0) return;
        foreach (var wrapper in Resources.LoadAll<AssetBase>(DatabasePath))
        {
            var asset = wrapper.AssetObject;
            if (asset == null) continue;
            assets[asset.Guid] = asset;
            wrappers[asset] = wrapper;
        }
    }

    public static AssetObject FindAssetObject(AssetGuid guid)
    {
        Load();
        return assets.TryGetValue(guid, out var asset) ? asset : null;
    }

    public static T FindAsset<T>(AssetObject asset) where T : AssetBase
    {
        return asset != null && wrappers.TryGetValue(asset, out var wrapper) ? wrapper as T : null;
    }
}

public static class SimulationConfigAssetHelper
{
    public enum PhysicsType
    {
        Physics3D,
    }

    // Layers matter only to the physics engine, which is not here: there is nothing to import.
    public static void ImportLayersFromUnity(AssetBase asset, PhysicsType physicsType)
    {
    }
}

public static class EntityPrototypeUtils
{
    public static Shape2DConfig ColliderToShape2D(Transform transform, Component collider, out bool isTrigger)
    {
        var shape = new Shape2DConfig();
        isTrigger = false;
        var scale = transform.lossyScale;
        if (collider is CircleCollider2D circle)
        {
            isTrigger = circle.isTrigger;
            shape.ShapeType = Shape2DType.Circle;
            shape.PositionOffset = circle.offset.ToFPVector2();
            shape.CircleRadius = FPMathUtils.ToFP(circle.radius * Math.Max(scale.x, scale.y));
        }
        else if (collider is BoxCollider2D box)
        {
            isTrigger = box.isTrigger;
            shape.ShapeType = Shape2DType.Box;
            shape.PositionOffset = box.offset.ToFPVector2();
            shape.BoxExtents = new Vector2(box.size.x * scale.x * 0.5f, box.size.y * scale.y * 0.5f).ToFPVector2();
        }
        else if (collider is SphereCollider sphere)
        {
            isTrigger = sphere.isTrigger;
            shape.ShapeType = Shape2DType.Circle;
            shape.PositionOffset = sphere.center.ToFPVector2();
            shape.CircleRadius = FPMathUtils.ToFP(sphere.radius * Math.Max(scale.x, scale.z));
        }
        else if (collider is BoxCollider box3D)
        {
            isTrigger = box3D.isTrigger;
            shape.ShapeType = Shape2DType.Box;
            shape.PositionOffset = box3D.center.ToFPVector2();
            shape.BoxExtents = new Vector3(box3D.size.x * scale.x * 0.5f, 0f, box3D.size.z * scale.z * 0.5f).ToFPVector2();
        }
        return shape;
    }

    public static Shape3DConfig ColliderToShape3D(Transform transform, Collider collider, out bool isTrigger)
    {
        var shape = new Shape3DConfig();
        isTrigger = collider.isTrigger;
        var scale = transform.lossyScale;
        if (collider is SphereCollider sphere)
        {
            shape.ShapeType = Shape3DType.Sphere;
            shape.PositionOffset = sphere.center.ToFPVector3();
            shape.SphereRadius = FPMathUtils.ToFP(sphere.radius * Math.Max(scale.x, Math.Max(scale.y, scale.z)));
        }
        else if (collider is BoxCollider box)
        {
            shape.ShapeType = Shape3DType.Box;
            shape.PositionOffset = box.center.ToFPVector3();
            shape.BoxExtents = Vector3.Scale(box.size, scale).ToFPVector3() * FP.FromFloat_UNSAFE(0.5f);
        }
        return shape;
    }
}

public class MapNavMeshDefinition : MonoBehaviour
{
}

public abstract class EntityComponentBase : MonoBehaviour
{
    public abstract Type PrototypeType { get; }

    public abstract ComponentPrototype CreatePrototype(EntityPrototypeConverter converter);

    public virtual void Refresh() { }
}

// The 2D plane of the simulation is Unity's XZ plane.
public static class FPMathUtils
{
    public static FP ToFP(this float value) => FP.FromFloat_UNSAFE(value);

    public static FPVector2 ToFPVector2(this Vector2 v) => new FPVector2(ToFP(v.x), ToFP(v.y));

    public static FPVector2 ToFPVector2(this Vector3 v) => new FPVector2(ToFP(v.x), ToFP(v.z));

    public static FPVector3 ToFPVector3(this Vector3 v) => new FPVector3(ToFP(v.x), ToFP(v.y), ToFP(v.z));

    // Unity turns clockwise about Y seen from above; the 2D rotation turns counter-clockwise.
    public static FP ToFPRotation2DDegrees(this Quaternion rotation) => ToFP(-rotation.eulerAngles.y);

    public static Vector3 ToUnityVector3(this FPVector3 v) => new Vector3(v.X.AsFloat, v.Y.AsFloat, v.Z.AsFloat);
}

// A level's map: the scene holds its MapData, whose asset names the map that RuntimeConfig.Map points at.
public class MapAsset : AssetBase
{
    public Map Settings;

    public override AssetObject AssetObject => Settings;
}

public class MapData : MonoBehaviour
{
    public MapAsset Asset;
}

// The view prefab that an entity's View component names.
public class EntityViewAsset : AssetBase
{
    public EntityViewSettings Settings;
    public EntityView View;

    public override AssetObject AssetObject => Settings;
}

// Keeps one view per entity that has a View component in the running game's predicted frame: instantiates the
// named prefab with its EntityRef set, and destroys the view when the entity is gone. Views are made after the
// frame's updates, so they start before anything finds them.
public class EntityViewUpdater : MonoBehaviour
{
    readonly Dictionary<EntityRef, EntityView> views = new Dictionary<EntityRef, EntityView>();

    void LateUpdate()
    {
        var frame = QuantumRunner.Default?.Game?.Frames.Predicted;
        if (frame == null) return;
        foreach (var pair in frame.GetComponentIterator<View>())
        {
            if (views.ContainsKey(pair.Entity)) continue;
            var asset = UnityDB.FindAsset<EntityViewAsset>(frame.FindAsset<EntityViewSettings>(pair.Component.Current.Id));
            if (asset == null || asset.View == null) continue;
            var view = Instantiate(asset.View);
            view.EntityRef = pair.Entity;
            views[pair.Entity] = view;
        }
        foreach (var pair in new List<KeyValuePair<EntityRef, EntityView>>(views))
        {
            if (frame.Exists(pair.Key)) continue;
            if (pair.Value != null) Destroy(pair.Value.gameObject);
            views.Remove(pair.Key);
        }
    }
}
