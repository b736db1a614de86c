using System;
using System.Collections.Generic;
using I2.Loc;
using BrivoBex;
using Quantum;
using UnityEngine;

/// <summary>
/// Builds a wheel of 32 items with the won drop at angle 0 and spins it so the pointer settles on
/// that item; call Setup before driving UpdateSpinner.
/// </summary>
public class LuckySpinHelper : MonoBehaviour
{

    public float                        totalAngle = 10000;
    public GameObject                   spinItemPrefab;
    public Transform                    itemRoot;
    public List<Sprite>                 spriteBGs = new List<Sprite>();

    public AnimationCurve               rotationCurveA;
    public AnimationCurve               rotationCurveB;
    public Transform                    spinRoot;
    public Transform                    arrow;

    private float                       offsetAngle;
    private float                       offsetAngleFinal;

    private GameObject                  dropItem;
    private BackendReward               reward;

    private string                      dropPurchaseID = "";
    private string                      dropDefID = "";

    /// <summary>
    /// Rebuilt on each Setup; a duplicate ID in the shared drop list makes Add throw.
    /// </summary>
    private Dictionary<string, SharedDropDef> DropDefs = new Dictionary<string, SharedDropDef>();

    public ParticleSystem               arrowParticles;

    private float                       previousAngle;
    private float                       deltaAngle;

    private bool                        particlesEmit = true;

    public void Setup(string dropPurchaseID, string dropDefID, BackendReward reward)
    {

        List<SharedDropDef> drops = MonoSingleton<Shared>.Instance.sharedData.GeneralSettings.DropSettings.DropDefs;

        DropDefs.Clear();

        for(int i = 0; i < drops.Count; i++)
        {
            DropDefs.Add(drops[i].ID, drops[i]);
        }

        this.dropPurchaseID = dropPurchaseID;
        this.dropDefID = dropDefID;
        this.reward = reward;

        CreateItems();

        // Random side of the final resting offset, so the wheel stops slightly left or right of
        // the item centre.
        int sign = UnityEngine.Random.Range(0, 2);

        if (sign == 0)
        {
            offsetAngle = -3.5f;
            offsetAngleFinal = -1.5f;
        }
        else
        {
            offsetAngle = 7.0f;
            offsetAngleFinal = 2.0f;
        }

        deltaAngle = 0.0f;
        previousAngle = 0.0f;

    }

    /// <summary>
    /// Only valid after Setup, since dropItem is set in CreateItems.
    /// </summary>
    public void PlayDropEffect()
    {
        SpinItemHelper helper = dropItem.GetComponent<SpinItemHelper>();

        helper.dropEffect.SetActive(true);

        GetComponent<ActionHandler>().Delay(0.1f).MoveTo(helper.animRoot, new Vector3(0, 600), 0.4f, TransformType.RECT_TRANSFORM, Easing.EasingType.SINE_IN_OUT);
        GetComponent<ActionHandler>().Delay(0.2f).FadeTo(helper.animRoot, 0.0f, 1.0f, Easing.EasingType.LINEAR);
        GetComponent<ActionHandler>().ScaleTo(helper.animRoot, Vector3.one * 1.3f, 0.2f, Easing.EasingType.SINE_IN).ScaleTo(helper.animRoot, Vector3.one * 1.4f, Vector3.one, 0.2f, Easing.EasingType.SINE_OUT);

        helper.legeEffect.SetActive(true);

        MonoSingleton<SoundManager>.Instance.PlaySound2D("GACHA_PRIZE");
    }

    /// <summary>
    /// Picks a random production skin of the given tier for filler slots; throws if no skin
    /// matches, since skins[-1] is read when the list is empty.
    /// </summary>
    string GetRandomSkin(int tier)
    {
        List<SkinDef> skins = new List<SkinDef>();

        for (int i = 0; i < MonoSingleton<SkinManager>.Instance.skins.Count; i++)
        {
            string skinID = MonoSingleton<SkinManager>.Instance.skins[i].skinID;

            if (MonoSingleton<SkinManager>.Instance.skins[i].useInProduction == true
            && MonoSingleton<Shared>.Instance.sharedData.GetSharedSkin(skinID).tier == tier)
            {
                skins.Add(MonoSingleton<SkinManager>.Instance.skins[i]);
            }
        }

        int index = Mathf.Clamp(UnityEngine.Random.Range(0, skins.Count), 0, skins.Count - 1);

        return skins[index].skinID;
    }

