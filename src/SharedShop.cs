using System.Collections.Generic;

public class SharedShop
{
	public List<SharedShopCategory> Categories;
}
