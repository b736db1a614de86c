/*
 * Caches, on first call, the next unit's UTC time: now plus SecondsPerUnit minus SecondsSince,
 * e.g. 300 - 120 = 180 seconds ahead.
 */
using System;

public class BackendBalance
{
	public int Amount;

	public string Name;

	public int SecondsPerUnit;

	public int MaxAmount;

	public int SecondsSince;

	private DateTime? nextTime;

	public DateTime GetNextTime()
	{
		if (!this.nextTime.HasValue)
		{
			this.nextTime = DateTime.UtcNow.AddSeconds((long)this.SecondsPerUnit - (long)this.SecondsSince);
		}
		return this.nextTime.Value;
	}
}
