/*
 * Each frame, mirrors the followed player's rocket progress in a fill bar and changes the rocket
 * icon's alpha as progress crosses zero. OnEnable resets the display.
 */
using UnityEngine;
using UnityEngine.UI;

public class RocketUIHelper : MonoBehaviour
{
	private void OnEnable()
	{
		this.jumpIcon.SetActive(false);
		this.progressImage.fillAmount = 0f;
		this.rocketImage.color = Color.white;
	}

	private void LateUpdate()
	{
		PlayerVisualController target = MonoSingleton<GameTargetManager>.Instance.GetTarget();
		if (target != null)
		{
			float rocketProgress = target.GetRocketProgress();
			// The colour changes only when progress crosses zero: going negative restores full
			// white, and reaching zero or above dims it to 0.2 alpha.
			if (rocketProgress < 0f && this.previousProgress >= 0f)
			{
				this.rocketImage.color = Color.white;
			}
			if (this.previousProgress < 0f && rocketProgress >= 0f)
			{
				this.rocketImage.color = new Color(1f, 1f, 1f, 0.2f);
			}
			this.progressImage.fillAmount = Mathf.Clamp01(rocketProgress);
			this.previousProgress = rocketProgress;
		}
	}

	public GameObject jumpIcon;

	public Image rocketImage;

	public Image progressImage;

	private float previousProgress;
}
