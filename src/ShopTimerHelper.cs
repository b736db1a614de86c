/*
 * Each frame, shows how long remains until the offer changes. The end time comes from the
 * seconds-after-creation value that ShopViewController.GetOffer stores in PlayerPrefs.
 */
using System;
using TMPro;
using UnityEngine;

public class ShopTimerHelper : MonoBehaviour
{
	public TextMeshProUGUI timerLabel;

	private void LateUpdate()
	{
		int nextOfferSeconds = PlayerPrefs.GetInt("NEXT_OFFER_SECONDS", 0);
		// A time already past clamps to 0 and shows "0m 0s ".
		int secondsLeft = Mathf.Clamp((int)(User.Me.GetCreationTime().AddSeconds(nextOfferSeconds) - DateTime.UtcNow).TotalSeconds, 0, int.MaxValue);
		this.timerLabel.text = I2.Loc.LocalizationManager.GetTranslation("ENDS_IN", true, 0, true, false, null, null, true) + " " + GetFormattedTime(secondsLeft);
	}

	/// <summary>
	/// Shows hours and minutes when an hour or more remains, otherwise minutes and seconds. 3725
	/// gives "1h 2m " and 125 gives "2m 5s ".
	/// </summary>
	public static string GetFormattedTime(int seconds)
	{
		int hours = seconds / 3600;
		seconds -= hours * 3600;
		int minutes = seconds / 60;
		seconds -= minutes * 60;
		string hoursText = hours.ToString() + "h ";
		string minutesText = minutes.ToString() + "m ";
		string secondsText = seconds.ToString() + "s ";
		string result = "";
		if (hours > 0)
		{
			result = hoursText + minutesText;
		}
		else
		{
			result = minutesText + secondsText;
		}
		return result;
	}
}
