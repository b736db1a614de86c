/*
 * Forwards its click to the nearest parent TabController, which opens this button's menuState.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabButtonHelper : MonoBehaviour
{
    public string menuState;

    public Image bg;

    public void OnTabButton(){
        GetComponentInParent<TabController>().OnTabButton(this);
    }
}
