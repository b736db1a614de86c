/*
 * Shows or hides a selection marker on a button tied to a state name.
 */
using UnityEngine;

public class ButtonSelectionHelper : MonoBehaviour
{
    public string state;
    
    public GameObject selection;

    public void SetSelection(bool selected) {
        selection.SetActive(selected);
    }
}
