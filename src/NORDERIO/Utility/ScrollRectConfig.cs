/*
 * Routes mouse-wheel scrolling into a sibling ScrollRect as a velocity push instead of
 * ScrollRect's own wheel handling. Awake caches the ScrollRect, remembers its deceleration rate,
 * turns off its built-in wheel sensitivity and picks a single scroll axis. Each Update first
 * restores the remembered deceleration once motion has stopped. It then adds wheel input as
 * velocity on that axis, unless a blocking popup is open and this instance is allowed to be
 * blocked.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NORDERIO.Utility
{
    public class ScrollRectConfig : MonoBehaviour
    {
        [SerializeField]
        private bool m_canBeBlocked = true;
        /// <summary>
        /// Left at its default, both, when the ScrollRect has both axes or neither enabled; in that
        /// case Update adds no wheel velocity.
        /// </summary>
        private scrollRectMode m_mode;
        private readonly float m_scrollSensitivity = 350f;
        private readonly float m_mouseDeaccelerationRate = 0.05f;
        [SerializeField]
        private bool m_revertScrollSensitivity = false;
        private float m_originalDeaccelerationRate = 0.125f;

        private ScrollRect m_scrollRect;

        private enum scrollRectMode
        {
            both,
            horizontal,
            vertical
        }

        private void Awake()
        {
            m_scrollRect = GetComponent<ScrollRect>();
            if (m_scrollRect == null)
                return;

            // Saved before any change so Update can put the inspector value back after a
            // wheel-driven glide.
            m_originalDeaccelerationRate = m_scrollRect.decelerationRate;
            // Zero sensitivity stops ScrollRect from also moving on the wheel, so the wheel is
            // handled only by Update.
            m_scrollRect.scrollSensitivity = 0;

            if (m_scrollRect.horizontal && m_scrollRect.vertical == false)
            {
                m_mode = scrollRectMode.horizontal;
            }
            else if (m_scrollRect.vertical && m_scrollRect.horizontal == false)
            {
                m_mode = scrollRectMode.vertical;
            }
        }

        private void Update()
        {
            if (m_scrollRect == null)
            {
                return;
            }

            // Runs before the popup check, so the rate is restored even while input is blocked.
            if (m_scrollRect.decelerationRate != m_originalDeaccelerationRate)
            {
                if (m_scrollRect.velocity == Vector2.zero )
                {
                    m_scrollRect.decelerationRate = m_originalDeaccelerationRate;
                }
            }
            
            if (m_canBeBlocked && MonoSingleton<PopupManager>.Instance.IsBlockingPopupOpen())
            {
                return;
            }

            // The wheel delta is negated by default; for example, a delta y of 1 gives -1 and adds
            // -350 to the axis velocity.
            float deltaScroll = m_revertScrollSensitivity ? Input.mouseScrollDelta.y : -Input.mouseScrollDelta.y;
            if (deltaScroll == 0f)
            {
                return;
            }
            
            switch (m_mode)
            {
                case scrollRectMode.horizontal:
                    m_scrollRect.velocity += new Vector2(deltaScroll * m_scrollSensitivity, 0);
                    // The lower rate makes wheel momentum die out faster; it stays in place until
                    // velocity reaches zero.
                    m_scrollRect.decelerationRate = m_mouseDeaccelerationRate;
                    break;
                case scrollRectMode.vertical:
                    m_scrollRect.velocity += new Vector2(0, deltaScroll * m_scrollSensitivity);
                    m_scrollRect.decelerationRate = m_mouseDeaccelerationRate;
                    break;
            }
        }
    }
}
