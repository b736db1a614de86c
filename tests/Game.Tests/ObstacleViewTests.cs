using BrivoBex;
using Photon.Deterministic;
using Quantum;
using UnityEngine;
using Xunit;

public class ObstacleViewTests
{
    // A map obstacle's view: its controller beside an EntityView on a new entity of the running frame.
    static T Obstacle<T>(Frame frame, Vector3 position) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.transform.position = position;
        go.AddComponent<EntityView>().EntityRef = frame.Create();
        return go.AddComponent<T>();
    }

    static EntityRef EntityOf(Component obstacle)
    {
        return obstacle.GetComponent<EntityView>().EntityRef;
    }

    static Transform Child(Component parent, string name)
    {
        var child = new GameObject(name).transform;
        child.SetParent(parent.transform, false);
        return child;
    }

    // From the next frame, steps until the value, once moved off its rest, stays back at rest; gives its lowest and the time taken.
    static float Lowest(System.Func<float> value, float rest, out float took)
    {
        float start = Time.time, lowest = float.MaxValue, last = float.NaN;
        bool moved = false;
        PlayerLoop.Step();
        TestWorld.RunUntil(() =>
        {
            float v = value(), previous = last;
            last = v;
            lowest = Mathf.Min(lowest, v);
            moved |= Mathf.Abs(v - rest) > 1e-3f;
            return moved && v == previous && Mathf.Abs(v - rest) < 1e-4f;
        });
        took = Time.time - start;
        return lowest;
    }

    [Fact]
    public void ObstacleEventsFireTheirOwnCannonsShowTheTilesTruthAndSquashOrDipOnlyTheirOwnObstacle()
    {
        TestWorld.BeginOnPlay();
        var game = RoundTests.PlayRound();
        var frame = game.Frames.Verified;

        var ship = Obstacle<ShipVisualController>(frame, Vector3.zero);
        ship.cannonSmokeA = Child(ship, "SmokeA").gameObject.AddComponent<ParticleSystem>();
        ship.cannonSmokeB = Child(ship, "SmokeB").gameObject.AddComponent<ParticleSystem>();
        ship.cannonSmokeB.transform.localPosition = new Vector3(0, 2, -3);
        var cannon = Obstacle<CannonVisualController>(frame, new Vector3(10, 0, 0));
        cannon.cannonSmoke = Child(cannon, "Smoke").gameObject.AddComponent<ParticleSystem>();

        var tile = Obstacle<FallingPlatformVisualController>(frame, Vector3.zero);
        frame.Set(EntityOf(tile), new FallingPlatform { IsFake = true });
        tile.highlightMaterial = new Material();
        tile.fakeMaterial = new Material();
        var tileMesh = Child(tile, "Mesh").gameObject.AddComponent<MeshRenderer>();

        var bumper = Obstacle<BumberVisualController>(frame, Vector3.zero);
        bumper.gameObject.AddComponent<ActionHandler>();
        bumper.colliderIndex = 4;
        var trampoline = Obstacle<TrampolineVisualController>(frame, Vector3.zero);
        trampoline.gameObject.AddComponent<ActionHandler>();
        trampoline.colliderIndex = 7;
        trampoline.transform.localScale = new Vector3(2, 1, 2);

        var flipper = Obstacle<FlippingObstacleVisualController>(frame, new Vector3(4, 2, 0));
        flipper.gameObject.AddComponent<ActionHandler>();
        flipper.visualRoot = Child(flipper, "Visual");
        PlayerLoop.Step();

        // Each fires for its own entity only; the ship's cannon 1 is emitter B.
        var sound = SoundManager.Instance.sound3D;
        game.RaiseEvent(new EventShipFired { Ship = EntityOf(cannon), CannonID = 1 });
        game.RaiseEvent(new EventShipFired { Ship = EntityOf(ship), CannonID = 1 });
        PlayerLoop.Step();
        Assert.Equal(0, ship.cannonSmokeA.particleCount);
        Assert.Equal(20, ship.cannonSmokeB.particleCount);
        Assert.Equal("CANNON", sound.oneShot.name);
        WorldEffectTests.Near(new Vector3(0, 2, -3), sound.transform.position);
        game.RaiseEvent(new EventCannonFired { Cannon = EntityOf(cannon), Position = new FPVector3(10, 1, 0) });
        PlayerLoop.Step();
        Assert.Equal(20, cannon.cannonSmoke.particleCount);
        WorldEffectTests.Near(new Vector3(10, 1, 0), sound.transform.position);

        // The frame's IsFake decides, whatever the event says.
        game.RaiseEvent(new EventTileOpened { Tile = EntityOf(tile), IsFake = false });
        PlayerLoop.Step();
        Assert.Same(tile.fakeMaterial, tileMesh.sharedMaterial);

        // Only the bumper and trampoline of the event's collider squash, and spring back in a second.
        float took;
        game.RaiseEvent(new EventStaticSurfaceHit { ColliderIndex = 7 });
        game.RaiseEvent(new EventStaticSurfaceAutoJump { ColliderIndex = 7 });
        Assert.Equal(0.6f, Lowest(() => trampoline.transform.localScale.y, 1, out took), 2);
        Assert.True(took >= 1.07f);
        WorldEffectTests.Near(new Vector3(2, 1, 2), trampoline.transform.localScale);
        Assert.Equal(Vector3.one, bumper.transform.localScale);
        game.RaiseEvent(new EventStaticSurfaceHit { ColliderIndex = 4 });
        Assert.Equal(1.4f, Lowest(() => bumper.transform.localScale.y, 1.8f, out took), 2);
        Assert.True(took >= 1.07f);

        // 2.4 s after its flip, the visual dips 0.1 and comes back.
        game.RaiseEvent(new EventObstacleFlip { Obstacle = EntityOf(flipper) });
        Assert.Equal(1.9f, Lowest(() => flipper.visualRoot.position.y, 2, out took), 3);
        Assert.True(took >= 3f);
        WorldEffectTests.Near(new Vector3(4, 2, 0), flipper.visualRoot.position);
    }

    [Fact]
    public unsafe void ObstacleViewsFollowTheirFrameStateFanCaptureAreaRocketTargetAndRandomGoal()
    {
        TestWorld.BeginOnPlay();
        var game = RoundTests.PlayRound();
        var frame = game.Frames.Verified;

        var fan = Obstacle<FanVisualController>(frame, Vector3.zero);
        fan.fanVisual = Child(fan, "Blades");
        fan.fanParticles = Child(fan, "Wind").gameObject.AddComponent<ParticleSystem>();
        frame.Set(EntityOf(fan), new ForceField { ForceTarget = 10, CurrentForce = 2 });

        var area = Obstacle<CaptureAreaVisualController>(frame, Vector3.zero);
        area.meshes.Add(Child(area, "Ring").gameObject.AddComponent<MeshRenderer>());
        area.teamAMaterial = new Material();
        area.teamBMaterial = new Material();
        area.flag = Child(area, "Flag").gameObject.AddComponent<MeshRenderer>();
        area.blueFlag = new Material();
        area.orangeFlag = new Material();
        area.flagRoot = Child(area, "FlagRoot");
        area.flagRoot.localPosition = new Vector3(0.5f, 0, 0);
        area.captureEffectA = Child(area, "EffectA").gameObject;
        area.captureEffectB = Child(area, "EffectB").gameObject;
        frame.Set(EntityOf(area), new CaptureArea { CurrentTeamID = 0, ProgressTeamID = 1, Progress = FP.FromFloat_UNSAFE(0.5f) });

        var target = Obstacle<RocketTargetVisualController>(frame, Vector3.zero);
        target.visualRoot = Child(target, "Visual").gameObject;
        frame.Set(EntityOf(target), new RocketTarget { State = 1 });

        var goals = new RandomGoalVisualController[2];
        for (int i = 0; i < 2; i++)
        {
            goals[i] = new GameObject("Goal" + i).AddComponent<RandomGoalVisualController>();
            goals[i].goalIndex = 3 + 2 * i;
            goals[i].visualRoot = Child(goals[i], "Visual").gameObject;
            goals[i].disableRoot = Child(goals[i], "Closed").gameObject;
            goals[i].disableRoot.SetActive(false);
        }
        var config = frame.FindAsset<MapConfig>(frame.Map.UserAsset.Id);
        var levelGoals = config.Goals;
        config.UseRandomGoal = true;
        config.Goals = new[] { 5, 3 };
        try
        {
            PlayerLoop.Step();
            float started = Time.time;
            Assert.False(target.visualRoot.activeSelf);
            Assert.Same(area.teamAMaterial, area.meshes[0].sharedMaterial);
            Assert.True(area.captureEffectA.activeSelf);
            Assert.Same(area.blueFlag, area.flag.sharedMaterial);
            Assert.Equal(0.5f, area.flagRoot.localScale.x, 4);
            Assert.True(fan.fanParticles.emission.enabled);
            Assert.Equal(1.5f, fan.fanParticles.main.startSpeed, 3);

            // Before the start no goal closes; then only the goal not drawn.
            Assert.True(goals[0].visualRoot.activeSelf && goals[1].visualRoot.activeSelf);
            frame.Global->RandomGoal = 1;
            frame.Global->GameStart = true;
            frame.Set(EntityOf(target), new RocketTarget { State = 0 });
            float turned = fan.fanVisual.eulerAngles.y;
            for (int i = 0; i < 30; i++)
                PlayerLoop.Step();
            Assert.Equal(turned + 100f, fan.fanVisual.eulerAngles.y, 1);
            Assert.True(target.visualRoot.activeSelf);
            Assert.True(goals[0].visualRoot.activeSelf);
            Assert.False(goals[0].disableRoot.activeSelf);
            Assert.False(goals[1].visualRoot.activeSelf);
            Assert.True(goals[1].disableRoot.activeSelf);

            TestWorld.RunUntil(() => !area.captureEffectA.activeSelf);
            Assert.True(Time.time - started >= 1f);
            frame.Set(EntityOf(fan), new ForceField { ForceTarget = FP.FromFloat_UNSAFE(0.5f), CurrentForce = 2 });
            frame.Global->GameEnd = true;
            frame.Set(EntityOf(area), new CaptureArea { CurrentTeamID = 1, ProgressTeamID = 0, Progress = 1 });
            turned = fan.fanVisual.eulerAngles.y;
            PlayerLoop.Step();
            Assert.False(fan.fanParticles.emission.enabled);
            Assert.Equal(turned, fan.fanVisual.eulerAngles.y, 3);
            Assert.Same(area.teamAMaterial, area.meshes[0].sharedMaterial);
            Assert.Equal(0.5f, area.flagRoot.localScale.x, 4);
            WorldEffectTests.Near(new Vector3(0.5f, 0.1f, 0), area.flagRoot.localPosition);
        }
        finally
        {
            config.UseRandomGoal = false;
            config.Goals = levelGoals;
        }
    }

    [Fact]
    public void PaintBucketBobsAndTurnsRollerTurnsWithItsTravelAndBulletFacesItsMove()
    {
        TestWorld.Begin(boot: false);
        var bucket = new GameObject("PaintBucket").AddComponent<PaintBucketVisualController>();
        bucket.paintRoot = Child(bucket, "Paint");
        bucket.paintRoot.localPosition = new Vector3(0, 1, 0);
        bucket.rotateSpeed = 90;
        bucket.moveRange = 0.5f;
        bucket.moveSpeed = Mathf.PI;

        var roller = new GameObject("Roller").AddComponent<RollVisualController>();
        roller.root = roller.transform;
        roller.rollRoot = Child(roller, "Roll");
        roller.A = new GameObject("A").transform;
        roller.B = new GameObject("B").transform;
        roller.B.position = new Vector3(10, 0, 0);
        roller.brushAngle = new AnimationCurve { keys = new[] { new Keyframe { time = 0, value = 0, outTangent = 1 }, new Keyframe { time = 1, value = 1, inTangent = 1 } } };

        var bullet = new GameObject("Bullet").AddComponent<BulletVisualController>();
        bullet.visualRoot = Child(bullet, "Visual");
        PlayerLoop.Step();
        WorldEffectTests.Near(Vector3.forward, bullet.visualRoot.forward);

        // Half a bob up in half a second, while turning 45 degrees.
        for (int i = 1; i < 30; i++)
            PlayerLoop.Step();
        WorldEffectTests.Near(new Vector3(0, 1.5f, 0), bucket.paintRoot.localPosition);
        Assert.Equal(45f, bucket.paintRoot.localEulerAngles.y, 1);

        // A tenth of the way to B tilts by the curve; a unit of travel rolls 360 / (2π · 0.5) degrees.
        roller.transform.position = new Vector3(1, 0, 0);
        bullet.transform.position = new Vector3(3, 0, 0);
        PlayerLoop.Step();
        Assert.Equal(4.5f, roller.transform.localEulerAngles.z, 2);
        Assert.Equal(360f / (2 * Mathf.PI * 0.5f), roller.rollRoot.localEulerAngles.z, 2);
        WorldEffectTests.Near(Vector3.right, bullet.visualRoot.forward);
    }
}
