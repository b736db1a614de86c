/*
 * Fills a party-list row with a player's nickname, tagged as host for the master client, and shows
 * the kick button when asked. Kicking adds a KICK custom property to that player.
 * PartyViewController on the kicked client polls for it and then leaves.
 */
using UnityEngine;
using TMPro;
using Photon.Realtime;

public class PlayerItemHelper : MonoBehaviour
{
    public TextMeshProUGUI name;
    public GameObject kickButton;
    Player player;
    public void SetData(Player player, bool displayKick)
    {
        this.player = player;
        if (player.IsMasterClient)
        {
            name.text = player.NickName + "(" + I2.Loc.LocalizationManager.GetTranslation("HOST") + ")";
        }
        else
        {
            name.text = player.NickName;
        }
        kickButton.SetActive(displayKick);
    }

    public void OnKickButton()
    {
        var client = MultiplayerRoomManager.GetPhotonClient();
        var properties = player.CustomProperties;

        // Adding only when the key is absent avoids an exception from adding a duplicate key on a
        // second press.
        if(!properties.ContainsKey("KICK"))
        {
            properties.Add("KICK", true);
        }
        player.SetCustomProperties(properties);

        
    }
}