    SpinItemDef CreateSkin(string skinID, int tier)
    {
        TierDef def = MonoSingleton<SkinManager>.Instance.GetRarityTier(tier);

        SpinItemDef newItem = new SpinItemDef();

        // Tier is 1-based, so tier 1 uses spriteBGs[0]; a tier above the sprite count throws.
        newItem.bgSprite = spriteBGs[tier - 1];

        if (tier >= 5)
        {
            newItem.effect = 1; // legeffect
        }

        newItem.typeInfo = skinID;
        newItem.header = LocalizationManager.GetTranslation(def.rarity);
        newItem.type = "SKIN";

        return newItem;
    }

    SpinItemDef CreateGems(int amount)
    {
        
        SpinItemDef def = new SpinItemDef();

        def.bgSprite = spriteBGs[1];
        def.typeInfo = "gems";
        def.header = LocalizationManager.GetTranslation("GEMS");

        // Amounts of 20 or more get the larger art, the top background and the legendary effect.
        if (amount < 20)
        {
            def.rewardSprite = MonoSingleton<UIArtManager>.Instance.GetSprite("Shop/gems1");
        }
        else
        {
            def.rewardSprite = MonoSingleton<UIArtManager>.Instance.GetSprite("Shop/gems2");
            def.bgSprite = spriteBGs[4];
            def.effect = 1;
        }
        def.rewardValue = amount;
        def.type = "CURRENCY";

        return def;
    }

    SpinItemDef CreateTokens(int amount)
    {

        SpinItemDef def = new SpinItemDef();

        def.typeInfo = "tokens";

        def.bgSprite = spriteBGs[3];
        def.header = LocalizationManager.GetTranslation("TOKENS");

        if (amount < 20)
        {
            def.rewardSprite = MonoSingleton<UIArtManager>.Instance.GetSprite("Shop/dust1");
        }
        else
        {
            def.rewardSprite = MonoSingleton<UIArtManager>.Instance.GetSprite("Shop/dust2");
            def.bgSprite = spriteBGs[4];
            def.effect = 1;
        }
        def.rewardValue = amount;
        def.type = "CURRENCY";

        return def;
    }

    /// <summary>
    /// Only the first reward of a drop is shown; an unknown ID or unhandled reward falls back to a
    /// tier 1 "SKIN1" item.
    /// </summary>
    SpinItemDef CreateItem(string id, bool isDrop)
    {
        if (DropDefs.ContainsKey(id))
        {
            SharedDropDef dropDef = DropDefs[id];

            int amount = dropDef.rewards[0].amount;
            RewardType   type = dropDef.rewards[0].type;
            string typeInfo = dropDef.rewards[0].typeInfo;

            // Create skin
            if (type == RewardType.SKIN)
            {
                int tier = 1;

                // On a parse failure TryParse writes 0 into tier, not the preset 1.
                int.TryParse(typeInfo, out tier);

                string skinID = "";

                // The won slot shows the skin the backend actually granted, not a random one of
                // its tier.
                if (isDrop)
                {
                    Debug.Log("drop info: " + reward.TypeInfo);
                    skinID = reward.TypeInfo;
                }
                else
                {
                    skinID = GetRandomSkin(tier);
                }

                return CreateSkin(skinID, tier);
            }
            else if (type == RewardType.CURRENCY)
            {
                if (typeInfo == "gems")
                {
                    return CreateGems(amount);
                }
                else if (typeInfo == "dust")
                {
                    return CreateTokens(amount);
                }
            }
        }

        return CreateSkin("SKIN1", 1);
    } 

