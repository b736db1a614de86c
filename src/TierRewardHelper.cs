using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The free or premium reward of a battle pass tier: shows it and whether it is claimed, and its
// button claims it through the BattlePassViewController above it.
public class TierRewardHelper : MonoBehaviour
{
    public Image icon;
    public TextMeshProUGUI amountLabel;
    public GameObject claimedRoot;
    public Button button;

    private int index;
    private bool premium;

    public void SetData(int index, SharedBattlePassTier tier, bool premium)
    {
        this.index = index;
        this.premium = premium;

        var rewards = premium ? tier.PremiumReward : tier.FreeReward;
        // A tier without a reward on this side shows nothing there.
        gameObject.SetActive(rewards != null && rewards.Count > 0);
        if (rewards == null || rewards.Count == 0)
        {
            return;
        }

        var reward = rewards[0];
        amountLabel.text = reward.type == "CURRENCY" ? reward.amount.ToString() : "";
        if (reward.type == "CURRENCY")
        {
            icon.sprite = MonoSingleton<CurrencyManager>.Instance.GetCurrencyDef(reward.typeInfo).currencyIcon;
        }
        else if (reward.type == "EMOTE")
        {
            icon.sprite = MonoSingleton<UIArtManager>.Instance.GetSprite("EmoteIcons/" + MonoSingleton<SkinManager>.Instance.GetEmote(reward.typeInfo).sprite);
        }
        claimedRoot.SetActive(MonoSingleton<BattlePassManager>.Instance.IsClaimed(index, premium));

        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(OnClaimButton);
    }

    public void SetClaimed()
    {
        claimedRoot.SetActive(true);
    }

    private void OnClaimButton()
    {
        BattlePassViewController view = GetComponentInParent<BattlePassViewController>();
        if (premium)
        {
            view.OnClaimPremiumReward(index);
        }
        else
        {
            view.OnClaimFreeReward(index);
        }
    }
}
