using System;
using TMPro;
using UnityEngine;

public class ShopTimerHelper : MonoBehaviour
{
	public TextMeshProUGUI timerLabel;

	private void LateUpdate()
	{
		int @int = PlayerPrefs.GetInt("NEXT_OFFER_SECONDS", 0);
		// NEXT_OFFER_SECONDS is stored by GetOffer as an offset from account creation. A past
		// deadline clamps to 0.
		int num = Mathf.Clamp((int)(User.Me.GetCreationTime().AddSeconds((double)@int) - DateTime.UtcNow).TotalSeconds, 0, 2147483647);
		this.timerLabel.text = I2.Loc.LocalizationManager.GetTranslation("ENDS_IN", true, 0, true, false, null, null, true) + " " + GetFormattedTime(num);
	}

	/// <summary>
	/// Shows hours and minutes once an hour or more is left, otherwise minutes and seconds. 3725
	/// gives "1h 2m ", 125 gives "2m 5s ". Each part ends with a space.
	/// </summary>
	public static string GetFormattedTime(int seconds)
	{
		int num = seconds / 3600;
		seconds -= num * 3600;
		int num2 = seconds / 60;
		seconds -= num2 * 60;
		string str = num.ToString() + "h ";
		string str2 = num2.ToString() + "m ";
		string str3 = seconds.ToString() + "s ";
		string result = "";
		if (num > 0)
		{
			result = str + str2;
		}
		else
		{
			result = str2 + str3;
		}
		return result;
	}
}
