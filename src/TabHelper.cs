using System.Collections.Generic;
using UnityEngine;

// A row of tabs of which one is shown as selected, by index.
public class TabHelper : MonoBehaviour
{
    public List<ButtonSelectionHelper> tabs = new List<ButtonSelectionHelper>();

    public void SetSelection(int index)
    {
        for (int i = 0; i < tabs.Count; i++)
        {
            tabs[i].SetSelection(i == index);
        }
    }
}
