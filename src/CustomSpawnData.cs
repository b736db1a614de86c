/*
 * Holds a team ID on a spawn point object.
 */
using UnityEngine;
using Quantum;

public class CustomSpawnData : MonoBehaviour
{
    public int TeamID;
}
