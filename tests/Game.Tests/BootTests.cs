using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BootTests
{
    [Fact]
    public void BootAsksSharedLogsInSavesUserAndOpensPlayFromLogin()
    {
        int sharedUpdates = 0;
        Action counted = () => sharedUpdates++;
        Shared.OnSharedUpdated += counted;
        try
        {
            TestWorld.Begin();
            TestWorld.RunUntil(TestWorld.LoggedIn);
        }
        finally
        {
            Shared.OnSharedUpdated -= counted;
        }
        Assert.True(PlayerLoop.QuitRequested);
        Assert.False(NORDERIO.SteamHandler.Instance.Initialized);
        Assert.Equal(1, sharedUpdates);
        var saved = JObject.Parse(PlayerPrefs.GetString("user"));
        Assert.False(string.IsNullOrEmpty((string)saved["Token"]));
        Assert.Equal(User.Me.Token, (string)saved["Token"]);
        Assert.True(User.Me.Id > 0);

        Assert.Equal("LOGIN_VIEW", MenuStateController.Instance.GetCurrentState());
        UnityEngine.Object.FindObjectOfType<MenuLink>().GetComponent<Button>().onClick.Invoke();
        TestWorld.RunUntil(() => MenuStateController.Instance.GetCurrentState() == "PLAY_VIEW" && !MenuStateController.Instance.IsOpeningState);
        var play = UnityEngine.Object.FindObjectOfType<PlayViewController>();
        Assert.Equal(User.Me.Username, play.playerName.text);
        Assert.Equal("Server: EU", play.regionDisplay.text);
    }

    [Fact]
    public void FailedLoginIsTriedAgainEverySecondUntilTheServerAnswers()
    {
        _ = TestWorld.Server;
        string port = Environment.GetEnvironmentVariable("BACKEND_PORT");
        var failures = new List<float>();
        Action<bool> onLogin = ok => { if (!ok) failures.Add(Time.time); };
        // Shared data still comes; the login that follows goes to a port where nothing listens.
        Action deadPort = () => Environment.SetEnvironmentVariable("BACKEND_PORT", TestWorld.FreePort().ToString());
        Shared.OnSharedUpdated += deadPort;
        Backend.OnLogin += onLogin;
        try
        {
            TestWorld.Begin();
            TestWorld.RunUntil(() => failures.Count >= 3);
            Environment.SetEnvironmentVariable("BACKEND_PORT", port);
            TestWorld.RunUntil(TestWorld.LoggedIn);
        }
        finally
        {
            Shared.OnSharedUpdated -= deadPort;
            Backend.OnLogin -= onLogin;
            Environment.SetEnvironmentVariable("BACKEND_PORT", port);
        }
        for (int i = 1; i < failures.Count; i++)
        {
            Assert.True(failures[i] - failures[i - 1] >= 1f);
        }
    }

    [Fact]
    public void SignedRequestCarriesHashOverSaltIdsTokenTimestampPathAndBody()
    {
        JObject authorization = null;
        string body = null;
        TestWorld.Server.Route(@"^/tests/echo$", r =>
        {
            authorization = r.Authorization;
            body = r.Body;
            return BackendServer.Text(200, "{}");
        });
        TestWorld.Begin();
        TestWorld.RunUntil(TestWorld.LoggedIn);

        HttpRequest reply = null;
        Backend.Instance.Request("/tests/echo", req => reply = req, new JObject { ["value"] = 7 });
        TestWorld.RunUntil(() => reply != null);

        Assert.Equal(200, reply.ResponseCode);
        Assert.Equal(User.Me.Token, (string)authorization["Token"]);
        Assert.Equal(Backend.Instance.DeviceId, (string)authorization["DeviceId"]);
        string signed = "SALT_PLACEHOLDER" + authorization["DeviceId"] + authorization["GoogleId"] + authorization["Token"]
            + authorization["Timestamp"] + "/tests/echo" + body;
        Assert.Equal(NetUtils.Hash(signed), (string)authorization["Hash"]);
    }

    [Fact]
    public void MaintenanceOpensPopupPollsAndReloadsMenuWhenOver()
    {
        int sharedUpdates = 0;
        Action counted = () => sharedUpdates++;
        Shared.OnSharedUpdated += counted;
        try
        {
            BackendServer.Maintenance = true;
            TestWorld.Begin();
            TestWorld.RunUntil(() => PopupManager.Instance.IsPopupOpen("MaintenancePopup"));
            Assert.True(Backend.Instance.isMaintenance);
            float started = Time.time;

            BackendServer.Maintenance = false;
            TestWorld.RunUntil(() => sharedUpdates == 1);
            Assert.True(Time.time - started >= 30f);
            Assert.False(Backend.Instance.isMaintenance);
            Assert.Equal("LOGIN_VIEW", MenuStateController.Instance.GetCurrentState());
            Assert.False(PopupManager.Instance.IsPopupOpen("MaintenancePopup"));
        }
        finally
        {
            Shared.OnSharedUpdated -= counted;
            BackendServer.Maintenance = false;
        }
    }
}
