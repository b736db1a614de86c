using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class BackendRulesTests
{
    [Fact]
    public void CompressedRequestAndResponseBodiesRoundTrip()
    {
        TestWorld.Begin();
        Backend.Instance.ServerInfo.RequestCompression = CompressionAlgorithm.Gzip;
        Backend.Instance.ServerInfo.ResponseDecompression = CompressionAlgorithm.Brotli;
        TestWorld.RunUntil(TestWorld.LoggedIn);
        Assert.True(User.Me.Id > 0);
    }

    [Fact]
    public void UnreadableSavedUserFallsBackToTheDefaultUser()
    {
        TestWorld.Begin(boot: false);
        PlayerPrefs.SetString("user", "{not json");
        UnityEngine.SceneManagement.SceneManager.LoadScene("menu");
        TestWorld.RunUntil(TestWorld.LoggedIn);
        Assert.Equal("Player", User.Me.Username);
        Assert.Equal(User.Me.Token, (string)JObject.Parse(PlayerPrefs.GetString("user"))["Token"]);
    }

    [Fact]
    public void UnauthorizedReplyRaisesOnUnauthorizedAndSkipsTheCallback()
    {
        int unauthorized = 0;
        Action counted = () => unauthorized++;
        Backend.OnUnauthorized += counted;
        try
        {
            TestWorld.Begin();
            TestWorld.RunUntil(TestWorld.LoggedIn);
            User.Me.Token = "stale";
            bool called = false;
            Backend.Instance.Request("/onlinecheck", req => called = true);
            TestWorld.RunUntil(() => unauthorized == 1);
            PlayerLoop.Step();
            Assert.False(called);
        }
        finally
        {
            Backend.OnUnauthorized -= counted;
        }
    }
}
