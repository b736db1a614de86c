/*
 * Fills an offer card for one skin with its price, icon and owned state, and each frame updates a
 * localized countdown to local midnight. OnClick opens the skin offer popup only if the user did
 * not own the skin when SetData last ran.
 */
using I2.Loc;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SpecialSkinOfferHelper : MonoBehaviour
{
    public TextMeshProUGUI priceLabel;
    public TextMeshProUGUI timerLabel;
    public GameObject ownRoot;
    public Image skinIcon;
    private string skinID = "";
    private bool own = false;
    private int price;

    public void SetData(string skinID, int price)
    {
        this.skinID = skinID;
        this.price = price;
        priceLabel.text = price.ToString();

        // The icon name comes from the catalogue entry's ID, so an unknown skinID shows the icon
        // of the fallback skin.
        string skinName = SkinManager.Instance.GetSkin(skinID).skinID.ToLower() + "_icon";
        skinIcon.sprite = UIArtManager.Instance.GetSprite("SkinIcons/" + skinName);

        // Owned state is captured here and not refreshed, so OnClick uses the value from the last
        // SetData call.
        own = User.Me.HasSkin(skinID);
        ownRoot.SetActive(own);
    }

    public void LateUpdate()
    {
        // Counts toward 23:59:60, i.e. midnight; at 14:30:15 it shows 9h 29m 45s, and at 23:59:59
        // shows 0h 0m 1s.
        var nextHour = 23;
        var nextMinute = 59;
        var nextSecond = 60;

        // Uses the device's local clock, so the countdown ends at the player's own midnight.
        var currentHour = System.DateTime.Now.Hour;
        var currentMinute = System.DateTime.Now.Minute;
        var currentSecond = System.DateTime.Now.Second;

        var tempHour = Mathf.Clamp(nextHour - currentHour, 0, 24);
        var tempMinute = Mathf.Clamp(nextMinute - currentMinute, 0, 60);
        var tempSecond = Mathf.Clamp(nextSecond - currentSecond, 0, 60);
        timerLabel.text = LocalizationManager.GetTranslation("NEXT_OFFER_IN") + " " + tempHour.ToString() + "h " + tempMinute.ToString() + "m " + tempSecond.ToString() + "s";
    }

    public void OnClick()
    {
        if(!own)
            MonoSingleton<PopupManager>.Instance.OpenPopup("SkinOfferPopup");
    }
}
