/// <summary>
/// For a skin, typeInfo is the skin tier; for a currency, the currency name.
/// </summary>
public class SharedDropReward
{
	public int amount;

	public RewardType type;

	public string typeInfo;
}
