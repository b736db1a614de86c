/*
 * Shows which input device is in use: it subscribes to InputHandler's controller-change event
 * while enabled, writes the device name into a text field, and shows the keyboard-and-mouse object
 * or the controller object depending on the type.
 */
using TMPro;
using UnityEngine;

namespace NORDERIO.Utility
{
    public class ControllerTestComponent : MonoBehaviour
    {
        [SerializeField] private TMP_Text m_deviceName;
        [SerializeField] private GameObject m_keyboardAndMouseObject;
        [SerializeField] private GameObject m_controllerObject;

        private void OnEnable()
        {
            InputHandler.Instance.OnControllerChanged += onControllerChangedEvent;

            // Called once directly so the display matches the current device without waiting for a
            // change.
            onControllerChangedEvent(InputHandler.Instance.CurrentControllertype);
        }
        private void OnDisable()
        {
            // With no InputHandler instance there is nothing to unsubscribe from.
            if (InputHandler.Instance == null)
            {
                return;
            }

            InputHandler.Instance.OnControllerChanged -= onControllerChangedEvent;
        }
        private void onControllerChangedEvent(ControllerType controllerType)
        {
            m_deviceName.text = InputHandler.Instance.GetControllerName();
            m_keyboardAndMouseObject.SetActive(controllerType == ControllerType.KeyboardAndMouse);
            m_controllerObject.SetActive(controllerType != ControllerType.KeyboardAndMouse);
        }
    }
}
