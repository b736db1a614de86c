/// <summary>
/// Price of a named purchase as integer cents plus a currency.
/// </summary>
public class SteamPurchasePrice
{
    public string purchaseName { get; set; }
    public int priceInCents { get; set; }
    public string currency { get; set; }
}
