/*
 * Drives a third-person orbit camera around the player that the target manager reports, reading
 * the Quantum verified frame each LateUpdate. Between the level-intro and start-timer events it
 * instead flies along the scene's move spline while looking toward the view spline. Touch drags
 * from the rotate areas and stick or mouse input all go through HandleDrag, which turns yaw freely
 * and pitch within a soft limit around its starting value. When no input arrived that frame and
 * the target is moving, yaw eases back behind the target; the camera is then set at the orbit
 * offset and turned to face the target.
 */
using Quantum;
using Photon.Deterministic;
using System.Collections.Generic;
using UnityEngine;
using BrivoBex;
using TMPro;
using NORDERIO;

public class CameraFollow : MonoBehaviour
{
    public List<UIButton> rotateAreas;

    public float yAngle = 180.0f;
    public float xAngle = 0.0f;
    /// <summary>
    /// Pitch at Start; HandleDrag keeps xAngle within xAngleLimit degrees either side of it.
    /// </summary>
    private float xAngleStart = 0.0f;
    public float xAngleLimit = 15.0f;

    /// <summary>
    /// Yaw gap, in degrees, at which auto-follow reaches its strongest blend toward the fixed-speed
    /// turn in LateUpdate.
    /// </summary>
    public float cameraTurnLerpAngle = 30.0f;

    public float distance = 8.0f;

    public float rotateSpeedY = 1.0f;
    public float rotateSpeedX = 1.0f;

    private bool intro = false;
    private float introTimer = 0.0f;

    /// <summary>
    /// Set by any drag or camera input and cleared at the end of each LateUpdate, so it only blocks
    /// auto-follow for the frame the input arrived in.
    /// </summary>
    private bool rotateInput = false;
    private bool targetInit = false;

    private bool touchInput = true;

    private Vector2 _targetCameraMovement = Vector2.zero;
    void Start()
    {
        touchInput = PlayerPrefs.GetInt("INPUT_DEVICE", 1) > 0;

        Camera cam = GetComponent<Camera>();

        if (cam != null)
        {
            cam.farClipPlane = 500.0f;
        }

        xAngleStart = xAngle;

        for (int i = 0; i < rotateAreas.Count; i++)
        {
            // Every rotate area routes its drags through OnMobileDrag, so all of them steer the
            // same angles.
            rotateAreas[i].OnDragged += (delta) => OnMobileDrag(delta);
        }

        // The intro flag stays on from the level-intro event until the start-timer event;
        // LateUpdate checks it before any target logic.
        QuantumEvent.Subscribe<EventOnLevelIntroStart>(this, (e) =>
        {
            OnLevelIntroStart();
        });

        QuantumEvent.Subscribe<EventOnStartTimer>(this, (e) =>
        {
            OnStartTimer();
        });
    }

    private void OnLevelIntroStart()
    {
        intro = true;
        introTimer = 0.0f;
    }

    private void OnStartTimer()
    {
        intro = false;
    }

    public void LevelIntroCamera(Frame frame)
    {

        // The parameter grows by 0.2 per second, so the intro spans about 5 seconds; Clamp01 keeps
        // the sampled value within 0 to 1.
        introTimer += Time.deltaTime * 0.2f;

        float introSineDuration = Mathf.Clamp01(Easing.SineInOut(introTimer));

        SplineSampler sampler = MonoSingleton<SceneReferences>.Instance.moveSpline;
        SplineSampler lookSampler = MonoSingleton<SceneReferences>.Instance.viewSpline;

        SplineDataSample sample = new SplineDataSample();
        SplineDataSample lookSample = new SplineDataSample();

        sampler.Evaluate(introSineDuration, sample);
        lookSampler.Evaluate(introSineDuration, lookSample);

        transform.position = sample.position;
        // Both splines are sampled at the same parameter, so the camera looks from the move spline
        // toward the matching point on the view spline.
        transform.rotation = Quaternion.LookRotation(lookSample.position - sample.position);
    }

    private void OnMobileDrag(Vector2 delta)
    {
        rotateInput = true;
        HandleDrag(delta);
    }

    private void HandleDrag(Vector2 delta)
    {
        yAngle += delta.x * rotateSpeedY;

        float xAngleDistance = Mathf.Abs(xAngle - xAngleStart);
        float xAngleRestricted = xAngleLimit * 0.5f;
        // Full pitch speed applies while within half the limit of the start pitch, or when the
        // drag moves pitch back toward the start (pitch is reduced by delta.y).
        if (xAngleDistance <= xAngleRestricted || ((delta.y <= 0.0f && xAngle <= xAngleStart) || (delta.y >= 0.0f && xAngle >= xAngleStart)))
        {
            xAngle = Mathf.Clamp(xAngle - delta.y * rotateSpeedX, xAngleStart - xAngleLimit, xAngleStart + xAngleLimit);
        }
        else
        {
            // Past half the limit, speed falls linearly to 0 at the full limit. Example: limit 15
            // and pitch 11.25 above start give extra 3.75 and divider (15 - 7.5 - 3.75) / 7.5 =
            // 0.5, so half of rotateSpeedX.
            float extraDragged = xAngleDistance - xAngleRestricted;
            float divider = (xAngleLimit - xAngleRestricted - extraDragged) / (xAngleLimit - xAngleRestricted);
            float lerpMove = Mathf.Lerp(0.0f, rotateSpeedX, divider);
            xAngle = Mathf.Clamp(xAngle - delta.y * lerpMove, xAngleStart - xAngleLimit, xAngleStart + xAngleLimit);
        }
    }

