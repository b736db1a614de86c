/// <summary>
/// Pairs a user ID and token with Facebook, Google and Apple IDs.
/// </summary>
public class SocialLinkPost
{
    public int UserId { get; set; }
    public string Token { get; set; }
    public string FacebookId { get; set; }
    public string GoogleId { get; set; }
    public string AppleId { get; set; }
}
