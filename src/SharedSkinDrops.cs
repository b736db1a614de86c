using System.Collections.Generic;

public class SharedSkinDrops
{
	public List<SharedSkinDropPurchase> Purchases;
}
