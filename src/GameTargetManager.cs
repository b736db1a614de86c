/*
 * Chooses which player visual is the current target, read through GetTarget, and switches to
 * spectating when the local player finishes or is eliminated. In each LateUpdate while
 * searchTarget is set, it reads the verified Quantum frame and checks the eliminated list for the
 * local player. It then picks either the unfinished local human player or, when spectating, an
 * unfinished player by spectateID. SetTarget clears searchTarget, so a search repeats until a
 * target is found; StartSpectate, scene loads, RoundReset and Init set it again.
 */
using Quantum;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameTargetManager : MonoSingleton<GameTargetManager>
{
    public event Action OnStartSpectate;

    bool searchTarget = true;
    PlayerVisualController targetPlayer;
    /// <summary>
    /// Stays -1 until SetTarget finds the local human player; Init puts it back to -1.
    /// </summary>
    int localPlayerID = -1;

    bool spectate = false;


    bool localPlayerEliminated;

    /// <summary>
    /// Index into the list of unfinished players; Next and Previous can push it out of range, and
    /// FindSpectateTarget wraps it.
    /// </summary>
    int spectateID = 0;

    private void Start()
    {
        QuantumUnityStaticDispatcherAdapter<QuantumUnityEventDispatcher, EventBase>.Subscribe<EventPlayerFinished>(this, (EventPlayerFinished e) =>
        {
            OnPlayerFinished(e.Player);
        });
        QuantumUnityStaticDispatcherAdapter<QuantumUnityEventDispatcher, EventBase>.Subscribe<EventPlayerEliminated>(this, (EventPlayerEliminated e) =>
        {
            OnPlayerEliminated(e.Player);
        });

        // Each loaded scene drops the current target and leaves spectate mode through RoundReset.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }


    void OnSceneLoaded(Scene scene, LoadSceneMode loadMode)
    {
        RoundReset();
    }

    public void OnPlayerFinished(PlayerRef player)
    {
        if (player == localPlayerID)
        {
            // Waits two seconds before switching to spectating, so the finished player stays
            // targeted briefly.
            GetComponent<BrivoBex.ActionHandler>().Delay(2).Func(gameObject, (go) =>
            {
                StartSpectate();
            });
        }
    }

    public void NextSpectate()
    {
        // Moves the index down; FindSpectateTarget wraps any negative value to the last unfinished
        // player.
        spectateID--;
        StartSpectate();
    }

    public void PreviousSpectate()
    {
        spectateID++;
        StartSpectate();
    }

    /// <summary>
    /// Raises OnStartSpectate on every call, including from Next and Previous, and forces a new
    /// target search on the next LateUpdate.
    /// </summary>
    void StartSpectate()
    {
        searchTarget = true;
        targetPlayer = null;
        spectate = true;
        if (OnStartSpectate != null)
        {
            OnStartSpectate();
        }        
    }

    public void OnPlayerEliminated(PlayerRef player)
    {
        if (player == localPlayerID)
        {
            localPlayerEliminated = true;

            GetComponent<BrivoBex.ActionHandler>().Delay(2).Func(gameObject, (go) =>
            {
                StartSpectate();
            });
        }
    }

    public void RoundReset()
    {
        searchTarget = true;
        targetPlayer = null;
        spectate = false;
    }
    
    public void Init()
    {
        searchTarget = true;
        targetPlayer = null;
        // Unlike RoundReset, Init also clears the elimination flag and the local player id.
        localPlayerEliminated = false;
        localPlayerID = -1;
        spectate = false;
    }

    void LateUpdate()
    {
        if (searchTarget)
        {
            // Skips the search until a runner, game and verified frame exist; searchTarget stays
            // set, so it retries the next frame.
            Frame f = QuantumRunner.Default?.Game?.Frames.Verified;
            if (f == null)
            {
                return;
            }
            FindTarget(f);
        }
    }

    public bool IsEliminated()
    {
        return localPlayerEliminated;
    }

    public bool IsSpectating()
    {
        return spectate;
    }

    public PlayerRef GetLocalPlayerID()
    {
        return localPlayerID;
    }

    public PlayerVisualController GetTarget()
    {
        return targetPlayer;
    }

    public void FindTarget(Frame frame)
    {       
        CheckForElimination(frame);

        if (!spectate)
        {
            FindPlayTarget(frame);
        }
        else
        {
            FindSpectateTarget(frame);
        }
    }


    public unsafe void CheckForElimination(Frame frame)
    {
        if (searchTarget)
        {
            // Runs only while searching, so once a target is set this check pauses until a search
            // is triggered again.
            var elms = frame.ResolveList(frame.Global->Eliminated);
            if (elms.Contains(localPlayerID))
            {
                StartSpectate();
            }
        }
    }

    public void FindPlayTarget(Frame frame)
    {
        foreach (PlayerVisualController visualController in GameObject.FindObjectsOfType<PlayerVisualController>())
        {
            EntityRef entityRef = visualController.GetComponent<EntityView>().EntityRef;
            FallGirl fallGirl = frame.Get<FallGirl>(entityRef);

            // Targets the local non-AI player who has not finished; each match calls SetTarget, so
            // if several visuals match, the last one found is kept.
            if (QuantumRunner.Default.Session.IsLocalPlayer(fallGirl.Player) && !fallGirl.AIControl && fallGirl.Finished <= 0)
            {
                SetTarget(ref fallGirl, visualController);
            }
        }
    }

    public void FindSpectateTarget(Frame frame)
    {
        PlayerVisualController[] visuals = GameObject.FindObjectsOfType<PlayerVisualController>();
        List<PlayerVisualController> unfinished = new List<PlayerVisualController>();

        foreach (PlayerVisualController visualController in visuals)
        {
            EntityRef entityRef = visualController.GetComponent<EntityView>().EntityRef;
            FallGirl fallGirl = frame.Get<FallGirl>(entityRef);
            if (fallGirl.Finished <= 0)
            {
                unfinished.Add(visualController);
            }
        }

        // With no unfinished players, no target is set and searchTarget stays true, so the search
        // repeats every frame.
        if (spectate && unfinished.Count > 0)
        {
            // With 3 unfinished players, -1 becomes 2 and 3 becomes 0.
            if (spectateID < 0)
            {
                spectateID = unfinished.Count - 1;
            }
            else if (spectateID >= unfinished.Count)
            {
                spectateID = 0;
            }

            PlayerVisualController player = unfinished[spectateID];
            EntityRef entityRef = player.GetComponent<EntityView>().EntityRef;
            FallGirl fallGirl = frame.Get<FallGirl>(entityRef);


            SetTarget(ref fallGirl, player);
        }
    }

    public void SetTarget(ref FallGirl fg, PlayerVisualController player)
    {
        targetPlayer = player;
        searchTarget = false;
        player.SetLocalPlayer();

        // Only a local human player updates localPlayerID, so targeting another player while
        // spectating leaves it unchanged.
        if (QuantumRunner.Default.Session.IsLocalPlayer(fg.Player) && !fg.AIControl)
        {
            localPlayerID = fg.Player;
        }
    }
}
