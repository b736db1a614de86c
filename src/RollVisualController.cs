/*
 * Tilts a root by a curve sampled along its path between two markers and spins a child like a
 * rolling wheel, based on how far the root moved since the last frame. Start seeds the previous
 * position.
 */
using UnityEngine;

public class RollVisualController : MonoBehaviour
{
	private void Start()
	{
		this.oldPosition = this.root.position;
	}

	private void LateUpdate()
	{
		Vector3 axis = this.B.position - this.A.position;
		float magnitude = axis.magnitude;
		// Projects the root onto the A-to-B line as a fraction, 0 at A and 1 at B. The curve value
		// at that point times 45 gives the tilt in degrees.
		float progress = Vector3.Dot(this.root.position - this.A.position, axis.normalized) / magnitude;
		this.root.localRotation = Quaternion.Euler(0f, 0f, this.brushAngle.Evaluate(progress) * 45f);
		Vector3 delta = this.root.position - this.oldPosition;
		// The summed axis deltas act as the rolled distance. With radius 0.5, a 1 unit move turns
		// by 1 / 6.283 / 0.5 * 360, about 115 degrees, before the multiplier.
		float deltaAngle = (delta.x + delta.y + delta.z) / 6.2831855f / this.radius * 360f;
		this.angle += deltaAngle * this.angleMultiplier;
		this.rollRoot.localRotation = Quaternion.Euler(0f, 0f, this.angle);
		this.oldPosition = this.root.position;
	}

	public Transform root;

	public Transform rollRoot;

	public float radius = 0.5f;

	public Transform A;

	public Transform B;

	public float angleMultiplier = 1f;

	private float angle;

	public AnimationCurve brushAngle;

	private Vector3 oldPosition;
}
