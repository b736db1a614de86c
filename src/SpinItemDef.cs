/*
 * Plain data for one spin reward item, read by SpinItemHelper.Setup.
 */
using UnityEngine;

public class SpinItemDef
{
	public Sprite bgSprite;
	public Sprite rewardSprite;
	public string type;
	public string header;
	public string typeInfo;
	public int rewardValue;
	public int effect;
}
