/*
 * Each time it is enabled, fills the label from a localized format string: argument 0 is the count
 * in small text, argument 1 is the localized rarity name wrapped in a color tag.
 */
using TMPro;
using UnityEngine;

public class ShopItemLocalizationHelper : MonoBehaviour
{
	public TextMeshProUGUI locLabel;
	public string locKey;
	public int value;
	public string locKeyRarity;
	public string color;

	private void OnEnable()
	{
		string translation = I2.Loc.LocalizationManager.GetTranslation(this.locKey, true, 0, true, false, null, null, true);
		string countText = "<size=22>" + this.value.ToString() + "x</size>";
		string rarityText = "<color=" + this.color + ">" + I2.Loc.LocalizationManager.GetTranslation(this.locKeyRarity, true, 0, true, false, null, null, true) + "</color>";
		// With value 3 the first argument is "<size=22>3x</size>". A translation with malformed
		// braces makes string.Format throw.
		this.locLabel.text = string.Format(translation, countText, rarityText);
	}
}
