/// <summary>
/// Holds an IAP name and a language code.
/// </summary>
public class SteamInitTxnRequest
{
    public string IapName { get; set; }
    public string LanguageCode { get; set; }
}
