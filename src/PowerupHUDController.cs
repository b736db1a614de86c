/*
 * Shows one HUD icon for a powerup number, with 1 for speed, 2 for jetpack and 3 for boxing, and
 * hides it for zero or negative values.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerupHUDController : MonoBehaviour
{
	public Image powerupIcon;

	public Sprite speedIcon;

	public Sprite jetpackIcon;

	public Sprite boxingIcon;

	public void Start()
	{
		powerupIcon.gameObject.SetActive(value: false);
	}

	public void PowerupChanged(int powerup)
	{
		if (powerup > 0)
		{
			powerupIcon.gameObject.SetActive(value: true);
			if (powerup == 1)
			{
				powerupIcon.sprite = speedIcon;
			}
			else if (powerup == 2)
			{
				powerupIcon.sprite = jetpackIcon;
			}
			else if (powerup == 3)
			{
				powerupIcon.sprite = boxingIcon;
			}
		}
		else
		{
			powerupIcon.gameObject.SetActive(value: false);
		}
	}
}
