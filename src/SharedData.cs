using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game data the backend shares with every client (Resources/Backend/DefaultShared.json is the
/// bundled copy). _SharedVersion tells the server which version the client holds.
/// </summary>
public class SharedData
{
	public int _SharedVersion;

	public string SharedType;

	public bool UseFirebase;

	public List<SharedLevel> Levels;

	public SharedBattlePass BattlePass;

	public List<SharedBattlePass> BattlePasses;

	public List<SharedPurchasableItem> PurchasableItems;

	public List<SharedSkin> Skins_v4;

	/// <summary>
	/// Indexed by the number of won rounds.
	/// </summary>
	public List<RoundReward> RoundRewards;

	public List<SharedRewardPack> RewardPacks;

	public SharedAdSettings AdSettings;

	public SharedGeneralSettings GeneralSettings;

	public SharedShopDef ShopDef;

	/// <summary>
	/// Null when no skin has this ID.
	/// </summary>
	public SharedSkin GetSharedSkin(string skinID)
	{
		return Skins_v4.FirstOrDefault(s => s.SkinID == skinID);
	}

	/// <summary>
	/// Null when no item has this ID.
	/// </summary>
	public SharedPurchasableItem GetPurchasableItem(string id)
	{
		return PurchasableItems.FirstOrDefault(p => p.id == id);
	}

	/// <summary>
	/// More won rounds than there are entries give the last entry.
	/// </summary>
	public RoundReward GetSharedRoundReward(int wonRounds)
	{
		return RoundRewards[Mathf.Clamp(wonRounds, 0, RoundRewards.Count - 1)];
	}
}
