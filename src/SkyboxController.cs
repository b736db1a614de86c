/*
 * Each frame, keeps this object at a fixed offset from the target while turning it steadily around
 * the vertical axis.
 */
using UnityEngine;

public class SkyboxController : MonoBehaviour
{
    public Vector3 offset;
    public float rotateSpeed = 2f;
    public Transform target;
    float angle;

    void Start()
	{
        // Detaching makes the position and rotation set below world values.
        transform.SetParent(null);
	}
    void LateUpdate()
    {
        // The angle is in degrees and grows by rotateSpeed per second, so at 2 a full turn takes
        // 180 seconds.
        angle += Time.deltaTime * rotateSpeed;
        transform.position = target.position + offset;
        transform.rotation = Quaternion.Euler(new Vector3(0, angle, 0));
    }
}
