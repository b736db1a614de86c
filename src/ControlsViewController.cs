/*
 * Lets the player drag the on-screen stick, jump and emote buttons and resize them with a slider,
 * saving each change to PlayerPrefs. Positions and size are reloaded in the first LateUpdate after
 * the view is enabled, then CalculateLimits reads the border rect, retrying each frame until it
 * has a usable size. Drags add to the stored positions, which are clamped so each button stays
 * inside the box.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;


/// <summary>
/// Controller script for the ControlsView, stores and reads the playprefsStuff
/// </summary>
public class ControlsViewController : MonoBehaviour
{
    public Slider buttonSizeSlider;
    private Vector2 stickPosition; //left
    private Vector2 jumpPosition;
    private Vector2 emotePosition;

    public RectTransform controlVisual;
    public RectTransform jumpVisual;
    public RectTransform emoteVisual;
    public RectTransform leftBorders;
    public RectTransform rightBorders;

    /// <summary>
    /// Size of leftBorders, used as the drag box for all three buttons; zero until CalculateLimits
    /// first runs.
    /// </summary>
    private float boxHeight;
    private float boxWidth;

    /// <summary>
    /// When true, the next LateUpdate reloads the saved layout; set by OnEnable and by
    /// CalculateLimits when the layout isn't ready.
    /// </summary>
    private bool setNextFrame = false;

    void Start()
    {
        controlVisual.GetComponent<UIButton>().OnDragged += OnControlDrag;
        jumpVisual.GetComponent<UIButton>().OnDragged += OnJumpDrag;
        emoteVisual.GetComponent<UIButton>().OnDragged += OnEmoteDrag;
    }

    private void OnDestroy()
    {
        controlVisual.GetComponent<UIButton>().OnDragged -= OnControlDrag;
        jumpVisual.GetComponent<UIButton>().OnDragged -= OnJumpDrag;
        emoteVisual.GetComponent<UIButton>().OnDragged -= OnEmoteDrag;
    }

    private void OnControlDrag(Vector2 drag)
    {
        stickPosition += drag;

        SetStickPosition();
    }

    private void SetStickPosition()
    {
        // The stick is measured from the box's left edge: its centre stays at least half its
        // scaled size from each edge, between halfWidth and boxWidth - halfWidth.
        stickPosition.x = Mathf.Clamp(stickPosition.x, controlVisual.rect.width * controlVisual.localScale.x * 0.5f,   boxWidth - controlVisual.rect.width * controlVisual.localScale.x * 0.5f);
        stickPosition.y = Mathf.Clamp(stickPosition.y, controlVisual.rect.height * controlVisual.localScale.y * 0.5f, boxHeight - controlVisual.rect.height * controlVisual.localScale.y * 0.5f);

        controlVisual.anchoredPosition = stickPosition;

        PlayerPrefs.SetFloat("CONTROL_STICK_X", stickPosition.x);
        PlayerPrefs.SetFloat("CONTROL_STICK_Y", stickPosition.y);
    }

    private void OnJumpDrag(Vector2 drag)
    {
        jumpPosition += drag;

        SetJumpPosition();
    }

    private void SetJumpPosition()
    {
        // Jump and emote x are negative offsets from the right edge. Example: a box width of 400
        // and a 100 wide button at scale 1 give a range of -350 to -50.
        jumpPosition.x = Mathf.Clamp(jumpPosition.x, -boxWidth + jumpVisual.rect.width * jumpVisual.localScale.x * 0.5f,      0.0f - jumpVisual.rect.width * jumpVisual.localScale.x * 0.5f);
        jumpPosition.y = Mathf.Clamp(jumpPosition.y, jumpVisual.rect.height * jumpVisual.localScale.y * 0.5f,       boxHeight - jumpVisual.rect.height * jumpVisual.localScale.y * 0.5f);

        jumpVisual.anchoredPosition = jumpPosition;

        PlayerPrefs.SetFloat("CONTROL_JUMP_X", jumpPosition.x);
        PlayerPrefs.SetFloat("CONTROL_JUMP_Y", jumpPosition.y);
    }

    private void OnEmoteDrag(Vector2 drag)
    {
        emotePosition += drag;

        SetEmotePosition();
    }

    private void SetEmotePosition()
    {
        emotePosition.x = Mathf.Clamp(emotePosition.x, -boxWidth + emoteVisual.rect.width * emoteVisual.localScale.x * 0.5f, 0.0f - emoteVisual.rect.width * emoteVisual.localScale.x * 0.5f);
        emotePosition.y = Mathf.Clamp(emotePosition.y, emoteVisual.rect.height * emoteVisual.localScale.y * 0.5f, boxHeight - emoteVisual.rect.height * emoteVisual.localScale.y * 0.5f);

        emoteVisual.anchoredPosition = emotePosition;

        PlayerPrefs.SetFloat("CONTROL_EMOTE_X", emotePosition.x);
        PlayerPrefs.SetFloat("CONTROL_EMOTE_Y", emotePosition.y);
    }

    public void OnEnable()
    {
        // Make Sure That the canvas reloading we're on first frame don't break.
        setNextFrame = true;
    }

    void LateUpdate()
    {
        if(setNextFrame == true)
        {
            // Saved values are applied as stored, without clamping; clamping happens only on the
            // next drag.
            buttonSizeSlider.value = PlayerPrefs.GetFloat("BUTTON_SIZE", 1.0f);
            stickPosition.x = PlayerPrefs.GetFloat("CONTROL_STICK_X", 150.0f);
            stickPosition.y = PlayerPrefs.GetFloat("CONTROL_STICK_Y", 150.0f);
            jumpPosition.x = PlayerPrefs.GetFloat("CONTROL_JUMP_X", -150.0f);
            jumpPosition.y = PlayerPrefs.GetFloat("CONTROL_JUMP_Y", 150.0f);
            emotePosition.x = PlayerPrefs.GetFloat("CONTROL_EMOTE_X", -114.0f);
            emotePosition.y = PlayerPrefs.GetFloat("CONTROL_EMOTE_Y", 355.0f);

            controlVisual.anchoredPosition = stickPosition;
            jumpVisual.anchoredPosition = jumpPosition;
            emoteVisual.anchoredPosition = emotePosition;

            setNextFrame = false;
            // Limits are read after loading, so this may set the flag again for another attempt
            // next frame.
            CalculateLimits();
        }
    }

    private void CalculateLimits()
    {
        boxWidth = leftBorders.rect.width;
        boxHeight = leftBorders.rect.height;

        // A width under 100 is treated as not laid out yet.
        if (boxWidth < 100.0f)
        {
            // It didn't apply correctly yet, eg. first frame, try next frame again
            setNextFrame = true;
        }
    }

    public void OnButtonSizeChanged()
    {
        PlayerPrefs.SetFloat("BUTTON_SIZE", buttonSizeSlider.value);

        // Buttons scale uniformly; the clamp ranges use localScale, so a larger size narrows where
        // buttons can be dragged, though current positions are not re-clamped here.
        Vector3 newScale = new Vector3(buttonSizeSlider.value, buttonSizeSlider.value, buttonSizeSlider.value);

        controlVisual.localScale = newScale;
        jumpVisual.localScale = newScale;
        emoteVisual.localScale = newScale;
    }

    public void ResetDefaults()
    {
        PlayerPrefs.SetFloat("BUTTON_SIZE", 1.0f);
        PlayerPrefs.SetFloat("BUTTON_SIZE", 1.0f);
        PlayerPrefs.SetFloat("CONTROL_STICK_X", 150.0f);
        PlayerPrefs.SetFloat("CONTROL_STICK_Y", 150.0f);
        PlayerPrefs.SetFloat("CONTROL_JUMP_X", -150.0f);
        PlayerPrefs.SetFloat("CONTROL_JUMP_Y", 150.0f);
        PlayerPrefs.SetFloat("CONTROL_EMOTE_X", -114.0f);
        PlayerPrefs.SetFloat("CONTROL_EMOTE_Y", 355.0f);

        // Toggling the object off and on runs OnEnable, so the next LateUpdate reloads the
        // defaults just written.
        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }
}
