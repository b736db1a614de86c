/*
 * Shows the player's battle pass level, token progress and claim state on a button. OnEnable
 * refreshes the labels, sprite and claim marker and works out the fill fraction, then resets a
 * frame counter. LateUpdate applies that fill to the progress bar once the counter reaches three,
 * by which time the parent's width can be read.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BattlePassButtonHelper : MonoBehaviour
{
    public MyNineSliceImage bg;
    public TextMeshProUGUI tokensLabel;
    public TextMeshProUGUI levelLabel;
    public RectTransform progressBar;

    public Sprite normal;
    public Sprite highlight;

    public GameObject claimRoot;
    
    float value = 0f;
    
    // hax
    int init = 0;
    
    public void OnEnable() {
        int currentTokens = 0;
        int requiredTokens = 0;
        int level = 0;
        
        MonoSingleton<BattlePassManager>.Instance.GetCurrentPassLevel(User.Me.BattlePass.PassTokens, out level, out currentTokens, out requiredTokens);
        tokensLabel.text = currentTokens.ToString() + "/" + requiredTokens.ToString();
        // Level counts the tiers already reached, so the label shows the next tier: 4 reached
        // tiers reads "5".
        levelLabel.text = (level + 1).ToString();

        if(level == 30) {
            tokensLabel.text = LocalizationManager.GetTranslation("COMPLETED");
            levelLabel.text = "30";
        }
        
        var canClaim = MonoSingleton<BattlePassManager>.Instance.CanClaimRewards();
        
        // claimRoot is toggled only when a background is assigned.
        if(bg != null) {
            if(canClaim) {
                bg.sprite = highlight;
                claimRoot.SetActive(true);
            }
            else {
                bg.sprite = normal;
                claimRoot.SetActive(false);
            }
        }
        
        // When every tier is reached, GetCurrentPassLevel leaves both counts at 1, so the bar is
        // full.
        value = (float)currentTokens / (float)requiredTokens;

        init = 0;
    }

    private void LateUpdate() {
        init++;
        if(init == 3) {
            // Jumping past 3 stops the resize from repeating until the next OnEnable resets the
            // counter.
            init = 4;
            var w = transform.parent.GetComponent<RectTransform>().rect.width;
            float target = w * value;
            progressBar.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, target);
        }
    }
}
