/*
 * Fills one leaderboard row from the given values: position and rank as text, the name, a country
 * flag looked up through FlagManager, and a rank icon.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RankItemHelper : MonoBehaviour
{
    public TextMeshProUGUI number;
    public TextMeshProUGUI playerName;
    public TextMeshProUGUI rankLabel;
    public Image flagIcon;
    public Image rankImage;


    public void SetData(int pos, string name, int rank, string country, Sprite rankSprite) {
        number.text = pos.ToString(); 
        playerName.text = name;
        rankLabel.text = rank.ToString();
        flagIcon.sprite = FlagManager.Instance.GetCountryFlag(country);
        rankImage.sprite = rankSprite;
    }
}
