/*
 * Each late update, places this object at the target's offset point in world space.
 */
using UnityEngine;

public class TransformFollow : MonoBehaviour
{

	public Transform target;
	public Vector3 localOffset = Vector3.zero;



	void LateUpdate()
	{
		transform.position = target.localToWorldMatrix.MultiplyPoint(localOffset);
	}

}
