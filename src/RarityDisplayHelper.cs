/*
 * Formats a rarity card: upper and lower labels, background color, and lock and selection icons.
 * It has separate setters for animations, colors, skins and currency rewards. Skin and currency
 * cards take their background from SkinManager's tier definitions.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RarityDisplayHelper : MonoBehaviour {
    public TextMeshProUGUI upperText;
    public TextMeshProUGUI lowerText;
    public Image rarityBG;
    public GameObject lockIcon;
    public GameObject selectedIcon;

    /// <summary>
    /// The background uses the passed color directly rather than a tier definition.
    /// </summary>
    public void SetAnimationData(string animationName, string bottomText, bool selected, bool locked, Color color) {
        upperText.text = animationName.ToUpper();
        lowerText.text = bottomText.ToUpper();
        rarityBG.color = color;
        lockIcon.SetActive(locked);
        selectedIcon.SetActive(selected);
    }

    public void SetColorData(string colorName, bool selected, Color color) {
        upperText.text = colorName.ToUpper();
        lowerText.text = "";
        rarityBG.color = color;
        lockIcon.SetActive(false);
        selectedIcon.SetActive(selected);
    }

    public void SetData(string name, bool locked, bool selected, int tier, Color color) {
        var tierDefs = SkinManager.Instance.tierDefs;
        // Tiers are 1-based and clamped, so with three definitions tier 0 maps to index 0 and tier
        // 5 to index 2.
        var tierDef = tierDefs[Mathf.Clamp(tier - 1, 0, tierDefs.Count - 1)];
        lowerText.text = I2.Loc.LocalizationManager.GetTranslation(tierDef.rarity);
        rarityBG.color = tierDef.color;
        
        upperText.color = color;
        lockIcon.SetActive(false);
        selectedIcon.SetActive(false);
        upperText.text = name.ToUpper();

        // A locked card shows only the lock icon, even when selected. The selected icon appears
        // only when the card is unlocked and selected.
        if (!locked) {
            if (selected) {
                selectedIcon.SetActive(true);
            }
        }
        else {
            lockIcon.SetActive(true);
        }
    }

    public void SetCurrencyData(string name, int tier, int amount) {
        upperText.text = name.ToUpper();
        lowerText.text = amount.ToString();
        // Only SetData and this method set upperText's color; the other setters keep whatever
        // color was left before.
        upperText.color = Color.black;

        var tierDefs = SkinManager.Instance.tierDefs;
        var tierDef = tierDefs[Mathf.Clamp(tier - 1, 0, tierDefs.Count - 1)];
        rarityBG.color = tierDef.color;
    }
}
