using System.Collections.Generic;

/// <summary>
/// A loop of offers, shown to users who meet every condition.
/// </summary>
public class SharedShopOfferRotation
{
	public List<SharedShopCondition> Conditions;

	public List<SharedShopOffer> Offers;
}
