/*
 * Spins paintRoot about its Y axis at rotateSpeed degrees per second. It also bobs it around its
 * starting local position by a sine of amplitude moveRange whose phase advances moveSpeed per
 * second.
 */
using UnityEngine;
using BrivoBex;

public class PaintBucketVisualController : MonoBehaviour
{
    public Transform paintRoot;
    public float rotateSpeed = 1;
    public float moveRange = 1;
    public float moveSpeed = 1;

    float timer = 0;
    Vector3 origPos = Vector3.zero;

    private void Start()
    {
        origPos = paintRoot.localPosition;
    }
    private void LateUpdate()
    {
        timer += Time.deltaTime * moveSpeed;
        paintRoot.Rotate(new Vector3(0, rotateSpeed * Time.deltaTime, 0));
        paintRoot.localPosition = origPos + new Vector3(0, Mathf.Sin(timer) * moveRange, 0);
    }

}
