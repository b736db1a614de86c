using UnityEngine;

public class GemController : MonoBehaviour
{
    public float rotateSpeed = 200;
    public int colliderIndex;
    float angle;

    // Start is called before the first frame update
    void Start()
    {
        // Each gem starts at a random whole-degree angle from 0 to 359, so gems do not spin in
        // step.
        angle = Random.Range(0, 360);
    }

    // Update is called once per frame
    void LateUpdate()
    {
        angle += Time.deltaTime * rotateSpeed;
        // X is fixed at 180 so the gem stays flipped, and it spins about Y at rotateSpeed degrees
        // per second.
        transform.rotation = Quaternion.Euler(new Vector3(180, angle, 0));
    }
}
