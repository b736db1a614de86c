/*
 * Shows one spin reward: Setup switches between a skin icon and a currency amount by type, and
 * LateUpdate pulses the glow image's alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class SpinItemHelper : MonoBehaviour
{
	public Image bg;
	public TextMeshProUGUI header;
	public TextMeshProUGUI rewardAmount;
	public GameObject skinRoot;
	public GameObject currencyRoot;
	public GameObject animRoot;
	public Image skinImage;
	public Image currencyImage;
	public GameObject legeEffect;
	public GameObject dropEffect;

	private float timer = 0;

	public Image glowImage;

	public void LateUpdate()
	{
		timer += Time.deltaTime * 5;
		// The sine is mapped from -1..1 to 0..1 and then to alpha 0.3..0.7; timer advances 5 per
		// second, giving a period of about 1.26 s.
		float f = Mathf.Lerp(0.3f, 0.7f, (Mathf.Sin(timer) + 1) * 0.5f);
		Color c = glowImage.color;
		c.a = f;
		glowImage.color = c;
	}

	public void Setup(SpinItemDef itemDef)
	{
		if (itemDef.effect == 1)
		{
			legeEffect.SetActive(true);
		}

		bg.sprite = itemDef.bgSprite;
		header.text = itemDef.header;

		if (itemDef.type == "SKIN")
		{
			skinRoot.SetActive(true);
			currencyRoot.SetActive(false);

			// Skin icons load from SkinIcons/ followed by the lowercased typeInfo and "_icon".
			string spriteName = itemDef.typeInfo.ToLower() + "_icon";
			Sprite s = MonoSingleton<UIArtManager>.Instance.GetSprite("SkinIcons/" + spriteName);
			skinImage.sprite = s;
		}
		else if (itemDef.type == "CURRENCY")
		{
			skinRoot.SetActive(false);
			currencyRoot.SetActive(true);

			currencyImage.sprite = itemDef.rewardSprite;
			rewardAmount.text = itemDef.rewardValue.ToString();
		}
	}
}
