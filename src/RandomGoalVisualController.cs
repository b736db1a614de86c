/*
 * On maps that pick one goal at random, hides this goal's visuals and shows disableRoot instead
 * when the chosen goal is not goalIndex. The check waits until the verified frame shows the game
 * has started.
 */
using Photon.Deterministic;
using UnityEngine;

public class RandomGoalVisualController : MonoBehaviour
{
    public GameObject visualRoot;
    public GameObject disableRoot;
    public int goalIndex;

    bool init;
    
    public unsafe void LateUpdate()
    {
        if (!init)
        {
            var game = QuantumRunner.Default?.Game;
            Quantum.Frame frame = game?.Frames.Verified;
            
            if (frame == null)
            {
                return;
            }

            if (frame.Global->GameStart)
            {
                Quantum.MapConfig config = frame.FindAsset<Quantum.MapConfig>(frame.Map.UserAsset.Id);
                if (config.UseRandomGoal)
                {
                    if (config.Goals[frame.Global->RandomGoal] != goalIndex)
                    {
                        visualRoot.SetActive(false);
                        disableRoot.SetActive(true);
                    }
                    // init is set only for random-goal maps, so on other maps the check repeats
                    // every LateUpdate. Reading the verified frame keeps the decision from being
                    // rolled back.
                    init = true;
                }  
            }
        }
        
        
    }
}
