// Stand-in for Quantum's QuantumGame, events and callbacks: one frame stepped a tick at a time; it polls local input, and dispatches the callbacks and the events raised in the simulation's place.
using System;
using System.Collections.Generic;
using Photon.Deterministic;

namespace Quantum
{
    public abstract class EventBase
    {
    }

    public abstract class CallbackBase
    {
        protected CallbackBase(QuantumGame game) { Game = game; }

        public QuantumGame Game { get; }
    }

    public sealed class CallbackPollInput : CallbackBase
    {
        public CallbackPollInput(QuantumGame game, int frame, PlayerRef player) : base(game)
        {
            Frame = frame;
            Player = player;
        }

        public int Frame { get; }
        public PlayerRef Player { get; }
        public Input Input { get; private set; }
        public DeterministicInputFlags Flags { get; private set; }

        public void SetInput(Input input, DeterministicInputFlags flags)
        {
            Input = input;
            Flags = flags;
        }
    }

    public sealed class CallbackInputConfirmed : CallbackBase
    {
        public CallbackInputConfirmed(QuantumGame game, DeterministicFrameInput input) : base(game) { Input = input; }

        public DeterministicFrameInput Input { get; }
    }

    public class QuantumGame
    {
        public sealed class FrameSet
        {
            public Frame Verified;
            public Frame Predicted;
        }

        readonly List<EventBase> pendingEvents = new List<EventBase>();
        readonly Dictionary<PlayerRef, DeterministicCommand> pendingCommands = new Dictionary<PlayerRef, DeterministicCommand>();

        public QuantumGame(RuntimeConfig runtimeConfig, int playerCount, int localPlayerCount, DeterministicGameMode gameMode)
        {
            // No rollback here: the verified and the predicted frame are the same object.
            var frame = new Frame(runtimeConfig, playerCount);
            Frames = new FrameSet { Verified = frame, Predicted = frame };
            var local = new int[localPlayerCount];
            for (int i = 0; i < local.Length; i++) local[i] = i;
            Session = new DeterministicSession(gameMode, local);
        }

        public FrameSet Frames { get; }
        public DeterministicSession Session { get; }
        public FPVector3 PredictionAreaCenter { get; private set; }
        public FP PredictionAreaRadius { get; private set; }

        public int[] GetLocalPlayers() => Session.LocalPlayers;

        public bool PlayerIsLocal(PlayerRef player) => Session.IsLocalPlayer(player);

        public void SetPredictionArea(FPVector3 position, FP radius)
        {
            PredictionAreaCenter = position;
            PredictionAreaRadius = radius;
        }

        // Sent as the first local player's; the frame holds it for the next tick (Frame.GetPlayerCommand).
        public void SendCommand(DeterministicCommand command)
        {
            var local = Session.LocalPlayers;
            if (local.Length > 0) pendingCommands[local[0]] = command;
        }

        // player: the index among this client's local players.
        public void SendPlayerData(int player, RuntimePlayer data)
        {
            Frames.Verified.SetPlayerData(Session.LocalPlayers[player], data);
        }

        // Queues an event in the simulation's place; it reaches QuantumEvent subscribers on the next Step.
        public void RaiseEvent(EventBase e)
        {
            pendingEvents.Add(e);
        }

        // One tick: polls each local player's input into the frame, confirms it, then dispatches the queued events.
        public void Step()
        {
            var frame = Frames.Verified;
            frame.Number++;
            frame.SetCommands(pendingCommands);
            pendingCommands.Clear();
            foreach (int player in Session.LocalPlayers)
            {
                var poll = new CallbackPollInput(this, frame.Number, player);
                QuantumCallback.Dispatcher.Publish(poll);
                unsafe
                {
                    *frame.GetPlayerInput(player) = poll.Input;
                }
                var confirmed = new DeterministicFrameInput { Frame = frame.Number, Player = player, Flags = poll.Flags };
                QuantumCallback.Dispatcher.Publish(new CallbackInputConfirmed(this, confirmed));
            }
            var events = pendingEvents.ToArray();
            pendingEvents.Clear();
            foreach (var e in events) QuantumEvent.Dispatcher.Publish(e);
        }
    }
}
