/*
 * Fills a localized already-linked message with a provider name and a username. The yes button
 * only closes the popup, while the no button first calls AppleLoginManager.SetLogoutAndDeleteKey.
 */
using Firebase.Analytics;
using I2.Loc;
using TMPro;
using UnityEngine;

public class AppleLinkPopupHelper : MonoBehaviour
{
    public TextMeshProUGUI infoText;

    public void SetData(string username)
    {
        infoText.text = string.Format(LocalizationManager.GetTranslation("SOCIAL_ALREADY_LINKED"), "Apple", username);
    }

    public void OnYesButton()
    {
        GetComponent<PopupController>().Close();
    }

    public void OnNoButton()
    {
        AppleLoginManager.Instance.SetLogoutAndDeleteKey();

        GetComponent<PopupController>().Close();
    }
}
