/// <summary>
/// An offer of PurchasableItem for Seconds; Reference is the item whose price shows the discount.
/// </summary>
public class SharedShopOffer
{
	public int Seconds;

	public bool Popup;

	public string PurchasableItem;

	public string Value;

	public string Reference;
}
