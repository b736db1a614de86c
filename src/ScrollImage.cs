/*
 * Scrolls a UI Image's texture by shifting its material's offset every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollImage : MonoBehaviour
{
	public Vector2 UVSPeed;

	private Image img;

	private Material m;

	private void Start()
	{
		img = GetComponent<Image>();
		// A private copy keeps other Images that share the material from scrolling too.
		m = new Material(img.material);
		img.material = m;
	}

	private void LateUpdate()
	{
		m.mainTextureOffset += UVSPeed * Time.deltaTime;
	}
}
