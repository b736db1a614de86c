using System.Collections.Generic;

public class SharedAdSettings
{
	public List<string> DisableForDevices;

	public int AdRankLimit;

	public int RewardedCount;
}
