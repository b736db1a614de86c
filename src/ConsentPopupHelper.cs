/*
 * Handles the privacy popup's buttons. One opens a fixed policy page, one reopens the consent form
 * through UMP, and one opens the Unity Analytics personal privacy URL after fetching it
 * asynchronously.
 */
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.Analytics;

public class ConsentPopupHelper : MonoBehaviour
{
    /// <summary>
    /// Set while a FetchPrivacyUrl request is pending, so repeated taps do not start a second
    /// request. Both callbacks clear it.
    /// </summary>
    private bool m_fetchingDataPrivacyURL = false;

    public void Button_OnConcent()
    {
    }

    public void OnPrivacyPolicyButton()
    {
        Application.OpenURL("http://www.gamestudio.example/privacy-policy/");
    }

    public void OnChangeConsents()
    {
        // Closes this popup right after asking UMP to show the form.
        UMP.Instance.ShowConsentForm(true);
        GetComponent<PopupController>().Close();
    }

    public void OpenUnityURL()
    {
        if (m_fetchingDataPrivacyURL)
            return; // still waiting response

        DataPrivacy.FetchPrivacyUrl(onGDPRLinkSuccess, onGDPRLinkFailure);
        m_fetchingDataPrivacyURL = true;
    }

    private void onGDPRLinkSuccess(string url)
    {
        Application.OpenURL(url);
        m_fetchingDataPrivacyURL = false;
        GetComponent<PopupController>().Close();
    }

    private void onGDPRLinkFailure(string reason)
    {
        m_fetchingDataPrivacyURL = false;
        GetComponent<PopupController>().Close();
        // On failure the popup closes, and an error popup shows the localized text with the
        // failure reason on a new line.
        PopupManager.Instance.OpenPopup("UnityLinkErrorPopup").SetHeaderAndContent(I2.Loc.LocalizationManager.GetTranslation("UNITY_PRIVACY_FAIL_HEADER"), I2.Loc.LocalizationManager.GetTranslation("UNITY_PRIVACY_FAIL_CONTENT") + "\n" + reason);
    }

}
