/*
 * Currency data asset holding its display name, ID and icon sprite.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CurrencyDef", menuName = "CurrencyDef", order = 2)]
public class CurrencyDef : ScriptableObject
{
	public string friendlyName;
	public string currencyID;
	public Sprite currencyIcon;
}
