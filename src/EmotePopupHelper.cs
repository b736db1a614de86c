/*
 * Lets the player place the emote passed to Init into one of four emote slots. Init shows that
 * emote and the four current slot emotes read from PlayerPrefs. OnEmoteSelected stores the new
 * emote in the chosen slot and reopens the customize view's emote tab.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EmotePopupHelper : MonoBehaviour
{
    public List<EmoteSlotButtonHelper> emoteSlotButtons = new List<EmoteSlotButtonHelper>();
    public EmoteSlotButtonHelper newEmoteSlot;
    string newEmote = "";

    public void Init(string emoteID)
    {
        newEmote = emoteID;        
        
        newEmoteSlot.Icon.sprite = UIArtManager.Instance.GetSprite("EmoteIcons/" + newEmote);

        // Keys USER_EMOTE0 to USER_EMOTE3 hold the slot emotes, with these defaults when nothing
        // is saved. emoteSlotButtons therefore needs at least four entries.
        string emote0 = PlayerPrefs.GetString("USER_EMOTE0", "emote_happy");
        string emote1 = PlayerPrefs.GetString("USER_EMOTE1", "emote_cry");
        string emote2 = PlayerPrefs.GetString("USER_EMOTE2", "emote_hi");
        string emote3 = PlayerPrefs.GetString("USER_EMOTE3", "emote_gg");

        emoteSlotButtons[0].Icon.sprite = UIArtManager.Instance.GetSprite("EmoteIcons/" + emote0);
        emoteSlotButtons[1].Icon.sprite = UIArtManager.Instance.GetSprite("EmoteIcons/" + emote1);
        emoteSlotButtons[2].Icon.sprite = UIArtManager.Instance.GetSprite("EmoteIcons/" + emote2);
        emoteSlotButtons[3].Icon.sprite = UIArtManager.Instance.GetSprite("EmoteIcons/" + emote3);
    }

    public void OnEmoteSelected(int slot)
    {
        GetComponent<PopupController>().Close();
        // The key is built from slot, so only slots 0 to 3 match what Init reads back. The
        // following call reopens the EMOTES sub-state so it shows the change.
        PlayerPrefs.SetString("USER_EMOTE" + slot, newEmote);

        MenuStateController.Instance.menuStateRoot.GetComponentInChildren<CustomizeViewController>().OnSubStateButton("EMOTES");
    }
}
