/*
 * Toggles a door's open and closed indicators when the simulation reports that door opening.
 */
using Quantum;
using UnityEngine;

public class DoorVisualController : MonoBehaviour
{
    public EntityView doorView;

    public GameObject closedIndicator;
    public GameObject openIndicator;
    private void Start()
    {
        QuantumEvent.Subscribe<EventDoorOpened>(this, (e) =>
        {
            EventDoorOpened(e.Door, e.IsFake);
        });

    }

    private void EventDoorOpened(EntityRef Door, bool IsFake)
    {
        // Ignored unless this entity exists in the verified frame and matches; a fake opening
        // shows the closed indicator.
        if(QuantumRunner.Default.Game.Frames.Verified.Exists(doorView.EntityRef))
            if(doorView.EntityRef == Door)
            {
                closedIndicator.SetActive(IsFake);
                openIndicator.SetActive(!IsFake);
            }
    }
}
