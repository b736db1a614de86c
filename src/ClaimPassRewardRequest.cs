/// <summary>
/// Names a pass reward by tier index and premium flag.
/// </summary>
public class ClaimPassRewardRequest
{
    public bool IsPremium { get; set; }
    public int TierIndex { get; set; }
}