    /// <summary>
    /// Slot 0 holds the won drop; the other 31 follow VisualDrops starting just after a random
    /// position holding that same drop ID, so the neighbours look like the configured wheel.
    /// </summary>
    private void CreateItems()
    {
        List<string> drops = MonoSingleton<Shared>.Instance.sharedData.GeneralSettings.DropSettings.GetDropPurchase(dropPurchaseID).VisualDrops;

        int startIndex = 0;
        List<int> possibleStartIndexes = new List<int>();


        for (int i = 0; i < drops.Count; i++)
        {
            if (drops[i] == dropDefID)
            {
                possibleStartIndexes.Add(i);
            }
        }

        // Throws if dropDefID never appears in VisualDrops, because the list of start positions is
        // empty.
        int indexRan = UnityEngine.Random.Range(0, possibleStartIndexes.Count);

        startIndex = possibleStartIndexes[Mathf.Clamp(indexRan, 0, possibleStartIndexes.Count - 1)];

        List<SpinItemDef> items = new List<SpinItemDef>();

        items.Add(CreateItem(dropDefID, true));

        for (int i = 1; i < 32; i++)
        {
            // Wraps at 32, not at drops.Count; a shorter list is clamped to its last entry, e.g.
            // with 20 drops every index from 19 to 31 repeats drops[19].
            int index = (startIndex + i) % 32;
            index = Mathf.Clamp(index, 0, drops.Count - 1);

            string id = drops[index];

            items.Add(CreateItem(id, false));
        }


        GameManager.ClearChildren(itemRoot);

        spinRoot.localRotation = Quaternion.identity;

        for (int i = 0; i < items.Count; i++)
        {
            GameObject newItemObj = Instantiate(spinItemPrefab, itemRoot);

            if (i == 0)
            {
                dropItem = newItemObj;
            }

            // 32 items give 11.25 degrees per slot, which matches the 11.25 used for the arrow
            // tick in UpdateSpinner.
            float angle = i * (360.0f / items.Count);
            newItemObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));

            SpinItemHelper helper = newItemObj.GetComponent<SpinItemHelper>();
            helper.Setup(items[i]);
        }
    }

    public float GetDeltaAngle()
    {
        return deltaAngle;
    }

    /// <summary>
    /// t runs from 0 to 1 over the spin; the rotation lands on offsetAngle at t = 1, so totalAngle
    /// must stay a multiple of 360 for the drop item to end under the pointer.
    /// </summary>
    public void UpdateSpinner(float t)
    {
        if (t >= 0.97f)
        {
            // Near the end the offset eases to its final value so the wheel drifts back a little
            // after stopping.
            offsetAngle = Mathf.Lerp(offsetAngle, offsetAngleFinal, Time.deltaTime * 3.0f);
        }

        float val = 1 - Easing.SineOut(t);

  
        // Halfway blend between linear and squared decay, making the slowdown heavier toward the
        // end.
        val = Mathf.Lerp(val, val * val, 0.5f);

        float t2 = 0.33f;

        if (t <= t2)
        {
            // Extra boost during the first third for a fast start; it reaches 0 at t = 0.33, so
            // there is no jump.
            float v = 1.0f - Easing.SineOut(t / t2);
            val += v * 0.5f;
        }

        float angle = val * -totalAngle + offsetAngle;
        spinRoot.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));

        deltaAngle = angle - previousAngle;
        previousAngle = angle;


        // Fraction through the current 11.25 degree slot, which drives the arrow flick as each
        // item passes.
        float slotProgress = 1 - Mathf.Abs((angle - 360) % 11.25f / 11.25f);
        float rot = 0;

        
        if (t <= 0.3f)
        {
            rot = rotationCurveA.Evaluate(slotProgress) * 70.0f;
        }
        else if (t >= 0.3f)
        {
            float rot1 = rotationCurveA.Evaluate(slotProgress) * 70.0f;
            float rot2 = rotationCurveB.Evaluate(slotProgress) * Mathf.Lerp(70, 45, t);

            float effect = (t - 0.3f) / (1 - 0.3f);
            rot = Mathf.Lerp(rot1, rot2, effect);
        }
        else
        {
            rot = rotationCurveB.Evaluate(slotProgress) * Mathf.Lerp(70, 45, t);
        }


        // Emits once per flick: re-armed only after the arrow returns above -10 degrees.
        if (rot < -30 && particlesEmit)
        {
            particlesEmit = false;
            arrowParticles.Emit(1);

        }
        else if (rot > -10)
        {
            particlesEmit = true;
        }


        arrow.localRotation = Quaternion.Euler(new Vector3(0, 0, rot));
    }
}
