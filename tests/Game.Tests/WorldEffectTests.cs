using System.Collections.Generic;
using System.Linq;
using Quantum;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class WorldEffectTests
{
    internal static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
    {
        Assert.True((expected - actual).magnitude < tolerance, expected + " expected, was " + actual);
    }

    [Fact]
    public void GroundEffectReplacesFootstepsTheIntroFliesTheCameraAlongItsSplinesAndTheSkyboxFollowsTurning()
    {
        TestWorld.BeginOnPlay();
        var game = RoundTests.PlayRound();
        var player = RoundTests.AddPlayer(game.Frames.Verified, 0, new FallGirl { EffectID = 1 });
        TestWorld.RunUntil(() => RoundTests.ViewOf(0) != null);
        PlayerLoop.Step();
        var footsteps = RoundTests.ViewOf(0).footSteps.transform;
        var splash = footsteps.Find("Splash").GetComponent<ParticleSystem>();
        Assert.True(splash.gameObject.activeSelf);
        Assert.True(splash.emission.enabled);
        Assert.False(footsteps.Find("Smoke").gameObject.activeSelf);
        game.Frames.Verified.Set(player, new FallGirl { Player = 0, IsPlayer = true, EffectID = -1 });
        PlayerLoop.Step();
        Assert.False(splash.emission.enabled);
        Assert.True(splash.gameObject.activeSelf);
        // Hidden by a negative ID, the same ground effect shows again when it comes back.
        var ground = RoundTests.ViewOf(0).footSteps;
        ground.SetSurfaceEffect(1);
        ground.SetSurfaceEffect(-1);
        Assert.False(splash.gameObject.activeSelf);
        ground.SetSurfaceEffect(1);
        Assert.True(splash.gameObject.activeSelf);

        var camera = Camera.main.transform;
        var move = SceneReferences.Instance.moveSpline.points;
        var look = SceneReferences.Instance.viewSpline.points;

        game.RaiseEvent(new EventOnLevelIntroStart());
        PlayerLoop.Step();
        float started = Time.time;
        Near(move[0], camera.position, 0.1f);
        float closestToMiddle = float.MaxValue;
        TestWorld.RunUntil(() =>
        {
            closestToMiddle = Mathf.Min(closestToMiddle, (camera.position - move[1]).magnitude);
            return (camera.position - move[2]).magnitude < 1e-3f;
        });
        Assert.True(Time.time - started >= 4.9f);
        Assert.True(closestToMiddle < 0.5f);
        Near((look[2] - move[2]).normalized, camera.forward);

        var skybox = Object.FindObjectOfType<SkyboxController>().transform;
        Near(camera.position, skybox.position);
        float angle = skybox.eulerAngles.y;
        EconomyTests.Frames(60);
        Assert.Equal(angle + 2f, skybox.eulerAngles.y, 2);
    }

    [Fact]
    public void CustomizeStageTurnsByDragSpinsOnEasesBackToItsAngleAndShowsTheChosenFootsteps()
    {
        TestWorld.BeginOnPlay();
        TestWorld.OpenState("CUSTOMIZE_VIEW");
        var customize = Object.FindObjectOfType<CustomizeViewController>();
        var model = customize.rotateHelper.rotateRoot;
        TestWorld.RunUntil(() => Mathf.Abs(Mathf.DeltaAngle(model.eulerAngles.y, 180f)) < 0.01f);

        var stage = customize.rotateHelper.GetComponent<UIButton>();
        stage.OnPointerDown(new PointerEventData());
        stage.OnDrag(new PointerEventData { delta = new Vector2(40, 0) * Screen.height / 720f });
        EconomyTests.Frames(2);
        Assert.Equal(160f, model.eulerAngles.y, 1);
        stage.OnPointerUp(new PointerEventData());
        float released = Time.time;
        PlayerLoop.Step();
        Assert.True(model.eulerAngles.y < 150f);
        TestWorld.RunUntil(() => Time.time - released >= 5f);
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(model.eulerAngles.y, 180f)) > 10f);
        TestWorld.RunUntil(() => Time.time - released >= 10f);
        Assert.Equal(0f, Mathf.DeltaAngle(model.eulerAngles.y, 180f), 1);

        var state = customize.GetComponentInParent<MenuState>().transform;
        state.Find("Tabs/FOOTSTEPS").GetComponent<Button>().onClick.Invoke();
        PlayerLoop.Step();
        var footsteps = customize.GetComponentInChildren<FootstepController>().transform;
        GameObject smoke = footsteps.Find("Smoke").gameObject, fire = footsteps.Find("Fire").gameObject;
        Assert.True(smoke.activeSelf);
        Assert.False(fire.activeSelf);
        Assert.Equal(1, customize.footstepNotOwnedRoot.childCount);
        customize.footstepNotOwnedRoot.GetChild(0).GetComponent<Button>().onClick.Invoke();
        Assert.False(smoke.activeSelf);
        Assert.True(fire.activeSelf);
        Assert.True(fire.GetComponent<ParticleSystem>().emission.enabled);
        state.Find("Tabs/SKINS").GetComponent<Button>().onClick.Invoke();
        PlayerLoop.Step();
        Assert.False(fire.activeSelf);
    }

    [Fact]
    public void GemEffectFliesItsPiecesToTheCurrencyTargetThenRemovesThemAndPlaysItsSound()
    {
        TestWorld.Begin();
        TestWorld.RunUntil(TestWorld.LoggedIn);
        var label = new GameObject("GemsLabel");
        label.AddComponent<RectTransform>().position = new Vector3(1500, 900, 0);
        var mark = label.AddComponent<EffectsTarget>();
        mark.type = EffectsTarget.TargetType.TARGET;
        mark.targetID = "CURRENCY";

        var effects = MenuEffectController.Instance;
        int before = effects.effectRoot.childCount;
        effects.GemEffect(new Vector2(640, 360), "CURRENCY", 10);
        float started = Time.time;
        Assert.Equal(before + 10, effects.effectRoot.childCount);
        Assert.Equal("GEM_COLLECT", SoundManager.Instance.sound2D.oneShot.name);
        var pieces = Enumerable.Range(before, 10).Select(i => effects.effectRoot.GetChild(i).GetComponent<RectTransform>()).ToList();
        var last = new Vector2[10];
        TestWorld.RunUntil(() =>
        {
            for (int i = 0; i < 10; i++)
                if (pieces[i] != null) last[i] = pieces[i].anchoredPosition;
            return pieces.All(p => p == null);
        });
        Assert.True(Time.time - started >= 1.1f);
        Assert.All(last, p => Assert.True((p - new Vector2(1500, 900)).magnitude < 10f, p.ToString()));
    }

    [Fact]
    public void SpinningFloatingMovingAndFollowingObjectsMoveAsTheirSettingsSay()
    {
        TestWorld.Begin(boot: false);
        var spinner = new GameObject("Spinner").AddComponent<RotateController>();
        spinner.axisSpeed = new Vector3(0, 90, 0);

        var floater = new GameObject("Balloon").AddComponent<FloatingObjectController>();
        floater.transform.position = new Vector3(0, 5, 0);
        floater.propeller = new GameObject("Propeller").transform;
        floater.propeller.SetParent(floater.transform);
        floater.propellerSpeed = 180;
        floater.floatSpeed = 2 * Mathf.PI;
        floater.floatDistance = 0.5f;

        var badge = new GameObject("Badge").AddComponent<RectTransform>();
        badge.anchoredPosition = new Vector2(10, 10);
        var moving = badge.gameObject.AddComponent<MovingUIController>();
        moving.offset = new Vector2(0, 20);
        moving.speed = 2 * Mathf.PI;

        var target = new GameObject("Target").transform;
        target.position = new Vector3(1, 2, 3);
        target.rotation = Quaternion.Euler(0, 90, 0);
        target.localScale = Vector3.one * 2;
        var follower = new GameObject("Follower").AddComponent<TransformFollow>();
        follower.target = target;
        follower.localOffset = new Vector3(0, 0, 1);

        var heights = new List<float>();
        var badgeHeights = new List<float>();
        for (int i = 0; i < 60; i++)
        {
            PlayerLoop.Step();
            heights.Add(floater.transform.position.y);
            badgeHeights.Add(badge.anchoredPosition.y);
            Assert.Equal(10f, badge.anchoredPosition.x);
        }
        Near(Vector3.right, spinner.transform.forward);
        Near(new Vector3(0, 0, -1), floater.propeller.forward);
        Assert.Equal(5.5f, heights.Max(), 2);
        Assert.Equal(4.5f, heights.Min(), 2);
        Assert.Equal(40f, badgeHeights.Max(), 2);
        Assert.Equal(20f, badgeHeights.Min(), 2);
        Near(new Vector3(3, 2, 3), follower.transform.position);
        target.position = Vector3.zero;
        PlayerLoop.Step();
        Near(new Vector3(2, 0, 0), follower.transform.position);
    }

    [Fact]
    public void RinkTrailAndCameraQuadBuildTheirMeshes()
    {
        TestWorld.Begin(boot: false);
        var rink = new GameObject("Rink");
        rink.transform.localScale = new Vector3(4, 2, 6);
        var filter = rink.AddComponent<MeshFilter>();
        var builder = rink.AddComponent<MeshRink>();
        builder.cornerRadius = 0.5f;
        builder.bottomA = Color.red;
        builder.bottomB = Color.green;
        builder.topColor = Color.white;
        builder.UpdateMesh();
        var mesh = filter.sharedMesh;
        // Five segments a corner: 4 * 6 wall pairs, as many rim pairs and a copy of each inner rim point for the top.
        Assert.Equal(120, mesh.vertices.Length);
        Assert.Equal(2 * 24 * 6 + 22 * 3, mesh.triangles.Length);
        Assert.All(mesh.triangles, i => Assert.InRange(i, 0, 119));
        Assert.Equal(-0.5f, mesh.vertices.Min(v => v.x), 4);
        Assert.Equal(0.5f, mesh.vertices.Max(v => v.x), 4);
        Assert.Equal(-0.5f, mesh.vertices.Min(v => v.z), 4);
        Assert.Equal(0.5f, mesh.vertices.Max(v => v.z), 4);
        Assert.Equal(-0.5f, mesh.vertices.Min(v => v.y), 4);
        Assert.Equal(0.5f, mesh.vertices.Max(v => v.y), 4);
        // The first corner stays round in the world under the uneven scale.
        Vector3 corner = mesh.vertices[2] + new Vector3(0, 0, 0.5f / 6);
        for (int i = 2; i <= 12; i += 2)
            Assert.Equal(0.5f, Vector3.Scale(mesh.vertices[i] - corner, rink.transform.localScale).magnitude, 4);
        Assert.Equal(new[] { Color.red, Color.green, Color.white }, new[] { mesh.colors[0], mesh.colors[1], mesh.colors[119] });

        var brush = new GameObject("Brush");
        var trail = brush.AddComponent<MeshFilter>();
        brush.AddComponent<MeshRenderer>();
        brush.AddComponent<PaintMeshController>();
        PlayerLoop.Step();
        brush.transform.position = new Vector3(-6, 0, 0);
        PlayerLoop.Step();
        Assert.Equal(new[] { 0, 1, 2, 1, 3, 2 }, trail.mesh.triangles);
        Near(new Vector3(6, 0, -1), trail.mesh.vertices[0]);
        Near(new Vector3(6, 0, 1), trail.mesh.vertices[1]);
        Near(new Vector3(0, 0, -1), trail.mesh.vertices[2]);
        Near(new Vector3(0, 0, 1), trail.mesh.vertices[3]);
        brush.transform.position = new Vector3(-12, 0, 0);
        PlayerLoop.Step();
        Near(new Vector3(11.9f, 0, -1), trail.mesh.vertices[0]);
        // Standing still counts as moving right, the reset side: the tail snaps back.
        EconomyTests.Frames(2);
        Near(new Vector3(0, 0, -1), trail.mesh.vertices[0]);

        var cam = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var background = new GameObject("Background").AddComponent<RectTransform>();
        background.sizeDelta = new Vector2(10, 10);
        background.position = new Vector3(0, 0, 10);
        var window = new GameObject("Window").AddComponent<RectTransform>();
        window.SetParent(background, false);
        window.sizeDelta = new Vector2(5, 5);
        window.anchoredPosition = new Vector2(2.5f, 2.5f);
        var quad = new GameObject("Quad").AddComponent<QuadToCamera>();
        quad.cam = cam;
        quad.mf = quad.gameObject.AddComponent<MeshFilter>();
        quad.rend = quad.gameObject.AddComponent<MeshRenderer>();
        quad.mat = new Material();
        quad.bgRect = background;
        quad.uvRect = window;
        PlayerLoop.Step();
        float halfHeight = 500 * (float)System.Math.Tan(System.Math.PI / 6);
        Near(new Vector3(-halfHeight * cam.aspect, -halfHeight, 500), quad.mf.mesh.vertices[0], 0.01f);
        Near(new Vector3(halfHeight * cam.aspect, halfHeight, 500), quad.mf.mesh.vertices[2], 0.01f);
        var uv = new[] { new Vector2(0.5f, 0.5f), new Vector2(0.5f, 1), new Vector2(1, 1), new Vector2(1, 0.5f) };
        for (int i = 0; i < 4; i++)
            Near(uv[i], quad.mf.mesh.uv[i]);
        Assert.Same(quad.mat, quad.rend.sharedMaterial);
    }

    [Fact]
    public void CamerasRenderIntoTheirTexturesAndTheBackgroundHueSwings()
    {
        TestWorld.Begin(boot: false);
        var shadow = new GameObject("ShadowCamera").AddComponent<ShadowRender>();
        shadow.gameObject.AddComponent<EnableDepthTexture>();
        shadow.meshRenderer = new GameObject("Floor").AddComponent<MeshRenderer>();
        shadow.meshRenderer.sharedMaterial = new Material();

        var view = new GameObject("CharacterView").AddComponent<RenderImage>();
        view.rectTransform.sizeDelta = new Vector2(200, 100);
        view.rectTransform.position = new Vector3(640, 360, 0);
        view.size = 0.01f;
        var viewCamera = view.GetComponent<Camera>();
        viewCamera.orthographic = true;

        var background = new GameObject("Background").AddComponent<Image>();
        var shared = new Material();
        background.material = shared;
        background.gameObject.AddComponent<BGHueController>();

        PlayerLoop.Step();
        var shadowCamera = shadow.GetComponent<Camera>();
        var shadowTexture = shadowCamera.targetTexture;
        Assert.False(shadowCamera.enabled);
        Assert.Equal((256, 256, true), (shadowTexture.width, shadowTexture.height, shadowTexture.IsCreated()));
        Assert.Same(shadowTexture, shadow.meshRenderer.sharedMaterial.mainTexture);
        Assert.Equal(DepthTextureMode.Depth, shadowCamera.depthTextureMode);

        var viewTexture = (RenderTexture)view.mainTexture;
        Assert.Same(viewTexture, viewCamera.targetTexture);
        Assert.Equal((200, 100), (viewTexture.width, viewTexture.height));
        Assert.Equal(50f, viewCamera.orthographicSize, 3);
        view.rectTransform.sizeDelta = new Vector2(300, 100);

        var hues = new List<Vector4>();
        for (int i = 0; i < 130; i++)
        {
            PlayerLoop.Step();
            hues.Add(background.material.GetVector("_HSVAAdjust"));
        }
        Assert.Same(shadowTexture, shadowCamera.targetTexture);
        Assert.False(viewTexture.IsCreated());
        Assert.Equal((300, 100), (view.mainTexture.width, view.mainTexture.height));
        Assert.Equal(0.08f, hues.Min(h => h.x), 3);
        Assert.Equal(0.18f, hues.Max(h => h.x), 3);
        Assert.All(hues, h => Assert.Equal((-0.29f, 0.4f, 0f), (h.y, h.z, h.w)));
        // The swing is the image's own: the material it shares is left as it was.
        Assert.Equal(default(Vector4), shared.GetVector("_HSVAAdjust"));
    }
}
