/*
 * Turns a bullet's visual to face its direction of travel each frame, based on how it moved since
 * the last frame.
 */
using UnityEngine;

public class BulletVisualController : MonoBehaviour
{
    Vector3 oldPosition;
    public Transform visualRoot;

    // Start is called before the first frame update
    void Start()
    {
        // Seeding one unit behind makes the first frame face forward.
        oldPosition = transform.position - transform.forward;
    }

    void LateUpdate()
    {
        Vector3 moveDirection = transform.position - oldPosition;
        visualRoot.rotation = Quaternion.LookRotation(moveDirection, Vector3.up);
        oldPosition = transform.position;
    }
}
