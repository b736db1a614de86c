/*
 * Swaps the child mesh's material when its own tile is opened, choosing either the fake or the
 * highlight material.
 */
using UnityEngine;
using Quantum;
public class FallingPlatformVisualController : MonoBehaviour
{
	EntityView view;
	public Material highlightMaterial;
	public Material fakeMaterial;

	private void Start()
	{
		view = GetComponent<EntityView>();
		QuantumEvent.Subscribe<EventTileOpened>(this, (e) => EventTileOpened(e.Tile, e.IsFake));
	}

	private void EventTileOpened(EntityRef Tile, bool IsFake)
	{
		if (Tile == view.EntityRef)
		{
			// The fake flag is read from the verified frame's FallingPlatform component, not from
			// the event's IsFake argument.
			if(QuantumRunner.Default.Game.Frames.Verified.Get<FallingPlatform>(Tile).IsFake == false)
			{
				GetComponentInChildren<MeshRenderer>().material = highlightMaterial;
			}
			else
			{
				GetComponentInChildren<MeshRenderer>().material = fakeMaterial;
			}
		}
	}
}
