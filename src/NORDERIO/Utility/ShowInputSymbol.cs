/*
 * Keeps a prompt showing the current controller's sprite or name for one input action. Awake shows
 * only the text or the image child, according to VisualMode. OnEnable subscribes to controller
 * changes and refreshes at once, so the prompt is right before the first change fires. OnDisable
 * unsubscribes, skipping this when the handler instance is already gone.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NORDERIO.Utility
{
    public class ShowInputSymbol : MonoBehaviour
    {
        public enum Mode
        {
            symbol,
            text,
        }
        
        [Header("Input action")]
        public InputAction Action;
        public Mode VisualMode;
        
        [SerializeField]
        private TMP_Text m_textSymbol;
        [SerializeField]
        private Image m_imageSymbol;
        
        private void Awake()
        {
            if (m_textSymbol != null)
            {
                m_textSymbol.gameObject.SetActive(VisualMode == Mode.text);
            }
            
            if (m_imageSymbol != null)
            {
                m_imageSymbol.gameObject.SetActive(VisualMode == Mode.symbol);
            }
        }
        
        private void OnEnable()
        {
            InputHandler.Instance.OnControllerChanged += onControllerChangedEvent;
            
            // The passed type is ignored by the handler, which asks InputHandler for the current
            // glyph of Action.
            onControllerChangedEvent(InputHandler.Instance.CurrentControllertype);
        }

        private void OnDisable()
        {
            // The instance can already be null while objects are torn down; unsubscribing would
            // then throw.
            if (InputHandler.Instance == null)
            {
                return;
            }
            
            InputHandler.Instance.OnControllerChanged -= onControllerChangedEvent;
        }
        
        private void onControllerChangedEvent(ControllerType controllerType)
        {
            if (InputHandler.Instance == null)
            {
                return;
            }
            
            switch (VisualMode)
            {
                case Mode.symbol:
                    if (m_imageSymbol == null)
                    {
                        break;
                    }
                    
                    m_imageSymbol.sprite = InputHandler.Instance.GetControllerActionSprite(Action);
                    
                    // Hides the image when no sprite exists for this action, instead of showing an
                    // empty one.
                    m_imageSymbol.gameObject.SetActive(m_imageSymbol.sprite != null);
                    break;
                    
                case Mode.text:
                    if (m_textSymbol == null)
                    {
                        break;
                    }
                    
                    // Text mode never hides its label, even if the returned name is empty.
                    m_textSymbol.SetText(InputHandler.Instance.GetControllerActionName(Action));
                    break;
                    
            }
        }
    }
}
