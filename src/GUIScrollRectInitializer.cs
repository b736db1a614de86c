/*
 * Sets a ScrollRect's normalized scroll position to a serialized vertical and horizontal preset
 * each time the object is enabled. The coroutine waits until the end of the frame, so the position
 * is applied after that frame's layout work rather than in the middle of enabling. Either axis can
 * be left unchanged with None. The Change methods only store a new preset, which takes effect on
 * the next enable or on an explicit SetScrollPosition call.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Used to normalize scroll rect to predefined position on enable.
/// </summary>
public class GUIScrollRectInitializer : MonoBehaviour
{
    /// <summary>
    /// Taken from the same GameObject in Awake; if no ScrollRect is there, SetScrollPosition does
    /// nothing.
    /// </summary>
    private ScrollRect scrollRect;
    [SerializeField]
    private VerticalScrollPosition verticalStartPosition;
    [SerializeField]
    private HorizontalScrollPosition horizontalStartPosition; 

    public enum VerticalScrollPosition
    {
        None,
        Top,
        Bottom,
        Center
    }

    public enum HorizontalScrollPosition
    {
        None,
        Left,
        Right,
        Center
    }

    private void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
    }

    private void OnEnable()
    {
        StartCoroutine(SetScrollPostitionOnEnableRoutine());
    }

    private System.Collections.IEnumerator SetScrollPostitionOnEnableRoutine()
    {
        // Deferred to the end of the frame so the preset lands after the frame's layout and
        // rendering, not during OnEnable.
        yield return new WaitForEndOfFrame();
        SetScrollPosition();
    }

    /// <summary>
    /// Sets scroll rect normalized position.
    /// </summary>
    public void SetScrollPosition()
    {
        if (scrollRect != null)
        {
            switch (verticalStartPosition)
            {
                case VerticalScrollPosition.Top:
                    // In ScrollRect's normalized space, 1 is the top and 0 the bottom vertically,
                    // while horizontally 0 is the left edge and 1 the right.
                    scrollRect.verticalNormalizedPosition = 1;
                    break;

                case VerticalScrollPosition.Bottom:
                    scrollRect.verticalNormalizedPosition = 0;
                    break;
                case VerticalScrollPosition.Center:
                    scrollRect.verticalNormalizedPosition = 0.5f;
                    break;

                case VerticalScrollPosition.None:
                    break;
                default:
                    break;
            }

            switch (horizontalStartPosition)
            {
                case HorizontalScrollPosition.None:
                    break;

                case HorizontalScrollPosition.Left:
                    scrollRect.horizontalNormalizedPosition = 0;
                    break;

                case HorizontalScrollPosition.Right:
                    scrollRect.horizontalNormalizedPosition = 1;
                    break;
                case HorizontalScrollPosition.Center:
                    scrollRect.horizontalNormalizedPosition = 0.5f;
                    break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Changes horizontal start position.
    /// </summary>
    /// <param name="horizontalStartPosition">horizontal start position</param>
    public void ChangeHorizontalStartPosition(HorizontalScrollPosition horizontalStartPosition)
    {
        // Only stores the preset; nothing moves until SetScrollPosition runs again.
        this.horizontalStartPosition = horizontalStartPosition;
    }

    /// <summary>
    /// Change verical start position.
    /// </summary>
    /// <param name="verticalStartPosition">vertical start position</param>
    public void ChangeVerticalStartPosition(VerticalScrollPosition verticalStartPosition)
    {
        this.verticalStartPosition = verticalStartPosition;
    }
}
