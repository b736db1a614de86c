using System;
using System.Collections.Generic;
using System.Linq;
using Nornevia.Backbone;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class UiComponentTests
{
    static readonly Color Blue = new Color(0, 0, 1);

    static GameObject Node(string name, Vector2 size, Transform parent = null)
    {
        var go = new GameObject(name);
        var rect = go.AddComponent<RectTransform>();
        rect.sizeDelta = size;
        if (parent != null) rect.SetParent(parent, false);
        return go;
    }

    // A serialized field set as the view or the inspector would.
    internal static void Set(Component component, string field, object value)
    {
        for (Type t = component.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (f != null) { f.SetValue(component, value); return; }
        }
        throw new ArgumentException(field);
    }


    internal static Color[] Colors(Graphic graphic) => graphic.canvasRenderer.GetMesh().colors;

    internal static void AssertColors(Color[] expected, Color[] actual)
    {
        Assert.Equal(expected.Length, actual.Length);
        for (int i = 0; i < expected.Length; i++)
            Assert.True(Mathf.Abs(expected[i].r - actual[i].r) + Mathf.Abs(expected[i].g - actual[i].g) + Mathf.Abs(expected[i].b - actual[i].b)
                + Mathf.Abs(expected[i].a - actual[i].a) < 1e-3f, "vertex " + i + ": " + actual[i] + " is not " + expected[i]);
    }

    [Fact]
    public void TextGradientColoursEachLetterFromColor2AtTheBottomToColor1AtTheTopAlongItsAngle()
    {
        TestWorld.Begin(false);
        var text = Node("Title", new Vector2(200, 50)).AddComponent<Text>();
        text.text = "a b";
        var gradient = text.gameObject.AddComponent<UITextGradient>();
        gradient.m_color1 = Color.red;
        gradient.m_color2 = Blue;
        PlayerLoop.Step();
        var red = Color.red;
        AssertColors(new[] { red, red, Blue, Blue, red, red, Blue, Blue }, Colors(text));

        gradient.m_angle = 90;
        text.text = "a";
        PlayerLoop.Step();
        AssertColors(new[] { red, Blue, Blue, red }, Colors(text));

        gradient.enabled = false;
        PlayerLoop.Step();
        AssertColors(Enumerable.Repeat(Color.white, 4).ToArray(), Colors(text));
    }

    [Fact]
    public void VertexImageTintsEachCornerAndNonDrawingGraphicBuildsNoMesh()
    {
        TestWorld.Begin(false);
        var go = Node("Backdrop", new Vector2(100, 40));
        go.SetActive(false);
        var image = go.AddComponent<VertexImage>();
        image.color = new Color(0.5f, 0.5f, 0.5f);
        image.vertexTopLeft.color = Color.red;
        image.vertexBottomRight.color = Blue;
        go.SetActive(true);
        var hitArea = Node("HitArea", new Vector2(100, 40)).AddComponent<NonDrawingGraphic>();
        PlayerLoop.Step();

        var mesh = image.canvasRenderer.GetMesh();
        Assert.Equal(new Vector3[] { new Vector3(-50, 20), new Vector3(50, 20), new Vector3(50, -20), new Vector3(-50, -20) }, mesh.vertices);
        AssertColors(new[] { new Color(0.5f, 0, 0), Color.gray, new Color(0, 0, 0.5f), Color.gray }, mesh.colors);
        Assert.Equal(6, mesh.triangles.Length);
        Assert.Null(hitArea.canvasRenderer.GetMesh());
    }

    [Fact]
    public void ContentFitterCanvasScalerGridAndScrollImageFollowTheirRectsAndTheScreen()
    {
        TestWorld.Begin(false);
        var viewport = Node("Viewport", new Vector2(100, 100));
        var content = Node("Content", new Vector2(200, 100), viewport.transform);
        var fitter = content.AddComponent<UIContentFitter>();
        PlayerLoop.Step();
        Assert.Equal(Vector3.one * 0.5f, content.transform.localScale);
        // Fitting the height only leaves content that is too wide as it is.
        content.transform.localScale = Vector3.one;
        fitter.horizontalFit = false;
        content.SetActive(false);
        content.SetActive(true);
        PlayerLoop.Step();
        Assert.Equal(Vector3.one, content.transform.localScale);

        var wide = new GameObject("Canvas").AddComponent<CanvasScaler>();
        wide.gameObject.AddComponent<CanvasScaleHelper>();
        PlayerLoop.Step();
        Assert.Equal(1f, wide.matchWidthOrHeight);
        Screen.SetResolution(1280, 1024, true);
        try
        {
            var tall = new GameObject("Canvas").AddComponent<CanvasScaler>();
            tall.gameObject.AddComponent<CanvasScaleHelper>();
            PlayerLoop.Step();
            Assert.Equal(0.5f, tall.matchWidthOrHeight);
        }
        finally
        {
            Screen.SetResolution(1920, 1080, true);
        }

        var grid = Node("Grid", new Vector2(500, 330));
        grid.SetActive(false);
        var layout = grid.AddComponent<GridLayoutGroup>();
        layout.padding = new RectOffset { left = 10, right = 10, top = 20, bottom = 10 };
        layout.spacing = new Vector2(5, 10);
        layout.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        layout.constraintCount = 3;
        var cells = grid.AddComponent<GUIGridLayoutGroupCellScaler>();
        Set(cells, "rectTransform", grid.transform);
        grid.SetActive(true);
        PlayerLoop.Step();
        Assert.Equal(new Vector2(470 / 3f, 100), layout.cellSize);
        layout.constraint = GridLayoutGroup.Constraint.FixedRowCount;
        cells.ResizeCells();
        Assert.Equal(new Vector2(470 / 3f, 280 / 3f), layout.cellSize);

        var strip = Node("Strip", new Vector2(100, 10));
        var image = strip.AddComponent<Image>();
        var shared = new Material();
        image.material = shared;
        strip.AddComponent<ScrollImage>().UVSPeed = new Vector2(0.5f, -1);
        float start = Time.time;
        TournamentTests.RunFor(1);
        Vector2 offset = image.material.mainTextureOffset;
        float scrolled = Time.time - start;
        Assert.True(Mathf.Abs(offset.x - 0.5f * scrolled) < 1e-3f && Mathf.Abs(offset.y + scrolled) < 1e-3f, offset.ToString());
        // Only the image's own copy scrolls, not the material it shares.
        Assert.Equal(Vector2.zero, shared.mainTextureOffset);
    }

    // The hub of a tournament, once its views have been rebuilt.
    static GUITournamentHubScreen OpenHub(long tournamentId)
    {
        var hub = TournamentTests.OpenHub(tournamentId);
        PlayerLoop.Step();
        return hub;
    }

    [Fact]
    public void TournamentBorderRisesFromTheThemeColourAndTheTimelineOpensAtTheTopOrOnceRunningAtTheBottom()
    {
        TestWorld.Begin();
        TestWorld.RunUntil(() => BackboneManager.IsUserLoggedIn);
        var hub = OpenHub(101);
        var border = hub.transform.Find("Info/Border").GetComponent<Image>();
        var theme = new Color(0xF2 / 255f, 0xA8 / 255f, 0x3B / 255f);
        AssertColors(new[] { theme, Color.white, Color.white, theme }, Colors(border));
        var timeline = hub.transform.Find("Timeline").GetComponent<ScrollRect>();
        Assert.Equal(1f, timeline.verticalNormalizedPosition);

        hub = OpenHub(105);
        Assert.Equal(0f, timeline.verticalNormalizedPosition);
    }

    [Fact]
    public void AnimatedButtonDimsAndShrinksWhileHeldAndClicksOnReleaseAndUIButtonTellsATapFromADrag()
    {
        TestWorld.Begin();
        var button = Object.Instantiate(Resources.Load<GameObject>("Customize/Button")).GetComponent<AnimatedButton>();
        var background = button.transform.Find("BG").GetComponent<MyNineSliceImage>();
        int clicks = 0, released = 0;
        button.onClick.AddListener(() => clicks++);
        Action onRelease = () => released++;
        AnimatedButton.OnButtonClick += onRelease;
        try
        {
            PlayerLoop.Step();
            button.OnPointerDown(new PointerEventData());
            TournamentTests.RunFor(0.1f);
            var pressed = new Color(0.65f, 0.65f, 0.7f);
            Assert.Equal(Vector3.one * 0.95f, button.transform.localScale);
            AssertColors(Enumerable.Repeat(pressed, 4).ToArray(), Colors(background));

            button.OnPointerUp(new PointerEventData());
            button.OnPointerClick(new PointerEventData());
            TournamentTests.RunFor(0.1f);
            Assert.Equal(Vector3.one, button.transform.localScale);
            AssertColors(Enumerable.Repeat(Color.white, 4).ToArray(), Colors(background));
            Assert.Equal((1, 1), (clicks, released));
            Assert.Same(SoundManager.Instance.clips["BUTTON"], SoundManager.Instance.sound2D.oneShot);

            button.interactable = false;
            button.OnPointerDown(new PointerEventData());
            TournamentTests.RunFor(0.1f);
            Assert.Equal(Vector3.one, button.transform.localScale);
        }
        finally
        {
            AnimatedButton.OnButtonClick -= onRelease;
        }

        var touch = Node("Jump", new Vector2(100, 100)).AddComponent<UIButton>();
        int taps = 0;
        Vector2 dragged = Vector2.zero;
        touch.OnPressed += () => taps++;
        touch.OnDragged += delta => dragged = delta;
        Action<float, float> press = (moved, held) =>
        {
            touch.OnPointerDown(new PointerEventData { position = new Vector2(10, 10) });
            TournamentTests.RunFor(held);
            touch.OnDrag(new PointerEventData { delta = new Vector2(0, moved) });
            touch.OnPointerUp(new PointerEventData { position = new Vector2(10, 10 + moved) });
        };
        press(36, 0);
        Assert.Equal(1, taps);
        Assert.True(Mathf.Abs(dragged.y - 24) < 1e-3f, dragged.ToString());
        press(39, 0);
        press(0, 2.1f);
        Assert.Equal(1, taps);
    }

    [Fact]
    public void TimerCountsDownInItsLargestUnitsToZeroAndLeavesTheTextOnceStopped()
    {
        TestWorld.Begin(false);
        var go = new GameObject("Countdown");
        var text = go.AddComponent<TextMeshProUGUI>();
        var timer = go.AddComponent<GUITimer>();
        timer.StartCountdown("Starts in {0}", DateTime.UtcNow.AddDays(1).AddHours(2).AddMinutes(3).AddSeconds(4.5), text);
        Assert.Equal("Starts in 01d 02h 03m 04s", text.text);
        timer.StartCountdown("{0} left", DateTime.UtcNow.AddHours(2).AddSeconds(1.5), text);
        Assert.Equal("02h 00m 01s left", text.text);

        timer.StartCountdown("{0} left", DateTime.UtcNow.AddSeconds(1.5), text);
        Assert.Equal("00m 01s left", text.text);
        TestWorld.RunUntil(() => timer.Countdown == TimeSpan.Zero, 5);
        Assert.Equal("00m 00s left", text.text);

        timer.StartCountdown("{0} left", DateTime.UtcNow.AddMinutes(5), text);
        timer.StopCountdown();
        text.text = "";
        TournamentTests.RunFor(2);
        Assert.Equal("", text.text);
        Assert.Equal("04m 5", timer.GetCountdownText().Substring(0, 5));
    }

    [Fact]
    public void LoadingTextShowsAnotherPhraseEachTimeItIsShown()
    {
        TestWorld.Begin(false);
        var loading = new GameObject("Loading");
        loading.SetActive(false);
        var label = loading.AddComponent<TextMeshProUGUI>();
        loading.AddComponent<GUILoadingText>();
        var shown = new HashSet<string>();
        for (int i = 0; i < 20; i++)
        {
            loading.SetActive(true);
            shown.Add(label.text);
            loading.SetActive(false);
        }
        Assert.DoesNotContain("", shown);
        Assert.True(shown.Count > 1);
    }

    [Fact]
    public void TimelineShowsEachStepsObjectsAndFadesWhenDoneAndErrorAndWarningPanelsShowTheirMessage()
    {
        TestWorld.Begin(false);
        var phase = new GameObject("Phase");
        var handler = phase.AddComponent<GUITimelineProgressHandler>();
        var title = new GameObject("Title").AddComponent<TextMeshProUGUI>();
        var group = phase.AddComponent<CanvasGroup>();
        GameObject upcoming = new GameObject("Upcoming"), live = new GameObject("Live"), done = new GameObject("Done"), line = new GameObject("Line");
        Set(handler, "title", title);
        Set(handler, "status", title);
        Set(handler, "normalFontSize", 30);
        Set(handler, "postProgressFontSize", 20);
        Set(handler, "timelineCanvasGroups", new[] { group });
        Set(handler, "postProgressAlpha", 0.5f);
        Set(handler, "activateOnPreProgress", new[] { upcoming });
        Set(handler, "activateOnInProgress", new[] { live, line });
        Set(handler, "activateOnPostProgress", new[] { done, line });
        Func<string> shown = () => string.Join(" ", new[] { upcoming, live, done, line }.Where(o => o.activeSelf).Select(o => o.name));

        handler.OnPreProgress();
        Assert.Equal("Upcoming", shown());
        handler.OnInProgress();
        Assert.Equal("Live Line", shown());
        Assert.Equal((30f, 1f), (title.fontSize, group.alpha));
        handler.OnPostProgress();
        Assert.Equal("Done Line", shown());
        Assert.Equal((20f, 0.5f), (title.fontSize, group.alpha));

        var errorPanel = new GameObject("Error");
        errorPanel.SetActive(false);
        var error = errorPanel.AddComponent<GUIErrorController>();
        Set(error, "errorText", title);
        error.ShowError("Registration failed");
        Assert.True(errorPanel.activeSelf);
        error.HideError();
        Assert.False(errorPanel.activeSelf);
        Assert.Equal("Registration failed", title.text);

        var warningPanel = new GameObject("Warning");
        warningPanel.SetActive(false);
        var warning = warningPanel.AddComponent<GUIWarningController>();
        Set(warning, "warningText", title);
        warning.ShowWarning("Check in soon");
        Assert.Equal((true, "Check in soon"), (warningPanel.activeSelf, title.text));
        warning.HideWarning();
        Assert.False(warningPanel.activeSelf);
    }

    [Fact]
    public void TournamentInfoLoadsItsPicturesThroughTheResourceCacheAndTheStreamButtonOpensTheStream()
    {
        int downloads = 0;
        TestWorld.Server.Route(@"^/tests/pictures/\w+\.png$", r => { downloads++; return BackendServer.Text(200, "picture"); });
        TestWorld.Begin();
        TestWorld.RunUntil(() => BackboneManager.IsUserLoggedIn);
        string pictures = Hosts.BackendProtocol + Hosts.BackendHost + ":" + Hosts.BackendPort + "/tests/pictures/";
        var daily = BackboneServer.Instance.GetTournament(101);
        daily.IconUrl = pictures + "icon.png";
        daily.ImageUrl = pictures + "banner.png";
        var hub = OpenHub(101);
        var images = hub.transform.Find("Info").GetComponentsInChildren<GUIUrlImage>().Select(p => p.GetComponent<Image>()).ToArray();
        TestWorld.RunUntil(() => images.All(image => image.overrideSprite != null));
        Assert.Equal(new[] { daily.IconUrl, daily.ImageUrl }, images.Select(image => image.overrideSprite.texture.name).OrderBy(url => url.Length).ToArray());
        int fetched = downloads;

        hub = OpenHub(101);
        TournamentTests.RunFor(1);
        Assert.Equal(fetched, downloads);
        Assert.All(images, image => Assert.NotNull(image.overrideSprite));

        // Of two pictures asked for in turn, the later one stays, though the earlier one comes last.
        int slow = 0;
        TestWorld.Server.Route(@"^/tests/slow/\w+\.png$", r => { System.Threading.Thread.Sleep(500); slow++; return BackendServer.Text(200, "picture"); });
        string slowPicture = pictures.Replace("pictures", "slow") + "old.png", cachedPicture = images[1].overrideSprite.texture.name;
        images[0].GetComponent<GUIUrlImage>().LoadImage(slowPicture);
        images[0].GetComponent<GUIUrlImage>().LoadImage(cachedPicture);
        // The server answers in turn, so the first slow picture has come once a second one is answered.
        Nornevia.Backbone.Core.ResourceCache.LoadResourceTextureFromCacheOrUrl(slowPicture, 0, false);
        TestWorld.RunUntil(() => slow == 2);
        TournamentTests.RunFor(1);
        Assert.Equal(cachedPicture, images[0].overrideSprite.texture.name);

        TestWorld.RunUntil(() => hub.transform.Find("Stream/Watch").gameObject.activeSelf);
        hub.transform.Find("Stream/Watch").GetComponent<Button>().onClick.Invoke();
        Assert.Equal("https://www.twitch.tv/example", Application.LastOpenedURL);
    }
}
