/*
 * Shows a warning by activating its own game object and setting the text; hiding only deactivates
 * it.
 */
using UnityEngine;
using TMPro;

public class GUIWarningController : MonoBehaviour
{
    [SerializeField] private TMP_Text warningText;

    public void ShowWarning(string warningMessage)
    {
        gameObject.SetActive(true);
        warningText.text = warningMessage;
    }

    public void HideWarning(){
        gameObject.SetActive(false);
    }
}
