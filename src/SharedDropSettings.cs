using System.Collections.Generic;
using System.Linq;

public class SharedDropSettings
{
	public List<SharedDropPurchase> Purchases;

	public List<SharedDropDef> DropDefs;

	/// <summary>
	/// Null when no purchase has this ID.
	/// </summary>
	public SharedDropPurchase GetDropPurchase(string id)
	{
		return Purchases.FirstOrDefault(p => p.ID == id);
	}

	/// <summary>
	/// The drop def whose first reward is this reward: a skin matches by tier, a currency by name
	/// and amount, anything else by typeInfo. Null when none matches.
	/// </summary>
	public SharedDropDef GetDropDef(RewardType type, string typeInfo, int amount, int tier)
	{
		return DropDefs.FirstOrDefault(d =>
		{
			if (d.rewards == null || d.rewards.Count == 0 || d.rewards[0].type != type)
				return false;
			SharedDropReward reward = d.rewards[0];
			if (type == RewardType.SKIN)
				return reward.typeInfo == tier.ToString();
			if (type == RewardType.CURRENCY)
				return reward.typeInfo == typeInfo && reward.amount == amount;
			return reward.typeInfo == typeInfo;
		});
	}
}
