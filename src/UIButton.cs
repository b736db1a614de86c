/*
 * An invisible Graphic that raises OnDown on press, OnDragged with each drag delta, and OnPressed
 * on release only for a short, nearly stationary tap.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class UIButton : Graphic, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public bool pressed = false;

    private float pressTimer = 0;
    private Vector2 startPos = Vector2.zero;

    public override void SetMaterialDirty() { }
    public override void SetVerticesDirty() { }

    public event Action OnDown;
    public event Action OnPressed;
    public event Action<Vector2> OnDragged;

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        pressed = true;
        startPos = eventData.position;
        pressTimer = 0;

        if (OnDown != null) OnDown();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        pressed = false;
        // Movement is scaled to a 720-pixel-high screen, so on a 1440-high screen a 50-pixel move
        // counts as 25 and already fails the tap check.
        Vector2 offset = (eventData.position - startPos) / Screen.height * 720f;

        // The press must also last under 2 seconds.
        if(offset.magnitude < 25f && pressTimer < 2f)
        {
            if(OnPressed != null) OnPressed();
        }
    }

    public void Update()
    {
        pressTimer += Time.deltaTime;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (OnDragged != null) OnDragged(eventData.delta / Screen.height * 720f);
    }
}
