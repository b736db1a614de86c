/*
 * Spins a propeller and bobs the object up and down around its starting position.
 */
using UnityEngine;

public class FloatingObjectController : MonoBehaviour
{
    public Transform propeller;
    public float propellerSpeed;
    public float floatSpeed;
    public float floatDistance;

    private Vector3 origPosition;
    private float timer;
    // Start is called before the first frame update
    void Start()
    {
        // A random starting phase keeps several objects from bobbing in step; height is sin(timer)
        // times floatDistance.
        timer = UnityEngine.Random.Range(0f, Mathf.PI*2);
        origPosition = transform.position;
    }

    void LateUpdate()
    {
        timer += Time.deltaTime * floatSpeed;

        propeller.Rotate(new Vector3(0, propellerSpeed * Time.deltaTime, 0));

        float offset = Mathf.Sin(timer) * floatDistance;
        transform.position = origPosition + new Vector3(0, offset, 0);
    }
}
