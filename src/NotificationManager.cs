/*
 * Shows one shared notification object with new text, springing it in and later shrinking and
 * disabling it through this object's ActionHandler.
 */
using BrivoBex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NotificationManager : MonoSingleton<NotificationManager>
{
    public GameObject notification;

    public override bool DontDestroy()
    {
        return false;
    }

    public void DisplayNotification(string text, float time = 3f)
    {
        notification.SetActive(true);
        notification.GetComponentInChildren<TextMeshProUGUI>().text = text;
        ActionHandler handler = this.GetComponent<ActionHandler>();
        // Clearing pending actions first stops an earlier notification's shrink-and-disable from
        // hiding the new one early.
        handler.ClearActions();
        handler.ScaleTo(notification, Vector3.zero, Vector3.one, 0.4f, BrivoBex.Easing.EasingType.SPRING_OUT);
        // With the default time of 3, the shrink waits 2.4 s and lasts 0.2 s, and then the object
        // is disabled.
        handler.Delay(time - 0.6f).ScaleTo(notification, Vector3.one, Vector3.zero, 0.2f, BrivoBex.Easing.EasingType.SINE_IN_OUT).Disable(notification);
    }
}
