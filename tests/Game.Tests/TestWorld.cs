// Test ground: each test starts from a clean Unity world with its own PlayerPrefs folder, and the
// backend stand-in runs in-process on a free loopback port. Tests run one at a time.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestWorld
{
    static BackendServer server;

    public static BackendServer Server
    {
        get
        {
            if (server == null)
            {
                server = new BackendServer();
                int port = FreePort();
                server.Start(port);
                Environment.SetEnvironmentVariable("BACKEND_PORT", port.ToString());
            }
            return server;
        }
    }

    public static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    // A clean world; with boot, the menu scene is loaded as the start does.
    public static void Begin(bool boot = true)
    {
        _ = Server;
        string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", data);
        MenuStateController.defaultMenuState = "LOGIN_VIEW";
        PlayerLoop.Reset();
        if (boot)
        {
            SceneManager.LoadScene("menu");
        }
    }

    public static bool LoggedIn()
    {
        return Backend.Instance != null && Backend.Instance.HasLoggedIn;
    }

    public static void RunUntil(Func<bool> condition, double seconds = 20)
    {
        Assert.True(PlayerLoop.RunUntil(condition, seconds), "condition not reached in time");
    }

    // The menu on this screen, once it has slid in.
    public static void WaitState(string state)
    {
        RunUntil(() => MenuStateController.Instance.GetCurrentState() == state && !MenuStateController.Instance.IsOpeningState);
    }

    public static void OpenState(string state)
    {
        MenuStateController.Instance.OpenState(state);
        WaitState(state);
    }

    // Logged in, on PLAY_VIEW, opened through LOGIN_VIEW's link.
    public static void BeginOnPlay()
    {
        Begin();
        RunUntil(LoggedIn);
        UnityEngine.Object.FindObjectOfType<MenuLink>().GetComponent<Button>().onClick.Invoke();
        WaitState("PLAY_VIEW");
    }

    // The skins that a character shows.
    public static string[] ShownSkins(SkinHelper helper)
    {
        return helper.skins.Where(s => s.charRoot.activeSelf).Select(s => s.skinID).ToArray();
    }

    public static PopupController Popup(string id)
    {
        return UnityEngine.Object.FindObjectsOfType<PopupController>().First(p => p.ID == id);
    }
}
