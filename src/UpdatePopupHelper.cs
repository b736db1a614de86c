/*
 * Its store button only closes the popup, while ExitGame quits the application.
 */
using UnityEngine;

public class UpdatePopupHelper : MonoBehaviour
{
    public void LinkToPlayStore(){
        GetComponent<PopupController>().Close();
    }

    public void ExitGame(){
        Application.Quit();
    }
}
