/// <summary>
/// For Type "CURRENCY": the balance of ID lies between MinValue and MaxValue.
/// </summary>
public class SharedShopCondition
{
	public string Type;

	public string ID;

	public int MinValue;

	public int MaxValue;
}
