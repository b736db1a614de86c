/*
 * Runs the matchmaking screen. On enable it starts matchmaking unless a party flow set fromParty,
 * and shows the saved skin and color running. Each frame it shows the room manager's status and
 * turns a cancel input into one disconnect and a step back.
 */
using I2.Loc;
using NORDERIO;
using TMPro;
using UnityEngine;

public class MatchmakingMenuController : MonoBehaviour
{
    public Animator charAnimator;
    public TextMeshProUGUI statusLabel;
    public TextMeshProUGUI waitTimeLabel;
    public SkinHelper skinHelper;

    bool m_disconnecting;

    /// <summary>
    /// A one-shot static flag that OnEnable reads and then clears. When it is true, that enable
    /// skips the ConnectToMatchmaking call.
    /// </summary>
    public static bool fromParty;

    private void OnEnable()
    {
        if (!fromParty)
        {
            MultiplayerRoomManager.Instance.ConnectToMatchmaking(User.Me.Username, null);
            
        }
        fromParty = false;

        // Falls back to SKIN1 and COLOR1 when nothing is saved in PlayerPrefs.
        string bodyID = PlayerPrefs.GetString("USER_SKIN", "SKIN1");
        string colorID = PlayerPrefs.GetString("USER_COLOR", "COLOR1");
        skinHelper.DisplaySkin(bodyID);
        skinHelper.DisplayColor(SkinManager.Instance.GetSkinColor(colorID).color);


        charAnimator.Play("Run");

        waitTimeLabel.text = LocalizationManager.GetTranslation("ESTIMATED_WAIT_TIME") + " 15s";

        m_disconnecting = false;
    }

    public void SomethingFailed(string failMessage, bool showPopup = true)
    {
        if (showPopup)
        {
            PopupManager.Instance.OpenPopup("InfoPopup").SetHeaderAndContent(LocalizationManager.GetTranslation("ERROR_HEADER"), failMessage) ;
        }
        // A forced back, so it leaves even while another state is still opening or when this state
        // blocks back.
        MenuStateController.Instance.BackInHierarchy(true);
    }

    public void Update()
    {
        statusLabel.text = MultiplayerRoomManager.Instance.GetStatus();
        // m_disconnecting makes held or repeated cancel input call OnCancelButton only once per
        // enable. OnEnable resets it.
        if (InputHandler.Instance.GetCancelButtonInput() && !m_disconnecting)
        {
            m_disconnecting = true;
            OnCancelButton();
        }
    }

    public void OnCancelButton()
    {
        Debug.Log("cancel button");
        MultiplayerRoomManager.Instance.Disconnect();
        MenuStateController.Instance.BackInHierarchy();
    }
}
