/*
 * Marks a block object with the BlockAssetType set in the Inspector.
 */
using UnityEngine;

public class BlockDataHelper : MonoBehaviour
{
    public BlockAssetType blockType;
}
