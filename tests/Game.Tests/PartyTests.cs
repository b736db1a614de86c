using System;
using System.Linq;
using System.Reflection;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PartyTests
{
    // A second player in the same process: another MultiplayerRoomManager, kept off the scene (its object is
    // inactive, so it is no rival singleton), whose frame the test runs; it connects under its own name.
    public class Peer : IDisposable
    {
        static readonly MethodInfo update = typeof(MultiplayerRoomManager).GetMethod("Update", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly FieldInfo clientField = typeof(MultiplayerRoomManager).GetField("client", BindingFlags.Instance | BindingFlags.NonPublic);
        readonly GameObject holder;
        public readonly MultiplayerRoomManager Manager;
        public readonly string Name;

        public Peer(string name)
        {
            Name = name;
            holder = new GameObject("Peer");
            holder.SetActive(false);
            Manager = holder.AddComponent<MultiplayerRoomManager>();
        }

        public LoadBalancingClient Client => (LoadBalancingClient)clientField.GetValue(Manager);

        public void As(Action action)
        {
            string own = User.Me.Username;
            User.Me.Username = Name;
            try { action(); }
            finally { User.Me.Username = own; }
        }

        public void Step()
        {
            update.Invoke(Manager, null);
        }

        public void Dispose()
        {
            Manager.Disconnect();
            Step();
        }
    }

    public static void WaitState(string state, Peer peer = null)
    {
        TestWorld.RunUntil(() =>
        {
            peer?.Step();
            return MenuStateController.Instance.GetCurrentState() == state && !MenuStateController.Instance.IsOpeningState;
        });
    }

    public static void Click(string name)
    {
        UnityEngine.Object.FindObjectsOfType<Button>().First(b => b.name == name).onClick.Invoke();
    }

    // The host makes a party; this player opens PARTY_INIT to join it.
    static PartyInitViewController OpenPartyInitBeside(Peer host)
    {
        host.As(() => host.Manager.CreateParty());
        TestWorld.RunUntil(() => { host.Step(); return host.Manager.InPartyRoom(); });
        Click("PartyButton");
        WaitState("PARTY_INIT");
        return UnityEngine.Object.FindObjectOfType<PartyInitViewController>();
    }

    static PartyViewController OpenPartyView(Peer peer = null)
    {
        WaitState("PARTY_VIEW", peer);
        TestWorld.RunUntil(() =>
        {
            peer?.Step();
            return !PopupManager.Instance.IsPopupOpen("WaitPopup");
        });
        return UnityEngine.Object.FindObjectOfType<PartyViewController>();
    }

    static string[] Names(PartyViewController view)
    {
        return view.itemRoot.GetComponentsInChildren<PlayerItemHelper>().Select(i => i.name.text).OrderBy(n => n).ToArray();
    }

    [Fact]
    public void CreateButtonMakesPartyRoomAndPartyViewShowsCodeVersionAndServer()
    {
        TestWorld.BeginOnPlay();
        Click("PartyButton");
        WaitState("PARTY_INIT");
        Click("CreateButton");
        Assert.True(PopupManager.Instance.IsPopupOpen("WaitPopup"));

        var view = OpenPartyView();
        string code = MultiplayerRoomManager.Instance.GetPartyCode();
        Assert.Matches("^[0-9]{5}$", code);
        Assert.True(MultiplayerRoomManager.Instance.InPartyRoom());
        Assert.Equal(code, view.partyCode.text);
        Assert.Equal("GAME_VERSION" + Application.version, view.version.text);
        Assert.Equal("Server: EU", view.server.text);
        Assert.Equal(User.Me.Username, MultiplayerRoomManager.Instance.GetPartyMaster());
    }

    [Fact]
    public void CodeJoinsTheSameRoomWrongCodeShowsErrorAndLostConnectionRejoins()
    {
        TestWorld.BeginOnPlay();
        using (var peer = new Peer("Host"))
        {
            var init = OpenPartyInitBeside(peer);
            init.codeField.text = "1";
            Click("JoinButton");
            TestWorld.RunUntil(() => PopupManager.Instance.IsPopupOpen("InfoPopup") && !PopupManager.Instance.IsPopupOpen("WaitPopup"));
            Assert.Equal("JOIN_PARTY_ERROR", TestWorld.Popup("InfoPopup").content.text);
            Assert.Equal("PARTY_INIT", MenuStateController.Instance.GetCurrentState());

            init.codeField.text = peer.Manager.GetPartyCode();
            Click("JoinButton");
            var view = OpenPartyView(peer);
            var client = MultiplayerRoomManager.GetPhotonClient();
            Assert.Equal(peer.Client.CurrentRoom.Name, client.CurrentRoom.Name);
            Assert.Equal("Host", MultiplayerRoomManager.Instance.GetPartyMaster());
            TestWorld.RunUntil(() => { peer.Step(); return peer.Client.CurrentRoom.PlayerCount == 2 && view.playerCount.text == "2/32"; });

            client.SimulateConnectionLoss(true);
            TestWorld.RunUntil(() => { peer.Step(); return view.partyCode.text == "CONNECTION_LOST" && PopupManager.Instance.IsPopupOpen("WaitPopup"); });
            TestWorld.RunUntil(() => { peer.Step(); return !PopupManager.Instance.IsPopupOpen("WaitPopup") && view.partyCode.text == peer.Manager.GetPartyCode(); });
            Assert.NotSame(client, MultiplayerRoomManager.GetPhotonClient());
            Assert.Equal(peer.Client.CurrentRoom.Name, MultiplayerRoomManager.GetPhotonClient().CurrentRoom.Name);
        }
    }

    [Fact]
    public void LobbyListsPlayersMasterAloneCannotStartHandsMasterBackAndKickedPlayerLeaves()
    {
        TestWorld.BeginOnPlay();
        using (var peer = new Peer("Host"))
        {
            OpenPartyInitBeside(peer).codeField.text = peer.Manager.GetPartyCode();
            Click("JoinButton");
            var view = OpenPartyView(peer);
            string me = User.Me.Username;
            TestWorld.RunUntil(() => { peer.Step(); return Names(view).Length == 2; });
            Assert.Equal(new[] { "Host(HOST)", me }.OrderBy(n => n), Names(view));
            Assert.False(view.startButton.activeSelf);
            Assert.All(view.itemRoot.GetComponentsInChildren<PlayerItemHelper>(), i => Assert.False(i.kickButton.activeSelf));

            // The host drops out: this player becomes master, but can't start alone.
            peer.Manager.Disconnect();
            TestWorld.RunUntil(() => view.startButton.activeSelf && Names(view).Length == 1);
            Assert.Equal(me + "(HOST)", Names(view)[0]);
            Click("StartButton");
            TestWorld.RunUntil(() => PopupManager.Instance.IsPopupOpen("InfoPopup"));
            Assert.Equal("AT_LEAST_TWO_PLAYERS", TestWorld.Popup("InfoPopup").content.text);

            // Back in the room, the recorded party master gets the master client back.
            peer.As(() => peer.Manager.ReconnectToParty());
            TestWorld.RunUntil(() => { peer.Step(); return peer.Manager.InPartyRoom() && peer.Client.LocalPlayer.IsMasterClient && Names(view).Contains("Host(HOST)"); });
            Assert.False(view.startButton.activeSelf);

            var item = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Party/PlayerItem")).GetComponent<PlayerItemHelper>();
            item.SetData(peer.Client.CurrentRoom.Players.Values.First(p => p.NickName == me), true);
            Assert.True(item.kickButton.activeSelf);
            item.kickButton.GetComponent<Button>().onClick.Invoke();
            WaitState("PLAY_VIEW", peer);
            Assert.Null(MultiplayerRoomManager.Instance.GetPartyCode());
            Assert.False(MultiplayerRoomManager.GetPhotonClient().IsConnected);
            TestWorld.RunUntil(() => { peer.Step(); return peer.Client.CurrentRoom.PlayerCount == 1; });
        }
    }

    [Fact]
    public void StartedPartyPlaysARoundAndIsMadeAgainOnTheNextPartyInit()
    {
        TestWorld.BeginOnPlay();
        using (var peer = new Peer("Guest"))
        {
            Click("PartyButton");
            WaitState("PARTY_INIT");
            Click("CreateButton");
            var view = OpenPartyView();
            string code = MultiplayerRoomManager.Instance.GetPartyCode();
            peer.As(() => peer.Manager.JoinParty(code));
            TestWorld.RunUntil(() => { peer.Step(); return peer.Manager.InPartyRoom() && view.playerCount.text == "2/32"; });

            Click("StartButton");
            TestWorld.RunUntil(() => MultiplayerRoomManager.Instance.CheckPartyNext() && MenuStateController.Instance.GetCurrentState() == "MATCHMAKING");
            TestWorld.RunUntil(() => QuantumRunner.Default != null && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "level1_race");
            Assert.False(MultiplayerRoomManager.GetPhotonClient().CurrentRoom.IsOpen);

            // Everyone leaves the round's room; the next PARTY_INIT makes the party again under its code.
            peer.Manager.Disconnect();
            MultiplayerRoomManager.Instance.ManualLeave();
            TestWorld.RunUntil(() => MenuStateController.Instance != null);
            MenuStateController.Instance.OpenState("PARTY_INIT");
            Assert.Equal("RECONNECTING_TO_PARTY", TestWorld.Popup("WaitPopup").header.text);
            Assert.False(MultiplayerRoomManager.Instance.CheckPartyNext());
            view = OpenPartyView();
            Assert.Equal(code, view.partyCode.text);
            Assert.True(view.startButton.activeSelf);
        }
    }
}
