/*
 * Rebuilds the offer popup's content each time it is enabled. It clears the root, looks up the
 * current offer and its purchasable data, picks the prefab entry whose ID matches, and
 * instantiates it. Clicking the created item opens the shop view and, after a delay, buys the item
 * and closes the offer popup.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using BrivoBex;

public class OfferPopupHelper : MonoBehaviour
{
    public Transform root;

    [System.Serializable]
    public class ShopItemContainer{
        public ShopItemDef shopItem;
        public GameObject prefab;
        public string ID;
    }

    public List<ShopItemContainer> Items = new List<ShopItemContainer>();

    private void OnEnable(){
        GameManager.ClearChildren(root);

        OfferData offer = ShopViewController.GetOffer();
        SharedPurchasableItem item = MonoSingleton<Shared>.Instance.sharedData.GetPurchasableItem(offer.offerID);

        // If no ID matches, the first entry is used, so Items must hold at least one entry.
        ShopItemContainer prefabHelper = Items[0];
        for (int i = 0; i < Items.Count; i++)
        {
            if(offer.offerID == Items[i].ID){
                prefabHelper = Items[i];
                break;
            }
        }

        // When the offer has no purchasable item, the root is left empty.
        if(item != null)
        {
            GameObject shopitem = Instantiate(prefabHelper.prefab, root);
            shopitem.GetComponent<ShopItemHelper>().SetData(prefabHelper.shopItem, item, true);
            shopitem.GetComponent<AnimatedButton>().onClick.AddListener(()=>{
                ShopViewController.setScrollPos = 1;
                ShopViewController.scrollPos = 0.5f;

                MonoSingleton<MenuStateController>.Instance.OpenState("SHOP_VIEW_NEW");
                ActionHandler handler = GetComponent<ActionHandler>();
                handler.ClearActions();
                // Pending actions are cleared first, then the buy and close run 0.5 seconds after
                // the shop state is opened.
                handler.Delay(0.5f).Func(this.gameObject, (GameObject go)=>{
                    shopitem.GetComponent<ShopItemHelper>().BuyItem();
                    MonoSingleton<PopupManager>.Instance.ClosePopup("OfferPopup");
                });
            });
        }

        
    }
}
