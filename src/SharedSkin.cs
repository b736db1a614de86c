/// <summary>
/// A skin's rarity tier; tier 0 or below is owned by everyone.
/// </summary>
public class SharedSkin
{
	public string SkinID;

	public int tier;
}
