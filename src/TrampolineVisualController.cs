/*
 * Plays a squash-and-stretch on this trampoline when the simulation raises an auto-jump event for
 * its collider index. It flattens quickly, then springs back to the scale saved in Start,
 * restarting from that scale on each bounce.
 */
using Quantum;
using BrivoBex;
using static BrivoBex.Easing;
using UnityEngine;

public class TrampolineVisualController : MonoBehaviour
{
    [HideInInspector]
    public int colliderIndex = -1;

    private Vector3 originalScale = Vector3.one;

    void Start()
    {
        originalScale = transform.localScale;

        QuantumEvent.Subscribe<EventStaticSurfaceAutoJump>(this, e =>
        {
            TrampolineAnimation(e.ColliderIndex);
        });
    }

    void TrampolineAnimation(int cIndex)
    {
        // colliderIndex starts at -1, so no event matches until it is assigned.
        if (colliderIndex == cIndex)
        {
            ActionHandler actionsHandler = GetComponent<ActionHandler>();
            actionsHandler.ClearActions();

            transform.localScale = originalScale;
            actionsHandler.
                ScaleTo(this.gameObject, new Vector3(originalScale.x * 1.3F, originalScale.y * 0.6F, originalScale.z * 1.3F), 0.07F, EasingType.EASE_OUT).
                ScaleTo(this.gameObject, new Vector3(originalScale.x * 1.3F, originalScale.y * 0.6F, originalScale.z * 1.3F), originalScale, 1.0F, EasingType.SPRING_OUT);
        }
    }
}
