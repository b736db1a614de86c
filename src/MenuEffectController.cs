/*
 * Plays flying currency icon effects on a UI canvas. GemEffect and TokenEffect find the first
 * EffectsTarget of type TARGET with the requested ID and turn its pivot into a screen point, or
 * fall back to a fixed point. They pass both screen points and a prefab to CurrencyEffect, which
 * spawns count icons under effectRoot, bursts each one out from the start, flies it along a Bezier
 * curve to the end and then destroys it. Update replays the gem effect toward the CURRENCY target
 * when H is pressed.
 */
using BrivoBex;
using UnityEngine;
using UnityEngine.UI;

public class MenuEffectController : MonoSingleton<MenuEffectController>
{
    public GameObject effectPrefab;
    public GameObject tokenPrefab;

    public RectTransform effectRoot;

    public override bool DontDestroy()
    {
        return false;
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.H))
        {
            // FindObjectsOfType scans the scene on every press and returns only active objects.
            EffectsTarget[] targets = GameObject.FindObjectsOfType<EffectsTarget>();
            EffectsTarget target = null;
            for (int i = 0; i < targets.Length; i++)
            {
                if (targets[i].type == EffectsTarget.TargetType.TARGET && targets[i].targetID == "CURRENCY")
                {
                    target = targets[i];
                    break;
                }
            }
            Vector2 endPos = new Vector2(1200, 650);
            if(target!=null)
            {
                Vector3 p = target.GetComponent<RectTransform>().localToWorldMatrix.MultiplyPoint(Vector3.zero);
                endPos = RectTransformUtility.WorldToScreenPoint(Camera.main, p);
            }
            CurrencyEffect(effectPrefab, new Vector2(640,360), endPos, 10);
        }
    }

    public void GemEffect(Vector2 startPos, string targetID, int count)
    {
        // find correct target
        EffectsTarget[] targets = GameObject.FindObjectsOfType<EffectsTarget>();
        EffectsTarget target = null;
        // The first match wins, so two TARGET objects with the same targetID resolve by search
        // order. SOURCE entries are never chosen.
        for(int i = 0; i < targets.Length; i++)
        {
            if(targets[i].type == EffectsTarget.TargetType.TARGET && targets[i].targetID == targetID)
            {
                target = targets[i];
                break;
            }
        }      

        // Screen-space fallback used when no active target with that ID is found.
        Vector2 endPos = new Vector2(1200, 650);
        if (target != null)
        {
            // MultiplyPoint of the origin gives the target's pivot in world space, and Camera.main
            // then maps it to screen pixels.
            Vector3 p = target.GetComponent<RectTransform>().localToWorldMatrix.MultiplyPoint(Vector3.zero);
            endPos = RectTransformUtility.WorldToScreenPoint(Camera.main, p);
        }

        CurrencyEffect(effectPrefab, startPos, endPos, count);
        // play sound
        SoundManager.Instance.PlaySound2D("GEM_COLLECT");
    }

    /// <summary>
    /// Uses the same target lookup as GemEffect but spawns tokenPrefab. Both play GEM_COLLECT once
    /// per call, whatever count is.
    /// </summary>
    public void TokenEffect(Vector2 startPos, string targetID, int count)
    {
        // find correct target
        EffectsTarget[] targets = GameObject.FindObjectsOfType<EffectsTarget>();
        EffectsTarget target = null;
        for (int i = 0; i < targets.Length; i++)
        {
            if (targets[i].type == EffectsTarget.TargetType.TARGET && targets[i].targetID == targetID)
            {
                target = targets[i];
                break;
            }
        }

        Vector2 endPos = new Vector2(1200, 650);
        if (target != null)
        {
            Vector3 p = target.GetComponent<RectTransform>().localToWorldMatrix.MultiplyPoint(Vector3.zero);
            endPos = RectTransformUtility.WorldToScreenPoint(Camera.main, p);
        }

        CurrencyEffect(tokenPrefab, startPos, endPos, count);
        // play sound
        SoundManager.Instance.PlaySound2D("GEM_COLLECT");
    }

    public void CurrencyEffect(GameObject prefab, Vector2 screenPosA, Vector2 screenPosB, int count)
    {
        // Needs an ActionHandler on this object and a main camera. Both screen points become
        // effectRoot local positions so the icons, which are parented there, move in its space.
        ActionHandler handler = this.GetComponent<ActionHandler>();
        Vector2 localPosA = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(effectRoot, screenPosA, Camera.main, out localPosA);
        Vector2 localPosB = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(effectRoot, screenPosB, Camera.main, out localPosB);

        for (int i = 0; i < count; i++)
        {
            GameObject go = Instantiate(prefab,effectRoot);            
            // Each icon first bursts to a random point within 100 local units of the start.
            Vector3 midPos = localPosA + (Random.insideUnitCircle * 100) ;
            // Icon i's burst gets i*0.05 s in the slot where OpenAnimation passes its slide
            // duration, and its curve is delayed by the same amount. With count 10, the last curve
            // starts 0.45 s after the first.
            handler.MoveTo(go, midPos, i*0.05f, TransformType.RECT_TRANSFORM, Easing.EasingType.QUINTIC_OUT);
            // The control points are the straight-line midpoint and a point 30 to 70 percent along
            // each axis, chosen separately per axis. This gives each icon a slightly different 0.7
            // s curve before it is destroyed.
            handler.Delay(i*0.05f).MoveBezier(go, midPos, localPosB, Vector3.Lerp(midPos, localPosB, 0.5f), new Vector3(Mathf.Lerp(midPos.x, localPosB.x, Random.Range(0.3f, 0.7f)), Mathf.Lerp(midPos.y, localPosB.y, Random.Range(0.3f, 0.7f))), 0.7f, BrivoBex.Easing.EasingType.SINE_IN_OUT).Destroy(go);
        }
    }
}
