/*
 * Holds pass progress and reward lists; GetEndTime fixes the end as UTC now plus SecondsToEnd at
 * its first call and returns that same instant afterward, even if SecondsToEnd later changes.
 */
using System;
using System.Collections.Generic;

public class BackendBattlePass
{
	public int PassID { get; set; }

	public int PassTokens { get; set; }

	public bool HasPurchased { get; set; }

	public int SecondsToEnd { get; set; }

	private DateTime? endTime;

	public List<int> FreePassRewards { get; set; } = new List<int>();

	public List<int> PremiumPassRewards { get; set; } = new List<int>();

	public DateTime GetEndTime()
	{
		if (!this.endTime.HasValue)
		{
			this.endTime = DateTime.UtcNow.AddSeconds(this.SecondsToEnd);
		}
		return this.endTime.Value;
	}
}
