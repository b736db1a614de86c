using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A renaming row that remembers the name it was loaded with so callers can send only edited names.
/// </summary>
public class SkinNameChangeHelper : MonoBehaviour
{
    public TMP_InputField skinName;
    public Image skinImage;

    private string loadedName;

    public void SetData(string name, Sprite sprite)
    {
        skinName.text = name;
        skinImage.sprite = sprite;

        loadedName = name;
    }

    public string GetName()
    {
        return skinName.text;
    }

    /// <summary>
    /// Compares against the value from SetData; whitespace-only edits also count as changes.
    /// </summary>
    public bool IsChanged()
    {
        return skinName.text != loadedName;
    }
}
