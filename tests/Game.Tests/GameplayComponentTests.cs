using System.Collections.Generic;
using System.Linq;
using Photon.Deterministic;
using Quantum;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class GameplayComponentTests
{
    [Fact]
    public void LevelDropsShadowsWhenSetOffShowsThePickedLevelFillsTheRocketBarAndColoursBrokenBlocksWithTheLastColourPastTheList()
    {
        TestWorld.BeginOnPlay();
        PlayerPrefs.SetInt("SHADOW_SETTING", 0);
        var game = RoundTests.PlayRound();
        PlayerLoop.Step();
        Assert.Equal(LightShadows.None, Object.FindObjectOfType<Light>().shadows);

        game.RaiseEvent(new EventOnLevelPicked());
        PlayerLoop.Step();
        Assert.Equal("RACE", Object.FindObjectOfType<LevelDisplayController>().levelLabel.text);

        // The rocket bar fills over 3 s of jetpacking and fades its icon from the moment a jump starts; it shows the
        // view's value of the frame before.
        var local = RoundTests.AddPlayer(game.Frames.Verified, 0, new FallGirl { JetpackingTimer = FP.FromFloat_UNSAFE(1.5f) });
        TestWorld.RunUntil(() => RoundTests.ViewOf(0) != null && GameTargetManager.Instance.GetTarget() == RoundTests.ViewOf(0));
        PlayerLoop.Step();
        var rocket = Object.FindObjectOfType<RocketUIHelper>();
        Assert.Equal(0.5f, rocket.progressImage.fillAmount, 3);
        Assert.Equal(Color.white, rocket.rocketImage.color);
        game.Frames.Verified.Set(local, new FallGirl { Player = 0, IsPlayer = true, JetpackingTimer = FP.FromFloat_UNSAFE(-1f) });
        PlayerLoop.Step();
        PlayerLoop.Step();
        Assert.Equal(0f, rocket.progressImage.fillAmount);
        game.Frames.Verified.Set(local, new FallGirl { Player = 0, IsPlayer = true, JetpackingTimer = FP.FromFloat_UNSAFE(0.75f) });
        PlayerLoop.Step();
        PlayerLoop.Step();
        Assert.Equal(0.25f, rocket.progressImage.fillAmount, 3);
        Assert.Equal(new Color(1, 1, 1, 0.2f), rocket.rocketImage.color);

        // The level's block colours and break effect, as a block level's scene holds them.
        var effects = Object.FindObjectOfType<EffectsManager>();
        effects.blockColors = new List<Color> { Color.red, Color.green };
        var prefab = new GameObject("BlockBreak");
        var helper = prefab.AddComponent<BlockEffectHelper>();
        helper.materialObj = new GameObject("Shards");
        helper.materialObj.AddComponent<ParticleSystemRenderer>();
        helper.materialObj.transform.SetParent(prefab.transform);
        helper.particleSystems.Add(helper.materialObj.AddComponent<ParticleSystem>());
        effects.blockBreakPrefab = prefab;
        game.RaiseEvent(new EventBlockBreak { Position = new FPVector3(0, 1, 0), ColorID = 7 });
        PlayerLoop.Step();
        var broken = Object.FindObjectsOfType<BlockEffectHelper>().Single(h => h != helper);
        Assert.Equal(new Vector3(0, 1, 0), broken.transform.position);
        Assert.Equal(Color.green, broken.materialObj.GetComponent<ParticleSystemRenderer>().material.GetColor("_Color"));
        Assert.Equal(Color.green, broken.particleSystems[0].main.startColor);
        Assert.Equal(Color.white, helper.particleSystems[0].main.startColor);
    }

    [Fact]
    public unsafe void PickupHidesWhileCollectedPickupsAndGemsSpinUpsideDownAndWinnersAreListedInPlace()
    {
        TestWorld.Begin(boot: false);
        var frame = QuantumRunner.StartGame("test", new QuantumRunner.StartParameters { PlayerCount = 2 }).Game.Frames.Verified;
        var entity = frame.Create();
        frame.Set(entity, new Powerup());
        var pickup = new GameObject("Powerup");
        pickup.AddComponent<EntityView>().EntityRef = entity;
        var powerup = pickup.AddComponent<PowerupController>();
        powerup.visualRoot = new GameObject("Visual");
        powerup.visualRoot.transform.SetParent(pickup.transform);
        var gem = new GameObject("Gem").AddComponent<GemController>();

        frame.SetPlayerData(0, new RuntimePlayer { Nickname = "Ada" });
        frame.SetPlayerData(1, new RuntimePlayer { Nickname = "Bea" });
        frame.ResolveList(frame.Global->Winners).Add(1);
        frame.ResolveList(frame.Global->Winners).Add(0);
        var winners = new GameObject("Winners").AddComponent<WinnersUI>();
        winners.WinnersText = winners.gameObject.AddComponent<Text>();

        PlayerLoop.Step();
        Assert.True(powerup.visualRoot.activeSelf);
        Assert.Equal("Bea 1\nAda 2\n", winners.WinnersText.text);
        var turns = new[] { pickup.transform, gem.transform };
        var first = turns.Select(t => t.rotation).ToArray();
        frame.Set(entity, new Powerup { Collected = true });
        for (int i = 0; i < 30; i++)
            PlayerLoop.Step();
        Assert.False(powerup.visualRoot.activeSelf);
        for (int i = 0; i < 2; i++)
        {
            Assert.Equal(-1f, (turns[i].rotation * Vector3.up).y, 3);
            var expected = Quaternion.Euler(0, 100, 0) * first[i];
            Assert.True((expected * Vector3.forward - turns[i].forward).magnitude < 1e-3f, turns[i].name);
        }
        frame.Set(entity, new Powerup { Collected = false });
        PlayerLoop.Step();
        Assert.True(powerup.visualRoot.activeSelf);
    }

    static RectTransform Rect(string name, Vector2 size, Transform parent)
    {
        var rect = new GameObject(name).AddComponent<RectTransform>();
        rect.sizeDelta = size;
        rect.SetParent(parent, false);
        return rect;
    }

    // A 400 x 300 touch area from the screen's corner, with a stick of radius 50.
    static ThumbStickController Stick(List<Vector2> inputs)
    {
        var stick = new GameObject("ThumbStick").AddComponent<RectTransform>();
        stick.sizeDelta = new Vector2(400, 300);
        stick.pivot = Vector2.zero;
        var controller = stick.gameObject.AddComponent<ThumbStickController>();
        controller.visualRoot = Rect("Stick", new Vector2(100, 100), stick);
        controller.thumbBg = Rect("Background", new Vector2(100, 100), controller.visualRoot);
        controller.thumbImage = Rect("Thumb", new Vector2(40, 40), controller.visualRoot);
        controller.onInputChanged += inputs.Add;
        return controller;
    }

    [Fact]
    public void ThumbStickMovesToTheTouchInsideItsAreaSendsItsPushUpToItsRadiusAndCentresOnRelease()
    {
        TestWorld.Begin(boot: false);
        var inputs = new List<Vector2>();
        var stick = Stick(inputs);
        int ended = 0;
        stick.onInputEnd += () => ended++;
        PlayerLoop.Step();

        stick.OnPointerDown(new PointerEventData { position = new Vector2(10, 500) });
        Assert.Equal(new Vector3(50, 250, 0), stick.visualRoot.localPosition);
        Assert.Empty(inputs);
        stick.OnDrag(new PointerEventData { position = new Vector2(250, 250) });
        stick.OnDrag(new PointerEventData { position = new Vector2(70, 260) });
        Assert.Equal(new[] { new Vector2(1, 0), new Vector2(0.4f, 0.2f) }, inputs);
        Assert.Equal(new Vector2(20, 10), stick.thumbImage.anchoredPosition);
        stick.OnPointerUp(new PointerEventData());
        Assert.Equal(2, inputs.Count);
        stick.OnEndDrag(new PointerEventData());
        Assert.Equal(Vector2.zero, inputs[2]);
        Assert.Equal(Vector2.zero, stick.thumbImage.anchoredPosition);
        Assert.Equal(1, ended);

        // A fixed stick stays put, pushes from the first touch and lets go with the finger.
        PlayerPrefs.SetInt("DYNAMIC_STICK", 0);
        inputs.Clear();
        var fixedStick = Stick(inputs);
        PlayerLoop.Step();
        fixedStick.OnPointerDown(new PointerEventData { position = new Vector2(200, 170) });
        Assert.Equal(new Vector3(200, 150, 0), fixedStick.visualRoot.localPosition);
        fixedStick.OnPointerUp(new PointerEventData());
        Assert.Equal(new[] { new Vector2(0, 0.4f), Vector2.zero }, inputs);
    }
}
