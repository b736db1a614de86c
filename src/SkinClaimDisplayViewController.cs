/*
 * Each time it is enabled, shows the first reward's skin, restarts the particle effect by toggling
 * it off and on, springs the display from zero to full scale, then hides the effect.
 */
using BrivoBex;
using UnityEngine;

public class SkinClaimDisplayViewController : MonoBehaviour
{
	public SkinHelper skinHelper;

	public GameObject display;

	public ParticleSystem effect;

	public Transform root;

	private void OnEnable()
	{
		base.GetComponent<ActionHandler>().ClearActions();
		this.root.localScale = Vector3.zero;
		this.effect.gameObject.SetActive(false);
		this.effect.gameObject.SetActive(true);
		this.skinHelper.DisplaySkin(User.Me.Rewards[0].TypeInfo);
		base.GetComponent<ActionHandler>().Delay(0.55f).ScaleTo(this.root.gameObject, Vector3.zero, Vector3.one, 1f, Easing.EasingType.SPRING_OUT).Delay(0.75f).Disable(this.effect.gameObject);
	}
}
