/*
 * A test component whose public methods each log and then call one method on the UMP singleton. It
 * subscribes to the static consent event in Awake and unsubscribes in OnDestroy, so the static
 * event keeps no reference to a destroyed object.
 */
using UnityEngine;
using UnityEngine.UI;

public class UMPPluginTest : MonoBehaviour
{
    void Awake()
    {
        UMP.OnConsentInfoUpdated += ConsentInfoUpdateCallback;
    }

    private void OnDestroy()
    {
        UMP.OnConsentInfoUpdated -= ConsentInfoUpdateCallback;
    }

    public void ShowForm(bool force)
    {
        Debug.Log("Show consent form, force: " + force);

        UMP.Instance.ShowConsentForm(force);
    }

    public void GetPurposeConsentString()
    {
        // Reading UMP.Instance creates the singleton if it does not yet exist.
        Debug.Log("Purpose consent string: " + UMP.Instance.GetPurposeContentString());
    }

    public void UpdateConsentInfo()
    {
        Debug.Log("Updating consent info");
        UMP.Instance.UpdateConsentInfo();
    }

    public void GetConsentStatus()
    {
        var status = UMP.Instance.GetConsentStatus();
        Debug.Log("Consent status: " + status);
    }

    public void ResetConsentInfo()
    {
        Debug.Log("Reset consent info");
        UMP.Instance.ResetConsentInfo();
    }

    void ConsentInfoUpdateCallback(bool success)
    {
        Debug.Log("Consent info updated, success: " + success);
    }

}
