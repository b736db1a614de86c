/*
 * Plays a squash-and-spring scale animation on a bumper whenever the Quantum simulation reports a
 * static surface hit whose collider index equals colliderIndex.
 */
using Quantum;
using BrivoBex;
using UnityEngine;

public class BumberVisualController : MonoBehaviour
{
    [HideInInspector]
    //used in quantum to set/reset this colider 
    public int colliderIndex = -1;
    void Start()
    {
        QuantumEvent.Subscribe<EventStaticSurfaceHit>(listener: this, handler: e =>
        {
            BumbAnimation(e.ColliderIndex);
        });
    }

    void BumbAnimation(int cIndex)
    {
        if (colliderIndex == cIndex)
        {
            var actionHandler = GetComponent<ActionHandler>();
            // Clearing queued actions lets a new hit restart the animation from the base 1.8
            // scale.
            actionHandler.ClearActions();
            transform.localScale = new Vector3(1.8f, 1.8f, 1.8f);
            // Squashes to 2.3 by 1.4 over 0.07 seconds, then springs back to 1.8 over one second.
            actionHandler.ScaleTo(gameObject, new Vector3(2.3f, 1.4f, 2.3f), 0.07f, Easing.EasingType.EASE_OUT)
                .ScaleTo(gameObject, new Vector3(2.3f, 1.4f, 2.3f), new Vector3(1.8f, 1.8f, 1.8f), 1.0f,
                    Easing.EasingType.SPRING_OUT);
        }
    }
}
