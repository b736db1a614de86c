public class SharedDropPrice
{
	public int Amount;

	public string Currency;
}
