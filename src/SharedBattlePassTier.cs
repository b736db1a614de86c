using System.Collections.Generic;

/// <summary>
/// A tier is reached at Tokens pass tokens.
/// </summary>
public class SharedBattlePassTier
{
	public int Tokens;

	public List<SharedBattlePassReward> FreeReward;

	public List<SharedBattlePassReward> PremiumReward;
}
