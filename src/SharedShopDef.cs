using System.Collections.Generic;

public class SharedShopDef
{
	public List<SharedShopOfferRotation> OfferRotations;
}
