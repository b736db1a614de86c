/*
 * Keeps one live component of type T. Instance returns the cached component or finds one in the
 * scene. Awake gives the slot to the first object that wakes, marks its root object to survive
 * scene loads unless DontDestroy is overridden to return false, and runs OnAwake. Any later active
 * duplicate destroys its own GameObject and never reaches OnAwake.
 */
using System;
using UnityEngine;

public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	public virtual bool DontDestroy()
	{
		return true;
	}

	public static T Instance
	{
		get
		{
			if (MonoSingleton<T>._instance == null)
			{
				MonoSingleton<T>._instance = UnityEngine.Object.FindObjectOfType<T>();
			}
			return MonoSingleton<T>._instance;
		}
	}

	private void Awake()
	{
		if (MonoSingleton<T>._instance == null || MonoSingleton<T>._instance == this)
		{
			MonoSingleton<T>._instance = base.gameObject.GetComponent<T>();
			if (this.DontDestroy())
			{
				UnityEngine.Object.DontDestroyOnLoad(base.gameObject.transform.root.gameObject);
			}
			this.OnAwake();
		}
		else if (MonoSingleton<T>._instance != this && base.gameObject.activeInHierarchy)
		{
			if (Application.isEditor)
			{
				Debug.Log("Another instance found for singletons. Destroying new one..." + base.gameObject.name + typeof(T).Name);
			}
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	public virtual void OnAwake()
	{
	}

	private static T _instance;
}
