/*
 * Spins a powerup pickup and hides its visual while the verified Quantum frame marks it collected.
 * visualCollected holds the last applied state, so SetActive runs only when that state changes.
 */
using Quantum;
using UnityEngine;

public class PowerupController : MonoBehaviour
{
	private float angle;

	public float rotateSpeed = 200f;

	private EntityView root;

	public GameObject visualRoot;

	private bool visualCollected;

	private void Start()
	{
		// Start yaw is a random whole number from 0 to 359, since the int Range upper bound is
		// exclusive.
		angle = UnityEngine.Random.Range(0, 360);
		root = GetComponent<EntityView>();
	}

	private void LateUpdate()
	{
		if (QuantumRunner.Default == null)
		{
			return;
		}
		Frame verifiedFrame = QuantumRunner.Default.Game.Frames.Verified;
		if (verifiedFrame == null)
		{
			return;
		}
		Powerup powerup = verifiedFrame.Get<Powerup>(root.EntityRef);
		if (powerup.Collected && !visualCollected)
		{
			visualRoot.SetActive(value: false);
			visualCollected = true;
		}
		if (!powerup.Collected && visualCollected)
		{
			visualRoot.SetActive(value: true);
			visualCollected = false;
		}
		angle += Time.deltaTime * rotateSpeed;
		// Rotation is set absolutely each frame, with a fixed 180 on x and the growing angle as
		// yaw.
		base.transform.rotation = Quaternion.Euler(new Vector3(180f, angle, 0f));
	}
}
