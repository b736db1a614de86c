// Stand-in for the code Quantum generates from the game's simulation: components, globals, input, RuntimePlayer, assets, enums, events and commands, as plain data.
using System;
using System.Collections.Generic;
using Photon.Deterministic;
using Quantum.Collections;

namespace Quantum
{
    public enum LevelType
    {
        RACE,
        ELIMINATION,
        TEAMCOLLECT,
        TEAMCTF,
        TEAMS,
        TEAM_ROCKET,
    }

    public enum PowerupEnum
    {
        None = 0,
    }

    public struct _globals_
    {
        public int FrameTimer;
        public int RoundTime;
        public int RoundPlayerCount;
        public int GamePlayerCount;
        public int MaxQualified;
        public int RandomGoal;
        public int TeamAScore;
        public int TeamBScore;
        public bool GameStart;
        public bool GameEnd;
        public QListPtr<PlayerRef> Winners;
        public QListPtr<PlayerRef> Losers;
        public QListPtr<PlayerRef> Eliminated;
        public QDictionaryPtr<PlayerRef, int> Placement;
    }

    public struct Input
    {
        public FPVector2 MoveInput;
        public bool Jump;
    }

    [Serializable]
    public partial class RuntimePlayer
    {
        public string Nickname;
        public string SkinID;
        public string AnimationID;
        public string colorID;
        public string FootstepID;
        public bool IsBot;
        public int[] Emotes = new int[4];
        public ulong BackboneUserId;
        public int BackboneTeamId;
    }

    public unsafe partial class Frame
    {
        readonly Dictionary<PlayerRef, RuntimePlayer> runtimePlayers = new Dictionary<PlayerRef, RuntimePlayer>();

        public RuntimePlayer GetRunTimePlayer(PlayerRef player)
        {
            return runtimePlayers.TryGetValue(player, out var data) ? data : null;
        }

        public void SetPlayerData(PlayerRef player, RuntimePlayer data)
        {
            runtimePlayers[player] = data;
        }

        partial void InitGlobals()
        {
            Global->Winners = AllocateList<PlayerRef>();
            Global->Losers = AllocateList<PlayerRef>();
            Global->Eliminated = AllocateList<PlayerRef>();
            Global->Placement = AllocateDictionary<PlayerRef, int>();
        }
    }

    public struct FallGirl
    {
        public PlayerRef Player;
        public bool AIControl;
        public bool IsPlayer;
        public bool IsMoving;
        public int Finished;
        public int TeamID;
        public int OldGrounded;
        public QBoolean Grounded;
        public bool Sliding;
        public bool Jumping;
        public bool Stunned;
        public bool SlideDashing;
        public FP JetpackingTimer;
        public FP TauntTimer;
        public int EffectID;
        public FPVector3 groundNormal;
        public AssetGuid currentSurface;
    }

    public struct PhysicsBody3D
    {
        public FPVector3 Velocity;
    }

    public struct Powerup
    {
        public bool Collected;
    }

    public struct CaptureArea
    {
        public int CurrentTeamID;
        public int ProgressTeamID;
        public FP Progress;
    }

    public struct ForceField
    {
        public FP ForceTarget;
        public FP CurrentForce;
    }

    public struct FallingPlatform
    {
        public bool IsFake;
    }

    public struct RocketTarget
    {
        public int State;
    }

    [Serializable]
    public class MapConfig : AssetObject
    {
        public LevelType type;
        public int RoundTime;
        public bool UseRandomGoal;
        public int[] Goals;
    }

    [Serializable]
    public class SurfaceDef : AssetObject
    {
        public FP RunAnimationMultiplier;
    }

    [Serializable]
    public class BlockPhaseDef : AssetObject
    {
    }

    public partial class RuntimeConfig
    {
        public int GameStartFrame;
    }

    public class CommandEmote : DeterministicCommand
    {
        public EntityRef fgEntity;
        public int emoteID;
    }

    public sealed class EventGameStart : EventBase
    {
        public int RoundNumber;
    }

    public sealed class EventGameEnd : EventBase
    {
        public int RoundNumber;
    }

    public sealed class EventOnLevelPicked : EventBase
    {
    }

    public sealed class EventOnLevelIntroStart : EventBase
    {
    }

    public sealed class EventOnStartTimer : EventBase
    {
    }

    public sealed class EventOnGameStarting : EventBase
    {
        public int SecondToStart;
    }

    public sealed class EventPlayerFinished : EventBase
    {
        public PlayerRef Player;
        public int RoundNumber;
    }

    public sealed class EventPlayerEliminated : EventBase
    {
        public PlayerRef Player;
        public int RoundNumber;
    }

    public sealed class EventPlayerSpawn : EventBase
    {
        public PlayerRef Player;
    }

    public sealed class EventPlayerReset : EventBase
    {
        public PlayerRef Player;
        public FPVector3 Position;
        public FP Rotation;
        public int Type;
    }

    public sealed class EventPlayerHit : EventBase
    {
        public PlayerRef Player;
        public FPVector3 Position;
        public FPVector3 Normal;
    }

    public sealed class EventPlayerJump : EventBase
    {
        public PlayerRef Player;
        public FPVector3 Position;
    }

    public sealed class EventPlayerDash : EventBase
    {
        public PlayerRef Player;
        public FPVector3 Position;
    }

    public sealed class EventPowerupCollected : EventBase
    {
        public PlayerRef Player;
        public int PowerUp;
    }

    public sealed class EventEmoteStateChanged : EventBase
    {
        public PlayerRef Player;
        public bool Active;
    }

    public sealed class EventPlayerEmote : EventBase
    {
        public EntityRef Player;
        public int EmoteID;
    }

    public sealed class EventRocketFired : EventBase
    {
        public EntityRef Player;
    }

    public sealed class EventDynamicDestroyed : EventBase
    {
        public FPVector3 Position;
        public int Type;
    }

    public sealed class EventBombExplosion : EventBase
    {
        public FPVector3 Position;
    }

    public sealed class EventRaftDestroy : EventBase
    {
        public FPVector3 Position;
    }

    public sealed class EventBlockBreak : EventBase
    {
        public FPVector3 Position;
        public int ColorID;
    }

    public sealed class EventCannonFired : EventBase
    {
        public EntityRef Cannon;
        public FPVector3 Position;
    }

    public sealed class EventShipFired : EventBase
    {
        public EntityRef Ship;
        public int CannonID;
    }

    public sealed class EventDoorOpened : EventBase
    {
        public EntityRef Door;
        public bool IsFake;
    }

    public sealed class EventTileOpened : EventBase
    {
        public EntityRef Tile;
        public bool IsFake;
    }

    public sealed class EventObstacleFlip : EventBase
    {
        public EntityRef Obstacle;
    }

    public sealed class EventStaticSurfaceHit : EventBase
    {
        public int ColliderIndex;
    }

    public sealed class EventStaticSurfaceAutoJump : EventBase
    {
        public int ColliderIndex;
    }
}
