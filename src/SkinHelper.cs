/*
 * Shows one character skin at a time. InitDict builds lookups from inspector lists: skin ID to
 * root object, powerup to visuals, and animator state-name hash to effect. DisplaySkin hides the
 * previous skin and falls back to "SKIN1" for unknown IDs. It then applies the animator override,
 * effect, material and texture from the SkinManager definition and activates the new root.
 * LateUpdate polls the base animator layer about every 0.1 s and toggles per-animation effect
 * objects when the state changes. Powerup and rocket visuals are toggled separately.
 */
using Quantum;
using System.Collections.Generic;
using UnityEngine;

public class SkinHelper : MonoBehaviour
{
    [System.Serializable]
    public class CharSkin
    {
        public string skinID;
        public GameObject charRoot;

    }

    [System.Serializable]
    public class PowerupVisual
    {
        public PowerupEnum powerup;
        public GameObject powerupVisuals;

    }

    [System.Serializable]
    public class EffectDef
    {
        public string effectID;
        public GameObject effectRoot;

    }

    [System.Serializable]
    public class OverrideSetting
    {
        public string ID;
        public AnimatorOverrideController Animator;
    }

    public List<CharSkin> skins = new List<CharSkin>();
    public List<PowerupVisual> powerupVisuals = new List<PowerupVisual>();
    private Dictionary<string, GameObject> skinDict = new Dictionary<string, GameObject>();
    private Dictionary<PowerupEnum, GameObject> powerupDict = new Dictionary<PowerupEnum, GameObject>();

    public List<EffectDef> effects = new List<EffectDef>();
    public List<EffectDef> animationEffectsList = new List<EffectDef>();
    /// <summary>
    /// Keys are Animator.StringToHash of effectID and are matched against shortNameHash, so an
    /// effectID has to be the state's short name.
    /// </summary>
    private Dictionary<int, EffectDef> animationEffects = new Dictionary<int, EffectDef>();

    private string currentEffect = "";
    private string currentSkin = "";

    public List<OverrideSetting> AnimatorOverrideSettings = new List<OverrideSetting>();

    /// <summary>
    /// Only SKIN218 counts. DisplaySkin then keeps that skin's own material instead of assigning
    /// defaultMaterial.
    /// </summary>
    public bool HasMultipleMaterials()
    {
        if (currentSkin == "SKIN218")
        {
            return true;
        }
        return false;
    }


    private int currentAnimation = -1;
    private int playClip = -1;
    /// <summary>
    /// Acts only when the base-layer state hash changes. It first hides the effect of the previous
    /// state, with playClip -1 meaning none, then shows the new state's effect if one is mapped.
    /// The timer resets on every check.
    /// </summary>
    public void CheckAnimation()
    {
        AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
        int newHash = info.shortNameHash;
        if (newHash != currentAnimation)
        {
            if(animationEffects.ContainsKey(playClip))
            {
                animationEffects[playClip].effectRoot.SetActive(false);
                playClip = -1;
            }
            if(animationEffects.ContainsKey(newHash))
            {
                animationEffects[newHash].effectRoot.SetActive(true);
                playClip = newHash;
            }

        }
        currentAnimation = newHash;
        checkTimer = 0f;
    }

    public GameObject rocketVisuals;
    public Animator animator;
    PowerupEnum currentPowerup;

    bool init = false;
    public RuntimeAnimatorController defaultController;
    public Material defaultMaterial;

    float checkTimer = 0f;

    /// <summary>
    /// The check comes before the increment. Example: Awake sets the timer to 0.03, so the first
    /// check runs once frames add up to 0.07 s. Random start values stagger polling across
    /// instances.
    /// </summary>
    public void LateUpdate()
    {
        if (checkTimer >= 0.1f)
        {
            CheckAnimation();            
        }

        checkTimer += Time.deltaTime;
    }

    /// <summary>
    /// Every matching ID is applied in order, so with duplicates the last one wins. No match leaves
    /// the controller unchanged.
    /// </summary>
    public void SetAnimationOverride(string overrideID)
    {
        for (int i = 0; i < AnimatorOverrideSettings.Count; i++)
        {
            if (AnimatorOverrideSettings[i].ID == overrideID)
            {
                animator.runtimeAnimatorController = AnimatorOverrideSettings[i].Animator;
            }
        }        
    }

    public void ClearAnimationOverride()
    {
        // Resets the Animator on this GameObject, not necessarily the assigned animator field.
        this.GetComponent<Animator>().runtimeAnimatorController = defaultController;   
    }

    /// <summary>
    /// Activates the matching effect and deactivates all others. An unknown ID turns every effect
    /// off but leaves currentEffect unchanged.
    /// </summary>
    public void SetEffect(string effectID)
    {
        for(int i = 0; i < effects.Count; i++)
        {
            if(effects[i].effectID == effectID)
            {
                effects[i].effectRoot.SetActive(true);
                currentEffect = effectID;
            } else
            {
                effects[i].effectRoot.SetActive(false);
            }                                   
        }
    }

