/*
 * Cycles a UI image through random skin icons and flips it edge-on to swap the sprite. OnEnable
 * builds a pool of production skins whose shared tier lies within minTier..maxTier, shows one of
 * them at random and restarts the timer. Update then calls FlipSprite every changeTime seconds.
 * Each flip queues three steps on the sibling ActionHandler: a -90° Y turn, the sprite change, and
 * a turn back to identity, so the swap happens while the image is edge-on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using BrivoBex;
using static BrivoBex.Easing;

public class SkinIconController : MonoBehaviour
{
    public Image image;
    public float changeTime = 0.5f;
    public int maxTier = 5;
    private List<SkinDef> skins = new List<SkinDef>();

    /// <summary>
    /// Seconds since the last flip; OnEnable resets it, so a re-enabled icon waits a full
    /// changeTime before flipping.
    /// </summary>
    private float timer;
    private ActionHandler actionHandler;
    public int minTier;

    void Start()
    {
        actionHandler = GetComponent<ActionHandler>();
    }

    void Update()
    {
        timer += Time.deltaTime;
        if (timer >= changeTime)
        {
            timer = 0;
            FlipSprite();
        }
    }

    /// <summary>
    /// Re-runs OnEnable, for example after minTier or maxTier change, which rebuilds the pool and
    /// picks a new icon.
    /// </summary>
    public void ResetSkins()
    {
        OnEnable();
    }

    private bool initSkins = false;
    void OnEnable()
    {
        UpdateSkins();
        ChangeSprite();
        timer = 0;
    }

    void UpdateSkins()
    {
        skins.Clear();
        for (int i = 0; i < SkinManager.Instance.skins.Count; i++)
        {
            string skinID = SkinManager.Instance.skins[i].skinID;
            if (SkinManager.Instance.skins[i].useInProduction)
            {
                var sharedSkin = Shared.Instance.sharedData.GetSharedSkin(skinID);
                // Both bounds are inclusive: with minTier 2 and maxTier 5, tiers 2 through 5 pass.
                if (sharedSkin.tier >= minTier)
                {
                    if (sharedSkin.tier <= maxTier)
                    {
                        skins.Add(SkinManager.Instance.skins[i]);
                    }
                }
            }
        }

        // If the filter leaves nothing, every skin is used regardless of useInProduction and tier,
        // so ChangeSprite still has something to show.
        if (skins.Count == 0)
        {
            for (int i = 0; i < SkinManager.Instance.skins.Count; i++)
            {
                skins.Add(SkinManager.Instance.skins[i]);
            }
        }

        initSkins = true;
        actionHandler = GetComponent<ActionHandler>();
    }

    void ChangeSprite()
    {
        if (skins.Count > 0)
        {
            int index = Random.Range(0, skins.Count);
            // Icon sprites are looked up under SkinIcons/ by the lower-cased skin ID plus "_icon".
            string skinName = skins[index].skinID.ToLower() + "_icon";
            Sprite sprite = UIArtManager.Instance.GetSprite("SkinIcons/" + skinName);
            image.sprite = sprite;
        }
    }

    void FlipSprite()
    {
        if(!initSkins)
            UpdateSkins();

        // Rotation is reset first so that a flip which interrupts a turn starts from face-on
        // instead of adding -90° to a partial angle.
        transform.localRotation = Quaternion.Euler(Vector3.zero);
        // Actions left over from the previous flip are dropped before the new sequence is queued.
        actionHandler.ClearActions();
        actionHandler
            .RotateBy(gameObject, new Vector3(0, -90, 0), 0.15f, EasingType.LINEAR)
            .Func(gameObject, go =>
            {
                ChangeSprite();
            })
            .RotateToLocal(gameObject, Quaternion.Euler(0, 0, 0), 0.15f, EasingType.LINEAR);
    }
}
