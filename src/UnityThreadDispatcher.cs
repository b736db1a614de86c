/*
 * Queues actions from any thread and runs them in Update on the Unity main thread; the Log helpers
 * defer logging the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnityThreadDispatcher : MonoSingleton<UnityThreadDispatcher>
{

	Queue<Action> actions = new Queue<Action>();
	
	void Update()
	{
		lock (actions)
		{
			// Actions run while the lock is held, so other threads adding actions wait. One added
			// from inside an action re-enters the lock and runs in this same pass.
			while (actions.Count > 0)
			{
				Action action = actions.Dequeue();
				if (action != null) action();
			}
		}
	}
	public void AddAction(Action a)
	{
		lock (actions)
		{
			actions.Enqueue(a);
		}
	}
	public static void RunOnMainThread(Action a)
	{
		MonoSingleton<UnityThreadDispatcher>.Instance.AddAction(a);
	}
	public static void Log(string msg)
	{
		RunOnMainThread(()=> {
			Debug.Log(msg);
		});
	}
	public static void LogError(string msg)
	{
		RunOnMainThread(()=> {
			Debug.LogError(msg);
		});
	}
	public static void LogException(Exception e)
	{
		RunOnMainThread(()=> {
			Debug.LogException(e);
		});
	}
}
