/*
 * Runs the post-round rewards screen. On enable it shows a loading state and the saved skin and
 * color, labels the result from the number of won rounds, and moves the panels to their start
 * positions. It then reports the round to the backend. On success the reward amounts are shown
 * with timed animations. On failure an error popup appears and the menu returns to the play view.
 * Claiming leads to party setup when the room manager reports a party next, and otherwise to the
 * play view.
 */
using GameAnalyticsSDK;
using I2.Loc;
using BrivoBex;
using NORDERIO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RewardsViewController : MonoBehaviour {
    public GameObject loadingRoot;
    public GameObject rewardRoot;

    public TextMeshProUGUI roundDescription;
    public TextMeshProUGUI starCount;
    public TextMeshProUGUI xpCount;
    public TextMeshProUGUI trophyCount;
    public SkinHelper skinHelper;

    public GameObject claimButton;
    public RectTransform charRoot;
    public RectTransform panel;
    
    public GameObject crownRoot;

    bool m_claimed;

    void OnEnable() {
        loadingRoot.SetActive(true);
        rewardRoot.SetActive(false);
        crownRoot.SetActive(false);
        // Saved skin and color choices, defaulting to "SKIN1" and "COLOR1" when none are stored.
        string skin = PlayerPrefs.GetString("USER_SKIN", "SKIN1");
        string color = PlayerPrefs.GetString("USER_COLOR", "COLOR1");

        skinHelper.DisplaySkin(skin);
        skinHelper.DisplayColor(SkinManager.Instance.GetSkinColor(color).color);

        int wonRounds = MultiplayerRoomManager.Instance.GetWonRounds();
        // Three won rounds is a victory and shows the crown. For example, 2 won rounds reads as
        // qualified for round 3, and 0 as round 1.
        if (wonRounds == 3) {
            roundDescription.text = LocalizationManager.GetTranslation("VICTORY");
            crownRoot.SetActive(true);
        }
        else if(wonRounds > 0) {
            roundDescription.text = LocalizationManager.GetTranslation("QUALIFIED_FOR_ROUND") + " " + (wonRounds + 1);
        }
        else {
            roundDescription.text = LocalizationManager.GetTranslation("ROUND") + " " + 1;
        }

        // Start positions for the reveal: the panel sits off to the left and invisible, the
        // character further left, and the claim button below. They are reset on every enable so
        // the animation replays.
        panel.anchoredPosition = new Vector2(-500, 30);
        panel.GetComponent<CanvasGroup>().alpha = 0;
        
        charRoot.anchoredPosition = new Vector3(-1000, 12);
        claimButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -300);

        Backend.Instance.FinishRoundV2(wonRounds, request => {
            if (request.IsSuccess) {
                loadingRoot.SetActive(false);
                rewardRoot.SetActive(true);
                Debug.Log("reward request success");
                // Amounts come from shared reward data for this number of won rounds, not from the
                // response body.
                RoundReward roundReward = Shared.Instance.sharedData.GetSharedRoundReward(wonRounds);
                starCount.text = "+" + roundReward.PassTokens;
                xpCount.text = "+" + roundReward.XP;
                trophyCount.text = "+" + roundReward.Trophies;

                ActionHandler a = GetComponent<ActionHandler>();
                // Staggered reveal: the character slides in after 0.75 s over 1 s, the panel moves
                // and fades in after 1 s over 0.6 s, and the claim button rises into place after
                // 1.5 s.
                a.Delay(.75f).MoveTo(charRoot.gameObject, new Vector3(-1000, 12), new Vector3(-371, 12), 1, TransformType.RECT_TRANSFORM, Easing.EasingType.QUINTIC_OUT);
                a.Delay(1.5f).MoveTo(claimButton, Vector3.zero, 1, TransformType.RECT_TRANSFORM, Easing.EasingType.QUINTIC_OUT);

                a.Delay(1f).MoveTo(panel.gameObject, new Vector2(-70,30), 0.6f, TransformType.RECT_TRANSFORM, Easing.EasingType.QUINTIC_OUT);
                a.Delay(1f).FadeTo(panel.gameObject, 1, 0.6f, Easing.EasingType.LINEAR);  



                GameAnalytics.NewDesignEvent("GAME:ROUND_REWARDS:SUCCESS");
                AnalyticsManager.Instance.Event("ROUND_REWARDS_SUCCESS");
            }
            else {
                Debug.Log("reward request failed");
                // On failure the rewards are never shown and the menu leaves this view straight
                // away.
                PopupManager.Instance.OpenPopup("InfoPopup", 0f).SetHeaderAndContent(LocalizationManager.GetTranslation("ERROR_HEADER"), LocalizationManager.GetTranslation("CANT_CONNECT_SERVER"));
                
                GameAnalytics.NewDesignEvent("GAME:ROUND_REWARDS:FAIL");
                AnalyticsManager.Instance.Event("ROUND_REWARDS_FAIL");
                MenuStateController.Instance.OpenState("PLAY_VIEW");
            }
        });

        var pi = Shared.Instance.sharedData.GetPurchasableItem("video_gems");

        // Reset on each enable, so every showing of the screen can be claimed once by the OK
        // input.
        m_claimed = false;
    }

    void Update()
    {
        // The OK input claims once the rewards are shown; repeated presses in later frames are
        // ignored.
        if (InputHandler.Instance.GetOkButtonInput() && !m_claimed && rewardRoot.activeSelf)
        {
            m_claimed = true;
            OnClaimButton();
        }
    }

    public void OnClaimButton() {

        // A pending party round takes priority over returning to the play view.
        if (MultiplayerRoomManager.Instance.CheckPartyNext()) {
            MenuStateController.Instance.OpenState("PARTY_INIT");
            return;
        }
        MenuStateController.Instance.OpenState("PLAY_VIEW");
    }
}
