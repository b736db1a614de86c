/*
 * Turns Quantum simulation events into short-lived visual effects and sounds on the Unity side.
 * Start subscribes one handler per event type. Each handler converts the fixed-point position and
 * skips the prefab when that point is off screen; otherwise it instantiates a prefab that is
 * destroyed after one or two seconds. Player hits and resets share hitTimer, which LateUpdate
 * counts down, so bursts of either kind are throttled together.
 */
using System.Collections.Generic;
using UnityEngine;
using Quantum;
using Photon.Deterministic;

public class EffectsManager : MonoBehaviour
{
    public List<GameObject> paintSplashEffects = new List<GameObject>();

    public List<Color> blockColors = new List<Color>();
    public GameObject hitEffectPrefab;
    public GameObject snowballEffectPrefab;
    public GameObject bowlingBallffectPrefab;
    public GameObject bombExplosionPrefab;
    public GameObject resetEffectPrefab;
    public GameObject raftExplosionPrefab;
    public GameObject blockBreakPrefab;

    /// <summary>
    /// Shared throttle for OnPlayerHit and OnPlayerReset: a handler runs only while this is below
    /// zero and then sets it to 0.1, so at most one of those effects spawns per 0.1 seconds. It
    /// starts at 0, so the first such event needs one LateUpdate to have run.
    /// </summary>
    private float hitTimer;


    // Start is called before the first frame update
    void Start()
    {
        QuantumEvent.Subscribe<EventPlayerHit>(this, (e) => OnPlayerHit(e.Position, e.Normal));
        QuantumEvent.Subscribe<EventDynamicDestroyed>(this, (e) => OnSDynamicDestroyed(e.Position, e.Type));
        QuantumEvent.Subscribe<EventBombExplosion>(this, (e) => OnBombExplosion(e.Position));
        QuantumEvent.Subscribe<EventRaftDestroy>(this, (e) => OnRaftDestroy(e.Position));

        QuantumEvent.Subscribe<EventPlayerReset>(this, (e) => OnPlayerReset(e.Position, e.Rotation, e.Type));
        QuantumEvent.Subscribe<EventBlockBreak>(this, (e) => OnBlockBreak(e.Position, e.ColorID));
    }

    void LateUpdate()
    {
        hitTimer -= Time.deltaTime;
    }

    private void OnPlayerReset(FPVector3 position, FP rotation, int type)
    {
        if (hitTimer < 0f && IsVisible(FPMathUtils.ToUnityVector3(position)))
        {
            hitTimer = 0.1f;
            // Types 10, 11 and 12 pick paintSplashEffects entries 0, 1 and 2; any other type falls
            // through to the reset effect, turned about the Y axis by rotation in degrees.
            if (type == 10)
            {
                Destroy(Instantiate(paintSplashEffects[0], FPMathUtils.ToUnityVector3(position), Quaternion.identity), 1f);
                return;
            }
            if (type == 11)
            {
                Destroy(Instantiate(paintSplashEffects[1], FPMathUtils.ToUnityVector3(position), Quaternion.identity), 1f);
                return;
            }
            if (type == 12)
            {
                Destroy(Instantiate(paintSplashEffects[2], FPMathUtils.ToUnityVector3(position), Quaternion.identity), 1f);
                return;
            }
            Destroy(Instantiate(resetEffectPrefab, FPMathUtils.ToUnityVector3(position), Quaternion.Euler(new Vector3(0, rotation.AsFloat, 0))), 1f);
        }
    }

    private bool IsVisible(Vector3 position)
    {
        Camera camera = Camera.main;
        if (camera != null)
        {
            Vector3 screenPoint = camera.WorldToScreenPoint(position);
            // Visible means the projected point lies within the screen rectangle and in front of
            // the camera (non-negative z); with no main camera, nothing counts as visible.
            if (screenPoint.x >= 0 && screenPoint.y >= 0 && screenPoint.x <= Screen.width && screenPoint.y <= Screen.height && screenPoint.z >= 0)
            {
                return true;
            }
        }
        return false;
    }

    private void OnPlayerHit(FPVector3 position, FPVector3 normal)
    {
        if (hitTimer < 0f && IsVisible(FPMathUtils.ToUnityVector3(position)))
        {
            hitTimer = 0.1f;
            // A zero normal would give LookRotation no direction, so it falls back to straight up;
            // the effect is then nudged 0.1 units along the normal and faced along it.
            if (normal == default(FPVector3))
            {
                normal = FPVector3.Up;
            }
            Destroy(Instantiate(hitEffectPrefab, FPMathUtils.ToUnityVector3(position) + FPMathUtils.ToUnityVector3(normal) * 0.1f, Quaternion.LookRotation(FPMathUtils.ToUnityVector3(normal))), 1f);
        }
    }

    private void OnRaftDestroy(FPVector3 position)
    {
        if (IsVisible(FPMathUtils.ToUnityVector3(position)))
        {
            Destroy(Instantiate(raftExplosionPrefab, FPMathUtils.ToUnityVector3(position), Quaternion.identity), 2f);
        }
    }

    private void OnBombExplosion(FPVector3 position)
    {
        // The sound plays even when the explosion is off screen; only the prefab is skipped.
        SoundManager.Instance.PlaySound3D("EXPLOSION", position.ToUnityVector3());
        if (IsVisible(FPMathUtils.ToUnityVector3(position)))
        {
            Destroy(Instantiate(bombExplosionPrefab, FPMathUtils.ToUnityVector3(position), Quaternion.identity), 2f);
        }
    }

    private void OnBlockBreak(FPVector3 position, int colorID)
    {
        SoundManager.Instance.PlaySound3D("BRICK_BREAK", position.ToUnityVector3());

        if (IsVisible(FPMathUtils.ToUnityVector3(position)))
        {
            GameObject go = Instantiate(blockBreakPrefab, FPMathUtils.ToUnityVector3(position), Quaternion.identity);
            BlockEffectHelper helper = go.GetComponent<BlockEffectHelper>();
            // Out-of-range colour IDs are clamped: with four colours, ID 7 uses index 3 and -1
            // uses index 0.
            helper.SetColor(blockColors[Mathf.Clamp(colorID, 0, blockColors.Count - 1)]);
            Destroy(go, 2f);
        }
    }

    private void OnSDynamicDestroyed(FPVector3 position, int type)
    {
        if (IsVisible(FPMathUtils.ToUnityVector3(position)))
        {
            // Types 2, 3 and 4 map to the bowling ball, snowball and reset effects; other types
            // spawn nothing.
            if (type == 2)
            {
                Destroy(Instantiate(bowlingBallffectPrefab, FPMathUtils.ToUnityVector3(position), Quaternion.identity), 1f);
            }
            else
        if (type == 3)
            {
                Destroy(Instantiate(snowballEffectPrefab, FPMathUtils.ToUnityVector3(position), Quaternion.identity), 1f);
            }
            else
        if (type == 4)
            {
                Destroy(Instantiate(resetEffectPrefab, FPMathUtils.ToUnityVector3(position), Quaternion.identity), 1f);
            }
        }
    }
}
