using UnityEngine;
using TMPro;

public class BannerAdTest : MonoBehaviour 
{
	public TextMeshProUGUI rewardedVideoSuccessText;
	
	public void ShowRewardedVideo()
	{
		
	}
	
	/// <summary>
	/// Shows the result of a rewarded video.
	/// </summary>
	void RewardedVideoCallback(bool success)
	{
		rewardedVideoSuccessText.text = "RVideo success: " + success.ToString();
	}
}
