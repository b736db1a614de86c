/*
 * Maps a total experience value onto the shared level table, whose RequiredXP entries are read in
 * order as ascending thresholds.
 */
using System.Collections.Generic;
using UnityEngine;
using GameAnalyticsSDK;

public class ExperienceManager : MonoSingleton<ExperienceManager>
{
	public void GetCurrentExperience(int experience, out int currentXP, out int requiredXP)
	{
		List<SharedLevel> levels = Shared.Instance.sharedData.Levels;

		// With thresholds 0, 100 and 250, experience 130 yields currentXP 30 of requiredXP 150. At
		// or past the last threshold, both bounds equal that threshold, so requiredXP is 0.
		int currentLevelXP = 0;
		int nextLevelXP = levels[levels.Count - 1].RequiredXP;
		for (int i = 0; i < levels.Count; i++)
		{
			if (experience >= levels[i].RequiredXP)
			{
				currentLevelXP = levels[i].RequiredXP;
			}
			else
			{
				nextLevelXP = levels[i].RequiredXP;
				break;
			}
		}

		currentXP = (experience - currentLevelXP);
		requiredXP = (nextLevelXP - currentLevelXP);
	}

	public bool IsMaxLevel(int experience)
	{
		List<SharedLevel> levels = Shared.Instance.sharedData.Levels;

		return experience >= levels[levels.Count - 1].RequiredXP;
	}

	public int GetLevel(int experience)
	{
		int currentLevel = 0;
		List<SharedLevel> levels = Shared.Instance.sharedData.Levels;
		for (int i = 0; i < levels.Count; i++)
		{
			if (experience >= levels[i].RequiredXP)
			{
				currentLevel = i;
			}
		}

		// Levels are one-based: matching only index 0, or no threshold at all, returns 1.
		return currentLevel + 1;
	}
}
