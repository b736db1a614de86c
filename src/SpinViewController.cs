/*
 * Drives a reward-reveal screen that shows the results of one or more spins. Static Setup records
 * the purchase ID and spin count and resets reward loading. Each OnEnable picks a rarity header,
 * pulls the next reward through GetNextReward and hands it to the spinner via ParseReward.
 * LateUpdate advances the spin over spinTime and then calls Transition once, which plays the drop
 * effect and runs DisplayRewards to animate the reward card and widen the circle mask. With more
 * than one spin, DisplayRewards schedules Next, which re-runs OnEnable while rewards remain and
 * otherwise shows summaryView; a single spin stays until a button is pressed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using BrivoBex;
using I2.Loc;

public class SpinViewController : MonoBehaviour
{
    public GameObject maskRoot;
    public UnityEngine.UI.Extensions.UICircle circleMask;
    public LuckySpinHelper spinner;
    public SkinHelper skinHelper;
    public MyNineSliceImage spinRarityBG;
    public TextMeshProUGUI rarityDescr;
    public Image rarityBG;
    public Image rarityBG2;
    public RarityDisplayHelper rarityHelper;
    public RectTransform buttonRoot;
    public GameObject equipButton;
    public GameObject equippedItem;
    public RectTransform charRoot;
    public GameObject currencyRoot;
    public Image currencyImage;
    public RectTransform descriptionRoot;
    /// <summary>
    /// Tint passed to rarityHelper for a duplicate skin in place of black.
    /// </summary>
    public Color duplicateColor;
    public GameObject convertButton;
    public GameObject okButton;
    public TextMeshProUGUI duplicateCount;
    /// <summary>
    /// Each light's alpha follows a sine of timer, offset by its index times LightDistance, so
    /// neighbouring lights pulse out of phase; LightSpeed scales how fast timer advances.
    /// </summary>
    public List<CanvasGroup> Lights = new List<CanvasGroup>();
    public float LightSpeed = 1;
    public float LightDistance = 1;
    float timer;
    BackendReward reward;
    /// <summary>
    /// Length of the spin in seconds; ParseReward sets it to 10 for a single spin and 5 otherwise.
    /// </summary>
    private float spinTime = 10;
    /// <summary>
    /// Last skin shown by DisplayRewards; OnEquipButton saves it as the player's skin.
    /// </summary>
    private string dropSkin = "SKIN1";

    /// <summary>
    /// These statics are filled by Setup before the screen opens and are shared by every instance.
    /// </summary>
    private static string dropPurchaseID = "";
    private static int count = 0;
    /// <summary>
    /// Full copy of the rewards taken at load time; unlike rewardsList, it is never consumed.
    /// </summary>
    private static List<BackendReward> backendRewards = null;
    public static List<BackendReward> GetBackendRewards() { return backendRewards; }

    private static bool initRewards = false;
    /// <summary>
    /// Queue consumed from the front by GetNextReward and set to null once emptied, which Next
    /// reads as "no more rewards".
    /// </summary>
    private List<BackendReward> rewardsList;
    public GameObject summaryView;
    int dustValue;

    /// <summary>
    /// Runs after a multi-spin reveal: spins again while rewards are queued, else shows the
    /// summary.
    /// </summary>
    void Next() 
    {
        if (rewardsList != null)
        {
            OnEnable();
        }
        else
        {
            summaryView.SetActive(true);
        }
    }

    /// <summary>
    /// Clearing initRewards makes the next GetNextReward copy User.Me.Rewards afresh.
    /// </summary>
    public static void Setup(string purchaseID, int spinCount)
    {
        dropPurchaseID = purchaseID;
        count = spinCount;
        initRewards = false;
    }

    /// <summary>
    /// A dust entry directly after a reward marks that reward as a duplicate worth the dust amount.
    /// Example, multi-spin with [SKIN_A, dust 50, gems 10]: the first call returns SKIN_A with
    /// duplicateValue 50 and removes two entries; the second returns gems and nulls the list. In
    /// single-spin mode the dust pairing applies only to skins.
    /// </summary>
    public BackendReward GetNextReward()
    {
        if (User.Me.Rewards != null)
        {
            if (initRewards == false)
            {
                rewardsList = new List<BackendReward>();
                backendRewards = new List<BackendReward>();
                // The rewards are copied once per Setup, so later calls work from the local queue.
                for (int i = 0; i < User.Me.Rewards.Count; i++)
                {
                    rewardsList.Add(User.Me.Rewards[i]);
                    backendRewards.Add(User.Me.Rewards[i]);
                }
                initRewards = true;
            }

            // With a single spin the list is only read, never consumed. The first entry is
            // returned on every call and rewardsList stays non-null. An empty list closes the
            // screen as a multi-spin does.
            if (count == 1 && rewardsList.Count > 0)
            {
                var reward = rewardsList[0];
                if (reward.Type == RewardType.SKIN && rewardsList.Count > 1 && rewardsList[1].TypeInfo == "dust")
                {
                    reward.duplicate = true;
                    reward.duplicateValue = rewardsList[1].Amount;
                }
                return reward;
            }
            else
            {
                if (rewardsList.Count > 0)
                {
                    var outReward = rewardsList[0];
                    int toRemove = 1;
                    if (rewardsList.Count > 1 && rewardsList[1].TypeInfo == "dust")
                    {
                        outReward.duplicate = true;
                        outReward.duplicateValue = rewardsList[1].Amount;
                        toRemove = 2;
                    }
                    rewardsList.RemoveRange(0, toRemove);
                    if (rewardsList.Count == 0)
                    {
                        rewardsList = null;
                    }
                    return outReward;
                }
                else
                {
                    // An empty queue leaves the screen, and the null result makes ParseReward log
                    // an error.
                    OnOkButton();
                    return null;
                }
            }
        }
        else
        {
            OnOkButton();
            return null;
        }
    }

    public void OnEnable()
    {
        // RARE shows tier 3, EPIC tier 4, and any other purchase ID tier 1.
        if (dropPurchaseID == "RARE")
        {
            TierDef tierDef = SkinManager.Instance.GetRarityTier(3);
            spinRarityBG.color = tierDef.color;
            rarityDescr.text = LocalizationManager.GetTranslation(tierDef.localizationKey);
        }
        else if (dropPurchaseID == "EPIC")
        {
            TierDef tierDef = SkinManager.Instance.GetRarityTier(4);
            spinRarityBG.color = tierDef.color;
            rarityDescr.text = LocalizationManager.GetTranslation(tierDef.localizationKey);
        }
        else
        {
            TierDef tierDef = SkinManager.Instance.GetRarityTier(1);
            spinRarityBG.color = tierDef.color;
            rarityDescr.text = LocalizationManager.GetTranslation(tierDef.localizationKey);
        }

        // Pending actions from an earlier reveal are cleared before this spin schedules its own.
        ActionHandler actionHandler = GetComponent<ActionHandler>();
        actionHandler.ClearActions();

        BackendReward nextReward = GetNextReward();

        ParseReward(nextReward);

        if (count > 1)
        {
            SoundManager.Instance.PlaySound2D("GACHA_SPIN_FAST");
        }
        else
        {
            SoundManager.Instance.PlaySound2D("GACHA_SPIN");
        }

        // Resets the view to the spinning state; padding 720 is the value DisplayRewards later
        // widens from.
        summaryView.SetActive(false);
        maskRoot.SetActive(false);
        equipButton.SetActive(true);
        equippedItem.SetActive(false);

        spinner.gameObject.SetActive(true);
        circleMask.SetPadding(720);
    }

    private void ParseReward(BackendReward reward)
    {
        if (reward != null)
        {
            this.reward = reward;

            var value = reward.Amount;
            var type = reward.Type;
            var typeInfo = reward.TypeInfo;

            // Only skins look up a tier; currencies pass 0 to GetDropDef.
            int tier = 0;
            if (type == RewardType.SKIN)
            {
                tier = Shared.Instance.sharedData.GetSharedSkin(typeInfo).tier;
            }

            SharedDropDef dropDef = Shared.Instance.sharedData.GeneralSettings.DropSettings.GetDropDef(type, typeInfo, value, tier);

            spinTime = 5;
            if (count == 1)
            {
                spinTime = 10;
            }
            // Resetting both values restarts the spin in LateUpdate and re-arms the one-time
            // Transition.
            spinTimer = 0;
            state = 0;
            spinner.Setup(dropPurchaseID, dropDef.ID, reward);
        }
        else
        {
            // GetNextReward has already left the screen.
            Debug.LogError("reward null");
        }
    }
    /// <summary>
    /// state is 0 while spinning and 1 once Transition has been triggered.
    /// </summary>
    float spinTimer;
    int state;
    void LateUpdate()
    {
        spinTimer += Time.deltaTime;
        // Progress is clamped to 0..1, e.g. 2.5 s into a 5 s spin gives 0.5.
        spinner.UpdateSpinner(Mathf.Clamp01(spinTimer / spinTime));

        // The state check keeps Transition from firing on every frame after the spin ends.
        if (spinTimer >= spinTime && state == 0)
        {
            state = 1;
            Transition();
        }

        // Mathf.Lerp clamps its factor, so the lights run between 0.4 and full speed as the
        // spinner's delta angle goes from 0 to 1 or more.
        float timeScaleAmount = Mathf.Lerp(0.4f, 1.0f, spinner.GetDeltaAngle());
        timer += Time.deltaTime * LightSpeed * timeScaleAmount;

        int count = Lights.Count;
        for (int i = 0; i < count; i++)
        {
            var a = Mathf.Sin(timer + i * LightDistance);
            Lights[i].alpha = a;
        }
    }

    public void Transition()
    {
        ActionHandler ah = GetComponent<ActionHandler>();
        // After 0.4 s the drop effect plays and the reward is displayed; the spinner itself is
        // hidden 1.5 s after that.
        ah.Delay(0.4f).Func(gameObject, delegate (GameObject go)
        {
            spinner.PlayDropEffect();

            maskRoot.SetActive(true);

            ah.Delay(1.5f).Func(gameObject, delegate (GameObject go2)
            {
                spinner.gameObject.SetActive(false);
            });

            DisplayRewards();
        });
    }

    public void DisplayRewards()
    {
        // Base duration that the card slide, button and description timings below are scaled from.
        var transitionTime = 1f;

        // Defaults hold until the reward type fills them in.
        var tier = 1;
        var skinID = "SKIN1";
        var skinName = "Not setup";

        var currencyID = "";
        var currencyAmount = 0;

        bool isSkin = false;

        if (reward.Type == RewardType.SKIN)
        {
            isSkin = true;
            skinID = reward.TypeInfo;
            skinName = SkinManager.Instance.GetSkin(skinID).friendlyName;
            tier = Shared.Instance.sharedData.GetSharedSkin(skinID).tier;

            charRoot.gameObject.SetActive(true);
            currencyRoot.SetActive(false);
            equipButton.SetActive(true);
        }
        else
        {
            currencyID = reward.TypeInfo;
            currencyAmount = reward.Amount;

            charRoot.gameObject.SetActive(false);
            currencyRoot.SetActive(true);
            equipButton.SetActive(false);            

            // Gems use tier 2 and dust tier 4 for the background; other currencies keep tier 1.
            if (currencyID == "gems")
            {
                tier = 2;
            }
            else if (currencyID == "dust")
            {
                tier = 4;
            }
        }

        // The first delegate runs after 0.4 s; the second receives progress t over transitionTime
        // and drives the mask.
        GetComponent<ActionHandler>().Delay(0.4f).Func(gameObject, delegate (GameObject go)
        {
            maskRoot.SetActive(true);
            var ah = GetComponent<ActionHandler>();

            if (isSkin)
            {
                // The card slides from x -700 to -263 over one second with a quintic ease-out.
                ah.MoveTo(charRoot.gameObject, new Vector3(-700, 12), new Vector3(-263, 12), transitionTime, TransformType.RECT_TRANSFORM, Easing.EasingType.QUINTIC_OUT);
            }
            else
            {
                ah.MoveTo(currencyRoot, new Vector3(-700, 12), new Vector3(-263, 12), transitionTime, TransformType.RECT_TRANSFORM, Easing.EasingType.QUINTIC_OUT);
            }

            // A single spin brings the buttons up from y -300 after 0.75 s, springing over 1.2 s;
            // with several spins the buttons stay off-screen and Next runs 1.2 s later.
            if (count == 1)
            {
                buttonRoot.anchoredPosition = new Vector2(0, -300);
                ah.Delay(transitionTime * 0.75f).MoveTo(buttonRoot.gameObject, Vector2.zero, transitionTime * 1.2f, TransformType.RECT_TRANSFORM, Easing.EasingType.SPRING_OUT);
            }
            else if(count > 1)
            {
                buttonRoot.anchoredPosition = new Vector2(0, -300);

                ah.Delay(transitionTime * 1.2f).Func(gameObject, delegate (GameObject go2)
                {
                    Next();
                });
            }
            
            // The description starts 500 units left and invisible, then slides in and fades in
            // from 0.3 s over 0.6 s.
            descriptionRoot.anchoredPosition = new Vector2(-500, 0);
            descriptionRoot.GetComponent<CanvasGroup>().alpha = 0;
            ah.Delay(transitionTime * 0.3f).MoveTo(descriptionRoot.gameObject, Vector2.zero, transitionTime * 0.6f, TransformType.RECT_TRANSFORM, Easing.EasingType.QUINTIC_OUT);
            ah.Delay(transitionTime * 0.3f).FadeTo(descriptionRoot.gameObject, 1, transitionTime * 0.6f, Easing.EasingType.LINEAR);

            if (isSkin)
            {
                dropSkin = skinID;
                skinHelper.DisplaySkin(skinID);

                // The skin is tinted with the player's saved colour, defaulting to COLOR1.
                string colorID = PlayerPrefs.GetString("USER_COLOR", "COLOR1");
                skinHelper.DisplayColor(SkinManager.Instance.GetSkinColor(colorID).color);

                Color c = Color.black;
                // A duplicate swaps the name for the uppercased DUPLICATE text and shows the
                // convert button with the dust amount in place of OK.
                if (reward.duplicate)
                {                    
                    c = duplicateColor;
                    skinName = LocalizationManager.GetTranslation("DUPLICATE").ToUpper();
                    convertButton.SetActive(true);
                    okButton.SetActive(false);
                    duplicateCount.text = reward.duplicateValue.ToString();
                }
                else
                {
                    convertButton.SetActive(false);
                    okButton.SetActive(true);
                }

                rarityHelper.SetData(skinName, false, false, tier, c);
            }
            else
            {
                convertButton.SetActive(false);
                okButton.SetActive(true);

                if (currencyID == "gems")
                {
                    rarityHelper.SetCurrencyData(LocalizationManager.GetTranslation("GEMS"), 2, currencyAmount);
                }
                else
                {
                    rarityHelper.SetCurrencyData(LocalizationManager.GetTranslation("STUMBLE_TOKENS"), 4, currencyAmount);
                }

                currencyImage.sprite = GetCurrencySprite(currencyID, currencyAmount);
            }

            var rarityTier = SkinManager.Instance.GetRarityTier(tier);
            rarityBG.material = rarityTier.material;
            // Multiplying scales alpha too, so it is set again afterwards: a tier colour of (1,
            // 0.5, 0, 1) gives (0.7, 0.35, 0, 0.4).
            Color bgColor = rarityTier.color * 0.7f;
            bgColor.a = 0.4f;
            rarityBG2.color = bgColor;
        }, delegate (GameObject go2, float t)
        {
            // The mask padding opens from 720 to 2500 with a sine ease-out, e.g. t 0.5 gives about
            // 1915.
            var paddingValue = Mathf.Lerp(720, 2500, Easing.SineOut(t));
            circleMask.SetPadding((int)paddingValue);
            
        }, transitionTime);
    }

    public void OnOkButton()
    {
        // A free spin also opens the video popup after leaving the screen.
        MenuStateController.Instance.BackInHierarchy(false);
        if (dropPurchaseID == "FREE_SPIN")
        {
            PopupManager.Instance.OpenPopup("VideoPopup", 0f);
        }
    }

    /// <summary>
    /// Any currency other than gems gets the dust sprites; 20 or more picks the larger art, e.g.
    /// gems 15 gives gems1 and gems 20 gives gems2.
    /// </summary>
    private Sprite GetCurrencySprite(string currency, int amount)
    {
        if (currency == "gems")
        {
            if (amount < 20)
            {
                return UIArtManager.Instance.GetSprite("Shop/gems1");
            }
            return UIArtManager.Instance.GetSprite("Shop/gems2");
        }
        else
        {
            if (amount < 20)
            {
                return UIArtManager.Instance.GetSprite("Shop/dust1");
            }
            return UIArtManager.Instance.GetSprite("Shop/dust2");
        }
    }

    public void OnEquipButton()
    {
        // The chosen skin is saved to PlayerPrefs, and the button is swapped for the equipped
        // marker until the next OnEnable restores it.
        PlayerPrefs.SetString("USER_SKIN", dropSkin);
        equipButton.SetActive(false);
        equippedItem.SetActive(true);
    }
}
