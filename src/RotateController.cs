/*
 * Spins its own transform every frame by axisSpeed degrees per second on each axis.
 */
using UnityEngine;

public class RotateController : MonoBehaviour
{
	private void Start()
	{
	}

	private void LateUpdate()
	{
		base.transform.Rotate(this.axisSpeed * Time.deltaTime);
	}

	public float rotateSpeed;

	public Vector3 axisSpeed;
}
