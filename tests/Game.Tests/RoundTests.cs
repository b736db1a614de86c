using System.Linq;
using NORDERIO;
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
    internal static QuantumGame PlayRound()
    {
        PartyTests.Click("PlayButton");
        TestWorld.WaitState("MATCHMAKING");
        TestWorld.RunUntil(() => QuantumRunner.Default != null && SceneManager.GetActiveScene().name == "level1_race", 30);
        return QuantumRunner.Default.Game;
    }

    [Fact]
    public void PlayConnectsShowsStatusCancelGoesBackAndAFullCountdownStartsTheLevelWithSavedLooks()
    {
        TestWorld.BeginOnPlay();
        PlayerPrefs.SetString("USER_EMOTE0", "emote_gg");
        PlayerPrefs.SetString("USER_FOOTSTEPS", "footsteps_smoke");
        PartyTests.Click("PlayButton");
        TestWorld.WaitState("MATCHMAKING");
        var matchmaking = Object.FindObjectOfType<MatchmakingMenuController>();
        TestWorld.RunUntil(() => matchmaking.statusLabel.text == "Players 1/32 - starting in 15s");
        PartyTests.Click("CancelButton");
        TestWorld.WaitState("PLAY_VIEW");
        Assert.False(MultiplayerRoomManager.GetPhotonClient().IsConnected);

        // The pad's cancel: a first press makes the pad the input, the next one cancels.
        PartyTests.Click("PlayButton");
        TestWorld.WaitState("MATCHMAKING");
        var padCancel = KeyCode.Joystick1Button0 + 1;
        UnityEngine.Input.SetJoystickNames("Controller (Xbox One For Windows)");
        try
        {
            TestWorld.RunUntil(() =>
            {
                UnityEngine.Input.SetKey(padCancel, !UnityEngine.Input.GetKey(padCancel));
                return MenuStateController.Instance.GetCurrentState() == "PLAY_VIEW";
            });
        }
        finally
        {
            UnityEngine.Input.SetKey(padCancel, false);
            UnityEngine.Input.SetJoystickNames();
        }
        TestWorld.WaitState("PLAY_VIEW");
        Assert.False(MultiplayerRoomManager.GetPhotonClient().IsConnected);

        PartyTests.Click("PlayButton");
        TestWorld.WaitState("MATCHMAKING");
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

    // In the simulation's place: a player entity with the level's player view.
    internal static EntityRef AddPlayer(Frame frame, int player, FallGirl fallGirl)
    {
        var entity = frame.Create();
        fallGirl.Player = player;
        fallGirl.IsPlayer = true;
        frame.Set(entity, fallGirl);
        frame.Set(entity, new PhysicsBody3D());
        frame.Set(entity, new View { Current = new AssetRef { Id = Resources.Load<EntityViewAsset>("DB/PlayerView").AssetObject.Guid } });
        return entity;
    }

    internal static PlayerVisualController ViewOf(int player)
    {
        return Object.FindObjectsOfType<PlayerVisualController>().FirstOrDefault(v => v.GetPlayer() == player);
    }

    [Fact]
    public unsafe void RoundSendsCameraTurnedInputShowsPlayersEmotesPowerupPingSpectatesAndLeaves()
    {
        TestWorld.BeginOnPlay();
        PlayerPrefs.SetString("USER_SKIN", "SKIN3");
        PlayerPrefs.SetString("USER_COLOR", "COLOR2");
        PlayerPrefs.SetString("USER_FOOTSTEPS", "footsteps_fire");
        var game = PlayRound();
        var frame = game.Frames.Verified;
        frame.SetPlayerData(1, new RuntimePlayer { Nickname = "Rivål", SkinID = "SKIN1", colorID = "COLOR1", AnimationID = "animation1", FootstepID = "footsteps_smoke" });
        var local = AddPlayer(frame, 0, new FallGirl { Sliding = true, EffectID = -1 });
        AddPlayer(frame, 1, new FallGirl());
        TestWorld.RunUntil(() => ViewOf(0) != null && ViewOf(1) != null && GameTargetManager.Instance.GetTarget() == ViewOf(0));
        PlayerLoop.Step();

        var ui = UIController.Instance;
        var tags = ui.playerNameRoot.GetComponentsInChildren<PlayerNameHelper>().Select(t => t.GetComponent<TextMeshProUGUI>().text).OrderBy(t => t);
        Assert.Equal(new[] { "Player", "Rivl" }, tags);
        // The saved looks, from the level's own SkinManager.
        var skin = ViewOf(0).skinHelper;
        Assert.Equal(new[] { "SKIN3" }, TestWorld.ShownSkins(skin));
        Assert.Equal(Resources.Load<SkinColorDef>("Skins/COLOR2").color, skin.transform.Find("SKIN3").GetComponent<SkinnedMeshRenderer>().material.GetColor("_SkinColor"));
        Assert.True(ViewOf(0).footSteps.transform.Find("Fire").gameObject.activeSelf);
        Assert.Equal(Animator.StringToHash("Slide"), skin.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash);
        Assert.Equal(0, (int)GameTargetManager.Instance.GetLocalPlayerID());
        Assert.Equal("Ping 21", ui.pingLabel.text);

        UnityEngine.Input.SetKey(KeyCode.W, true);
        UnityEngine.Input.SetKey(KeyCode.Space, true);
        PlayerLoop.Step();
        UnityEngine.Input.SetKey(KeyCode.W, false);
        UnityEngine.Input.SetKey(KeyCode.Space, false);
        var forward = Camera.main.transform.forward;
        var move = frame.GetPlayerInput(0)->MoveInput;
        Assert.Equal(new Vector2(forward.x, forward.z).normalized.x, move.X.AsFloat, 2);
        Assert.Equal(new Vector2(forward.x, forward.z).normalized.y, move.Y.AsFloat, 2);
        Assert.True(frame.GetPlayerInput(0)->Jump);

        game.RaiseEvent(new EventEmoteStateChanged { Player = 0, Active = true });
        game.RaiseEvent(new EventPowerupCollected { Player = 0, PowerUp = 2 });
        PlayerLoop.Step();
        Assert.True(ui.powerupController.powerupIcon.gameObject.activeSelf);
        Assert.Same(ui.powerupController.jetpackIcon, ui.powerupController.powerupIcon.sprite);
        UnityEngine.Input.SetKey(KeyCode.Alpha2, true);
        PlayerLoop.Step();
        UnityEngine.Input.SetKey(KeyCode.Alpha2, false);
        var emote = Assert.IsType<CommandEmote>(frame.GetPlayerCommand(0));
        Assert.Equal(local, emote.fgEntity);
        Assert.Equal(2, emote.emoteID);

        // A map obstacle's view: the door shows open on its own event.
        var door = new GameObject("Door").AddComponent<DoorVisualController>();
        door.doorView = door.gameObject.AddComponent<EntityView>();
        door.doorView.EntityRef = frame.Create();
        door.closedIndicator = new GameObject("Closed");
        door.openIndicator = new GameObject("Open");
        PlayerLoop.Step();
        game.RaiseEvent(new EventDoorOpened { Door = door.doorView.EntityRef, IsFake = false });
        game.RaiseEvent(new EventPlayerHit { Position = new FPVector3(0, 1, 0) });
        PlayerLoop.Step();
        Assert.True(door.openIndicator.activeSelf);
        Assert.False(door.closedIndicator.activeSelf);
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "hitEffectPrefab(Clone)");

        // With a pad as the input and its stick at rest, a touch drag turns the camera and holds off auto-follow that frame.
        UnityEngine.Input.SetJoystickNames("Controller (Xbox One For Windows)");
        try
        {
            TestWorld.RunUntil(() =>
            {
                UnityEngine.Input.SetKey(KeyCode.Joystick1Button0, !UnityEngine.Input.GetKey(KeyCode.Joystick1Button0));
                return InputHandler.Instance.CurrentControllertype != ControllerType.KeyboardAndMouse;
            });
            UnityEngine.Input.SetKey(KeyCode.Joystick1Button0, false);
            frame.Set(local, new FallGirl { Player = 0, IsPlayer = true, IsMoving = true });
            var follow = Camera.main.GetComponent<CameraFollow>();
            float yaw = follow.yAngle;
            follow.rotateAreas[0].OnDrag(new UnityEngine.EventSystems.PointerEventData { delta = new Vector2(20, 0) * Screen.height / 720f });
            PlayerLoop.Step();
            Assert.Equal(yaw + 20f, follow.yAngle, 3);
        }
        finally
        {
            UnityEngine.Input.SetJoystickNames();
        }

        // Out of the round: the camera follows the player still running.
        frame.ResolveList(frame.Global->Eliminated).Add(0);
        frame.Set(local, new FallGirl { Player = 0, IsPlayer = true, Finished = 1 });
        game.RaiseEvent(new EventPlayerEliminated { Player = 0 });
        TestWorld.RunUntil(() => GameTargetManager.Instance.IsSpectating() && GameTargetManager.Instance.GetTarget() == ViewOf(1));
        Assert.True(GameTargetManager.Instance.IsEliminated());
        Assert.True(ui.leaveRoot.activeSelf);

        PartyTests.Click("LeaveButton");
        TestWorld.RunUntil(() => SceneManager.GetActiveScene().name == "menu" && !MultiplayerRoomManager.GetPhotonClient().IsConnected);
        Assert.Null(QuantumRunner.Default);

        // The next match starts with nobody out.
        TestWorld.WaitState("REWARDS_VIEW");
        MenuStateController.Instance.OpenState("PLAY_VIEW");
        TestWorld.WaitState("PLAY_VIEW");
        PlayRound();
        Assert.False(GameTargetManager.Instance.IsEliminated());
    }

    // Ends the round as the simulation would and waits for the results screen.
    internal static unsafe RoundResultVisualController EndRound(QuantumGame game, int round, int[] winners, int[] losers)
    {
        var frame = game.Frames.Verified;
        foreach (int w in winners) frame.ResolveList(frame.Global->Winners).Add(w);
        foreach (int l in losers) frame.ResolveList(frame.Global->Losers).Add(l);
        frame.Global->GameEnd = true;
        game.RaiseEvent(new EventGameEnd { RoundNumber = round });
        PlayerLoop.Step();
        float ended = Time.time;
        var results = GameManager.Instance.roundResults;
        TestWorld.RunUntil(() => results.activeSelf);
        Assert.True(Time.time - ended >= 4f);
        Assert.True(GameManager.roundEnd);
        UnityEngine.Input.SetKey(KeyCode.W, true);
        PlayerLoop.Step();
        UnityEngine.Input.SetKey(KeyCode.W, false);
        Assert.Equal(0f, frame.GetPlayerInput(0)->MoveInput.Magnitude.AsFloat);
        Assert.False(UIController.Instance.gameObject.activeSelf);
        Assert.Null(ViewOf(0));
        return results.GetComponent<RoundResultVisualController>();
    }

    internal static QuantumGame PlayingWithRival()
    {
        var game = QuantumRunner.Default.Game;
        game.Frames.Verified.SetPlayerData(1, new RuntimePlayer { Nickname = "Rival", SkinID = "SKIN1", colorID = "COLOR1", AnimationID = "animation1", FootstepID = "footsteps_smoke" });
        AddPlayer(game.Frames.Verified, 0, new FallGirl());
        AddPlayer(game.Frames.Verified, 1, new FallGirl());
        TestWorld.RunUntil(() => ViewOf(0) != null && ViewOf(1) != null);
        return game;
    }

    [Fact]
    public void QualifiedPlayerGoesOnToTheNextRoundAndAPlayerOutGoesBackToTheMenu()
    {
        TestWorld.BeginOnPlay();
        PlayRound();
        var game = PlayingWithRival();
        // Two qualify: the round's tiles, then the next round's level.
        var results = EndRound(game, 1, new[] { 0, 1 }, new int[0]);
        Assert.Equal(2, results.playerRoot.GetComponentsInChildren<RoundResultTileHelper>().Length);
        TestWorld.RunUntil(() => QuantumRunner.Default != null && QuantumRunner.Default.Game != game);
        Assert.Equal("level1_race", SceneManager.GetActiveScene().name);
        Assert.Equal(1, MultiplayerRoomManager.Instance.GetWonRounds());

        // One winner, not this player: the winner screen, then back to the menu, which opens the rewards.
        game = PlayingWithRival();
        Assert.False(GameManager.roundEnd);
        results = EndRound(game, 2, new[] { 1 }, new[] { 0 });
        Assert.Equal("Rival", results.winnerLabel.text);
        TestWorld.RunUntil(() => SceneManager.GetActiveScene().name == "menu" && MenuStateController.Instance != null);
        Assert.Null(QuantumRunner.Default);
        Assert.Equal(1, MultiplayerRoomManager.Instance.GetWonRounds());
        Assert.Equal("REWARDS_VIEW", MenuStateController.defaultMenuState);
        TestWorld.WaitState("REWARDS_VIEW");
        var rewards = Object.FindObjectOfType<RewardsViewController>();
        TestWorld.RunUntil(() => rewards.rewardRoot.activeSelf);
        Assert.Equal("+" + User.Me.Experience, rewards.xpCount.text);
    }
}
