/*
 * Plays the smoke burst and 3D cannon sound for its own cannon when the simulation raises a
 * cannon-fired event.
 */
using Quantum;
using Photon.Deterministic;
using UnityEngine;

public class CannonVisualController : MonoBehaviour
{
    private EntityView entityView;

    public ParticleSystem cannonSmoke;

    private void Start()
    {
        entityView = GetComponentInChildren<EntityView>();
        QuantumEvent.Subscribe<EventCannonFired>(this, (e) =>
        {
            OnCannonFire(e.Cannon, e.Position);
        });

    }

    private void OnCannonFire(EntityRef entity, FPVector3 position)
    {
        // Each instance hears every cannon event, so only the matching entity reacts; the sound
        // plays at the simulation's position.
        if(entityView.EntityRef == entity)
        {
            cannonSmoke.Emit(20);
            MonoSingleton<SoundManager>.Instance.PlaySound3D("CANNON", position.ToUnityVector3());
        }
    }
}
