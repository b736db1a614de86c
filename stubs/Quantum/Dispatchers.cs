// Stand-in for Quantum's Unity-side event and callback dispatchers (QuantumEvent, QuantumCallback): handlers by message type, per listener; destroyed listeners are dropped.
using System;
using System.Collections.Generic;
using Quantum;
using UnityEngine;

public sealed class DispatcherSubscription
{
    internal DispatcherSubscription(object listener, Type type, Action<object> handler)
    {
        Listener = listener;
        Type = type;
        Handler = handler;
    }

    public object Listener { get; }
    public Type Type { get; }
    internal Action<object> Handler { get; }
}

public abstract class QuantumUnityDispatcher
{
    readonly List<DispatcherSubscription> subscriptions = new List<DispatcherSubscription>();

    public DispatcherSubscription Subscribe<T>(object listener, Action<T> handler)
    {
        var subscription = new DispatcherSubscription(listener, typeof(T), message => handler((T)message));
        subscriptions.Add(subscription);
        return subscription;
    }

    public void Publish(object message)
    {
        foreach (var subscription in subscriptions.ToArray())
        {
            if (!subscription.Type.IsInstanceOfType(message)) continue;
            if (subscription.Listener is UnityEngine.Object unityListener && unityListener == null)
            {
                subscriptions.Remove(subscription);
                continue;
            }
            try
            {
                subscription.Handler(message);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}

public sealed class QuantumUnityEventDispatcher : QuantumUnityDispatcher
{
}

public sealed class QuantumUnityCallbackDispatcher : QuantumUnityDispatcher
{
}

public abstract class QuantumUnityStaticDispatcherAdapter<TDispatcher, TDispatchableBase> where TDispatcher : QuantumUnityDispatcher, new()
{
    public static TDispatcher Dispatcher { get; } = new TDispatcher();

    public static DispatcherSubscription Subscribe<TDispatchable>(UnityEngine.Object listener, Action<TDispatchable> handler) where TDispatchable : TDispatchableBase
    {
        return Dispatcher.Subscribe(listener, handler);
    }
}

public sealed class QuantumEvent : QuantumUnityStaticDispatcherAdapter<QuantumUnityEventDispatcher, EventBase>
{
}

public sealed class QuantumCallback : QuantumUnityStaticDispatcherAdapter<QuantumUnityCallbackDispatcher, CallbackBase>
{
}
