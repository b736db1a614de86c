/*
 * Ties a row of tab buttons to the shop's horizontal scroll. A click asks the shop to ease to that
 * tab's position. Each LateUpdate lights only the tab whose equal slice of the scroll range holds
 * the current position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopTabController : MonoBehaviour
{
	public List<GameObject> buttonBGs = new List<GameObject>();

	public ScrollRect scrollRect;

	private int oldIndex = -1;

	public void OnButtonClick(int index)
	{
		if (index == 0)
		{
			ShopViewController.scrollPos = 0f;
			ShopViewController.setScrollPos = 2;
			return;
		}
		if (index == 1)
		{
			ShopViewController.scrollPos = 0.5f;
			ShopViewController.setScrollPos = 2;
			return;
		}
		ShopViewController.scrollPos = 1f;
		ShopViewController.setScrollPos = 2;
	}

	public void LateUpdate()
	{
		this.UpdateVisuals(this.scrollRect.horizontalNormalizedPosition);
	}

	public void UpdateVisuals(float value)
	{
		// With three tabs, position 0.5 gives (int)1.5 = 1. Position 1.0 gives 3, which the clamp
		// pulls back to 2.
		int index = Mathf.Clamp((int)(value * this.buttonBGs.Count), 0, this.buttonBGs.Count - 1);
		if (index != this.oldIndex)
		{
			for (int i = 0; i < this.buttonBGs.Count; i++)
			{
				if (index != i)
				{
					this.buttonBGs[i].SetActive(false);
				}
				else
				{
					this.buttonBGs[i].SetActive(true);
				}
			}
		}
		this.oldIndex = index;
	}
}
