using System.Collections.Generic;

public class SharedGeneralSettings
{
	public bool AskNewConsent;

	public SharedSkinDrops SkinDrops_v2;

	public SharedDropSettings DropSettings;

	public List<SharedVariantPrice> VariantPrices;
}
