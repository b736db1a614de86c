/*
 * Shows the party lobby: the party code, the player list with host tags and kick buttons, and a
 * start button active only for the master client. Each LateUpdate first checks for a Photon client
 * with a current room. On the first frame without one, it sets connectionLost, shows a wait popup
 * and calls ReconnectToParty. While connectionLost holds, it only waits for a room to return. When
 * connected, it rebuilds the list about once a second, leaves if the local player carries a KICK
 * property, and lets the master start with two or more players.
 */
using System;
using UnityEngine;
using TMPro;
using Photon.Realtime;
using ExitGames.Client.Photon;

public class PartyViewController : MonoBehaviour
{
    public TextMeshProUGUI partyCode;
    public TextMeshProUGUI playerCount;
    public Transform itemRoot;
    public GameObject playerItemPrefab;
    public GameObject startButton;
    bool connectionLost = false;
    public TextMeshProUGUI version;
    public TextMeshProUGUI server;
    public void OnEnable()
    {
        version.text = I2.Loc.LocalizationManager.GetTranslation("GAME_VERSION") + MultiplayerRoomManager.GetVersion();
        server.text = "Server: " + PlayerPrefs.GetString("PHOTON_REGION", "EU");
    }

    /// <summary>
    /// It starts at 1 so the first connected frame passes the check after any positive deltaTime
    /// and builds the list at once.
    /// </summary>
    float checkTimer = 1f;
    public void LateUpdate()
    {
        var client = MultiplayerRoomManager.GetPhotonClient();
        // The connectionLost flag limits the reconnect request to once per loss instead of once
        // per frame.
        if (connectionLost == false && (client == null || client.CurrentRoom == null))
        {
            partyCode.text = I2.Loc.LocalizationManager.GetTranslation("CONNECTION_LOST");
            connectionLost = true;
            PopupManager.Instance.OpenPopup("WaitPopup", 0).SetHeaderAndContent(I2.Loc.LocalizationManager.GetTranslation("RECONNECTING"), "");
            MultiplayerRoomManager.Instance.ReconnectToParty();
            return;
        }
        else if(connectionLost)
        {
            if(client != null && client.CurrentRoom != null)
            {
                PopupManager.Instance.ClosePopup("WaitPopup");
                connectionLost = false;
            }
            return;
        }
        partyCode.text = MultiplayerRoomManager.Instance.GetPartyCode();
        checkTimer += Time.deltaTime;
        if (checkTimer > 1)
        {
            // A host's PlayerItemHelper sets this property; on seeing it, this client leaves the
            // same way the leave button does.
            if (client.LocalPlayer.CustomProperties.ContainsKey("KICK"))
            {
                OnLeaveButton();
                return;
            }
            checkTimer = 0;
            UpdatePlayerList();
        }
        NetUtils.SetActiveFast(startButton, client.LocalPlayer.IsMasterClient);
    }

    void UpdatePlayerList()
    {
        var client = MultiplayerRoomManager.GetPhotonClient();
        var players = client.CurrentRoom.Players;
        GameManager.ClearChildren(itemRoot);
        bool masterClient = client.LocalPlayer.IsMasterClient;
        var originalMaster = MultiplayerRoomManager.Instance.GetPartyMaster();
        // This is true only when this client is master but its nickname differs from the stored
        // party master. For example, if the master role passed to B while A rejoins, B hands
        // master back to A when A appears in the list.
        bool correctMaster = masterClient && !String.IsNullOrEmpty(originalMaster) && client.LocalPlayer.NickName != originalMaster;
        foreach (var player in players)
        {
            var go = Instantiate(playerItemPrefab, itemRoot);
            var helper = go.GetComponent<PlayerItemHelper>();
            helper.SetData(player.Value, masterClient && player.Value != client.LocalPlayer);
            if (correctMaster && player.Value.NickName == originalMaster)
            {
                client.CurrentRoom.SetMasterClient(player.Value);
                Debug.Log("Try master assign");
            }
        }
        // The count is shown against a fixed 32 in the label text.
        playerCount.text = players.Count + "/32";
    }

    public void OnPlayButton()
    {
        var client = MultiplayerRoomManager.GetPhotonClient();
        int minPlayers = 2;
        bool localMaster = client.LocalPlayer.IsMasterClient;
        // Both a master alone in the room and any non-master get the AT_LEAST_TWO_PLAYERS popup
        // instead.
        if (localMaster && client.CurrentRoom.PlayerCount >= minPlayers)
        {
            MultiplayerRoomManager.Instance.MasterStartParty();
        }
        else
        {
            PopupManager.Instance.OpenPopup("InfoPopup", 0).SetHeaderAndContent(I2.Loc.LocalizationManager.GetTranslation("ERROR_HEADER"), I2.Loc.LocalizationManager.GetTranslation("AT_LEAST_TWO_PLAYERS"));
        }
    }

    public void OnLeaveButton()
    {
        MultiplayerRoomManager.Instance.ClearParty();
        MultiplayerRoomManager.Instance.Disconnect();
        MenuStateController.Instance.OpenState("PLAY_VIEW");
    }
}
