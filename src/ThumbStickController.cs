/*
 * Turns pointer input on a UI area into a virtual joystick that reports a vector of length at most
 * 1 through onInputChanged. In dynamic mode, read from the DYNAMIC_STICK preference and on by
 * default, a press moves visualRoot to the touch point within precomputed bounds and dragging then
 * steers the thumb; in fixed mode a press is handled like a drag and a release like an end of
 * drag. onInputStart fires on each press, and onInputEnd fires when dragging ends, after the thumb
 * is recentred and a zero vector sent.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ThumbStickController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IEndDragHandler
{
    public RectTransform visualRoot;
    private RectTransform thumbRect;
    public RectTransform thumbImage;
    private Camera uiCamera;
    public RectTransform thumbBg;
    private Vector4 thumbStickBounds;
    private bool init;
    private bool dynamicStick = true;

    public event Action<Vector2> onInputChanged;
    public event Action onInputStart;
    public event Action onInputEnd;

    private void Start()
    {
        uiCamera = GetComponentInParent<Camera>();
        thumbRect = GetComponent<RectTransform>();

        dynamicStick = PlayerPrefs.GetInt("DYNAMIC_STICK", 1) > 0;
    }

    private void LateUpdate()
    {
        // Bounds are computed in LateUpdate after layout; init is reset while the area is narrower
        // than 100, so they are recomputed next frame.
        if (!init)
        {
            init = true;
            // Calculate limits of movement

            float bgRadius = thumbBg.rect.width * 0.5f;
            float thumbSizeX = thumbRect.rect.width;
            float thumbSizeY = thumbRect.rect.height;

            if (thumbSizeX < 100)
            {
                init = false;
            }

            // Bounds are (minX, minY, maxX, maxY), inset by bgRadius: e.g. a 1000-wide area with a
            // 200-wide background allows x from 100 to 900.
            thumbStickBounds = new Vector4(bgRadius, bgRadius, thumbSizeX - bgRadius, thumbSizeY - bgRadius);
        }
    }
    

    public void OnPointerDown(PointerEventData eventData)
    {
        if (dynamicStick)
        {
            Vector2 linearePosition = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(thumbRect, eventData.position, uiCamera, out linearePosition);
            linearePosition.x = Mathf.Clamp(linearePosition.x, thumbStickBounds.x, thumbStickBounds.z);
            linearePosition.y = Mathf.Clamp(linearePosition.y, thumbStickBounds.y, thumbStickBounds.w);
            visualRoot.localPosition = linearePosition;
        }
        else
        {
            OnDrag(eventData);
        }

        // Trigger event
        if (onInputStart != null)
        {
            onInputStart();
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!dynamicStick)
        {
            OnEndDrag(eventData);
        }
    }

    public void OnDrag(PointerEventData data)
    {
        Vector2 linearePosition = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(visualRoot, data.position, uiCamera, out linearePosition);
        float bgRadius = visualRoot.rect.width * 0.5f;

        if (linearePosition.magnitude > bgRadius)
        {
            linearePosition = linearePosition.normalized * bgRadius;
        }
        thumbImage.anchoredPosition = linearePosition;

        // Calculate normalized linear position        
        Vector2 normalizedLinearPosition = linearePosition / bgRadius;


        if (onInputChanged != null)
        {
            onInputChanged(normalizedLinearPosition);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        thumbImage.anchoredPosition = Vector2.zero;

        if(onInputChanged != null)
        {
            onInputChanged(Vector2.zero);
        }

        if(onInputEnd != null)
        {
            onInputEnd();
        }
    }
}
