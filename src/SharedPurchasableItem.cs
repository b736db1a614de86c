using System.Collections.Generic;

public class SharedPurchasableItem
{
	public string id;

	public List<SharedPurchasableItemPrice> prices;

	public List<SharedPurchasableItemReward> rewards;
}