    /// <summary>
    /// Does nothing until some effect has been set. currentEffect is not reset afterwards.
    /// </summary>
    public void ClearEffect()
    {
        if (!string.IsNullOrEmpty(currentEffect))
        {
            for (int i = 0; i < effects.Count; i++)
            {
                effects[i].effectRoot.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Runs once per component. Dictionary.Add throws on duplicate skin IDs, powerups or
    /// effect-name hashes.
    /// </summary>
    public void InitDict()
    {
        if (!init)
        {
            skinDict.Clear();

            for (int i = 0; i < skins.Count; i++)
            {
                skinDict.Add(skins[i].skinID, skins[i].charRoot);
            }


            powerupDict.Clear();
            for (int i = 0; i < powerupVisuals.Count; i++)
            {
                powerupDict.Add(powerupVisuals[i].powerup, powerupVisuals[i].powerupVisuals);
            }

            animationEffects.Clear();
            for (int i = 0; i < animationEffectsList.Count; i++)
            {
                animationEffects.Add(Animator.StringToHash(animationEffectsList[i].effectID), animationEffectsList[i]);
            }
            init = true;
        }
    }

    public void Awake()
    {
        checkTimer = Random.Range(0f, 0.1f);
        InitDict();
    }

    /// <summary>
    /// Colors the first SkinnedMeshRenderer under the current skin through its material property.
    /// Unknown or empty currentSkin does nothing.
    /// </summary>
    public void DisplayColor(Color color)
    {
        if (skinDict.ContainsKey(currentSkin))
        {
            skinDict[currentSkin].GetComponentInChildren<SkinnedMeshRenderer>().material.SetColor("_SkinColor", color);
        }
    }

    public void ChangeMaterial(Material newMat)
    {
        if (skinDict.ContainsKey(currentSkin))
        {
            SkinnedMeshRenderer rend = skinDict[currentSkin].GetComponentInChildren<SkinnedMeshRenderer>();
            // Carries the current texture over, so only the shader and settings change.
            newMat.mainTexture = rend.material.mainTexture;
            rend.material = newMat;
        }
    }

    public void DisplaySkin(string skin)
    {
        InitDict();

        SkinDef def = SkinManager.Instance.GetSkin(skin);
        if(!string.IsNullOrEmpty(def.AnimationOverride))
        {
            SetAnimationOverride(def.AnimationOverride);
        } else
        {
            ClearAnimationOverride();
        }

        // The previous skin is hidden before the fallback, so an unknown ID still ends up showing
        // SKIN1.
        if (skinDict.ContainsKey(currentSkin))
        {
            skinDict[currentSkin].SetActive(false);
        }

        // The fallback changes only the object shown. def still comes from the requested ID and
        // keeps supplying the effect, override and texture.
        if (!skinDict.ContainsKey(skin))
        {
            skin = "SKIN1";
        }        

        if (!string.IsNullOrEmpty(def.effectID))
        {
            SetEffect(def.effectID);
        } else
        {
            ClearEffect();
        }
        if (skinDict.ContainsKey(skin))
        {
            

            // Example: a def.skinID of "SKIN7" loads the "skin7_texture" texture.
            string textID = def.skinID.ToLower() + "_texture";
            Texture newMainTex = SkinManager.Instance.GetTexture(textID);

            SkinnedMeshRenderer rend = skinDict[skin].GetComponentInChildren<SkinnedMeshRenderer>(true);
            // Order of precedence: the definition's override material, then the skin's own
            // materials for SKIN218, then defaultMaterial. The texture is applied in every case.
            if (def.materialOverride != null)
            {
                rend.material = def.materialOverride;
            } else if(!HasMultipleMaterials())
            {
                rend.material = defaultMaterial;
            }

            rend.material.mainTexture = newMainTex;
            skinDict[skin].SetActive(true);
            currentSkin = skin;
        }  else
        {
            Debug.LogError("skin not found: " + skin);
        }
        
    }

    /// <summary>
    /// Reads the renderer on the skin root itself, not its children. Before any skin is shown,
    /// currentSkin is "" and the indexer throws.
    /// </summary>
    public void SetSkinnedQuality(SkinQuality quality)
    {
        skinDict[currentSkin].GetComponent<SkinnedMeshRenderer>().quality = quality;
    }

    public void SetShadowCasting(UnityEngine.Rendering.ShadowCastingMode mode)
    {
        skinDict[currentSkin].GetComponent<SkinnedMeshRenderer>().shadowCastingMode = mode;
    }

    public void DisplayRocket()
    {
        rocketVisuals.SetActive(true);
    }

    public void HideRocket()
    {
        rocketVisuals.SetActive(false);
    }


    /// <summary>
    /// Hides the previous powerup's visuals and shows the new one unless it is None. A powerup
    /// missing from powerupDict makes the indexer throw.
    /// </summary>
    public void DisplayPowerup(PowerupEnum powerup)
    {
        if (powerupDict.ContainsKey(currentPowerup))
        {
            powerupDict[currentPowerup].SetActive(false);
        }

        if (powerup != PowerupEnum.None)
        {
            powerupDict[powerup].SetActive(true);
        }
        currentPowerup = powerup;
    }
}
