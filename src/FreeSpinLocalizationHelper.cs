/*
 * Sets the attached text to "+1" followed by the translated free-spin label whenever the object is
 * enabled.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class FreeSpinLocalizationHelper : MonoBehaviour
{
    private void OnEnable()
    {        
        string t = "+1 " + LocalizationManager.GetTranslation("FREE_SPIN");
        GetComponent<TextMeshProUGUI>().text = t;
    }
}
