using UnityEngine;
using UnityEngine.UI;

using TMPro;

/// <summary>
/// Helper class for colorbutton prefab
/// </summary>
public class ColorButtonHelper : MonoBehaviour
{
    public Graphic bg;
    public Image colorImg;

    public GameObject lockIcon;

    /// <summary>
    /// Shows the lock icon when the colour is locked.
    /// </summary>
    public void SetLocked(bool locked)
    {
        lockIcon.SetActive(locked);
    }
}
