// Stand-in for Quantum's QuantumRunner and EntityView (Unity side).
// How to use it:
//   - Start: QuantumRunner.StartGame(clientId, new QuantumRunner.StartParameters { RuntimeConfig = ..., PlayerCount = n, LocalPlayerCount = 1 })
//     makes a runner object (kept across scenes). Local players are PlayerRef 0 .. LocalPlayerCount-1;
//     game.SendPlayerData(localIndex, runtimePlayer) stores a local player's RuntimePlayer, frame.SetPlayerData(player, data) any player's.
//   - Each Unity frame the runner's Update steps the game one tick (QuantumGame.Step): CallbackPollInput for each
//     local player, the input stored in the frame, CallbackInputConfirmed, then the queued events.
//   - In the simulation's place, a caller sets state on QuantumRunner.Default.Game.Frames.Verified (Create, Set<T>,
//     Global->..., ResolveList(...).Add, GetPlayerInput) and raises events with Game.RaiseEvent(new EventX { ... });
//     they reach QuantumEvent subscribers on the next step. An EntityView shows the entity put in its EntityRef.
//   - Stop: QuantumRunner.ShutdownAll().
using System.Collections.Generic;
using Photon.Deterministic;
using Photon.Realtime;
using Quantum;
using UnityEngine;

public sealed class QuantumRunner : MonoBehaviour
{
    public class StartParameters
    {
        public RuntimeConfig RuntimeConfig;
        public DeterministicGameMode GameMode = DeterministicGameMode.Multiplayer;
        public int PlayerCount = 1;
        public int LocalPlayerCount = 1;
        // The Photon client the session runs over; no game traffic goes through it here.
        public LoadBalancingClient NetworkClient;
    }

    static readonly List<QuantumRunner> runners = new List<QuantumRunner>();

    public static QuantumRunner Default
    {
        get
        {
            foreach (var runner in runners)
                if (runner != null) return runner;
            return null;
        }
    }

    public string Id;
    public LoadBalancingClient NetworkClient;

    public QuantumGame Game { get; private set; }
    public DeterministicSession Session => Game?.Session;

    public static QuantumRunner StartGame(string clientId, StartParameters param)
    {
        var go = new GameObject("QuantumRunner (" + clientId + ")");
        DontDestroyOnLoad(go);
        var runner = go.AddComponent<QuantumRunner>();
        runner.Id = clientId;
        runner.NetworkClient = param.NetworkClient;
        runner.Game = new QuantumGame(param.RuntimeConfig, param.PlayerCount, param.LocalPlayerCount, param.GameMode);
        runners.Add(runner);
        return runner;
    }

    public static void ShutdownAll(bool immediate = false)
    {
        var all = runners.ToArray();
        runners.Clear();
        foreach (var runner in all)
        {
            if (runner == null) continue;
            if (immediate) DestroyImmediate(runner.gameObject);
            else Destroy(runner.gameObject);
        }
    }

    void Update()
    {
        Game?.Step();
    }

    void OnDestroy()
    {
        runners.Remove(this);
    }
}

public class EntityView : MonoBehaviour
{
    public EntityRef EntityRef;
}
