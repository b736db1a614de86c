/*
 * Fills a localized already-linked message with the provider name as argument 0 and the username
 * as argument 1. Both buttons only close the popup.
 */
using Firebase.Analytics;
using I2.Loc;
using TMPro;
using UnityEngine;

public class FacebookLinkPopupHelper : MonoBehaviour
{
    public TextMeshProUGUI infoText;

    public void SetData(string username)
    {
        infoText.text = string.Format(LocalizationManager.GetTranslation("SOCIAL_ALREADY_LINKED"), "Facebook", username);
    }

    public void OnYesButton()
    {
        GetComponent<PopupController>().Close();
    }

    public void OnNoButton()
    {
        GetComponent<PopupController>().Close();
    }
}
