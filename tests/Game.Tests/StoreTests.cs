using System;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;
using NORDERIO;
using Steamworks;
using UnityEngine;
using Xunit;

public class StoreTests
{
    // Steam as Init leaves it: the licence check always asks for a relaunch, so the test takes up after
    // it, with a Steam user signed in on the stand-in. Shutdown (on the next Reset) signs the user out.
    static SteamHandler SteamUp(ulong steamId, string persona)
    {
        SteamAPI.SignInForTest(steamId, persona);
        Assert.True(SteamAPI.Init());
        var steam = SteamHandler.Instance;
        typeof(SteamHandler).GetProperty("Initialized").SetValue(steam, true);
        return steam;
    }

    [Fact]
    public void SteamUserLogsInUnderSteamIdAndShopSendsSteamLanguageName()
    {
        HttpRequest init = null;
        Action<HttpRequest> seen = r => { if (r.Path.StartsWith("/economy/steam/inittxnv3")) init = r; };
        Backend.OnResponse += seen;
        try
        {
            TestWorld.Begin();
            var steam = SteamUp(76561198000000042, "Tester");
            TestWorld.RunUntil(TestWorld.LoggedIn);
            Assert.Equal("steam_76561198000000042", User.Me.DeviceId);
            Assert.Equal("Tester", steam.UserNickname);

            I2.Loc.LocalizationManager.CurrentLanguageCode = "de";
            var tile = new GameObject("Tile").AddComponent<ShopItemHelper>();
            typeof(ShopItemHelper).GetField("productID", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(tile, "gem_pack1");
            tile.BuyItem();
            TestWorld.RunUntil(() => init != null);
            var body = JObject.Parse(Encoding.UTF8.GetString(init.RequestBody));
            Assert.Equal("gem_pack1", (string)body["IapName"]);
            Assert.Equal("german", (string)body["LanguageCode"]);
            Assert.Equal("de", steam.ConvertToLanguageCode((string)body["LanguageCode"]));
        }
        finally
        {
            Backend.OnResponse -= seen;
            I2.Loc.LocalizationManager.CurrentLanguageCode = "en";
            ShopViewController.cachedIAPProductID = string.Empty;
        }
    }
}
