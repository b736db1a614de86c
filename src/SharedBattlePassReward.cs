/// <summary>
/// A battle pass tier reward: type is "CURRENCY", "SKIN", "EMOTE", ...; typeInfo names the
/// currency or item.
/// </summary>
public class SharedBattlePassReward
{
	public string type;

	public string typeInfo;

	public int amount;
}
