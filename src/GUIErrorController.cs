using UnityEngine;
using TMPro;

/// <summary>
/// Shows and hides its own GameObject, so it must sit on the panel root. ShowError still works
/// while the object is inactive.
/// </summary>
public class GUIErrorController : MonoBehaviour
{
    [SerializeField]
    private TMP_Text errorText;

    // Displays an error message and show the panel.
    public void ShowError(string errorMessage)
    {
        gameObject.SetActive(true);
        errorText.text = errorMessage;
    }

    // Hides the panel without erasing the error message.
    public void HideError()
    {
        gameObject.SetActive(false);
    }
}
