/*
 * Shows who is logged in each time the screen is enabled, and on logout waits for the backend
 * logout before switching back to the login screen.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GUIMainScreen : GUIScreen
{
    [SerializeField] private Text subtitleText;

    [SerializeField] private GUILoginScreen loginScreen;

    private void OnEnable()
    {
        // With no logged-in user, the subtitle keeps whatever text it had.
        if (BackboneManager.IsUserLoggedIn)
        {
            // Nick and hash are joined with no separator inside a rich-text colour tag.
            subtitleText.text = $"Logged as <color=#57C2F2>{BackboneManager.Client.User.UserNick}{BackboneManager.Client.User.UserNickHash}</color>";
        }
    }

    public void Logout()
    {
        StartCoroutine(LogoutRoutine());
    }
    
    private IEnumerator LogoutRoutine()
    {
        // Without a logged-in user the logout call is skipped, but the screens still switch.
        if (BackboneManager.IsUserLoggedIn)
        {
            yield return BackboneManager.Client.Logout();
        }

        gameObject.SetActive(false);
        loginScreen.gameObject.SetActive(true);
    }
}
