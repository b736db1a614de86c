/*
 * Mirrors a CaptureArea component from the Quantum predicted frame onto meshes, a flag and capture
 * effects each Update. An owner change swaps mesh materials and shows that team's effect for one
 * second; a change of progressing team swaps the flag material; Progress raises and scales the
 * flag root. The previous team IDs are kept so materials are assigned only on a change.
 */
using Quantum;
using UnityEngine;

using System.Collections.Generic;

public class CaptureAreaVisualController : MonoBehaviour
{
    public List<MeshRenderer> meshes = new List<MeshRenderer>();
    public Material defaultMaterial;
    public Material teamAMaterial;
    public Material teamBMaterial;
    public MeshRenderer flag;
    public Material blueFlag;
    public Material orangeFlag;
    public Transform flagRoot;

    /// <summary>
    /// Both start at -1, so an area already owned by a team triggers the swap and effect on the
    /// first frame, while a neutral one does not.
    /// </summary>
    private int previousTeamID = -1;
    private int previousProgressTeamID = -1;

    private EntityView entityView;

    public GameObject captureEffectA;
    public GameObject captureEffectB;

    private float effectTimer = 0.0f;
    private bool captureEffectVisible = false;

    void Start()
    {
        entityView = GetComponentInChildren<EntityView>();
    }

    public unsafe void Update()
    {
        Frame f = QuantumRunner.Default?.Game?.Frames?.Predicted;

        if (f == null || f.Exists(entityView.EntityRef) == false) return;

        // Once the game has ended nothing updates, leaving the last visuals in place.
        if (f.Global->GameEnd == true) return;

        CaptureArea component = f.Get<CaptureArea>(entityView.EntityRef);

        // The timer keeps counting down after the effects hide, so both are switched off every
        // frame until a capture resets it to 1.
        effectTimer -= Time.deltaTime;
        if(effectTimer < 0.0f)
        {
            captureEffectA.SetActive(false);
            captureEffectB.SetActive(false);
            captureEffectVisible = false;
        }

        if (component.CurrentTeamID != previousTeamID)
        {
            // Effect activation sits inside the mesh loop, so an empty meshes list shows no
            // effect; IDs other than -1, 0 and 1 leave materials unchanged.
            for (int i = 0; i < meshes.Count; i++)
            {
                if (component.CurrentTeamID == -1)
                {
                    meshes[i].material = defaultMaterial;
                }
                else if (component.CurrentTeamID == 0)
                {
                    meshes[i].material = teamAMaterial;
                    captureEffectA.SetActive(true);
                    captureEffectVisible = true;
                    effectTimer = 1.0f;
                }
                else if (component.CurrentTeamID == 1)
                {
                    meshes[i].material = teamBMaterial;
                    captureEffectB.SetActive(true);
                    captureEffectVisible = true;
                    effectTimer = 1.0f;
                }
            }
        }

        if (component.ProgressTeamID != previousProgressTeamID)
        {
            // Progress team 0 gets the orange flag and 1 the blue one; any other value keeps the
            // current material.
            if (component.ProgressTeamID == 0)
            {
                flag.material = orangeFlag;
            }
            else if (component.ProgressTeamID == 1)
            {
                flag.material = blueFlag;
            }
        }

        Vector3 newPos = flagRoot.localPosition;
        // At progress 1 the flag root rises to 0.2.
        newPos.y = component.Progress.AsFloat / 4.0f * 0.8f;
        flagRoot.localPosition = newPos;

        // Scale is clamped to 0..1, while the height above is not.
        flagRoot.localScale = Vector3.one * Mathf.Clamp01(component.Progress.AsFloat);

        previousTeamID = component.CurrentTeamID;
        previousProgressTeamID = component.ProgressTeamID;
    }
}
