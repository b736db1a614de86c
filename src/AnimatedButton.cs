/*
 * Extends the UI Button so that pressing and releasing it animates a scale on scaleRoot and a
 * color tint over each Graphic under colorRoot, inactive ones included. UpdateColors snapshots
 * each graphic's current color, and every tint multiplies that snapshot by the state color, so the
 * snapshot must be retaken if the children or their base colors change. Pointer events call
 * ChangeState, which starts a blend from the current target state to the new one, and LateUpdate
 * advances it on unscaled time. A release on an interactable button also plays a sound and raises
 * the static OnButtonClick event.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AnimatedButton : Button
{
    public RectTransform colorRoot;
    public RectTransform scaleRoot;
    public ButtonState normalState;
    public ButtonState pressedState;

    private ButtonState stateFrom;
    private ButtonState stateTo;

    bool animate;
    float animateTimer;

    [Serializable]
    public class ButtonState
    {
        public float scale;
        public Color color;
        public float time;
    }

    public class ColorState
    {
        public Graphic graphic;
        public Color originalColor;
    }

    List<ColorState> colorStates = new List<ColorState>();

    void Start()
    {
        // Start replaces whatever normalState and pressedState held with these fixed values, so
        // values set on the serialized fields are overwritten.
        normalState = new ButtonState();
        normalState.color = Color.white;
        normalState.scale = 1;
        normalState.time = 0.025f;

        pressedState = new ButtonState();
        pressedState.color = new Color(0.65f, 0.65f, 0.7f);
        pressedState.scale = 0.95f;
        pressedState.time = 0.035f;

        stateFrom = stateTo = normalState;
        animate = false;

        UpdateColors();
    }

    public void UpdateColors()
    {
        Graphic[] graphics = colorRoot.GetComponentsInChildren<Graphic>(true);

        colorStates.Clear();

        for (int i = 0; i < graphics.Length; ++i)
        {
            ColorState colorState = new ColorState();
            colorState.graphic = graphics[i];
            colorState.originalColor = graphics[i].color;
            colorStates.Add(colorState);
        }
    }

    void LateUpdate()
    {
        if (animate)
        {
            animateTimer += Time.unscaledDeltaTime;
            // Elapsed time is measured against the target state's duration, e.g. 0.0175 s into a
            // 0.035 s press gives t = 0.5; t is clamped for the lerp, but the raw value ends the
            // animation once it reaches 1.
            float t = animateTimer / stateTo.time;
            Animate(Mathf.Clamp01(t));

            if (t >= 1)
            {
                animate = false;
            }
        }
    }

    void Animate(float t)
    {
        float newScale = Mathf.Lerp(stateFrom.scale, stateTo.scale, t);

        if (scaleRoot != null)
        {
            scaleRoot.localScale = new Vector3(newScale, newScale, newScale);
        }

        Color newColor = Color.Lerp(stateFrom.color, stateTo.color, t);

        for (int i = 0; i < colorStates.Count; ++i)
        {
            // Multiplying by the stored original keeps each graphic's own hue: white leaves it
            // unchanged, the pressed tint darkens it.
            colorStates[i].graphic.color = newColor * colorStates[i].originalColor;
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        ChangeState(pressedState);
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        // Passing true lets the button return to normal even if it became non-interactable while
        // held.
        ChangeState(normalState, true);

        if(interactable)
        {
            MonoSingleton<SoundManager>.Instance.PlaySound2D("BUTTON");
            if (OnButtonClick != null)
            {
                OnButtonClick();
            }
        }
    }

    public static event Action OnButtonClick;

    public void ApplyColor()
    {
        for (int i = 0; i < colorStates.Count; ++i)
        {
            colorStates[i].graphic.color = stateTo.color * colorStates[i].originalColor;
        }
    }

    void ChangeState(ButtonState state, bool pointerUp = false)
    {
        if(pointerUp || interactable)
        {
            animate = true;
            animateTimer = 0;
            stateFrom = stateTo;
            stateTo = state;
        }
    }
}
