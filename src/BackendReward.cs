/// <summary>
/// A reward the backend granted. duplicate and duplicateValue are set on the client when a
/// "dust" refund follows the reward.
/// </summary>
public class BackendReward
{
	public RewardType Type;

	public string TypeInfo;

	public int Amount;

	public bool duplicate;

	public int duplicateValue;
}