    void LateUpdate()
    {
        QuantumGame game = QuantumRunner.Default?.Game;
        Frame f = game?.Frames.Verified;

        // Nothing is positioned until a Quantum game with a verified frame exists.
        if (f == null) return;

        if (intro)
        {
            // Intro mode centres the prediction area 10 units along +z from the camera with radius
            // 25 and skips the target logic.
            game.SetPredictionArea(transform.position.ToFPVector3() + new FPVector3(0, 0, 10), 25);
            LevelIntroCamera(f);
            return;
        }

        PlayerVisualController target = MonoSingleton<GameTargetManager>.Instance.GetTarget();
        bool spectating = MonoSingleton<GameTargetManager>.Instance.IsSpectating();

        if (target != null)
        {
            // On the first frame with a target, yaw is copied from the target's facing so the
            // camera starts behind it.
            if(targetInit == false)
            {
                yAngle = target.transform.rotation.eulerAngles.y;
                targetInit = true;
            }
            
            Transform targetTransform = target.transform;

            // The prediction area follows the target, offset 5 units on z, radius 25.
            game.SetPredictionArea(targetTransform.position.ToFPVector3() + new FPVector3(0, 0, 5), 25);

            Vector2 cameraMovement = Vector2.zero;
            float timeMultiplier = 1.0f;
            bool isKeyboardInput = InputHandler.Instance.CurrentControllertype == ControllerType.KeyboardAndMouse;

            InputHandler.Instance.GetCameraInput(ref cameraMovement, ref timeMultiplier, false);

            // Keyboard and mouse input is always applied, scaled by 7 per frame; other controllers
            // need a magnitude above 0.3 and use 420 per second, so a full stick at 60 fps gives
            // 420 / 60 = 7 per frame, the same step.
            if (isKeyboardInput || cameraMovement.magnitude > 0.3f)
            {
                _targetCameraMovement = isKeyboardInput ? cameraMovement * 7f * timeMultiplier : cameraMovement * 420.0f * timeMultiplier * Time.deltaTime;
                HandleDrag(_targetCameraMovement);
                rotateInput = true;
            }

            // IsMoving comes from the FallGirl component on the target's entity, so the target
            // must carry an EntityView.
            EntityRef targetEntityRef = targetTransform.GetComponent<EntityView>().EntityRef;
            FallGirl targetFallGirl = f.Get<FallGirl>(targetEntityRef);

            // Auto-follow runs only with no input this frame, while the target moves and when not
            // spectating; yaw gaps of 100 degrees or more are left alone.
            if (rotateInput == false && targetFallGirl.IsMoving && spectating == false)
            {
                float targetAngle = targetTransform.localEulerAngles.y;
                float correctionMove = Mathf.Abs(Mathf.DeltaAngle(targetAngle, yAngle));

                if(correctionMove < 100)
                {
                    float lerpFollowMove = Mathf.LerpAngle(yAngle, targetAngle, Time.deltaTime * 0.6f);
                    float tiptoeFollowMove = Mathf.MoveTowardsAngle(yAngle, targetAngle, Time.deltaTime * 20.0f);
                    // The blend weight rises from 0 to 0.5 as the gap reaches cameraTurnLerpAngle
                    // and stays 0.5 beyond, since Mathf.Lerp clamps t. Example: a 15 degree gap
                    // with the default 30 gives 0.25, a quarter of the way toward the 20 degrees
                    // per second turn.
                    float divider = Mathf.Lerp(0.0f, 0.5f, correctionMove / cameraTurnLerpAngle);

                    yAngle = Mathf.LerpAngle(lerpFollowMove, tiptoeFollowMove, divider);
                }
            }

            rotateInput = false;

            Vector3 position = targetTransform.position;

            // The offset is distance units backward along the yaw and pitch direction; spectating
            // shortens it to three quarters, so 8 becomes 6.
            Vector3 directionTarget = Quaternion.Euler(new Vector3(xAngle, yAngle, 0f)) * new Vector3(0f, 0f, -distance);

            if(spectating == true)
            {
                directionTarget = Quaternion.Euler(new Vector3(xAngle, yAngle, 0f)) * new Vector3(0f, 0f, -distance * 0.75f);
            }

            transform.position = position + directionTarget;

            Vector3 direction = targetTransform.position - transform.position;

            transform.rotation = Quaternion.LookRotation(direction);
        }
    }
}
