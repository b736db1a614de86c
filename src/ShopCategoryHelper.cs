/*
 * Holds two item container transforms for one shop category.
 */
using UnityEngine;

public class ShopCategoryHelper : MonoBehaviour
{
    public Transform itemRoot;
    public Transform itemRootGrid;
}
