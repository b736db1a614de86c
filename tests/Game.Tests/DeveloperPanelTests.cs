using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using NORDERIO.Utility;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class DeveloperPanelTests
{
    // What Debug prints while it is open.
    internal sealed class Log : IDisposable
    {
        readonly TextWriter before = Console.Out;
        readonly StringWriter text = new StringWriter();
        readonly TextWriter writer;

        public Log()
        {
            writer = TextWriter.Synchronized(text);
            Console.SetOut(writer);
        }

        public string Text
        {
            get { lock (writer) return text.ToString(); }
        }

        public void Dispose()
        {
            Console.SetOut(before);
        }
    }

    // A serialized field set as the scene would set it.
    static void Wire(Component component, string field, object value)
    {
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);
    }

    static TextMeshProUGUI Label(string name)
    {
        return new GameObject(name).AddComponent<TextMeshProUGUI>();
    }

    // Presses a panel's button and waits for the backend's answer (from the path given) to reach it.
    static HttpRequest Press(Action button, string path = "/")
    {
        HttpRequest reply = null;
        Action<HttpRequest> seen = r => { if (r.Path.StartsWith(path)) reply = r; };
        Backend.OnResponse += seen;
        try
        {
            button();
            TestWorld.RunUntil(() => reply != null);
        }
        finally
        {
            Backend.OnResponse -= seen;
        }
        return reply;
    }

    [Fact]
    public void BackendPanelButtonsMakeTheirCallsAndShowOrLogTheAnswers()
    {
        using var log = new Log();
        TestWorld.Begin();
        TestWorld.RunUntil(TestWorld.LoggedIn);
        string friend = AccountTests.OtherPlayer("Friend", 0, 0, "FI")["Id"].ToString();

        var panel = new GameObject("BackendTests").AddComponent<BackendTests>();
        panel.userNameText = Label("UserName");
        panel.friendsText = Label("Friends");
        panel.xpText = Label("XP");
        panel.userNameInput = new GameObject("UserNameInput").AddComponent<TMP_InputField>();
        panel.friendInput = new GameObject("FriendInput").AddComponent<TMP_InputField>();
        Assert.Contains("123456789012345678", log.Text);
        TestWorld.RunUntil(() => log.Text.Contains("BACKEND LOGIN SUCCESS!"));
        Assert.Equal(User.Me.Username, panel.userNameText.text);
        Assert.Equal("Skillrating: 0\nXP: 0", panel.xpText.text);

        panel.friendInput.text = friend;
        Press(panel.AddFriend);
        Assert.Equal(friend + "\n", panel.friendsText.text);
        Press(panel.RemoveFriend);
        Assert.Equal("", panel.friendsText.text);

        int gems = User.Me.GetBalance("gems");
        Press(panel.PurchaseIAP);
        Assert.Equal(gems + 1000, User.Me.GetBalance("gems"));
        Assert.Contains("SUCCESSFULLY GAVE CURRENCY", log.Text);

        Assert.Equal("[]", Press(panel.CheckPlayersTest, "/round/check").Response);

        Press(panel.InitTxnSteam);
        string order = Regex.Match(log.Text, @"ORDER ID: (\d+)").Groups[1].Value;
        TestWorld.Server.ApproveSteamOrder(order);
        Press(panel.FinalizeTxnSteam);
        Assert.Contains("gems: 100", log.Text);

        panel.userNameInput.text = "Tester" + User.Me.Id;
        Press(panel.UpdateUsername);
        Assert.Equal("Tester" + User.Me.Id, panel.userNameText.text);
        JObject stored = TestWorld.Server.UserById(User.Me.Id);
        lock (stored)
            stored["Balances"].First(b => (string)b["Name"] == "dust")["Amount"] = 100000;
        foreach (Action button in new Action[] { panel.NegativeSkinDropPurchase, panel.GetSteamPrices, panel.ClaimBPReward,
            panel.PurchasePass, panel.SkinDrop, panel.FinishRound, panel.PurchaseVideoThing, panel.PurchaseSkin, panel.PurchaseOfferSkin,
            () => panel.PurchaseSkinV4(1), panel.GetRankList, panel.GetCrownsList, panel.GetNews, panel.PurchaseSkinVariant,
            panel.ClaimPassReward, panel.PurchasePassTier })
        {
            Press(button);
        }
        Assert.Contains(string.Join(Environment.NewLine, "EUR", "199", "gem_pack1"), log.Text);
        Assert.DoesNotContain("SUCCESSFUL NEGATIVE COUNT SKIN DROP!", log.Text);
        Assert.Matches("SKIN TIER FOR REWARD SKIN: [1-9]", log.Text);

        Input.SetKey(KeyCode.B, true);
        PlayerLoop.Step();
        Input.SetKey(KeyCode.B, false);
        Assert.Contains("Seconds since: ", log.Text);

        panel.stressTest = true;
        TestWorld.RunUntil(() => Regex.Matches(log.Text, "stressResponse").Count >= 3);
        panel.stressTest = false;
        Assert.DoesNotContain("[Exception]", log.Text);
    }

    [Fact]
    public void SearchFindsOtherPlayersCheatReportsAreKeptAndALinkNeedsAnId()
    {
        TestWorld.Begin();
        TestWorld.RunUntil(TestWorld.LoggedIn);
        JObject strong = AccountTests.OtherPlayer("SearchedStrong", 50, 0, "FI");
        AccountTests.OtherPlayer("SearchedWeak", 10, 0, "FI");
        AccountTests.OtherPlayer("SearchedAway", 50, 0, "SE");

        var search = new UserSearchRequest { Username = "searched", Country = "FI", MinTrophies = 20 };
        HttpRequest found = Press(() => Backend.Instance.SearchUsers(search), "/user/search");
        Assert.Equal(new[] { (int)strong["Id"] }, JArray.Parse(found.Response).Select(u => (int)u["Id"]));

        Press(() => Backend.Instance.CheatingDetected("speed"));
        Assert.Equal(new[] { "speed" }, TestWorld.Server.UserById(User.Me.Id)["CheatReports"].Select(r => (string)r));

        HttpRequest link = Press(() => Backend.Instance.TryLinkGoogle(), "/user/link");
        Assert.Equal(400, link.ResponseCode);
        Assert.Null(TestWorld.Server.UserById(User.Me.Id)["GoogleId"]);
    }

    [Fact]
    public void InsertTestWritesOneInsertRowPerBotNameWithARatingBelow500()
    {
        TestWorld.Begin(false);
        string folder = Application.persistentDataPath, before = Directory.GetCurrentDirectory();
        InsertTest insert;
        try
        {
            Directory.SetCurrentDirectory(folder);
            insert = new GameObject("InsertTest").AddComponent<InsertTest>();
            PlayerLoop.Step();
        }
        finally
        {
            Directory.SetCurrentDirectory(before);
        }
        string sql = File.ReadAllText(Path.Combine(folder, @"C:\Users\devuser\botnameInsert.txt"));
        var names = (string[])typeof(InsertTest).GetField("names", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(insert);
        var rows = Regex.Matches(sql, @"\('([^']*)', (\d+), 'FI', 'EU', '2020-09-22', '2020-09-22', 0\),");
        Assert.StartsWith("INSERT INTO Users (Username, SkillRating, Country, Region, Created, LastLogin, IsBanned) VALUES ('SinitAbaa', ", sql);
        Assert.Equal(names, rows.Select(r => r.Groups[1].Value));
        Assert.All(rows, r => Assert.InRange(int.Parse(r.Groups[2].Value), 0, 499));
        Assert.EndsWith("0),", sql);
    }

    [Fact]
    public void ControllerTestShowsTheDeviceInUseAndItsObject()
    {
        TestWorld.Begin();
        var go = new GameObject("ControllerTest");
        go.SetActive(false);
        var panel = go.AddComponent<ControllerTestComponent>();
        var deviceName = Label("DeviceName");
        GameObject keyboard = new GameObject("KeyboardAndMouse"), pad = new GameObject("Controller");
        Wire(panel, "m_deviceName", deviceName);
        Wire(panel, "m_keyboardAndMouseObject", keyboard);
        Wire(panel, "m_controllerObject", pad);
        go.SetActive(true);
        Assert.Equal("Keyboard And Mouse", deviceName.text);
        Assert.True(keyboard.activeSelf);
        Assert.False(pad.activeSelf);

        Input.SetJoystickNames("Controller (Xbox One For Windows)");
        Input.SetKey(KeyCode.Joystick1Button0, true);
        TestWorld.RunUntil(() => pad.activeSelf);
        Assert.Equal("Controller (Xbox One For Windows)( XboxController )", deviceName.text);
        Assert.False(keyboard.activeSelf);
    }

    [Fact]
    public void FloatingTestBobsTheVisualAndShrinksTheEffectAsItRises()
    {
        TestWorld.Begin(false);
        var floating = new GameObject("Floating").AddComponent<FloatingTest>();
        floating.visualRoot = new GameObject("Visual").transform;
        floating.visualRoot.position = new Vector3(1, 2, 3);
        floating.effectRoot = new GameObject("Effect").transform;
        floating.effectRoot.localScale = new Vector3(2, 2, 2);
        floating.floatSpeed = 2;
        floating.floatDistance = 0.5f;
        float low = float.MaxValue, high = float.MinValue;
        for (int i = 0; i < 120; i++)
        {
            PlayerLoop.Step();
            Vector3 at = floating.visualRoot.position;
            float offset = at.y - 2;
            Assert.InRange(offset, -0.5001f, 0.5001f);
            Assert.Equal(1f, at.x);
            Assert.Equal(3f, at.z);
            Assert.True(Math.Abs(2 * (1 - offset) - floating.effectRoot.localScale.y) < 1e-4f);
            low = Math.Min(low, offset);
            high = Math.Max(high, offset);
        }
        Assert.True(high - low > 0.1f);
    }

    [Fact]
    public void ConsentPanelLogsWhatTheConsentServiceAnswers()
    {
        using var log = new Log();
        TestWorld.Begin();
        var panel = new GameObject("UMPPluginTest").AddComponent<UMPPluginTest>();
        panel.GetConsentStatus();
        panel.GetPurposeConsentString();
        panel.ShowForm(true);
        panel.UpdateConsentInfo();
        panel.ResetConsentInfo();
        Assert.Contains("Consent status: UNKNOWN", log.Text);
        Assert.Contains("Purpose consent string: " + Environment.NewLine, log.Text);
        Assert.Contains("Show consent form, force: True", log.Text);
        Assert.Contains("Reset UMP consent info", log.Text);
        UnityEngine.Object.Destroy(panel.gameObject);
        PlayerLoop.Step();
        Assert.DoesNotContain("[Exception]", log.Text);
    }
}
