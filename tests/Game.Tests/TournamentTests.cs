using System;
using System.Collections.Generic;
using System.Linq;
using Nornevia.Backbone;
using Nornevia.Backbone.User;
using UnityEngine;
using Xunit;

public class TournamentTests
{
    static void RunFor(float seconds)
    {
        float end = Time.time + seconds;
        TestWorld.RunUntil(() => Time.time >= end);
    }

    static string BackboneLoginId => BackboneManager.Client.User?.GetLoginId(LoginProvider.Platform.CustomExternal);

    [Fact]
    public void SdkSignsInOnceTheLevelIsReachedAsTheBackendUserAndKeepsItsName()
    {
        TestWorld.Begin();
        BackboneIntegration.requiredLevel = 1;
        TestWorld.RunUntil(TestWorld.LoggedIn);
        RunFor(3);
        Assert.False(BackboneManager.IsInitialized);

        BackboneIntegration.requiredLevel = 0;
        TestWorld.RunUntil(() => BackboneManager.IsUserLoggedIn);
        Assert.Equal(User.Me.Id.ToString(), BackboneLoginId);
        Assert.Equal(User.Me.Username, BackboneManager.Client.User.UserNick);

        BackboneManager.Client.Login(LoginProvider.CustomExternal(true, "Other", new KeyValuePair<string, object>("userId", "424242"))).Run(BackboneManager.Instance);
        TestWorld.RunUntil(() => BackboneLoginId == "424242");
        TestWorld.RunUntil(() => BackboneLoginId == User.Me.Id.ToString());

        User.Me.Username = "Renamed";
        TestWorld.RunUntil(() => BackboneManager.Client.User.UserNick == "Renamed");
    }

    [Fact]
    public void SdkStaysOffInBetaUnlessEnabled()
    {
        TestWorld.Begin();
        Backend.Instance.ServerInfo.serverType = ServerType.BETA;
        TestWorld.RunUntil(TestWorld.LoggedIn);
        RunFor(3);
        Assert.False(BackboneManager.IsInitialized);
    }
}
