/*
 * Keeps the shared game data. It loads the copy last received from the server and cached in
 * PlayerPrefs, and falls back to the bundled Backend/DefaultShared resource. It then asks the
 * backend whether a newer version exists, passing the cached version and type. A successful empty
 * reply means the cache is current, while a body replaces the data and is cached raw.
 * OnSharedUpdated listeners are told after either kind of success. The small classes are the JSON
 * shapes for prices, rewards and reward packs.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

public class SharedPurchasableItemPrice
{
	public int amount;

	public string currency;
}
public class SharedPurchasableItemReward
{
	public int max;

	public int min;

	public string type;

	public string typeInfo;
}
public class SharedRewardPack
{
	public bool CanClaimOnce;

	public List<List<SharedRewardPackDrop>> Drops;

	public string Name;
}
public class SharedRewardPackDrop
{
	public float chance;

	public int max;

	public int min;

	public string type;

	public string typeInfo;
}

public class Shared : MonoSingleton<Shared>
{
	const string playerPrefsKey = "shared";
	private SharedData _sharedData;

	public static event Action OnSharedUpdated;

	public SharedData sharedData
	{
		get
		{
			if (this._sharedData == null)
			{
				this.Load();
			}
			return this._sharedData;
		}
	}

	void Load()
	{
		string sharedString;
		if(PlayerPrefs.HasKey(playerPrefsKey))
		{
			sharedString = PlayerPrefs.GetString(playerPrefsKey);
			try
			{
				this._sharedData = sharedString.ParseJson<SharedData>();
			}
			catch (Exception ex)
			{
				Debug.LogError("could not parse: " + ex.Message);
				Debug.LogError(sharedString);
			}
		}
		// Reached when no key exists or when parsing threw; the bundled default keeps sharedData
		// set for the version check that follows.
		if (this._sharedData == null)
		{
			this._sharedData = Resources.Load<TextAsset>("Backend/DefaultShared").text.ParseJson<SharedData>();
		}
	}

	public override void OnAwake ()
	{
		Load();
		UpdateShared();
	}

	public void UpdateShared()
	{
		string sharedType;

		// An empty type is sent as the literal "NULL", so the request carries a non-empty value.
		if (string.IsNullOrEmpty(sharedData.SharedType))
		{
			sharedType = "NULL";
		}
		else
		{
			sharedType = sharedData.SharedType;
		}

		MonoSingleton<Backend>.Instance.GetShared(sharedData._SharedVersion, sharedType, delegate(HttpRequest req)
		{	
			if(req.IsSuccess && string.IsNullOrEmpty(req.Response))
			{
				Debug.Log("Already correct version of shared, no need to update from server");

				if(OnSharedUpdated != null)
					OnSharedUpdated();
				
				//no need to update, its the same version
				return;
			}
			if(req.IsSuccess)
			{
				this._sharedData = req.Response.ParseJson<SharedData>();
				// The raw response is cached rather than a re-serialized copy, so the next Load
				// parses exactly what the server sent.
				PlayerPrefs.SetString(playerPrefsKey, req.Response);
				if(OnSharedUpdated != null)
					OnSharedUpdated();
				return;
			}
			else
			{
				// Other failures retry every 2 seconds with no limit; a 503 ends the attempt
				// without raising OnSharedUpdated.
				if(req.ResponseCode != 503) //skip updating and retrying if maintenance
				{
					Debug.LogError("Shared update error!");
					InvokeHelper.Invoke(UpdateShared, 2f);
				}
			}
		});
	}

	public SharedRewardPack GetRewardPackDef(string rewardPackName)
	{
		try {

			// Returns the first pack whose Name matches, or null when none does; an exception,
			// such as from a null RewardPacks list, is logged and also yields null.
			return sharedData.RewardPacks.FirstOrDefault(rp => rp.Name == rewardPackName);

		} catch (Exception ex) {
			Debug.LogError("GetRewardPackDef error");
			Debug.LogException(ex);
		}

		return null;
	}
}
