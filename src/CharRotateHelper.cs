/*
 * Spins a character preview around its vertical axis from drags on this object's UIButton or from
 * controller camera input, then keeps it coasting with decaying velocity. Once velocity stays low
 * for resetRotationTime seconds without a press, LateUpdate eases the yaw back to defaultAngle.
 */
using UnityEngine;
using NORDERIO;

public class CharRotateHelper : MonoBehaviour
{
    public Transform rotateRoot;

    public float rotateSpeed;

    [Range(0.0f, 1.0f)]
    public float rotateInertia = 0.3f;
    public float velocityMultiplier = 50.0f;
    private float velocity = 0.0f;

    public float defaultAngle = 180.0f;
    public float resetRotationTime = 2.0f;
    [Range(0.0f, 1.0f)]
    public float resetRotationLerpValue = 0.05f;
    private float resetRotationTimer = 0.0f;

    private Quaternion defaultRotation;

    private UIButton button;

    private float timer = 0;

    void Start()
    {
        button = GetComponent<UIButton>();
        button.OnDragged += (delta) => OnDrag(delta);
        defaultRotation = Quaternion.Euler(rotateRoot.eulerAngles.x, defaultAngle, rotateRoot.eulerAngles.z);
    }

    private void OnEnable()
    {
        // Starting the timer at its limit makes a re-enabled preview ease straight back to the
        // default angle.
        resetRotationTimer = resetRotationTime;
    }

    private void OnDrag(Vector2 drag)
    {
        rotateRoot.Rotate(new Vector3(0.0f, -drag.x * rotateSpeed, 0.0f));
        // The drag step times velocityMultiplier becomes the coasting speed once the drag ends.
        velocity = drag.x * rotateSpeed * velocityMultiplier;

        resetRotationTimer = 0.0f;
    }

    void Update()
    {
        if(InputHandler.Instance == null)
        {
            return;
        }

        Vector2 cameraMovement = Vector2.zero;
        float timeMultiplier = 1.0f;

        InputHandler.Instance.GetCameraInput(ref cameraMovement, ref timeMultiplier, true);

        // Stick input within ±0.05 is ignored, so it neither rotates nor cancels the reset timer.
        if (cameraMovement.x > -0.05f && cameraMovement.x < 0.05f) return;

        float sensitivity = 150.0f;
        // Full deflection turns 150 degrees per second, negated to match the drag direction.
        float axisMovement = sensitivity * -cameraMovement.x;

        rotateRoot.Rotate(new Vector3(0.0f, axisMovement * Time.deltaTime, 0.0f));
        velocity = axisMovement * Time.deltaTime;

        resetRotationTimer = 0.0f;
    }

    private void LateUpdate()
    {
        timer += Time.deltaTime;
        if (button.pressed == false)
        {
            // Reset time only accumulates while velocity is under 5.
            if (Mathf.Abs(velocity) < 5.0f)
            {
                resetRotationTimer += Time.deltaTime;
            }

            if (resetRotationTimer < resetRotationTime)
            {
                // Velocity is scaled by rotateInertia per second of elapsed time, independent of
                // frame rate: with 0.3 it falls to 30% after one second.
                velocity *= Mathf.Pow(rotateInertia, Time.deltaTime);
                rotateRoot.RotateAround(rotateRoot.position, -rotateRoot.up, velocity * Time.deltaTime);
            }
            else
            {
                Quaternion newQuaternion = Quaternion.Euler(new Vector3(rotateRoot.eulerAngles.x, defaultAngle, rotateRoot.eulerAngles.z));
                // Slerps a fixed fraction per frame, 5% by default, so the return speed depends on
                // frame rate.
                rotateRoot.rotation = Quaternion.Slerp(rotateRoot.rotation, newQuaternion, resetRotationLerpValue);
            }
        }
    }
}
