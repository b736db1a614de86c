/*
 * Builds and runs the shop screen. Enabling the object only sets a flag. The next LateUpdate calls
 * LoadShop, which picks the current timed offer with GetOffer, indexes item definitions and
 * prefabs by ID, and creates one category object per item list. LateUpdate also applies the scroll
 * requests other shop scripts leave in the static scrollPos and setScrollPos fields, and flags a
 * rebuild once the offer's end time passes. Purchase callbacks advance the offer clock through
 * NextOffer, play a reward effect or open the spin view, and then rebuild the shop.
 */
using GameAnalyticsSDK;
using BrivoBex;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class ShopViewController : MonoBehaviour
{
	public Transform categoryRoot;

	public GameObject categoryPrefab;

	public ScrollRect scrollRect;

	/// <summary>
	/// LoadShop copies this list into prefabs keyed by prefabID, so a duplicate ID makes
	/// Dictionary.Add throw.
	/// </summary>
	public List<ShopViewController.ShopItemPrefab> shopItemPrefabs = new List<ShopViewController.ShopItemPrefab>();

	private Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

	/// <summary>
	/// Each ID must be unique for the same reason once it is copied into shopItemDict.
	/// </summary>
	public List<ShopItemDef> shopItemDefs = new List<ShopItemDef>();

	private Dictionary<string, ShopItemDef> shopItemDict = new Dictionary<string, ShopItemDef>();

	public GameObject tokenDescr;

	private OfferData currentOffer;

	/// <summary>
	/// Scroll request shared with ShopLinkHelper and ShopTabController. 0 means no request. 1 jumps
	/// to scrollPos on the first LateUpdate that is not a rebuild frame. Any other positive value
	/// eases toward scrollPos until it is close.
	/// </summary>
	public static int setScrollPos = 0;

	/// <summary>
	/// Target horizontalNormalizedPosition: 0 is the left end and 1 is the right end.
	/// </summary>
	public static float scrollPos = 0f;

	/// <summary>
	/// Shows the token description, then queues it to be disabled after 4 seconds through this
	/// object's ActionHandler.
	/// </summary>
	public void OnTokenButton()
	{
		base.GetComponent<ActionHandler>().ClearActions();
		this.tokenDescr.SetActive(true);
		base.GetComponent<ActionHandler>().Delay(4f).Disable(this.tokenDescr);
	}

	/// <summary>
	/// Checks every offer rotation. A rotation qualifies when each of its CURRENCY conditions finds
	/// the balance within MinValue..MaxValue inclusive. Conditions of other types never count as
	/// met, and a rotation with no conditions always qualifies. A later qualifying rotation
	/// overwrites the result of an earlier one, so the last match wins. If none qualifies, the new
	/// OfferData is returned untouched.
	/// </summary>
	public static OfferData GetOffer()
	{
		OfferData offerData = new OfferData();
		List<SharedShopOfferRotation> offerRotations = MonoSingleton<Shared>.Instance.sharedData.ShopDef.OfferRotations;
		for (int i = 0; i < offerRotations.Count; i++)
		{
			SharedShopOfferRotation rotation = offerRotations[i];
			List<SharedShopCondition> conditions = rotation.Conditions;
			int metConditions = 0;
			for (int j = 0; j < conditions.Count; j++)
			{
				SharedShopCondition condition = conditions[j];
				if (condition.Type == "CURRENCY")
				{
					int balance = User.Me.GetBalance(condition.ID);
					if (balance >= condition.MinValue && balance <= condition.MaxValue)
					{
						metConditions++;
					}
				}
			}
			if (metConditions >= conditions.Count)
			{
				offerData.offerPoolIndex = i;
				int offsetSeconds = PlayerPrefs.GetInt("OFFER_OFFSET_SECONDS", 0);
				// Elapsed time counts seconds since account creation, minus the offset NextOffer
				// stores, and is held at 0 or above.
				long elapsed = (long)(DateTime.UtcNow - User.Me.GetCreationTime()).TotalSeconds - offsetSeconds;
				if (elapsed < 0L)
				{
					elapsed = 0L;
				}
				int offerIndex = 0;
				int slotStart = 0;
				int slotEnd = 0;
				int loopSeconds = 0;
				for (int k = 0; k < rotation.Offers.Count; k++)
				{
					loopSeconds += rotation.Offers[k].Seconds;
				}
				// Wraps elapsed into one pass through the rotation. If the offers' seconds sum to
				// 0, this modulo throws DivideByZeroException.
				elapsed %= loopSeconds;
				// Example: offers of 100, 200 and 300 seconds loop every 600. Elapsed 1450 wraps
				// to 250, which lands in slot 1 (100..300). So offerIndex is 1, slotEnd is 300,
				// and 50 seconds are left.
				for (int l = 0; l < rotation.Offers.Count; l++)
				{
					if (elapsed >= slotStart && elapsed < slotStart + rotation.Offers[l].Seconds)
					{
						offerIndex = l;
						slotEnd = slotStart + rotation.Offers[l].Seconds;
						break;
					}
					slotStart += rotation.Offers[l].Seconds;
				}
				long secondsLeft = slotEnd - (int)elapsed;
				offerData.nextOfferDateTime = DateTime.UtcNow.AddSeconds(secondsLeft);
				offerData.showPopup = rotation.Offers[Mathf.Clamp(offerIndex, 0, rotation.Offers.Count - 1)].Popup;
				// Stored as seconds after creation so ShopTimerHelper can rebuild the same end
				// time each frame without calling GetOffer.
				long nextOfferSeconds = (long)(offerData.nextOfferDateTime - User.Me.GetCreationTime()).TotalSeconds;
				PlayerPrefs.SetInt("NEXT_OFFER_SECONDS", (int)nextOfferSeconds);
				PlayerPrefs.Save();
				offerData.offerID = rotation.Offers[Mathf.Clamp(offerIndex, 0, rotation.Offers.Count - 1)].PurchasableItem;
			}
		}
		return offerData;
	}

	/// <summary>
	/// Rebuilds the whole shop each call. It refreshes the offer, refills both lookups, clears
	/// categoryRoot's children through GameManager.ClearChildren, then creates the category objects
	/// again.
	/// </summary>
	private void LoadShop()
	{
		this.currentOffer = ShopViewController.GetOffer();
		this.shopItemDict.Clear();
		this.prefabs.Clear();
		for (int i = 0; i < this.shopItemDefs.Count; i++)
		{
			this.shopItemDict.Add(this.shopItemDefs[i].ID, this.shopItemDefs[i]);
		}
		for (int j = 0; j < this.shopItemPrefabs.Count; j++)
		{
			this.prefabs.Add(this.shopItemPrefabs[j].prefabID, this.shopItemPrefabs[j].prefab);
		}
		GameManager.ClearChildren(this.categoryRoot);
		SharedShop sharedShop = new SharedShop();
		SharedShopCategory unusedSkinCategory = new SharedShopCategory();
		SharedShopCategory unusedOfferCategory = new SharedShopCategory();
		SharedShopCategory unusedPackCategory = new SharedShopCategory();
		unusedSkinCategory.Items = new List<string>();
		unusedSkinCategory.Items.Add("random_skin1");
		unusedSkinCategory.Items.Add("random_skin2");
		unusedSkinCategory.Items.Add("random_skin3");
		unusedSkinCategory.useGrid = false;
		unusedOfferCategory.Items = new List<string>();
		unusedOfferCategory.Items.Add("free_rewards");
		if (this.currentOffer != null && !string.IsNullOrEmpty(this.currentOffer.offerID))
		{
			unusedOfferCategory.Items.Add(this.currentOffer.offerID);
		}
		unusedOfferCategory.useGrid = false;
		unusedPackCategory.Items = new List<string>();
		unusedPackCategory.Items.Add("gem_pack1");
		unusedPackCategory.Items.Add("gem_pack2");
		unusedPackCategory.Items.Add("dust_pack1");
		unusedPackCategory.Items.Add("gem_pack3");
		unusedPackCategory.Items.Add("gem_pack4");
		unusedPackCategory.Items.Add("dust_pack2");
		unusedPackCategory.useGrid = true;
		sharedShop.Categories = new List<SharedShopCategory>();
		sharedShop.Categories.Add(unusedSkinCategory);
		sharedShop.Categories.Add(unusedOfferCategory);
		sharedShop.Categories.Add(unusedPackCategory);
		// The category list walked below: skins in a row, then free rewards plus any current offer
		// in a row, then currency packs in a grid.
		sharedShop = new SharedShop();
		SharedShopCategory skinCategory = new SharedShopCategory();
		skinCategory.Items = new List<string>();
		skinCategory.useGrid = false;
		skinCategory.Items.Add("random_skin1");
		skinCategory.Items.Add("random_skin2");
		skinCategory.Items.Add("random_skin3");
		SharedShopCategory offerCategory = new SharedShopCategory();
		offerCategory.Items = new List<string>();
		offerCategory.useGrid = false;
		offerCategory.Items.Add("free_rewards");
		// The offer entry is added only when GetOffer set an offerID; otherwise this row holds
		// just free_rewards.
		if (this.currentOffer != null && !string.IsNullOrEmpty(this.currentOffer.offerID))
		{
			offerCategory.Items.Add(this.currentOffer.offerID);
		}
		SharedShopCategory packCategory = new SharedShopCategory();
		packCategory.Items = new List<string>();
		packCategory.useGrid = true;
		packCategory.Items.Add("gem_pack1");
		packCategory.Items.Add("gem_pack2");
		packCategory.Items.Add("dust_pack1");
		packCategory.Items.Add("gem_pack3");
		packCategory.Items.Add("gem_pack4");
		packCategory.Items.Add("dust_pack2");
		sharedShop.Categories = new List<SharedShopCategory>();
		sharedShop.Categories.Add(skinCategory);
		sharedShop.Categories.Add(offerCategory);
		sharedShop.Categories.Add(packCategory);
		for (int k = 0; k < sharedShop.Categories.Count; k++)
		{
			List<string> items = sharedShop.Categories[k].Items;
			// An empty list creates no category object.
			if (items.Count > 0)
			{
				GameObject categoryObject = UnityEngine.Object.Instantiate<GameObject>(this.categoryPrefab, this.categoryRoot);
				ShopCategoryHelper category = categoryObject.GetComponent<ShopCategoryHelper>();
				I2.Loc.LocalizationManager.GetTranslation(sharedShop.Categories[k].Header, true, 0, true, false, null, null, true);
				int itemCount = 0;
				for (int l = 0; l < items.Count; l++)
				{
					// These IDs are skipped outright and never instantiated or counted.
					if (!(items[l] == "item_ad") && !(items[l] == "no_videos") && !(items[l] == "free_gems") && !(items[l] == "free_coins"))
					{
						// free_rewards and random_skin IDs index prefabs directly and bypass
						// shopItemDict and the purchasable lookup. A missing prefab key throws
						// KeyNotFoundException.
						if (items[l] == "free_rewards")
						{
							UnityEngine.Object.Instantiate<GameObject>(this.prefabs["free_rewards"], category.itemRoot);
							itemCount++;
						}
						else if (items[l].StartsWith("random_skin"))
						{
							UnityEngine.Object.Instantiate<GameObject>(this.prefabs[items[l]], category.itemRoot);
							itemCount++;
						}
						else if (this.shopItemDict.ContainsKey(items[l]))
						{
							ShopItemDef shopItemDef = this.shopItemDict[items[l]];
							SharedPurchasableItem purchasableItem = MonoSingleton<Shared>.Instance.sharedData.GetPurchasableItem(items[l]);
							if (purchasableItem != null)
							{
								Transform parent = category.itemRoot;
								// A grid category switches to itemRootGrid and hides itemRoot only
								// when a purchasable item is placed. free_rewards and skin tiles
								// always go under itemRoot.
								if (sharedShop.Categories[k].useGrid)
								{
									category.itemRootGrid.gameObject.SetActive(true);
									category.itemRoot.gameObject.SetActive(false);
									parent = category.itemRootGrid;
								}
								GameObject itemObject = UnityEngine.Object.Instantiate<GameObject>(this.prefabs[shopItemDef.prefab], parent);
								itemObject.GetComponent<ShopItemHelper>().SetData(shopItemDef, purchasableItem, false);
								itemCount++;
							}
							else
							{
								// Logged and skipped, so the category simply lacks that tile.
								Debug.LogError("purchasable item was null: " + items[l]);
							}
						}
						else
						{
							Debug.LogError("shop item def not found: " + items[l]);
						}
					}
				}
				// Removes a category in which every item was skipped, so no empty category object
				// stays in the list.
				if (itemCount <= 0)
				{
					UnityEngine.Object.Destroy(categoryObject);
				}
			}
		}
	}

	private void OnEnable()
	{
		Debug.Log("open shop");
		// The rebuild runs in the next LateUpdate rather than here.
		this.loadShop = true;
	}

	public void LateUpdate()
	{
		bool loadedThisFrame = false;
		if (this.loadShop)
		{
			loadedThisFrame = true;
			this.LoadShop();
			Debug.Log("shop loaded");
			this.loadShop = false;
		}
		// On the rebuild frame the request waits, so a scroll set just before the shop opens is
		// applied to the new content one frame later.
		if (ShopViewController.setScrollPos > 0 && !loadedThisFrame)
		{
			if (ShopViewController.setScrollPos == 1)
			{
				this.scrollRect.horizontalNormalizedPosition = ShopViewController.scrollPos;
				ShopViewController.setScrollPos = 0;
			}
			else
			{
				// Each frame closes about 6 × deltaTime of the remaining gap, which is 10% per
				// frame at 60 fps. The request ends once the position is within 0.01 of the
				// target.
				this.scrollRect.horizontalNormalizedPosition = Mathf.Lerp(this.scrollRect.horizontalNormalizedPosition, ShopViewController.scrollPos, Time.deltaTime * 6f);
				if (Mathf.Abs(ShopViewController.scrollPos - this.scrollRect.horizontalNormalizedPosition) < 0.01f)
				{
					ShopViewController.setScrollPos = 0;
				}
			}
		}
		// Once the offer's end time passes, this schedules a rebuild so GetOffer picks the next
		// slot. Clearing currentOffer stops the check from firing again.
		if (this.currentOffer != null && !string.IsNullOrEmpty(this.currentOffer.offerID) && DateTime.UtcNow > this.currentOffer.nextOfferDateTime)
		{
			this.loadShop = true;
			this.currentOffer = null;
		}
	}

	private void Start()
    {
		// OnDestroy undoes these subscriptions. m_subscribedToSteamPriceEvent tracks the price
		// subscription because OnSteamPricesUpdated removes itself after its first call.
		Purchaser.OnPurchaseCompleted += OnPurchaseIAPCompleted;
        NORDERIO.SteamHandler.Instance.OnMicrotransactionCompleted += OnSteamPurchaseIAPCompleted;
        m_subscribedToSteamPriceEvent = true;
        Purchaser.OnSteamPricesUpdated += OnSteamPricesUpdated;
    }

    private void OnDestroy()
    {
        Purchaser.OnPurchaseCompleted -= OnPurchaseIAPCompleted;
        if (m_subscribedToSteamPriceEvent)
        {
            Purchaser.OnSteamPricesUpdated -= OnSteamPricesUpdated;
            m_subscribedToSteamPriceEvent = false;
        }
        if (NORDERIO.SteamHandler.ApplicationIsShuttingDown == false)
        {
            NORDERIO.SteamHandler.Instance.OnMicrotransactionCompleted -= OnSteamPurchaseIAPCompleted;
        }
    }

	public void BuyCoinPack1()
	{
		MonoSingleton<Purchaser>.Instance.BuyProductID("coin_pack1");
	}

	/// <summary>
	/// Moves the offer clock so GetOffer lands past the current slot. For pool index 0 or 1, the
	/// offset becomes the full time since creation, so elapsed restarts at 0 at the rotation's
	/// first offer. Otherwise the stored offset drops by the seconds left plus one. With about 50.4
	/// seconds left and offset 0, the offset becomes -51 and elapsed jumps to one second past
	/// slotEnd. The first assignment is replaced in both branches.
	/// </summary>
	public void NextOffer()
	{
		Debug.Log("next offer");
		// currentOffer must be non-null here, because it is dereferenced without a check.
		long offsetSeconds = (long)(this.currentOffer.nextOfferDateTime - User.Me.GetCreationTime()).TotalSeconds;
		if (this.currentOffer.offerPoolIndex <= 1)
		{
			offsetSeconds = (long)(DateTime.UtcNow - User.Me.GetCreationTime()).TotalSeconds;
		}
		else
		{
			long secondsLeft = (long)(this.currentOffer.nextOfferDateTime - DateTime.UtcNow).TotalSeconds + 1L;
			Debug.Log("from now: " + secondsLeft);
			offsetSeconds = PlayerPrefs.GetInt("OFFER_OFFSET_SECONDS", 0) - secondsLeft;
		}
		PlayerPrefs.SetInt("OFFER_OFFSET_SECONDS", (int)offsetSeconds);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Runs once, because it unsubscribes on the first call. The rebuild is dropped while the
	/// component is disabled, while a rebuild is already pending, or while any of the three named
	/// popups is open.
	/// </summary>
	public void OnSteamPricesUpdated()
	{
		Purchaser.OnSteamPricesUpdated -= OnSteamPricesUpdated;
		m_subscribedToSteamPriceEvent = false;
		if (!base.enabled)
		{
			return;
		}
		if (loadShop == true)
		{
			return;
		}
		if (MonoSingleton<PopupManager>.Instance.IsPopupOpen("SkinBuyPopup") == true)
		{
			return;
		}
		if (MonoSingleton<PopupManager>.Instance.IsPopupOpen("InfoPopup") == true)
		{
			return;
		}
		if (MonoSingleton<PopupManager>.Instance.IsPopupOpen("WaitPopup") == true)
		{
			return;
		}
		LoadShop();
	}

	/// <summary>
	/// Reads cachedIAPProductID and clears it at once, so a later completion cannot reuse the same
	/// product ID.
	/// </summary>
	public void OnSteamPurchaseIAPCompleted(bool success)
	{
		string text = cachedIAPProductID;
		cachedIAPProductID = string.Empty;
		if (success && base.gameObject.activeInHierarchy)
		{
			if (text == this.currentOffer.offerID)
			{
				this.NextOffer();
			}
			// Only Rewards[0] decides the effect, so the list must hold at least one entry when it
			// is non-null.
			if (User.Me.Rewards != null)
			{
				// A skin reward sets up the spin view for the rare or epic offer and opens it. It
				// returns before the purchase popup and the rebuild.
				if (User.Me.Rewards[0].Type == RewardType.SKIN)
				{
					if (text == "rare_offer")
					{
						SpinViewController.Setup("RARE", 5);
					}
					else if (text == "epic_offer")
					{
						SpinViewController.Setup("EPIC", 3);
					}
					MonoSingleton<MenuStateController>.Instance.OpenState("SPIN_VIEW", false, true);
					return;
				}
				if (User.Me.Rewards[0].Type == RewardType.CURRENCY)
				{
					if (User.Me.Rewards[0].TypeInfo == "gems")
					{
						// The effect starts at the screen centre; integer division drops the half
						// pixel on odd sizes.
						MonoSingleton<MenuEffectController>.Instance.GemEffect(new Vector2((float)(Screen.width / 2), (float)(Screen.height / 2)), "CURRENCY", 10);
					}
					else
					{
						MonoSingleton<MenuEffectController>.Instance.TokenEffect(new Vector2((float)(Screen.width / 2), (float)(Screen.height / 2)), "TOKENS", 10);
					}
				}
			}
			MonoSingleton<PopupManager>.Instance.OpenPopup("PurchaseCompletePopup", 0f);
			this.LoadShop();
		}
	}

	/// <summary>
	/// Same flow as OnSteamPurchaseIAPCompleted, but the product ID comes from the store Product
	/// instead of cachedIAPProductID.
	/// </summary>
	public void OnPurchaseIAPCompleted(bool success, Product product)
	{
		if (success && base.gameObject.activeInHierarchy)
		{
			if (product.definition.id == this.currentOffer.offerID)
			{
				this.NextOffer();
			}
			if (User.Me.Rewards != null)
			{
				if (User.Me.Rewards[0].Type == RewardType.SKIN)
				{
					if (product.definition.id == "rare_offer")
					{
						SpinViewController.Setup("RARE", 5);
					}
					else if (product.definition.id == "epic_offer")
					{
						SpinViewController.Setup("EPIC", 3);
					}
					MonoSingleton<MenuStateController>.Instance.OpenState("SPIN_VIEW", false, true);
					return;
				}
				if (User.Me.Rewards[0].Type == RewardType.CURRENCY)
				{
					if (User.Me.Rewards[0].TypeInfo == "gems")
					{
						MonoSingleton<MenuEffectController>.Instance.GemEffect(new Vector2((float)(Screen.width / 2), (float)(Screen.height / 2)), "CURRENCY", 10);
					}
					else
					{
						MonoSingleton<MenuEffectController>.Instance.TokenEffect(new Vector2((float)(Screen.width / 2), (float)(Screen.height / 2)), "TOKENS", 10);
					}
				}
			}
			MonoSingleton<PopupManager>.Instance.OpenPopup("PurchaseCompletePopup", 0f);
			this.LoadShop();
		}
	}

	/// <summary>
	/// Set by OnEnable and when the offer expires; consumed and cleared in LateUpdate.
	/// </summary>
	private bool loadShop;

	private bool m_subscribedToSteamPriceEvent;

	/// <summary>
	/// Read and cleared by OnSteamPurchaseIAPCompleted to tell which product completed.
	/// </summary>
	public static string cachedIAPProductID = string.Empty;

	/// <summary>
	/// Inspector-editable pair that maps a prefab ID to its prefab.
	/// </summary>
	[Serializable]
	public class ShopItemPrefab
	{
		public string prefabID;

		public GameObject prefab;
	}
}
