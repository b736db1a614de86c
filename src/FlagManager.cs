/*
 * Looks up country flag sprites by sprite name, falling back to defaultIcon for null or unknown
 * IDs.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlagManager : MonoSingleton<FlagManager>
{
	public List<Sprite> flags = new List<Sprite>();
	public Sprite defaultIcon;

	public Dictionary<string, Sprite> flagDict = new Dictionary<string, Sprite>();

	public override bool DontDestroy()
	{
		return false;
    }

    public void Start()
	{
		for (int i = 0; i < flags.Count; i++)
		{
			// Dictionary.Add throws if two sprites share a name.
			flagDict.Add(flags[i].name, flags[i]);
		}
	}

	public Sprite GetCountryFlag(string countryID)
	{
		if(countryID == null)
		{
			return defaultIcon;
		}

		if (flagDict.ContainsKey(countryID))
		{
			return flagDict[countryID];
		}

		return defaultIcon;
	}
}
