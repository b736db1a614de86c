/*
 * Fills a profile screen from User.Me and ExperienceManager each time it is enabled, and runs the
 * name change flow. OnNameButton opens the popup and routes its free and paid events to
 * ChangeName. ChangeName checks the length and calls the matching Backend method, whose callback
 * refreshes the name label or opens an error popup. Skin and color come from PlayerPrefs, not from
 * the user record.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using I2.Loc;
using GameAnalyticsSDK;

public class ProfileViewController : MonoBehaviour
{
    public SkinHelper skinHelper;

    public TextMeshProUGUI playerName;

    public TextMeshProUGUI playerLevel;

    public TextMeshProUGUI playerXP;

    public TextMeshProUGUI playerRank;

    public TextMeshProUGUI playerCrowns;

    public RectTransform xpBar;

    public RectTransform xpProgress;

    /// <summary>
    /// Read again on every enable, so the screen reflects changes made since it was last shown.
    /// </summary>
    private void OnEnable()
    {
        playerName.text = User.Me.Username;
        playerLevel.text = MonoSingleton<ExperienceManager>.Instance.GetLevel(User.Me.Experience).ToString();
        playerRank.text = User.Me.SkillRating.ToString();
        playerCrowns.text = User.Me.Crowns.ToString();
        MonoSingleton<ExperienceManager>.Instance.GetCurrentExperience(User.Me.Experience, out var currentXP, out var requiredXP);
        if (MonoSingleton<ExperienceManager>.Instance.IsMaxLevel(User.Me.Experience))
        {
            // At max level the XP text is blank, and SetXpProgress fills the bar.
            playerXP.text = "";
        }
        else
        {
            playerXP.text = currentXP + "/" + requiredXP;
        }
        SetXpProgress(currentXP, requiredXP);
        // Defaults to SKIN1 and COLOR1 when nothing is stored.
        string skinID = PlayerPrefs.GetString("USER_SKIN", "SKIN1");
        string colorID = PlayerPrefs.GetString("USER_COLOR", "COLOR1");
        skinHelper.DisplaySkin(skinID);
        skinHelper.DisplayColor(MonoSingleton<SkinManager>.Instance.GetSkinColor(colorID).color);
    }

    private void SetXpProgress(int currentXP, int requiredXP)
    {
        if (MonoSingleton<ExperienceManager>.Instance.IsMaxLevel(User.Me.Experience))
        {
            xpProgress.offsetMax = new Vector2(0f, xpProgress.offsetMax.y);
        }
        else
        {
            // The right edge moves in by the unfilled share of the bar: 300 of 1200 XP on a
            // 400-wide bar gives 1 - 0.25 = 0.75, so offsetMax.x is -300.
            xpProgress.offsetMax = new Vector2(0f - xpBar.rect.width * (1f - (float)currentXP / (float)requiredXP), xpProgress.offsetMax.y);
        }
    }

    public void OnNameButton()
    {
        PopupController popupController = MonoSingleton<PopupManager>.Instance.OpenPopup("NameChangePopup");
        popupController.SetHeaderAndContent(LocalizationManager.GetTranslation("ENTER_NAME"), "");
        NameChangePopupHelper nameChangePopup = popupController.GetComponent<NameChangePopupHelper>();
        // The popup's helper is reused, so its listeners are replaced each time the button is
        // pressed, and both paths send to ChangeName.
        nameChangePopup.OnNameChangeFree.RemoveAllListeners();
        nameChangePopup.OnNameChangeCost.RemoveAllListeners();
        nameChangePopup.OnNameChangeFree.AddListener(delegate (string name)
        {
            ChangeName(name, isFree: true);
        });
        nameChangePopup.OnNameChangeCost.AddListener(delegate (string name)
        {
            ChangeName(name, isFree: false);
        });
    }

    private void ChangeName(string name, bool isFree)
    {
        // Names of 4 to 12 characters go to the backend; any other length opens the error popup
        // and sends no request.
        if (name.Length >= 4 && name.Length <= 12)
        {
            if (isFree)
            {
                MonoSingleton<Backend>.Instance.UpdateUsername(name, delegate (HttpRequest req)
                {
                    if (req.IsSuccess)
                    {
                        // A free change that succeeds stores 0 under FREE_NAME_CHANGE, and the
                        // label is refreshed from User.Me.
                        PlayerPrefs.SetInt("FREE_NAME_CHANGE", 0);
                        PlayerPrefs.Save();
                        Debug.LogError("username change successfull");
                        playerName.text = User.Me.Username;
                    }
                    else
                    {
                        MonoSingleton<PopupManager>.Instance.OpenPopup("InfoPopup").SetHeaderAndContent(LocalizationManager.GetTranslation("ERROR_HEADER"), LocalizationManager.GetTranslation("NAME_TAKEN"));
                        Debug.LogError("username change failed");
                    }
                });
            }
            else
            {
                MonoSingleton<Backend>.Instance.UpdateUsernameWithCost(name, delegate (HttpRequest req)
                {
                    if (req.IsSuccess)
                    {
                        // A paid change that succeeds records a 100-gem sink in both GameAnalytics
                        // and AnalyticsManager before the label is refreshed.
                        GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "gems", 100f, "purchase", "name_change");
                        MonoSingleton<AnalyticsManager>.Instance.SpendCurrencyEvent("gems", "name_change", 100, "purchase");
                        playerName.text = User.Me.Username;
                    }
                    else
                    {
                        MonoSingleton<PopupManager>.Instance.OpenPopup("InfoPopup").SetHeaderAndContent(LocalizationManager.GetTranslation("ERROR_HEADER"), LocalizationManager.GetTranslation("NOT_ENOUGH_GEMS_OR_NAME_TAKEN"));
                        Debug.LogError("username change failed");
                    }
                });
            }
        }
        else
        {
            MonoSingleton<PopupManager>.Instance.OpenPopup("InfoPopup").SetHeaderAndContent(LocalizationManager.GetTranslation("ERROR_HEADER"), LocalizationManager.GetTranslation("NAME_TOO_LONG"));
            Debug.LogError("username change failed");
        }
    }
}
