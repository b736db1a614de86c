/*
 * Attaches a BlockPhaseDefAsset to an object through the Inspector.
 */
using UnityEngine;

public class BlockPhaseModify : MonoBehaviour
{
    public BlockPhaseDefAsset blockphase;
}
