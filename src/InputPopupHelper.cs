/*
 * Passes an input field's text to the registered listeners when the user confirms, then closes the
 * popup.
 */
using System;
using TMPro;
using UnityEngine;

/// <summary>
/// A concrete non-generic subclass, so Unity can serialize the event and show it in the inspector.
/// </summary>
[Serializable]
public class UnityEventString : UnityEngine.Events.UnityEvent<string> { }

public class InputPopupHelper : MonoBehaviour
{
    public UnityEventString OnInputSubmit;
    public TMP_InputField inputField;
    public void OnConfirmButton()
    {
        if (OnInputSubmit != null)
        {
            OnInputSubmit.Invoke(inputField.text);
        }
        GetComponent<PopupController>().Close();
    }

    private void OnDisable()
    {
        // RemoveAllListeners clears only listeners added from code, so each opening must subscribe
        // again. Listeners set in the inspector stay.
        OnInputSubmit.RemoveAllListeners();
           }
}
