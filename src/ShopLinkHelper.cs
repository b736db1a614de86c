/*
 * Button handlers that open the shop menu state from different entry points. Each handler leaves a
 * scroll request in ShopViewController's static fields, logs its entry source to two analytics
 * services, then opens the state. Because setScrollPos is 1, the shop jumps straight to scrollPos
 * instead of easing there.
 */
using GameAnalyticsSDK;
using UnityEngine;

public class ShopLinkHelper : MonoBehaviour
{
	public void OnClickCurrency()
	{
		ShopViewController.setScrollPos = 1;
		ShopViewController.scrollPos = 1f;
		GameAnalytics.NewDesignEvent("SHOP:OPEN:CURRENCY");
		MonoSingleton<AnalyticsManager>.Instance.Event("SHOP_OPEN", new string[]
		{
			"SOURCE",
			"CURRENCY"
		});
		MonoSingleton<MenuStateController>.Instance.OpenState("SHOP_VIEW_NEW", false, true);
	}

	public void OnClickButton()
	{
		ShopViewController.setScrollPos = 1;
		ShopViewController.scrollPos = 0f;
		GameAnalytics.NewDesignEvent("SHOP:OPEN:BUTTON");
		MonoSingleton<AnalyticsManager>.Instance.Event("SHOP_OPEN", new string[]
		{
			"SOURCE",
			"UNKNOWN"
		});
		MonoSingleton<MenuStateController>.Instance.OpenState("SHOP_VIEW_NEW", false, true);
	}

	public void OnClickButtonMid()
	{
		// The midpoint 0.5 is the same position that ShopTabController uses for its second tab.
		ShopViewController.scrollPos = 0.5f;
		ShopViewController.setScrollPos = 1;
		// This shares the BUTTON design event with OnClickButton; only the SOURCE value tells the
		// two apart.
		GameAnalytics.NewDesignEvent("SHOP:OPEN:BUTTON");
		MonoSingleton<AnalyticsManager>.Instance.Event("SHOP_OPEN", new string[]
		{
			"SOURCE",
			"MENU_BUTTON"
		});
		MonoSingleton<MenuStateController>.Instance.OpenState("SHOP_VIEW_NEW", false, true);
	}

	public void OnClickPopup()
	{
		ShopViewController.setScrollPos = 1;
		ShopViewController.scrollPos = 1f;
		GameAnalytics.NewDesignEvent("SHOP:OPEN:POPUP");
		MonoSingleton<AnalyticsManager>.Instance.Event("SHOP_OPEN", new string[]
		{
			"SOURCE",
			"POPUP"
		});
		MonoSingleton<MenuStateController>.Instance.OpenState("SHOP_VIEW_NEW", false, true);
	}

	public void OnClickCustomize()
	{
		ShopViewController.setScrollPos = 1;
		ShopViewController.scrollPos = 0f;
		GameAnalytics.NewDesignEvent("SHOP:OPEN:CUSTOMIZE");
		MonoSingleton<AnalyticsManager>.Instance.Event("SHOP_OPEN", new string[]
		{
			"SOURCE",
			"CUSTOMIZE"
		});
		MonoSingleton<MenuStateController>.Instance.OpenState("SHOP_VIEW_NEW", false, true);
	}
}
