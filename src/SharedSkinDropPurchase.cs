using System.Collections.Generic;

public class SharedSkinDropPurchase
{
	public string ID;

	public List<SharedDropPrice> Prices;
}
