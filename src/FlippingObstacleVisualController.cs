/*
 * When its own obstacle flips, the visual root dips 0.1 units and comes back up.
 */
using UnityEngine;
using Quantum;
using BrivoBex;

public class FlippingObstacleVisualController : MonoBehaviour
{
	EntityView entityView;
	public Transform visualRoot;
	public Vector3 position;
	// Start is called before the first frame update
	void Start()
    {
		entityView = GetComponent<EntityView>();
        position = transform.position;
		
		QuantumEvent.Subscribe<EventObstacleFlip>(this, (e) => OnFlip(e.Obstacle));
	}

	void OnFlip(EntityRef obstacle)
	{
		if(obstacle == entityView.EntityRef)
		{
			// After a 2.4-second delay, the visual root eases down from the position stored in
			// Start and then back to it, taking 0.3 seconds each way.
			GetComponent<ActionHandler>().Delay(2.4f).MoveTo(visualRoot.gameObject, position, position + new Vector3(0, -0.1f, 0), 0.3f, TransformType.WORLD_POSITION, Easing.EasingType.QUINTIC_OUT).MoveTo(visualRoot.gameObject, position + new Vector3(0, -0.1f, 0), position, 0.3f, TransformType.WORLD_POSITION, Easing.EasingType.QUINTIC_OUT);
		}
	}
}
