/// <summary>
/// What finishing a match with a given number of won rounds gives.
/// </summary>
public class RoundReward
{
	public int PassTokens;

	public int XP;

	public int Trophies;
}
