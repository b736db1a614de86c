// Stand-in for Quantum's Frame: the game state of one tick as plain data (entities and components, globals, player inputs, lists, commands), set by whoever plays the simulation's part.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Photon.Deterministic;
using Quantum.Collections;
using Quantum.Core;

namespace Quantum
{
    public unsafe partial class Frame : FrameBase
    {
        // The globals and the inputs live in unmanaged memory, so the code can read them through pointers.
        public _globals_* Global;
        readonly Input* inputs;

        public int Number;
        public int PlayerCount;
        public int UpdateRate = 60;
        public RuntimeConfig RuntimeConfig;
        public Map Map;

        readonly Dictionary<EntityRef, Dictionary<Type, object>> entities = new Dictionary<EntityRef, Dictionary<Type, object>>();
        int nextEntity = 1;
        readonly Dictionary<int, object> heap = new Dictionary<int, object>();
        int nextPtr = 1;
        readonly Dictionary<PlayerRef, DeterministicCommand> commands = new Dictionary<PlayerRef, DeterministicCommand>();

        public Frame(RuntimeConfig runtimeConfig, int playerCount)
        {
            RuntimeConfig = runtimeConfig ?? new RuntimeConfig();
            PlayerCount = playerCount;
            Global = (_globals_*)NativeMemory.AllocZeroed((nuint)sizeof(_globals_));
            inputs = (Input*)NativeMemory.AllocZeroed((nuint)(sizeof(Input) * Math.Max(playerCount, 1)));
            Map = FindAsset<Map>(RuntimeConfig.Map.Id);
            InitGlobals();
        }

        ~Frame()
        {
            NativeMemory.Free(Global);
            NativeMemory.Free(inputs);
        }

        partial void InitGlobals();

        public FP DeltaTime => FP.One / UpdateRate;

        public Input* GetPlayerInput(PlayerRef player)
        {
            if (player.Index < 0 || player.Index >= Math.Max(PlayerCount, 1))
                throw new ArgumentOutOfRangeException(nameof(player), "No input slot for " + player);
            return inputs + player.Index;
        }

        // The command a player sent for this tick, or null.
        public DeterministicCommand GetPlayerCommand(PlayerRef player)
        {
            return commands.TryGetValue(player, out var command) ? command : null;
        }

        internal void SetCommands(Dictionary<PlayerRef, DeterministicCommand> sent)
        {
            commands.Clear();
            foreach (var pair in sent) commands[pair.Key] = pair.Value;
        }

        public T FindAsset<T>(AssetGuid guid) where T : AssetObject
        {
            return UnityDB.FindAssetObject(guid) as T;
        }

        public EntityRef Create()
        {
            var entity = new EntityRef { Index = nextEntity++, Version = 1 };
            entities[entity] = new Dictionary<Type, object>();
            return entity;
        }

        public void Destroy(EntityRef entity) => entities.Remove(entity);

        public bool Exists(EntityRef entity) => entities.ContainsKey(entity);

        public bool Has<T>(EntityRef entity) where T : struct
        {
            return entities.TryGetValue(entity, out var components) && components.ContainsKey(typeof(T));
        }

        public T Get<T>(EntityRef entity) where T : struct
        {
            if (TryGet(entity, out T component)) return component;
            throw new InvalidOperationException(entity + " has no " + typeof(T).Name);
        }

        public bool TryGet<T>(EntityRef entity, out T component) where T : struct
        {
            if (entities.TryGetValue(entity, out var components) && components.TryGetValue(typeof(T), out var value))
            {
                component = (T)value;
                return true;
            }
            component = default(T);
            return false;
        }

        // Adds the component to the entity, or replaces the one it has.
        public void Set<T>(EntityRef entity, T component) where T : struct
        {
            if (!entities.TryGetValue(entity, out var components))
                throw new InvalidOperationException(entity + " does not exist");
            components[typeof(T)] = component;
        }

        // Every entity that has a T, with its T.
        public IEnumerable<EntityComponentPair<T>> GetComponentIterator<T>() where T : struct
        {
            var pairs = new List<EntityComponentPair<T>>();
            foreach (var pair in entities)
                if (pair.Value.TryGetValue(typeof(T), out var value))
                    pairs.Add(new EntityComponentPair<T> { Entity = pair.Key, Component = (T)value });
            return pairs;
        }

        public void Remove<T>(EntityRef entity) where T : struct
        {
            if (entities.TryGetValue(entity, out var components)) components.Remove(typeof(T));
        }

        public QListPtr<T> AllocateList<T>()
        {
            int ptr = nextPtr++;
            heap[ptr] = new List<T>();
            return new QListPtr<T> { Ptr = ptr };
        }

        public QList<T> ResolveList<T>(QListPtr<T> list)
        {
            if (!heap.TryGetValue(list.Ptr, out var items))
                throw new InvalidOperationException("List " + list.Ptr + " was never allocated in this frame");
            return new QList<T>((List<T>)items);
        }

        public QDictionaryPtr<K, V> AllocateDictionary<K, V>()
        {
            int ptr = nextPtr++;
            heap[ptr] = new Dictionary<K, V>();
            return new QDictionaryPtr<K, V> { Ptr = ptr };
        }

        public QDictionary<K, V> ResolveDictionary<K, V>(QDictionaryPtr<K, V> dictionary)
        {
            if (!heap.TryGetValue(dictionary.Ptr, out var items))
                throw new InvalidOperationException("Dictionary " + dictionary.Ptr + " was never allocated in this frame");
            return new QDictionary<K, V>((Dictionary<K, V>)items);
        }
    }

    public struct EntityComponentPair<T>
    {
        public EntityRef Entity;
        public T Component;
    }
}
