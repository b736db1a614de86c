/*
 * Tints a block effect: sets _Color on materialObj's particle renderer material and the start
 * color of every listed particle system.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlockEffectHelper : MonoBehaviour
{
    public GameObject materialObj;
    
    public List<ParticleSystem> particleSystems = new List<ParticleSystem>();

    public void SetColor(Color c) {
        // Reading material gives this renderer its own material copy.
        materialObj.GetComponent<ParticleSystemRenderer>().material.SetColor("_Color", c);

        for(int i = 0; i < particleSystems.Count; i++) {
            var main = particleSystems[i].main;
            main.startColor = c;
        }
    }
}
