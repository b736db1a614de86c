/*
 * Drives the party entry screen and shows the game version and the chosen Photon region. Create
 * and join requests go to the room manager while a wait popup is shown. When LateUpdate sees that
 * the player is in a party room, it closes the popup and switches to PARTY_VIEW. On enable, if
 * CheckPartyNext returns true, it calls CreatePartyNext and shows a reconnecting popup.
 */
using UnityEngine;
using TMPro;

public class PartyInitViewController : MonoBehaviour
{
    public TMP_InputField codeField;
    public TextMeshProUGUI version;
    public TextMeshProUGUI server;

    public void OnEnable()
    {
        codeField.keyboardType = TouchScreenKeyboardType.NumberPad;

        version.text = I2.Loc.LocalizationManager.GetTranslation("GAME_VERSION") + MultiplayerRoomManager.GetVersion();
        // EU is shown when no region is stored; PlayViewController writes this key.
        server.text = "Server: " + PlayerPrefs.GetString("PHOTON_REGION", "EU");
        if (MultiplayerRoomManager.Instance.CheckPartyNext())
        {
            MultiplayerRoomManager.Instance.CreatePartyNext();
            PopupManager.Instance.OpenPopup(
                "WaitPopup",
                0).SetHeaderAndContent(I2.Loc.LocalizationManager.GetTranslation("RECONNECTING_TO_PARTY"), "");
        }
    }

    public void OnCreateButton()
    {
        MultiplayerRoomManager.Instance.CreateParty();
        PopupManager.Instance.OpenPopup("WaitPopup", 0).SetHeaderAndContent(I2.Loc.LocalizationManager.GetTranslation("CREATING_PARTY"), "");
    }

    public void LateUpdate()
    {
        // This is polled every frame rather than driven by an event, so it completes the create,
        // join and CreatePartyNext paths alike.
        if (MultiplayerRoomManager.Instance.InPartyRoom())
        {
            PopupManager.Instance.ClosePopup("WaitPopup");
            MenuStateController.Instance.OpenState("PARTY_VIEW");
        }
    }

    public void OnJoinButton()
    {
        MultiplayerRoomManager.Instance.JoinParty(codeField.text);
        PopupManager.Instance.OpenPopup("WaitPopup", 0).SetHeaderAndContent(I2.Loc.LocalizationManager.GetTranslation("JOINING_PARTY"), "");

        // Clearing listeners first stops repeated join presses from stacking failure handlers,
        // each of which would open another info popup.
        MultiplayerRoomManager.Instance.OnJoinRoomFailedEvent.RemoveAllListeners();
        MultiplayerRoomManager.Instance.OnJoinRoomFailedEvent.AddListener(() => {

            PopupManager.Instance.ClosePopup("WaitPopup");
            PopupManager.Instance.OpenPopup("InfoPopup", 0).SetHeaderAndContent(I2.Loc.LocalizationManager.GetTranslation("ERROR_HEADER"), I2.Loc.LocalizationManager.GetTranslation("JOIN_PARTY_ERROR"));

        });
    }
}
