using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using NORDERIO.Utility;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuComponentTests
{
    // A GameObject that stays inactive until its fields are set, as a view's would be.
    static GameObject Inactive(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    static T Part<T>(string name) where T : Component
    {
        return new GameObject(name).AddComponent<T>();
    }

    [Fact]
    public void BattlePassButtonOnPlayShowsTheNextTierAndAClaimAndFillsItsBarAfterLayout()
    {
        TestWorld.BeginOnPlay();
        var button = Object.FindObjectOfType<BattlePassButtonHelper>();
        var bg = button.transform.parent.GetComponent<MyNineSliceImage>();
        var claim = button.transform.parent.Find("Claim").gameObject;
        var bar = (RectTransform)button.transform.Find("Bar");
        // The first tier costs no tokens: it is reached and its free reward is still to claim.
        Assert.Equal("0/50", button.tokensLabel.text);
        Assert.Equal("2", button.levelLabel.text);
        Assert.True(claim.activeSelf);
        Assert.Same(button.highlight, bg.sprite);

        EconomyTests.ChangeServerUser(user =>
        {
            user["BattlePass"]["PassTokens"] = 100;
            user["BattlePass"]["FreePassRewards"] = new JArray(0, 1);
        });
        MenuStateController.Instance.Refresh();
        Assert.Equal("50/100", button.tokensLabel.text);
        Assert.Equal("3", button.levelLabel.text);
        Assert.False(claim.activeSelf);
        Assert.Same(button.normal, bg.sprite);
        EconomyTests.Frames(2);
        Assert.Equal(0, bar.sizeDelta.x);
        EconomyTests.Frames(1);
        Assert.Equal(200, bar.sizeDelta.x);

        // A pass never claimed from may come with no claim lists at all.
        EconomyTests.ChangeServerUser(user => user["BattlePass"]["FreePassRewards"] = null);
        MenuStateController.Instance.Refresh();
        Assert.True(claim.activeSelf);
    }

    [Fact]
    public void FreeSpinLabelInTheVideoPopupAndShopItemLabelFillTheirTranslations()
    {
        TestWorld.BeginOnPlay();
        Object.FindObjectOfType<PlayViewController>().transform.Find("FreePrizeButton").GetComponent<Button>().onClick.Invoke();
        var video = Object.FindObjectOfType<VideoPopupController>();
        Assert.True(video.freeRoot.activeSelf);
        Assert.Equal("+1 FREE_SPIN", video.freeRoot.GetComponentInChildren<TextMeshProUGUI>().text);

        var go = Inactive("SkinPack");
        var item = go.AddComponent<ShopItemLocalizationHelper>();
        item.locLabel = Part<TextMeshProUGUI>("Label");
        // A term translates to itself on the stand-in, so this one reads as its translation would.
        item.locKey = "{0} {1} SKINS";
        item.value = 3;
        item.locKeyRarity = "RARE";
        item.color = "#4488ff";
        go.SetActive(true);
        Assert.Equal("<size=22>3x</size> <color=#4488ff>RARE</color> SKINS", item.locLabel.text);
    }

    [Fact]
    public void InputPopupSubmitsTheTypedTextClosesAndForgetsCodeListenersAndSkinNameRowTellsAnEdit()
    {
        TestWorld.Begin();
        var go = Inactive("InputPopup");
        go.AddComponent<CanvasGroup>();
        var popup = go.AddComponent<PopupController>();
        popup.ID = "InputPopup";
        var input = go.AddComponent<InputPopupHelper>();
        input.OnInputSubmit = new UnityEventString();
        input.inputField = Part<TMP_InputField>("Input");
        go.SetActive(true);
        string submitted = null;
        bool closed = false;
        input.OnInputSubmit.AddListener(text => submitted = text);
        popup.onClose = () => closed = true;

        input.OnConfirmButton();
        Assert.Equal("", submitted);
        Assert.True(closed);
        go.SetActive(false);
        go.SetActive(true);
        input.inputField.text = "ABCD";
        input.OnConfirmButton();
        Assert.Equal("", submitted);

        var row = Inactive("SkinRow").AddComponent<SkinNameChangeHelper>();
        row.skinName = Part<TMP_InputField>("Name");
        row.skinImage = Part<Image>("Icon");
        var icon = new Sprite();
        row.SetData("Bear", icon);
        Assert.Same(icon, row.skinImage.sprite);
        Assert.False(row.IsChanged());
        row.skinName.text = "Bear ";
        Assert.True(row.IsChanged());
        Assert.Equal("Bear ", row.GetName());
    }

    [Fact]
    public void ClickHelperClicksOnlyAnInteractableButtonAndSteamStateResetsItsObjectsOnEachEnable()
    {
        TestWorld.Begin(false);
        var button = new GameObject("Button").AddComponent<Button>();
        var helper = button.gameObject.AddComponent<GUIButtonClickHelper>();
        int clicks = 0;
        button.onClick.AddListener(() => clicks++);
        helper.Click();
        button.interactable = false;
        helper.Click();
        Assert.Equal(1, clicks);

        var shown = Inactive("SteamOnly");
        var hidden = new GameObject("MobileOnly");
        var go = Inactive("Root");
        var state = go.AddComponent<UpdateStateOnSteam>();
        UiComponentTests.Set(state, "m_enableOnSteam", new[] { shown });
        UiComponentTests.Set(state, "m_disableOnSteam", new[] { hidden });
        go.SetActive(true);
        Assert.True(shown.activeSelf);
        Assert.False(hidden.activeSelf);
        shown.SetActive(false);
        hidden.SetActive(true);
        go.SetActive(false);
        go.SetActive(true);
        Assert.True(shown.activeSelf);
        Assert.False(hidden.activeSelf);
    }

    [Fact]
    public void SkinIconShowsSkinsOfItsTierRangeAndTurnsEdgeOnToSwapThem()
    {
        TestWorld.Begin();
        TestWorld.RunUntil(TestWorld.LoggedIn);
        var go = Inactive("SkinIcon");
        go.AddComponent<BrivoBex.ActionHandler>();
        var icon = go.AddComponent<SkinIconController>();
        icon.image = go.AddComponent<Image>();
        icon.minTier = 3;
        icon.maxTier = 4;
        go.SetActive(true);

        var seen = new HashSet<string> { icon.image.sprite.name };
        float turned = 0;
        float end = Time.time + 2;
        while (Time.time < end)
        {
            PlayerLoop.Step();
            seen.Add(icon.image.sprite.name);
            float y = go.transform.localEulerAngles.y;
            turned = Mathf.Max(turned, Mathf.Min(y, 360 - y));
        }
        Assert.Subset(new HashSet<string> { "skin4_icon", "skin5_icon" }, seen);
        Assert.True(turned > 85, turned.ToString());
    }

    [Fact]
    public void SetDirtyRebuildsItsGraphicEveryFrameSoAGradientFollowsItsColours()
    {
        TestWorld.Begin(false);
        var glow = new GameObject("Glow");
        glow.AddComponent<RectTransform>().sizeDelta = new Vector2(100, 20);
        var image = glow.AddComponent<Image>();
        var gradient = image.gameObject.AddComponent<UITextGradient>();
        gradient.m_color1 = Color.red;
        image.gameObject.AddComponent<SetDirty>().m_graphic = image;
        PlayerLoop.Step();
        gradient.m_color1 = Color.green;
        PlayerLoop.Step();
        var white = Color.white;
        UiComponentTests.AssertColors(new[] { Color.green, Color.green, white, white }, UiComponentTests.Colors(image));
    }
}
