using System;
using TMPro;
using UnityEngine;

// A popup that PopupManager opens under its name (ID) and fades through its CanvasGroup; it
// closes through PopupManager and then calls onClose.
[RequireComponent(typeof(CanvasGroup))]
public class PopupController : MonoBehaviour
{
    public TextMeshProUGUI header;
    public TextMeshProUGUI content;

    public bool blockBack;
    public bool allowEscapeClosing;

    public Action onClose;

    public string ID { get; set; }

    public void SetHeaderAndContent(string headerText, string contentText)
    {
        header.text = headerText;
        content.text = contentText;
    }

    public void Close()
    {
        MonoSingleton<PopupManager>.Instance.ClosePopup(ID, () =>
        {
            if (onClose != null)
            {
                onClose();
            }
        });
    }
}
