/*
 * Shows a device glyph that follows the active controller and nudges a d-pad indicator toward the
 * pressed direction. OnEnable subscribes to controller changes and applies the current type at
 * once. OnDisable unsubscribes if the handler still exists. Update polls the d-pad and moves the
 * indicator 20 units toward the pressed direction. After a press, it holds that offset through a
 * short cooldown before polling again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NORDERIO.Utility
{
    public class UpdateSymbolByDevice : MonoBehaviour
    {
        [SerializeField]
        private Image m_imageSymbol;
        [SerializeField]
        private RectTransform m_dpadDirection;
        [Header("Device")]
        [SerializeField]
        private Sprite m_keyboardAndMouse;
        [SerializeField]
        private Sprite m_genericController;
        [SerializeField]
        private Sprite m_playstationController;
        [SerializeField]
        private Sprite m_xboxController;
        [SerializeField]
        private Sprite m_switchController;

        /// <summary>
        /// Seconds left before the d-pad is polled again; starting at 0 still costs one skipped
        /// frame, because the check is inclusive.
        /// </summary>
        private float m_cooldown;

        private void OnEnable()
        {
            InputHandler.Instance.OnControllerChanged += onControllerChangedEvent;
            
            onControllerChangedEvent(InputHandler.Instance.CurrentControllertype);
        }

        private void Update()
        {
            if (m_dpadDirection == null || InputHandler.Instance == null)
            {
                return;
            }

            // For example, after a press sets 0.1, frames keep subtracting deltaTime and returning
            // until the value drops below zero, so the offset stays about 0.1 s even if released.
            if (m_cooldown >= 0f)
            {
                m_cooldown -= Time.deltaTime;
                return;
            }

            DpadDirection dpadDirection = InputHandler.Instance.GetDpadDirection();
            switch (dpadDirection)
            {
                // Recentering sets no cooldown, so a resting d-pad is polled every frame.
                case DpadDirection.none:
                    m_dpadDirection.transform.localPosition = Vector3.zero;
                    break;
                
                case DpadDirection.left:
                    m_dpadDirection.transform.localPosition = new Vector2(-20f, 0f);
                    m_cooldown = 0.1f;
                    break;
                
                case DpadDirection.right:
                    m_dpadDirection.transform.localPosition = new Vector2(20f, 0f);
                    m_cooldown = 0.1f;
                    break;
                
                case DpadDirection.up:
                    m_dpadDirection.transform.localPosition = new Vector2(0f, 20f);
                    m_cooldown = 0.1f;
                    break;
                
                case DpadDirection.down:
                    m_dpadDirection.transform.localPosition = new Vector2(0f, -20f);
                    m_cooldown = 0.1f;
                    break;
            }
        }

        private void OnDisable()
        {
            if (InputHandler.Instance == null)
            {
                return;
            }
            
            InputHandler.Instance.OnControllerChanged -= onControllerChangedEvent;
        }
        
        private void onControllerChangedEvent(ControllerType controllerType)
        {
            // Assumes m_imageSymbol is assigned; unlike Update, this path has no null check on it.
            m_imageSymbol.sprite = getSpriteByDevice(controllerType);
        }

        private Sprite getSpriteByDevice(ControllerType controllerType)
        {
            // Only keyboard and mouse keep their own glyph; every controller type is replaced by
            // the handler's override type before the lookup.
            if (controllerType != ControllerType.KeyboardAndMouse)
            {
                controllerType = InputHandler.Instance.OverrideControllerGlyphs;
            }
            
            switch (controllerType)
            {
                case ControllerType.KeyboardAndMouse:
                    return m_keyboardAndMouse;
                case ControllerType.GenericController:
                    return m_genericController;
                case ControllerType.PlaystationController:
                    return m_playstationController;
                case ControllerType.XboxController:
                    return m_xboxController;
                case ControllerType.SwitchController:
                    return m_switchController;
                default:
                    // Types without a mapped field yield null, which leaves the image without a
                    // sprite.
                    return null;
            }
        }
    }
}
