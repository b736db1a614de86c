using System;

/// <summary>
/// The shop offer current for this user, as ShopViewController.GetOffer picks it.
/// </summary>
public class OfferData
{
	public string offerID;

	public int offerPoolIndex;

	public DateTime nextOfferDateTime;

	public bool showPopup;
}
