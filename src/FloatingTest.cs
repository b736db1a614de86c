/*
 * Bobs a visual root along a sine wave while scaling an effect root against that height.
 */
using UnityEngine;

public class FloatingTest : MonoBehaviour
{
	public Transform visualRoot;
	public Transform effectRoot;
	public float floatSpeed;
	public float floatDistance;

	private Vector3 origPosition;
	private Vector3 origScale;
	private float timer;
	// Use this for initialization
	void Start()
	{
		timer = UnityEngine.Random.Range(0f, Mathf.PI * 2);
		origPosition = visualRoot.position;
		origScale = effectRoot.localScale;
	}

	void LateUpdate()
	{
		timer += Time.deltaTime * floatSpeed;

		float offset = Mathf.Sin(timer) * floatDistance;
		visualRoot.position = origPosition + new Vector3(0, offset, 0);
		// Scale shrinks as the root rises: at offset 0.2, the effect is 0.8 of its original scale.
		effectRoot.localScale = origScale*(1f-offset);
	}
}
