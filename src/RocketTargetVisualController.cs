/*
 * Shows or hides a rocket target's visual based on the State of its Quantum RocketTarget
 * component, read each Update from the predicted frame. A change to the spawn state shows it, and
 * a change to the explode state hides it.
 */
using BrivoBex;
using UnityEngine;

public class RocketTargetVisualController : MonoBehaviour
{
    const int StateSpawn = 0;
    const int StateExplode = 1;

    public GameObject visualRoot;
    EntityView entityView;
    /// <summary>
    /// Starts at 0, equal to StateSpawn, so a target already in the spawn state on its first frame
    /// triggers no OnSpawn call.
    /// </summary>
    int previousState;
    
    void Start()
    {
        entityView = GetComponentInChildren<EntityView>();   
    }

    public void Update()
    {
        var frame = QuantumRunner.Default.Game.Frames.Predicted;

        // If the entity is absent from the frame, previousState is left as it was.
        if (!frame.Exists(entityView.EntityRef))
        {
            return;
        }

        var target = frame.Get<Quantum.RocketTarget>(entityView.EntityRef);
        if (target.State != previousState)
        {
            if (target.State == StateSpawn)
            {
                OnSpawn();
            } else if (target.State == StateExplode)
            {
                OnExplode();
            }
        }

        previousState = target.State;
    }    
    
    void OnExplode()
    {
        visualRoot.SetActive(false);   
    }

    void OnSpawn()
    {
        visualRoot.SetActive(true);
    }
}
