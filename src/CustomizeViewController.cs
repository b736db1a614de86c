/*
 * Runs the character customization screen. The player previews a skin, color, animation, footstep
 * effect or emote on the character and then saves it with a use button. Saved choices live in
 * PlayerPrefs, while the fields hold the previewed ids. OnEnable registers the tab buttons and
 * sub-state panels by id and requests the skins tab. The switch itself happens in LateUpdate
 * through OpenSubState, which hides every overlay, reverts the preview to the saved values and
 * calls the matching Load method. Each Load method clears and refills the shared buttons
 * dictionary, so click handlers and use buttons can only find ids of the open tab.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Backbone;
using TMPro;
using UnityEngine.Events;
using I2.Loc;
using DG.Tweening;

public class CustomizeViewController : MonoBehaviour
{
    /// <summary>
    /// Previewed ids. OnEnable and RevertCharacter overwrite them from PlayerPrefs, so they differ
    /// from the saved values only while the player previews an item that has not been used yet.
    /// </summary>
    private string skinID = "SKIN1";
    private string colorID = "COLOR1";
    private string animationID = "animation1";
    private string footstepID = "footsteps_smoke";
    /// <summary>
    /// Set only by an emote click, so it stays empty until the player taps an emote. It is the id
    /// OnUseButton hands to the emote popup.
    /// </summary>
    private string emoteID = "";

    /// <summary>
    /// -1 means no tier filter. LoadSkins applies the filter only when this is zero or more.
    /// </summary>
    private int currentFilter = -1;
    public bool colorSelection = true;
    public string currentState = "";

    public Animator charAnimator;
    public SkinHelper skinHelper;
    public CharRotateHelper rotateHelper;

    public GameObject lockedArea;
    public GameObject useButton;
    public GameObject selectedRoot;
    public GameObject purchaseButton;
    public GameObject videoButtonPrefab;
    public GameObject buttonPrefab;
    public GameObject skinButtonPrefab;
    public GameObject skinSelectionItem;
    /// <summary>
    /// Button that the visible selection overlay follows in LateUpdate. Setting it to null stops
    /// the tracking, which each Load method does before rebuilding its list.
    /// </summary>
    public GameObject selectionTarget;
    public GameObject colorSelectionItem;
    public GameObject emoteSelectionItem;
    public GameObject animationSelectionItem;
    public GameObject footstepSelectionItem;
    public GameObject emoteSlotRoot;
    public GameObject rarityDisplay;

    public List<EmoteSlotButtonHelper> emoteSlotButtons = new List<EmoteSlotButtonHelper>();
    public ScrollRect scrollRect;
    public TabHelper tabHelper;

    public Transform commonRoot;
    public Transform notOwnedRoot;
    public Transform colorRoot;
    public Transform footstepRoot;
    public Transform footstepNotOwnedRoot;
    public Transform emoteRoot;
    public Transform emoteNotOwnedRoot;
    public Transform animationRoot;
    public Transform animationNotOwnedRoot;
    public GameObject skinList;
    public GameObject colorList;

    public Sprite selected;
    public Sprite unselected;

    /// <summary>
    /// Maps item id to button for the list currently shown only. Every Load method clears it, and
    /// Dictionary.Add throws if one list holds two items with the same id.
    /// </summary>
    private Dictionary<string, SkinButtonHelper> buttons = new Dictionary<string, SkinButtonHelper>();
    /// <summary>
    /// Both dictionaries are keyed by state id and indexed without checks in OpenSubState, so every
    /// state passed there needs a registered button and a registered sub-state.
    /// </summary>
    private Dictionary<string, ButtonSelectionHelper> stateButtons = new Dictionary<string, ButtonSelectionHelper>();
    private Dictionary<string, SubStateHelper> subStates = new Dictionary<string, SubStateHelper>();

    public Transform subStateRoot;
    public TextMeshProUGUI lockedDescription;
    public GameObject buttonRoot;

    //BEGIN SUB STATE
    private string subStateString = "";
    /// <summary>
    /// Set by OnSubStateButton and consumed in LateUpdate, so at most one state switch runs per
    /// frame and the last request before that frame wins.
    /// </summary>
    private bool openSubState = false;
    // END SUB STATE

    private int currentEmoteSlot = -1;

    /// <summary>
    /// Rebuilds both lookups on every enable. The true argument includes inactive children, so
    /// panels that are already hidden still get registered. Each panel is then hidden until
    /// OpenSubState shows the requested one.
    /// </summary>
    private void OnEnable()
    {
        subStates.Clear();
        SubStateHelper[] subs = subStateRoot.GetComponentsInChildren<SubStateHelper>(true);

        stateButtons.Clear();
        ButtonSelectionHelper[] buttons = buttonRoot.GetComponentsInChildren<ButtonSelectionHelper>(true);



        for (int i = 0; i < subs.Length; i++)
        {
            subStates.Add(subs[i].stateID, subs[i]);
            subs[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < buttons.Length; i++)
        {
            stateButtons.Add(buttons[i].state, buttons[i]);
        }

        // Loads the saved choices as the starting preview. Each default applies when nothing was
        // saved yet.
        skinID = PlayerPrefs.GetString("USER_SKIN", "SKIN1");
        colorID = PlayerPrefs.GetString("USER_COLOR", "COLOR1");
        animationID = PlayerPrefs.GetString("USER_ANIMATION", "animation1");
        footstepID = PlayerPrefs.GetString("USER_FOOTSTEPS", "footsteps_smoke");

        // Only queues the skins tab; the panel opens in the next LateUpdate.
        OnSubStateButton("SKINS");
    }

    /// <summary>
    /// The tab index is the filter minus 2. For example, filter 3 selects tab 1 and LoadSkins then
    /// shows only tier-3 skins.
    /// </summary>
    public void OnFilterButton(int filter)
    {
        currentFilter = filter;

        int selectionID = currentFilter - 2;
        tabHelper.SetSelection(selectionID);
        
        LoadSkins();
    }

    /// <summary>
    /// Defers the switch to LateUpdate instead of opening the panel directly.
    /// </summary>
    public void OnSubStateButton(string state)
    {
        openSubState = true;
        subStateString = state;
    }

    /// <summary>
    /// Hides all five overlays and the rarity panel first. Only the branch for the new state turns
    /// its own parts back on, so nothing from the previous tab stays visible.
    /// </summary>
    public void OpenSubState(string state)
    {
        rarityDisplay.SetActive(false);
        skinSelectionItem.SetActive(false);
        colorSelectionItem.SetActive(false);
        emoteSelectionItem.SetActive(false);
        animationSelectionItem.SetActive(false);
        footstepSelectionItem.SetActive(false);
        emoteSlotRoot.SetActive(false);

        // Skipped on the first open, when no state has been shown yet.
        if (string.IsNullOrEmpty(currentState) == false)
        {
            stateButtons[currentState].SetSelection(false);
            subStates[currentState].gameObject.SetActive(false);
        }

        subStates[state].gameObject.SetActive(true);
        stateButtons[state].SetSelection(true);

        currentState = state;

        // Turns off the footstep effect for every tab. Only LoadFootsteps turns it back on,
        // through DisplayFootSteps.
        DisableFootSteps();
        // Drops any unsaved preview from the previous tab, so each tab starts from the saved
        // character.
        RevertCharacter();

        purchaseButton.SetActive(false);

        // DisplaySkin follows LoadSkins so the rarity panel and use state match the saved skin
        // right away.
        if (state == "SKINS")
        {
            rarityDisplay.SetActive(true);
            lockedDescription.text = LocalizationManager.GetTranslation("UNLOCK_FROM_STUMBLE_PASS");
            LoadSkins();
            DisplaySkin();
            return;
        }

        // No lockedDescription is set here; LoadColors marks every color as unlocked.
        if(state == "COLORS")
        {
            rarityDisplay.SetActive(true);
            LoadColors();
            return;
        }

        if (state == "FOOTSTEPS")
        {
            rarityDisplay.SetActive(true);
            lockedDescription.text = LocalizationManager.GetTranslation("UNLOCK_FROM_PASS");
            LoadFootsteps();
            return;
        }

        if (state == "ANIMATIONS")
        {
            rarityDisplay.SetActive(true);
            lockedDescription.text = LocalizationManager.GetTranslation("UNLOCK_FROM_PASS");
            LoadAnimations();
            return;
        }

        if (state == "EMOTES")
        {
            emoteSlotRoot.SetActive(true);
            lockedDescription.text = LocalizationManager.GetTranslation("UNLOCK_FROM_PASS");
            LoadEmotes();
            // No emote slot is chosen when the tab opens, and all slot highlights are cleared
            // below.
            currentEmoteSlot = -1;

            for (int i = 0; i < emoteSlotButtons.Count; i++)
            {
                emoteSlotButtons[i].selected.SetActive(false);
            }

            // Each slot has its own default emote. The four lines below need at least four entries
            // in emoteSlotButtons.
            string emote1 = PlayerPrefs.GetString("USER_EMOTE0", "emote_happy");
            string emote2 = PlayerPrefs.GetString("USER_EMOTE1", "emote_cry");
            string emote3 = PlayerPrefs.GetString("USER_EMOTE2", "emote_hi");
            string emote4 = PlayerPrefs.GetString("USER_EMOTE3", "emote_gg");

            emoteSlotButtons[0].Icon.sprite = UIArtManager.Instance.GetSprite("EmoteIcons/" + emote1);
            emoteSlotButtons[1].Icon.sprite = UIArtManager.Instance.GetSprite("EmoteIcons/" + emote2);
            emoteSlotButtons[2].Icon.sprite = UIArtManager.Instance.GetSprite("EmoteIcons/" + emote3);
            emoteSlotButtons[3].Icon.sprite = UIArtManager.Instance.GetSprite("EmoteIcons/" + emote4);

            // Hides the use and locked panels. Emotes are assigned to slots through the popup
            // opened by OnUseButton, not by a direct use.
            lockedArea.SetActive(false);
            useButton.SetActive(false);
            selectedRoot.SetActive(false);
            purchaseButton.SetActive(false);
            return;
        }

    }

    /// <summary>
    /// Compares against the four saved slots. For example, with defaults only, "emote_cry" returns
    /// true and any emote not in a slot returns false.
    /// </summary>
    private bool IsEmoteSelected(string emote)
    {
        string emote1 = PlayerPrefs.GetString("USER_EMOTE0", "emote_happy");
        string emote2 = PlayerPrefs.GetString("USER_EMOTE1", "emote_cry");
        string emote3 = PlayerPrefs.GetString("USER_EMOTE2", "emote_hi");
        string emote4 = PlayerPrefs.GetString("USER_EMOTE3", "emote_gg");

        if(emote == emote1 || emote == emote2 || emote == emote3 || emote == emote4)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Restores all four previewed ids from PlayerPrefs and repaints skin and color. emoteID is
    /// left unchanged.
    /// </summary>
    public void RevertCharacter()
    {
        skinID = PlayerPrefs.GetString("USER_SKIN", "SKIN1");
        colorID = PlayerPrefs.GetString("USER_COLOR", "COLOR1");
        animationID = PlayerPrefs.GetString("USER_ANIMATION", "animation1");
        footstepID = PlayerPrefs.GetString("USER_FOOTSTEPS", "footsteps_smoke");

        DisplaySkin();
        DisplayColor();
    }

    /// <summary>
    /// Builds one button per color under colorRoot. The saved or previewed color gets the highlight
    /// and the overlay. Clicking a color only previews it; OnUseButton saves it.
    /// </summary>
    public void LoadColors()
    {
        buttons.Clear();
        selectionTarget = null;

        charAnimator.Play("Idle");

        GameManager.ClearChildren(colorRoot);

        List<SkinColorDef> colors = MonoSingleton<SkinManager>.Instance.skinColors;


        for (int i = 0; i < colors.Count; i++)
        {
            // A fresh local on each pass, so each click handler keeps its own color. Reading
            // colors[i] inside the handler would see i after the loop ended.
            SkinColorDef color = colors[i];

            Transform root = null;

            root = colorRoot;

            GameObject selecter = GameObject.Instantiate(buttonPrefab, root);

            SkinButtonHelper helper = selecter.GetComponent<SkinButtonHelper>();
            helper.SetColor(colors[i].color);
            // Colors are never locked, so the not-owned split used by other tabs does not apply
            // here.
            helper.SetLocked(false);
            helper.SetSelected(color.colorID == colorID);
            helper.SetHighlight(color.colorID == colorID);

            if (color.colorID == colorID)
            {
                SetColorSelection(helper,color.color);
            }

            selecter.GetComponent<AnimatedButton>().onClick.AddListener(() =>
            {
                // Unhighlights the button of the previous preview. That id must be in buttons, or
                // the indexer throws.
                buttons[colorID].SetHighlight(false);
                colorID = color.colorID;
                DisplayColor();
                SetColorSelection(buttons[colorID], color.color);
                buttons[colorID].SetHighlight(true);

            });

            buttons.Add(color.colorID, helper);

        }
    }

    public void LoadAnimations()
    {
        buttons.Clear();
        charAnimator.Play("Idle");

        Transform root = animationRoot;

        GameManager.ClearChildren(root);
        GameManager.ClearChildren(animationNotOwnedRoot);

        List<AnimationDef> animations = MonoSingleton<SkinManager>.Instance.animations;


        for (int i = 0; i < animations.Count; i++)
        {
            AnimationDef anim = animations[i];

            // "animation1" counts as owned even when the user record lacks it, so the default
            // dance is always usable.
            bool locked = !User.Me.HasAnimation(anim.animationID) && anim.animationID != "animation1";

            // Locked items go under the separate not-owned root, so owned and locked items appear
            // in two groups.
            if (locked)
            {
                root = animationNotOwnedRoot;
            }
            else
            {
                root = animationRoot;
            }

            GameObject selecter = GameObject.Instantiate(buttonPrefab, root);

            SkinButtonHelper helper = selecter.GetComponent<SkinButtonHelper>();
            Sprite icon = UIArtManager.Instance.GetSprite("AnimationIcons/" + anim.sprite);
            helper.skinIcon.sprite = icon;
            helper.SetLocked(locked);
            helper.SetSelected(anim.animationID == animationID);
            helper.SetHighlight(anim.animationID == animationID);

            // The current animation plays on the character and gets the overlay while the list is
            // built.
            if (anim.animationID == animationID)
            {
                PreviewAnimation(anim);
                SetAnimationSelection(helper);
            }

            selecter.GetComponent<AnimatedButton>().onClick.AddListener(() =>
            {
                // Moves the highlight from the previous preview to the clicked animation and plays
                // it. Nothing is saved until OnUseButton.
                buttons[animationID].SetHighlight(false);
                animationID = anim.animationID;
                PreviewAnimation(anim);
                DisplayAnimation();
                SetAnimationSelection(buttons[animationID]);
                buttons[animationID].SetHighlight(true);

            });

            buttons.Add(anim.animationID, helper);

        }
    }

    /// <summary>
    /// Plays the definition's clip on the preview character.
    /// </summary>
    void PreviewAnimation(AnimationDef animation)
    {
        charAnimator.Play(animation.clipName);
    }

    /// <summary>
    /// Emote buttons get no highlight. They are marked selected through IsEmoteSelected, so up to
    /// four buttons (one per slot) can show as selected at once.
    /// </summary>
    public void LoadEmotes()
    {
        buttons.Clear();
        selectionTarget = null;

        charAnimator.Play("Idle");

        Transform root = emoteRoot;

        GameManager.ClearChildren(emoteRoot);
        GameManager.ClearChildren(emoteNotOwnedRoot);

        List<EmoteDef> emotes = MonoSingleton<SkinManager>.Instance.emotes;


        for (int i = 0; i < emotes.Count; i++)
        {
            EmoteDef emote = emotes[i];

            bool locked = !User.Me.HasEmote(emote.emoteID);

            if (locked)
            {
                root = emoteNotOwnedRoot;
            }
            else
            {
                root = emoteRoot;
            }

            GameObject selecter = GameObject.Instantiate(buttonPrefab, root);


            SkinButtonHelper helper = selecter.GetComponent<SkinButtonHelper>();
            Sprite icon = UIArtManager.Instance.GetSprite("EmoteIcons/" + emote.sprite);
            helper.skinIcon.sprite = icon;
            helper.SetSelected(IsEmoteSelected(emote.emoteID));

            // SPECIAL emotes get a red header and TAUNT emotes an amber one, (1, 0.75, 0); other
            // types get no header.
            if (emote.type == EmoteDef.EmoteType.SPECIAL)
            {
                helper.SetHeader("SPECIAL", Color.red);
            } else if (emote.type == EmoteDef.EmoteType.TAUNT)
            {
                helper.SetHeader("TAUNT", new Color(1,.75f,0));
            }

            helper.SetLocked(locked);

            // DisplayColor resets the use panels. The emote's clip then plays, or Idle when the
            // emote has no clip.
            selecter.GetComponent<AnimatedButton>().onClick.AddListener(() =>
            {
                emoteID = emote.emoteID;
                DisplayColor();

                if (!string.IsNullOrEmpty(emote.animationClip))
                {
                    charAnimator.Play(emote.animationClip);
                } else
                {
                    charAnimator.Play("Idle");
                }

                SetEmoteSelection(buttons[emoteID], emote);
            });

            buttons.Add(emote.emoteID, helper);

        }
    }

    /// <summary>
    /// Plays Run so the footstep effect is visible while browsing.
    /// </summary>
    public void LoadFootsteps()
    {
        buttons.Clear();

        charAnimator.Play("Run");

        Transform root = footstepRoot;

        GameManager.ClearChildren(footstepRoot);
        GameManager.ClearChildren(footstepNotOwnedRoot);

        List<FootstepsDef> footsteps = MonoSingleton<SkinManager>.Instance.footsteps;


        for (int i = 0; i < footsteps.Count; i++)
        {
            FootstepsDef footstep = footsteps[i];

            // Entries with useInProduction off get no button. A saved footstep id may therefore be
            // missing from buttons, hence the ContainsKey checks below.
            if (footstep.useInProduction == false)
                continue;

            bool locked = !User.Me.HasFootstep(footstep.footstepsID);

            if (locked)
            {
                root = footstepNotOwnedRoot;
            }
            else
            {
                root = footstepRoot;
            }

            GameObject selecter = GameObject.Instantiate(buttonPrefab, root);

            SkinButtonHelper helper = selecter.GetComponent<SkinButtonHelper>();
            Sprite icon = UIArtManager.Instance.GetSprite("FootstepIcons/" + footstep.sprite);
            helper.skinIcon.sprite = icon;
            helper.SetLocked(locked);
            helper.SetSelected(footstep.footstepsID == footstepID);
            helper.SetHighlight(footstep.footstepsID == footstepID);

            if (footstep.footstepsID == footstepID)
            {
                SetFootstepSelection(helper);
                DisplayFootSteps(footstep);
            }



            selecter.GetComponent<AnimatedButton>().onClick.AddListener(() =>
            {
                // Checked because the previous id may have no button (see the production skip
                // above).
                if (buttons.ContainsKey(footstepID))
                    buttons[footstepID].SetHighlight(false);
                footstepID = footstep.footstepsID;
                DisplayFootSteps(footstep);
                SetFootstepSelection(buttons[footstepID]);
                buttons[footstepID].SetHighlight(true);

            });

            buttons.Add(footstep.footstepsID, helper);
        }
    }

    /// <summary>
    /// Looks for the FootstepController among the children of the animator's parent, the same
    /// lookup DisplayFootSteps uses.
    /// </summary>
    public void DisableFootSteps()
    {
        charAnimator.transform.parent.GetComponentInChildren<FootstepController>().SetDisable();
    }
    
    /// <summary>
    /// Scrolls to the top (1 is the top for verticalNormalizedPosition) and rebuilds the skin grid,
    /// sorted by tier and limited by currentFilter.
    /// </summary>
    public void LoadSkins()
    {
        scrollRect.verticalNormalizedPosition = 1;
        skinSelectionItem.SetActive(false);
        selectionTarget = null;
        buttons.Clear();

        charAnimator.Play("Idle");

        Transform root = commonRoot;

        GameManager.ClearChildren(commonRoot);
        GameManager.ClearChildren(notOwnedRoot);

        // A new list, but it holds the same SkinDef instances, so the sortValue writes below
        // change the manager's definitions too.
        List<SkinDef> skins = new List<SkinDef>(MonoSingleton<SkinManager>.Instance.skins);
        for(int i = 0;i<skins.Count;i++)
        {
            SharedSkin sharedSkin = MonoSingleton<Shared>.Instance.sharedData.GetSharedSkin(skins[i].skinID);

            // Both branches assign the tier, so owned and locked skins sort the same way.
            if (User.Me.HasSkin(sharedSkin.SkinID))
            {
                skins[i].sortValue = sharedSkin.tier;
            } else
            {
                skins[i].sortValue = sharedSkin.tier;
            }

        }

        // OrderBy keeps the manager's order among skins of equal tier.
        List<SkinDef> _skins = skins.OrderBy(skin => skin.sortValue).ToList();

        for (int i = 0; i < _skins.Count; i++)
        {
            SkinDef skin = _skins[i];
            if (skin.useInProduction == false)
                continue;

            // A skin is shown when its tier equals the filter, or when its tier is 6 and the
            // filter is 5. For example, filter 5 shows tiers 5 and 6, filter 3 shows only tier 3,
            // and -1 shows all.
            if (currentFilter >= 0 && (skin.sortValue >= currentFilter && (skin.sortValue == 6 || skin.sortValue == currentFilter) && (skin.sortValue != 6 || currentFilter == 5)) == false)
                continue;

            root = null;

            bool locked = !User.Me.HasSkin(skin.skinID);

            if (locked)
            {
                root = notOwnedRoot;
            }
            else
            {
                root = commonRoot;
            }

            // Skins use their own prefab, unlike the other tabs. Owned and locked skins go under
            // separate roots.
            GameObject selecter = GameObject.Instantiate(skinButtonPrefab, root);


            SkinButtonHelper helper = selecter.GetComponent<SkinButtonHelper>();
            // Builds the icon path; for example "SKIN1" becomes "SkinIcons/skin1_icon".
            string skinIDLower = skin.skinID.ToLower() + "_icon";
            Sprite icon = UIArtManager.Instance.GetSprite("SkinIcons/" + skinIDLower);
            helper.skinIcon.sprite = icon;
            helper.SetTier(MonoSingleton<Shared>.Instance.sharedData.GetSharedSkin(skin.skinID).tier);
            helper.SetLocked(locked);
            helper.SetSelected(skin.skinID == skinID);

            if (skin.skinID == skinID)
            {
                SetSkinSelection(helper);
            }

            // Only previews the skin. OnSkinUseButton saves it.
            selecter.GetComponent<AnimatedButton>().onClick.AddListener(() =>
            {
                skinID = skin.skinID;
                DisplaySkin();
                SetSkinSelection(buttons[skinID]);

            });

            buttons.Add(skin.skinID, helper);

        }
        checkFreeSkin = true;
    }

    private bool checkFreeSkin = false;

    // Update is called once per frame
    void LateUpdate()
    {
        // Runs the switch queued by OnSubStateButton, then clears the flag so it runs once.
        if (openSubState)
        {
            OpenSubState(subStateString);
            openSubState = false;
        }

        // The overlay position is the button's anchoredPosition plus its parent's. For example, a
        // parent at (0,-300) and a button at (120,-40) give (120,-340).
        if(selectionTarget != null)
        {
            Vector2 pos1 = selectionTarget.transform.parent.GetComponent<RectTransform>().anchoredPosition;
            Vector2 pos2 = selectionTarget.GetComponent<RectTransform>().anchoredPosition;
            Vector2 pos = pos1 + pos2;

            // Only the overlay for the current tab is moved. The return skips the other checks.
            if (currentState == "SKINS")
            {
                skinSelectionItem.GetComponent<RectTransform>().anchoredPosition = pos;
                return;
            }

            if(currentState == "COLORS")
            {
                colorSelectionItem.GetComponent<RectTransform>().anchoredPosition = pos;
                return;
            }

            if (currentState == "EMOTES")
            {
                emoteSelectionItem.GetComponent<RectTransform>().anchoredPosition = pos;
                return;
            }

            if (currentState == "ANIMATIONS")
            {
                animationSelectionItem.GetComponent<RectTransform>().anchoredPosition = pos;
                return;
            }

            if (currentState == "FOOTSTEPS")
            {
                footstepSelectionItem.GetComponent<RectTransform>().anchoredPosition = pos;
                return;
            }
        }
    }

    /// <summary>
    /// Looks up the skin's tier and returns the first VariantCost whose Tier matches. For example,
    /// a tier-3 skin with an entry {Tier 3, VariantCost 250} costs 250, and a tier with no entry
    /// costs 100.
    /// </summary>
    public int GetVariantCost(string skinID)
    {
        int skinTier = MonoSingleton<Shared>.Instance.sharedData.GetSharedSkin(skinID).tier;

        List<SharedVariantPrice> variantPrice = MonoSingleton<Shared>.Instance.sharedData.GeneralSettings.VariantPrices;
        SkinDef skin = MonoSingleton<SkinManager>.Instance.GetSkin(skinID);

        int varCost = 100;

        for (int i = 0; i < variantPrice.Count; i++)
        {
            if (variantPrice[i].Tier == skinTier)
            {
                varCost = variantPrice[i].VariantCost;
                break;
            }
        }

        return varCost;
    }

    public void OnPurchaseButton()
    {
    }

    /// <summary>
    /// Clears all slot highlights, then marks only the chosen slot. An index outside
    /// emoteSlotButtons throws.
    /// </summary>
    public void OnEmoteSlotButton(int index)
    {
        for (int i = 0; i < emoteSlotButtons.Count; i++)
        {
            emoteSlotButtons[i].selected.SetActive(false);
        }

        currentEmoteSlot = index;
        emoteSlotButtons[index].selected.SetActive(true);
    }

    /// <summary>
    /// Unmarks the previously saved skin only if it is in the current list, which a filter may have
    /// removed. It then saves and marks the previewed skin, which must have a button.
    /// </summary>
    public void OnSkinUseButton()
    {
        string _skinID = PlayerPrefs.GetString("USER_SKIN", "SKIN1");
        if(buttons.ContainsKey(_skinID))
            buttons[_skinID].SetSelected(false);

        PlayerPrefs.SetString("USER_SKIN", this.skinID);
        buttons[skinID].SetSelected(true);
        DisplaySkin();
    }

    /// <summary>
    /// Every Set*Selection method parks its overlay at (2000,2000) so it cannot flash at a stale
    /// spot. LateUpdate then moves it onto selectionTarget. The overlay copies the button's look
    /// via SetData.
    /// </summary>
    private void SetEmoteSelection(SkinButtonHelper button, EmoteDef emote)
    {
        emoteSelectionItem.SetActive(true);
        emoteSelectionItem.GetComponent<RectTransform>().anchoredPosition = new Vector2(2000, 2000);
        selectionTarget = button.gameObject;
        SkinButtonHelper _helper = emoteSelectionItem.GetComponent<SkinButtonHelper>();
        _helper.SetData(button);

        if (emote.type == EmoteDef.EmoteType.SPECIAL)
        {
            _helper.SetHeader("SPECIAL", Color.red);
        }
        else if (emote.type == EmoteDef.EmoteType.TAUNT)
        {
            _helper.SetHeader("TAUNT", new Color(1, .75f, 0));
        } else
        {
            _helper.DisableHeader();
        }

        // Uses the emoteID field, which the click handler has just set to this emote.
        bool locked = !User.Me.HasEmote(emoteID);

        _helper.SetSelectionButton(locked, IsEmoteSelected(emoteID));
    }

    private void SetAnimationSelection(SkinButtonHelper button)
    {
        animationSelectionItem.SetActive(true);
        animationSelectionItem.GetComponent<RectTransform>().anchoredPosition = new Vector2(2000, 2000);
        selectionTarget = button.gameObject;
        SkinButtonHelper _helper = animationSelectionItem.GetComponent<SkinButtonHelper>();
        _helper.SetData(button);

        // The overlay's use button shows as done when the saved animation equals the preview. The
        // rarity panel gets the same flags.
        bool locked = !User.Me.HasAnimation(animationID);
        string animID = PlayerPrefs.GetString("USER_ANIMATION", "animation1");

        _helper.SetSelectionButton(locked, animID == animationID);

        string name = MonoSingleton<SkinManager>.Instance.GetAnimation(animationID).friendlyName;

        rarityDisplay.GetComponent<RarityDisplayHelper>().SetAnimationData(name, LocalizationManager.GetTranslation("DANCE"), animID == animationID, !User.Me.HasAnimation(animationID), Color.green);
    }

    private void SetFootstepSelection(SkinButtonHelper button)
    {
        // Same parking and tracking as the other overlays. The selected flag compares the saved
        // footstep id with the preview.
        footstepSelectionItem.SetActive(true);
        footstepSelectionItem.GetComponent<RectTransform>().anchoredPosition = new Vector2(2000, 2000);
        selectionTarget = button.gameObject;
        SkinButtonHelper _helper = footstepSelectionItem.GetComponent<SkinButtonHelper>();
        _helper.SetData(button);

        string fsID = PlayerPrefs.GetString("USER_FOOTSTEPS", "footsteps_smoke");
        bool locked = !User.Me.HasFootstep(footstepID);

        _helper.SetSelectionButton(locked, fsID == footstepID);

        string name = MonoSingleton<SkinManager>.Instance.GetFootsteps(footstepID).friendlyName;
        

        rarityDisplay.GetComponent<RarityDisplayHelper>().SetAnimationData(name, LocalizationManager.GetTranslation("EFFECT"), fsID == footstepID, !User.Me.HasFootstep(footstepID), Color.green);
    }

    /// <summary>
    /// Colors are never locked, so the overlay's use button is passed false for locked. It shows as
    /// selected when the saved color equals the preview.
    /// </summary>
    private void SetColorSelection(SkinButtonHelper button, Color color)
    {
        colorSelectionItem.SetActive(true);
        colorSelectionItem.GetComponent<RectTransform>().anchoredPosition = new Vector2(2000, 2000);
        selectionTarget = button.gameObject;

        SkinButtonHelper _helper = colorSelectionItem.GetComponent<SkinButtonHelper>();
        _helper.SetBGColor(color);

        string _skinColor = PlayerPrefs.GetString("USER_COLOR", "COLOR1");

        colorSelectionItem.GetComponent<SkinButtonHelper>().SetSelectionButton(false, _skinColor == colorID);
        string name = MonoSingleton<SkinManager>.Instance.GetSkinColor(colorID).friendlyName;

        rarityDisplay.GetComponent<RarityDisplayHelper>().SetColorData(name, _skinColor == colorID, color);
    }

    /// <summary>
    /// Marks the overlay locked when the user does not own the previewed skin. It shows as selected
    /// when that skin is the saved one, and the rarity panel shows the skin's tier.
    /// </summary>
    private void SetSkinSelection(SkinButtonHelper button)
    {
		skinSelectionItem.SetActive(true);
		selectionTarget = button.gameObject;

		Vector2 _v1 = button.transform.parent.GetComponent<RectTransform>().anchoredPosition + button.GetComponent<RectTransform>().anchoredPosition;

        skinSelectionItem.GetComponent<RectTransform>().anchoredPosition = new Vector2(2000,2000);
        skinSelectionItem.GetComponent<SkinButtonHelper>().SetData(button);

        bool locked = !User.Me.HasSkin(skinID);

        string _skinID = PlayerPrefs.GetString("USER_SKIN", "SKIN1");

        skinSelectionItem.GetComponent<SkinButtonHelper>().SetSelectionButton(locked, _skinID == skinID);

        string name = MonoSingleton<SkinManager>.Instance.GetSkin(skinID).friendlyName;

        rarityDisplay.GetComponent<RarityDisplayHelper>().SetData(name, locked, _skinID == skinID, MonoSingleton<Shared>.Instance.sharedData.GetSharedSkin(skinID).tier, Color.black);
    }

    /// <summary>
    /// Each branch reads the old saved id first so its button can be unmarked before the new id is
    /// saved. The saved id must be present in buttons, or the indexer throws; a saved footsteps id
    /// may have no button, so it is checked first.
    /// </summary>
    public void OnUseButton()
    {
        // Each branch saves the preview, then reads the saved value back. The comparison that
        // follows is therefore true, and the overlay and rarity panel switch to the selected
        // state.
        if(currentState == "COLORS")
        {
            string _skinColor = PlayerPrefs.GetString("USER_COLOR", "COLOR1");
            // The saved color must have a button. Every color gets one in LoadColors, so this
            // holds while the colors tab is open.
            buttons[_skinColor].SetSelected(false);
            buttons[colorID].SetSelected(true);
            PlayerPrefs.SetString("USER_COLOR", colorID);
            DisplayColor();
            string _skinColor2 = PlayerPrefs.GetString("USER_COLOR", "COLOR1");
            colorSelectionItem.GetComponent<SkinButtonHelper>().SetSelectionButton(false, _skinColor2 == colorID);
            string name = MonoSingleton<SkinManager>.Instance.GetSkinColor(colorID).friendlyName;
            rarityDisplay.GetComponent<RarityDisplayHelper>().SetColorData(name, _skinColor2 == colorID, MonoSingleton<SkinManager>.Instance.GetSkinColor(colorID).color);
            return;
        }

        if(currentState == "ANIMATIONS")
        {
            string animID = PlayerPrefs.GetString("USER_ANIMATION", "animation1");
            // The saved animation must have a button in the list, or the indexer throws.
            buttons[animID].SetSelected(false);
            buttons[animationID].SetSelected(true);
            PlayerPrefs.SetString("USER_ANIMATION", animationID);
            DisplayAnimation();
            string animID2 = PlayerPrefs.GetString("USER_ANIMATION", "animation1");
            animationSelectionItem.GetComponent<SkinButtonHelper>().SetSelectionButton(false, animID2 == animationID);

            string name = MonoSingleton<SkinManager>.Instance.GetAnimation(animationID).friendlyName;
            rarityDisplay.GetComponent<RarityDisplayHelper>().SetAnimationData(name, "Dance", animID2 == animationID, !User.Me.HasAnimation(animationID), Color.green);
            return;
        }

        if(currentState == "FOOTSTEPS")
        {
            string fsID = PlayerPrefs.GetString("USER_FOOTSTEPS", "footsteps_smoke");
            if (buttons.ContainsKey(fsID))
                buttons[fsID].SetSelected(false);
            buttons[footstepID].SetSelected(true);
            PlayerPrefs.SetString("USER_FOOTSTEPS", footstepID);
            // Reapplies the effect from the definition looked up by the newly saved id.
            DisplayFootSteps(MonoSingleton<SkinManager>.Instance.GetFootsteps(footstepID));
            string fsID2 = PlayerPrefs.GetString("USER_FOOTSTEPS", "footsteps_smoke");
            footstepSelectionItem.GetComponent<SkinButtonHelper>().SetSelectionButton(false, fsID2 == footstepID);

            string name = MonoSingleton<SkinManager>.Instance.GetFootsteps(footstepID).friendlyName;
            rarityDisplay.GetComponent<RarityDisplayHelper>().SetAnimationData(name, "Effect", fsID2 == footstepID, !User.Me.HasFootstep(footstepID), Color.green);
            return;
        }

        // Emotes are not saved here; the popup receives the previewed emoteID, which is empty
        // until an emote was clicked.
        if (currentState == "EMOTES")
        {
            EmotePopupHelper emotePopup = MonoSingleton<PopupManager>.Instance.OpenPopup("EmotePopup").GetComponent<EmotePopupHelper>();
            emotePopup.Init(emoteID);
        }
    }

    /// <summary>
    /// Shows the previewed skin, then repaints it with the previewed color, since swapping the skin
    /// model needs the color applied again.
    /// </summary>
    public void DisplaySkin()
    {
        string _skinID = skinID;

        skinHelper.DisplaySkin(_skinID);

        string _skinIDNow = PlayerPrefs.GetString("USER_SKIN", "SKIN1");

        bool ownSkin = User.Me.HasSkin(skinID);

        // Hides the generic panels; the overlay and rarity panel carry the locked and selected
        // state instead.
        lockedArea.SetActive(false);
        useButton.SetActive(false);
        selectedRoot.SetActive(false);

        SharedSkin sharedSkin = MonoSingleton<Shared>.Instance.sharedData.GetSharedSkin(_skinID);

        skinHelper.DisplayColor(MonoSingleton<SkinManager>.Instance.GetSkinColor(colorID).color);

        string _skinID2 = PlayerPrefs.GetString("USER_SKIN", "SKIN1");

        // Locked means the user does not own the previewed skin. Selected means the saved skin
        // equals the preview.
        skinSelectionItem.GetComponent<SkinButtonHelper>().SetSelectionButton(!ownSkin, _skinID2 == skinID);
        rarityDisplay.GetComponent<RarityDisplayHelper>().SetData(MonoSingleton<SkinManager>.Instance.GetSkin(skinID).friendlyName, !ownSkin, _skinID2 == skinID, sharedSkin.tier, Color.black);
    }

    /// <summary>
    /// Applies the previewed color to the character and hides the generic use and purchase panels.
    /// </summary>
    public void DisplayColor()
    {
        lockedArea.SetActive(false);
        purchaseButton.SetActive(false);
        useButton.SetActive(false);
        selectedRoot.SetActive(false);

        string _skinCOLOR = PlayerPrefs.GetString("USER_COLOR", "COLOR1");
        skinHelper.DisplayColor(MonoSingleton<SkinManager>.Instance.GetSkinColor(colorID).color);

        // This public flag is set to true on every call.
        colorSelection = true;
    }

    /// <summary>
    /// Only hides the generic panels; the clip itself is started by PreviewAnimation.
    /// </summary>
    public void DisplayAnimation()
    {
        string savedAnimationID = PlayerPrefs.GetString("USER_ANIMATION", "animation1");
        bool locked = !User.Me.HasAnimation(animationID);

        lockedArea.SetActive(false);
        useButton.SetActive(false);
        selectedRoot.SetActive(false);
    }

    /// <summary>
    /// Switches the preview character's effect to this footstep and turns emission on.
    /// DisableFootSteps turns it off again.
    /// </summary>
    public void DisplayFootSteps(FootstepsDef footstep)
    {
        FootstepController footstepController = charAnimator.transform.parent.GetComponentInChildren<FootstepController>();

        footstepController.Set(footstep.footstepsID);
        footstepController.SetEmission(true);

        string savedFootstepsID = PlayerPrefs.GetString("USER_FOOTSTEPS", "footsteps_smoke");
        bool locked = !User.Me.HasFootstep(footstepID);

        lockedArea.SetActive(false);
        useButton.SetActive(false);
        selectedRoot.SetActive(false);
    }


    /// <summary>
    /// Writes the PlayerPrefs values set by the use buttons to storage when the screen closes.
    /// </summary>
    public void OnDisable()
    {
        PlayerPrefs.Save();
    }
}
