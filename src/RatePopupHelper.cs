/*
 * Opens the app's store page and then closes the popup it sits on.
 */
using UnityEngine;

public class RatePopupHelper : MonoBehaviour
{
    public void LinkToPlayStore(){
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.brivobex.fallbuddies");
        GetComponent<PopupController>().Close();
    }
}
