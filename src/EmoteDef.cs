/*
 * Emote data asset holding its IDs, sprite and clip named by string, animation layer and type.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "EmoteDef", menuName = "EmoteDef", order = 2)]
public class EmoteDef : ScriptableObject
{
	public enum EmoteType
	{
		NORMAL,
		TAUNT,
		SPECIAL
	};

	public int ID;
	public string emoteID;
	public string sprite;
	public string animationClip;
	public int animationLayer;
	public EmoteType type;
}
