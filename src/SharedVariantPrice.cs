public class SharedVariantPrice
{
	public int Tier;

	public int VariantCost;
}
