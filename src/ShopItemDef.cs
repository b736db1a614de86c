/*
 * Asset that holds one shop item's display data; the shop looks it up by ID when it builds its
 * item tiles.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ShopItemDef", menuName = "ShopItemDef", order = 2)]
public class ShopItemDef : ScriptableObject
{
	public string ID;
	public string header;
	public string keyArt;
	public string prefab;
	public Sprite bg;
	public Color rewardColor;
	public bool isOffer;
}
