/// <summary>
/// Lists the reward kinds (currency, skins, animations, emotes and footsteps), numbered 0 to 4.
/// </summary>
public enum RewardType
{
    CURRENCY,
    SKIN,
    ANIMATION,
    EMOTE,
    FOOTSTEPS
}
