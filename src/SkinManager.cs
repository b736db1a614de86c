/*
 * Holds the inspector-filled catalogues of skins, colours, footsteps, emotes, animations and
 * rarity tiers, and serves lookups into them. Awake indexes skins, colours, emotes and animations
 * by ID into dictionaries, so the lookups that read them depend on Awake having run. Most lookups
 * fall back to the first list entry when an ID is unknown, and they log an error for skins,
 * animations and colours. Textures are loaded from Resources on demand and cached until UnloadAll.
 * GetRandomSkin draws from a tier-weighted pool that is built on its first call.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Display data for one rarity tier; GetRarityTier maps a 1-based tier number onto tierDefs.
/// </summary>
[System.Serializable]
public class TierDef
{
    public string rarity;
    public Color color;
    public Material material;
    public string localizationKey;
}


public class SkinManager : MonoSingleton<SkinManager>
{
    public List<SkinDef> skins = new List<SkinDef>();
    public List<SkinColorDef> skinColors = new List<SkinColorDef>();
    public List<FootstepsDef> footsteps = new List<FootstepsDef>();
    public List<EmoteDef> emotes = new List<EmoteDef>();
    public List<AnimationDef> animations = new List<AnimationDef>();
    public List<TierDef> tierDefs = new List<TierDef>();
    /// <summary>
    /// Filled only by Awake from the skins list above.
    /// </summary>
    private Dictionary<string, SkinDef> skinDict = new Dictionary<string, SkinDef>();
    private Dictionary<string, SkinColorDef> skinColorDict = new Dictionary<string, SkinColorDef>();
    private Dictionary<string, EmoteDef> emoteDict = new Dictionary<string, EmoteDef>();
    private Dictionary<string, AnimationDef> animationDict = new Dictionary<string, AnimationDef>();
    private string path = "PlayerTextures/";
    /// <summary>
    /// Set once GetRandomSkin has built randomSkins. Nothing in this class clears it, so every
    /// later call reuses that pool along with the random rolls that shaped it.
    /// </summary>
    private bool initRandom = false;

    public void Awake()
    {
        // Clearing first lets Awake run again without stale entries. Dictionary.Add still throws
        // if one list contains a duplicate ID.
        skinDict.Clear();
        skinColorDict.Clear();
        emoteDict.Clear();
        animationDict.Clear();
        for (int i = 0; i < skins.Count; i++)
        {
            skinDict.Add(skins[i].skinID, skins[i]);
        }
        for (int i = 0; i < skinColors.Count; i++)
        {
            skinColorDict.Add(skinColors[i].colorID, skinColors[i]);
        }
        for (int i = 0; i < emotes.Count; i++)
        {
            emoteDict.Add(emotes[i].emoteID, emotes[i]);
        }
        for (int i = 0; i < animations.Count; i++)
        {
            animationDict.Add(animations[i].animationID, animations[i]);
        }
    }

    public TierDef GetRarityTier(int tier)
    {
        // Tiers are 1-based and clamped: with 5 tierDefs, tier 0 gives index 0, tier 3 gives index
        // 2 and tier 9 gives index 4.
        return tierDefs[Mathf.Clamp(tier - 1, 0, tierDefs.Count - 1)];
    }

    private Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
    private List<SkinDef> randomSkins = new List<SkinDef>();
    public string GetRandomSkin()
    {
        if(!initRandom)
        {
            randomSkins.Clear();
            for (int i = 0; i < skins.Count; i++)
            {
                var sharedSkin = Shared.Instance.sharedData.GetSharedSkin(skins[i].skinID);
                // Tiers below 4 always join the pool.
                if (sharedSkin.tier < 4)
                {
                    randomSkins.Add(skins[i]);
                }
                else if (sharedSkin.tier == 4)
                {
                    // Random.Range with ints excludes the upper bound, so a roll of 6 or 7 out of
                    // 0..7 gives a tier 4 skin a 2 in 8 (25%) chance.
                    if (Random.Range(0, 8) >= 6)
                    {
                        randomSkins.Add(skins[i]);
                    }
                }
                else if (sharedSkin.tier == 5)
                {
                    // Likewise, 18 or 19 out of 0..19 gives a tier 5 skin a 2 in 20 (10%) chance;
                    // tiers above 5 never join.
                    if (Random.Range(0, 20) >= 18)
                    {
                        randomSkins.Add(skins[i]);
                    }
                }
            }

            initRandom = true;
        }
        // When the pool is empty, Random.Range(0, 0) returns 0, so the first skin in the catalogue
        // is returned.
        int index = Random.Range(0, randomSkins.Count);
        return randomSkins.Count > 0 ? randomSkins[index].skinID : skins[index].skinID;
    }

    public SkinDef GetSkin(string skinID)
    {
        if (skinDict.ContainsKey(skinID))
        {
            return skinDict[skinID];
        }

        Debug.LogError("skin not found: " + skinID);
        return skins[0];
    }

    public AnimationDef GetAnimation(string animationID)
    {
        if (animationDict.ContainsKey(animationID))
        {
            return animationDict[animationID];
        }

        Debug.LogError("aniamation not found: " + animationID);
        return animations[0];
    }

    /// <summary>
    /// Emote numbers are 1-based and clamped into range, the same way as GetRarityTier.
    /// </summary>
    public EmoteDef GetEmote(int emoteID)
    {
        return emotes[Mathf.Clamp(emoteID - 1, 0, emotes.Count - 1)];
    }

    public EmoteDef GetEmote(string emoteID)
    {
        if (emoteDict.ContainsKey(emoteID))
        {
            return emoteDict[emoteID];
        }
        // An unknown emote ID falls back silently; no error is logged.
        return emotes[0];
    }

    /// <summary>
    /// Linear search by ID, because footsteps are not indexed in Awake.
    /// </summary>
    public FootstepsDef GetFootsteps(string footstepID)
    {
        for (int i = 0; i < footsteps.Count; i++)
        {
            if (footsteps[i].footstepsID == footstepID)
            {
                return footsteps[i];
            }
        }
        return footsteps[0];
    }

    public bool IsValidSkinID(string skinID)
    {
        if (string.IsNullOrEmpty(skinID))
        {
            return false;
        }

        return skinDict.ContainsKey(skinID);
    }

    public SkinColorDef GetSkinColor(string colorID)
    {
        if (skinColorDict.ContainsKey(colorID))
        {
            return skinColorDict[colorID];
        }

        Debug.LogError("color not found: " + colorID);
        return skinColors[0];
    }

    public Texture GetTexture(string textureID)
    {
        // Only successful loads are cached, so a missing texture is loaded again and logged again
        // on every call.
        if (textures.ContainsKey(textureID))
        {
            return textures[textureID];
        }
        else
        {
            var texture = LoadTexture(textureID);
            if (texture != null)
            {
                textures.Add(textureID, texture);
            }
            else
            {
                Debug.LogError("Skin manager, texture is null! " + textureID);
            }
            return texture;
        }
    }

    Texture LoadTexture(string textureID)
    {
        // The path is relative to a Resources folder and prefixed with PlayerTextures/.
        return (Texture)Resources.Load<Texture2D>(path + textureID);
    }

    public void UnloadAll()
    {
        // Cached references are dropped first so that UnloadUnusedAssets can release those
        // textures if nothing else holds them.
        textures.Clear();
        Resources.UnloadUnusedAssets();
    }
}
