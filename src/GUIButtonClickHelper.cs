/*
 * Fires the sibling Button's onClick listeners on demand, skipping a missing or non-interactable
 * button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GUIButtonClickHelper : MonoBehaviour
{
    Button button;

    private void Awake()
    {
        // Stays null when this object has no Button, so Click does nothing.
        button = GetComponent<Button>();
    }

    public void Click()
    {
        if (button != null && button.interactable)
        {
            button.onClick.Invoke();
        }
    }
}
