using TMPro;
using UnityEngine;

// One battle pass tier card: its number and its free and premium rewards.
public class TierContainerHelper : MonoBehaviour
{
    public TextMeshProUGUI tierLabel;

    public TierRewardHelper freeItem;
    public TierRewardHelper premiumItem;

    public void SetData(int index, SharedBattlePassTier tier)
    {
        tierLabel.text = (index + 1).ToString();
        freeItem.SetData(index, tier, false);
        premiumItem.SetData(index, tier, true);
    }
}
