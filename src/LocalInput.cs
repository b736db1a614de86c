/*
 * Feeds the local player's input to the Quantum simulation. Start subscribes to the poll-input
 * callback, and each poll builds a Quantum.Input from InputHandler's movement and jump values,
 * turning the stick direction into a camera-relative direction on the XZ plane. Update sets a
 * shared gamepad flag, and the thumbstick event stores the latest touch direction.
 */
using Photon.Deterministic;
using Quantum;
using NORDERIO;
using UnityEngine;

public class LocalInput : MonoBehaviour
{
    public ThumbStickController thumbStick;

    public UIButton jumpButton;

    private float checkGamepadTimer;

    public static bool hasGamepad;

    private Vector2 mobileDirInput = Vector2.zero;

    private bool touchInput = true;

    private float minMoveInput = 0.3f;

    private void Start()
    {
        // A stored value above zero, or no stored value (default 1), selects touch input.
        touchInput = PlayerPrefs.GetInt("INPUT_DEVICE", 1) > 0;
        QuantumUnityStaticDispatcherAdapter<QuantumUnityCallbackDispatcher, CallbackBase>.Subscribe<CallbackPollInput>(this, delegate (CallbackPollInput input)
        {
            input.SetInput(PollInput(input.Frame, input.Player), DeterministicInputFlags.Repeatable);
        });
        thumbStick.onInputChanged += OnMobileMoveInputChanged;
    }

    private void OnDestroy()
    {
        thumbStick.onInputChanged -= OnMobileMoveInputChanged;
    }

    private void OnMobileMoveInputChanged(Vector2 direction)
    {
        mobileDirInput = direction;
    }

    public Quantum.Input PollInput(int frame, int player)
    {
        Quantum.Input result = default(Quantum.Input);
        Vector2 moveInput = Vector2.zero;
        bool jumpValue = false;
        getEditorInput(ref moveInput, ref jumpValue);
        // During round end the result stays default, with zero movement and no jump.
        if (!GameManager.roundEnd)
        {
            Vector3 right = Camera.main.transform.right;
            Vector3 forward = Camera.main.transform.forward;
            // Dropping the vertical part before normalizing keeps movement on the ground plane
            // even when the camera tilts.
            right.y = 0f;
            forward.y = 0f;
            right.Normalize();
            forward.Normalize();
            Vector2 worldMove = new Vector2(right.x * moveInput.x + forward.x * moveInput.y, right.z * moveInput.x + forward.z * moveInput.y);
            // With the camera facing +Z, input (1,1) gives length 1.41 and is normalized to about
            // (0.71,0.71).
            if (worldMove.magnitude > 1f)
            {
                worldMove = worldMove.normalized;
            }
            result.Jump = jumpValue;
            result.MoveInput = worldMove.ToFPVector2();
        }
        return result;
    }

    private void getEditorInput(ref Vector2 moveInput, ref bool jumpInput)
    {
        jumpInput = InputHandler.Instance.GetJumpInput();
        moveInput = InputHandler.Instance.GetMovementInput();
    }

    private void Update()
    {
        if (!hasGamepad)
        {
            checkGamepadTimer += Time.deltaTime;
            // Joystick names are checked only after two seconds of accumulated time, and once
            // hasGamepad is set the check stops.
            if (checkGamepadTimer > 2f && UnityEngine.Input.GetJoystickNames().Length != 0)
            {
                hasGamepad = true;
            }
        }
    }

    private void GetMobileInput(ref Vector2 moveInput, ref bool jumpInput)
    {
        if (touchInput || !hasGamepad)
        {
            // Small nonzero directions are raised to length 0.3, e.g. (0.1,0) becomes (0.3,0); a
            // zero vector stays zero.
            if (mobileDirInput.magnitude < minMoveInput)
            {
                mobileDirInput = mobileDirInput.normalized * minMoveInput;
            }
            moveInput = mobileDirInput;
            jumpInput = jumpButton.pressed;
            return;
        }
        float horizontal = UnityEngine.Input.GetAxis("Horizontal");
        float vertical = UnityEngine.Input.GetAxis("Vertical");
        moveInput = new Vector2(horizontal, vertical);
        if (moveInput.magnitude > 1f)
        {
            moveInput = moveInput.normalized;
        }
        jumpInput = UnityEngine.Input.GetButton("Jump");
    }
}
