/// <summary>
/// Price as two strings: a currency and an amount.
/// </summary>
public class SteamIAPPriceData
{
    public string currency { get; set; }
    public string amount { get; set; }
}
