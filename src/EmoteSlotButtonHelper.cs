/*
 * Holds references to an emote slot's icon image and selection marker.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmoteSlotButtonHelper : MonoBehaviour
{
	public Image Icon;
	public GameObject selected;
}
