/*
 * Drives one skin tile's visuals through direct setters, each of which toggles or fills serialized
 * child objects. Callers choose which parts to show: header, dust cost, selection state, tier
 * background, lock or colour swatch. SetData copies the icon, lock state, background sprite and
 * material from another tile, and OnDisable clears the icon sprite.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SkinButtonHelper : MonoBehaviour
{
	public void SetHeader(string text, Color c)
	{
		this.headerRoot.SetActive(true);
		this.headerRoot.GetComponentInChildren<MyNineSliceImage>().color = c;
		this.headerLabel.text = text;
	}

	public void DisableHeader()
	{
		this.headerRoot.SetActive(false);
	}

	public void SetDust(int amount)
	{
		this.dustRoot.SetActive(true);
		this.dustAmount.text = amount.ToString();
	}

	/// <summary>
	/// Unlocked and not selected shows the use button. Otherwise the label shows LOCKED, which wins
	/// over SELECTED when both are true.
	/// </summary>
	public void SetSelectionButton(bool locked, bool selected)
	{
		if (!locked && !selected)
		{
			this.useRoot.SetActive(true);
			this.labelRoot.SetActive(false);
			return;
		}
		this.useRoot.SetActive(false);
		this.labelRoot.SetActive(true);
		if (locked)
		{
			this.selectionLabel.text = I2.Loc.LocalizationManager.GetTranslation("LOCKED", true, 0, true, false, null, null, true).ToUpper();
			return;
		}
		this.selectionLabel.text = I2.Loc.LocalizationManager.GetTranslation("SELECTED", true, 0, true, false, null, null, true).ToUpper();
	}

	public void SetGachaData(Sprite s, int tier)
	{
		this.SetTier(tier);
		this.skinIcon.sprite = s;
		// The header shows SkinManager's localized rarity name for this tier; SetTier picks the
		// matching background.
		this.headerLabel.text = I2.Loc.LocalizationManager.GetTranslation(MonoSingleton<SkinManager>.Instance.GetRarityTier(tier).rarity, true, 0, true, false, null, null, true);
	}

	public void SetData(SkinButtonHelper button)
	{
		this.skinIcon.sprite = button.skinIcon.sprite;
		this.lockIcon.SetActive(button.lockIcon.activeSelf);
		this.bg.GetComponent<MyNineSliceImage>().sprite = button.bg.GetComponent<MyNineSliceImage>().sprite;
		this.bg.material = button.bg.material;
	}

	public void SetTier(int tier)
	{
		// Tiers start at 1, so tier 1 uses tierBGs[0]. Values of 0 or out of range clamp to the
		// first or last sprite, and an empty list throws.
		tier = Mathf.Clamp(tier - 1, 0, this.tierBGs.Count - 1);
		this.bg.GetComponent<MyNineSliceImage>().sprite = this.tierBGs[tier];
	}

	public void SetSelected(bool selected)
	{
		this.selectedRoot.SetActive(selected);
	}

	public void SetColor(Color c)
	{
		this.colorImage.gameObject.SetActive(true);
		this.colorImage.color = c;
	}

	public void SetBGColor(Color c)
	{
		this.bg.color = c;
	}

	public void SetHighlight(bool selected)
	{
		this.selectedHighlight.SetActive(selected);
	}

	public void SetLocked(bool locked)
	{
		this.lockIcon.SetActive(locked);
		if (locked)
		{
			// Locking swaps only the background material. Unlocking clears both the background and
			// icon materials, so an icon material set elsewhere is lost.
			this.bg.material = this.lockMaterial;
			return;
		}
		this.skinIcon.material = null;
		this.bg.material = null;
	}

	public void OnDisable()
	{
		// Unity's null check also covers an Image that was destroyed or never assigned.
		if (this.skinIcon != null)
		{
			this.skinIcon.sprite = null;
		}
	}

	public Graphic bg;

	public Image skinIcon;

	public Material lockMaterial;

	public GameObject lockIcon;

	public GameObject selectedRoot;

	public GameObject selectedHighlight;

	public Image colorImage;

	public List<Sprite> tierBGs;

	public TextMeshProUGUI selectionLabel;

	public GameObject useRoot;

	public GameObject labelRoot;

	public GameObject dustRoot;

	public TextMeshProUGUI dustAmount;

	public GameObject headerRoot;

	public TextMeshProUGUI headerLabel;
}
