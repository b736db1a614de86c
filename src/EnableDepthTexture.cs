/*
 * Makes the attached camera render a depth texture when it starts.
 */
using UnityEngine;

public class EnableDepthTexture : MonoBehaviour
{
	void Start()
	{
		GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
	}
}
