using System.Collections.Generic;

/// <summary>
/// A battle pass. PassID -1 is the default pass that users without a pass id get.
/// </summary>
public class SharedBattlePass
{
	public int PassID;

	public int TierCost;

	public int PremiumCost;

	public List<SharedBattlePassTier> Tiers;
}
