using System.Collections.Generic;

public class SharedShopCategory
{
	public string Header;

	public List<string> Items;

	public bool useGrid;
}
