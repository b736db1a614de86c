using System.Collections.Generic;

/// <summary>
/// A drop bought with Prices. Drops lists the drop def ids drawn from, one entry per percent;
/// VisualDrops is the order shown on the wheel.
/// </summary>
public class SharedDropPurchase
{
	public string ID;

	public List<SharedDropPrice> Prices;

	public List<string> Drops;

	public List<string> VisualDrops;
}
