using System.Linq;
using Photon.Deterministic;
using Quantum;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class RoundTests
{
    // Matchmaking from the play view until the level runs with the local player's data in the game.
    static QuantumGame PlayRound()
    {
        PartyTests.Click("PlayButton");
        PartyTests.WaitState("MATCHMAKING");
        TestWorld.RunUntil(() => QuantumRunner.Default != null && SceneManager.GetActiveScene().name == "level1_race", 30);
        return QuantumRunner.Default.Game;
    }

    [Fact]
    public void PlayConnectsShowsStatusCancelGoesBackAndAFullCountdownStartsTheLevelWithSavedLooks()
    {
        PartyTests.OpenPlayView();
        PlayerPrefs.SetString("USER_EMOTE0", "emote_gg");
        PlayerPrefs.SetString("USER_FOOTSTEPS", "footsteps_smoke");
        PartyTests.Click("PlayButton");
        PartyTests.WaitState("MATCHMAKING");
        var matchmaking = Object.FindObjectOfType<MatchmakingMenuController>();
        TestWorld.RunUntil(() => matchmaking.statusLabel.text == "Players 1/32 - starting in 15s");
        PartyTests.Click("CancelButton");
        PartyTests.WaitState("PLAY_VIEW");
        Assert.False(MultiplayerRoomManager.GetPhotonClient().IsConnected);

        PartyTests.Click("PlayButton");
        PartyTests.WaitState("MATCHMAKING");
        TestWorld.RunUntil(() => MultiplayerRoomManager.GetPhotonClient().InRoom);
        float joined = Time.time;
        TestWorld.RunUntil(() => MenuStateController.Instance.GetCurrentState() == "LOADING", 30);
        Assert.True(Time.time - joined >= 14f);
        Assert.Equal("REWARDS_VIEW", MenuStateController.defaultMenuState);
        TestWorld.RunUntil(() => QuantumRunner.Default != null && SceneManager.GetActiveScene().name == "level1_race");

        var frame = QuantumRunner.Default.Game.Frames.Verified;
        Assert.Equal(LevelType.RACE, frame.FindAsset<MapConfig>(frame.Map.UserAsset.Id).type);
        var player = frame.GetRunTimePlayer(0);
        Assert.Equal(User.Me.Username, player.Nickname);
        Assert.Equal("SKIN1", player.SkinID);
        Assert.Equal("COLOR1", player.colorID);
        Assert.Equal("animation1", player.AnimationID);
        Assert.Equal("footsteps_smoke", player.FootstepID);
        Assert.Equal(new[] { 5, 2, 3, 5 }, player.Emotes);
    }
}
