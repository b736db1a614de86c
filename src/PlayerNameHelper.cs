/*
 * Controls a player's name label: it highlights the local player, shows an emote or taunt icon in
 * a bubble that hides itself after a delay, and cleans usernames for display.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerNameHelper : MonoBehaviour
{
    public GameObject arrow;
    public TextMeshProUGUI name;
    public GameObject emoteRoot;
    public Image emoteIcon;
    private BrivoBex.ActionChain hideEmote;

    public void SetLocal()
    {
        arrow.SetActive(true);
        name.fontSize = 22;
        name.color = Color.white;
    }

    public void ShowEmote(int emoteID)
    {
        EmoteDef def = SkinManager.Instance.GetEmote(emoteID);
        emoteRoot.gameObject.SetActive(true);
        emoteIcon.sprite = UIArtManager.Instance.GetSprite("EmoteIcons/" + def.emoteID);
        // The bubble hides after 1.5 s; a new emote before that stops the earlier timer.
        hideEmote?.Stop();
        hideEmote = GetComponentInParent<BrivoBex.ActionHandler>().Delay(1.5f).Disable(emoteRoot.gameObject);
    }

    public void ShowTaunt()
    {
        emoteRoot.gameObject.SetActive(true);
        emoteIcon.sprite = UIArtManager.Instance.GetSprite("EmoteIcons/" + "emote_taunt");
        // This shares hideEmote with ShowEmote, so a taunt cancels an emote's pending hide and the
        // reverse; a taunt stays for 3 s.
        hideEmote?.Stop();
        hideEmote = GetComponentInParent<BrivoBex.ActionHandler>().Delay(3f).Disable(emoteRoot.gameObject);
    }

    /// <summary>
    /// Strips non-ASCII characters and removes every "&lt;size" sequence so a name cannot open a
    /// TextMesh Pro size tag. It then keeps at most the first 50 characters; a 60-character name
    /// loses its last 10.
    /// </summary>
    public static string TrimUsername(string origName)
    {
        var newName = GeneralUtils.StripNonASCII(origName);
        if (newName.Contains("<size"))
        {
            newName = newName.Replace("<size", "");
        }
        if (newName.Length > 50)
        {
            newName = newName.Substring(0, 50);
        }
        return newName;
    }
}
