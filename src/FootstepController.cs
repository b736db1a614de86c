/*
 * Manages two kinds of character particle effects: a footstep effect chosen by string ID, and a
 * surface effect chosen by integer ID. Awake indexes the surface list into a dictionary.
 * SetSurfaceEffect swaps the shown surface effect and hides the footsteps. Set picks and shows a
 * footstep effect, and SetEmission toggles that effect's emission only after Set has run once.
 */
using System.Collections.Generic;
using UnityEngine;

public class FootstepController : MonoBehaviour
{
    [System.Serializable]
    public class FootSteps
    {
        public string ID;
        public ParticleSystem effect;
    }

	[System.Serializable]
	public class SurfaceEffect
	{
		public int ID;
		public GameObject effect;
		public List<ParticleSystem> particleSystems = new List<ParticleSystem>();
	}

	public List<FootSteps> footSteps = new List<FootSteps>();
	public List<SurfaceEffect> effects = new List<SurfaceEffect>();
	public Dictionary<int, SurfaceEffect> surfaceEffects = new Dictionary<int, SurfaceEffect>();
    ParticleSystem activeFootSteps;
	/// <summary>
	/// -1 means no surface effect is active.
	/// </summary>
	int activeSurfaceEffect = -1;

	bool init;
	private void Awake()
	{
		surfaceEffects.Clear();
		for (int i = 0; i < effects.Count; i++)
		{
			surfaceEffects.Add(effects[i].ID, effects[i]);
		}
    }

	public void SetSurfaceEffect(int effectID)
	{
		// Switching to a different ID first hides the old surface effect's object.
		if(activeSurfaceEffect >= 0 && activeSurfaceEffect != effectID)
		{
			if (surfaceEffects.ContainsKey(activeSurfaceEffect))
			{
				surfaceEffects[activeSurfaceEffect].effect.SetActiveFast(false);
			}
			activeSurfaceEffect = -1;
		}

		// Negative IDs only hide the previous effect and leave none active.
		if (effectID >= 0 && effectID != activeSurfaceEffect)
		{
			activeSurfaceEffect = effectID;
			// Activating a surface effect also hides the current footstep effect.
			SetDisable();

			if (surfaceEffects.ContainsKey(effectID))
			{
				SurfaceEffect se = surfaceEffects[effectID];

				se.effect.SetActiveFast(true);

				for (int i = 0; i < se.particleSystems.Count; i++)
				{
					var em = se.particleSystems[i].emission;
					em.enabled = true;
				}
			}
		}
	}

	public void DisableSurfaceEffect()
	{
		// This only stops emission; the effect object stays active, unlike the hiding done when
		// SetSurfaceEffect switches IDs.
		if (activeSurfaceEffect >= 0 && surfaceEffects.ContainsKey(activeSurfaceEffect))
		{
			SurfaceEffect se = surfaceEffects[activeSurfaceEffect];

			for (int i = 0; i < se.particleSystems.Count; i++)
			{
				var em = se.particleSystems[i].emission;
				em.enabled = false;
			}
		}
		activeSurfaceEffect = -1;
	}

    public void Set(string ID)
    {
        init = true;
        if (activeFootSteps != null)
            activeFootSteps.gameObject.SetActive(false);

        // Falls back to the first entry when no ID matches, and with duplicate IDs the last match
        // wins. An empty footSteps list makes indexing entry 0 throw.
        activeFootSteps = footSteps[0].effect;
        for (int i = 0; i < footSteps.Count; i++)
        {
            if(footSteps[i].ID == ID)
            {
                activeFootSteps = footSteps[i].effect;
            }
        }

        activeFootSteps.gameObject.SetActive(true);
    }

    public void SetDisable()
    {
        if (activeFootSteps != null)
            activeFootSteps.gameObject.SetActive(false);
    }

    public void SetEmission(bool enabled)
    {
        // init keeps emission changes from touching activeFootSteps before Set has assigned it.
        if (init)
        {
            var em = activeFootSteps.emission;
            em.enabled = enabled;
        }
    }
}
