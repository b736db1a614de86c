/*
 * Gathers scene-specific references for spawning, goals and spline paths in one singleton.
 */
using System.Collections.Generic;
using UnityEngine;

public class SceneReferences : MonoSingleton<SceneReferences>
{
	public override bool DontDestroy()
	{
		return false;
	}

	public MonoBehaviour startLocation;

	public MonoBehaviour fallGrid;

	public bool useRandomGoals;

	public List<MonoBehaviour> randomGoals;

	public bool useCustomSpawn;

	public List<CustomSpawnData> customSpawns = new List<CustomSpawnData>();

	public SplineSampler viewSpline;

	public SplineSampler moveSpline;
}
