/*
 * Plays cannon smoke and a positional cannon sound for this ship whenever the Quantum simulation
 * reports that it fired.
 */
using UnityEngine;
using Quantum;

public class ShipVisualController : MonoBehaviour
{

    EntityView entityView;
    public ParticleSystem cannonSmokeA;
    public ParticleSystem cannonSmokeB;

    void Start()
    {
        entityView = GetComponentInChildren<EntityView>();
        QuantumEvent.Subscribe<EventShipFired>(this, e => OnCannonFire(e.Ship, e.CannonID));

    }

    void OnCannonFire(EntityRef entity, int cannon)
    {
        // Every ship receives every fire event, so this check limits the effects to this ship;
        // cannon 0 uses smoke A and any other ID uses smoke B.
        if (entityView.EntityRef == entity)
        {
            if (cannon == 0)
            {
                cannonSmokeA.Emit(20);
                SoundManager.Instance.PlaySound3D("CANNON", cannonSmokeA.transform.position);

            }
            else
            {
                cannonSmokeB.Emit(20);
                SoundManager.Instance.PlaySound3D("CANNON", cannonSmokeB.transform.position);
            }
        }
    }
}
