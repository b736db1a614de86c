/*
 * Colours each child tab button by whether its menuState equals the current menu state. It
 * refreshes at start, on every state change event and after each tab click.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabController : MonoBehaviour
{
    public Transform buttonRoot;

    public Color selectedColor, unselectedColor;

    void Start()
    {
        UpdateSelected(MonoSingleton<MenuStateController>.Instance.GetCurrentState());
        // The handler is removed in OnDestroy, so the static event stops calling a destroyed
        // controller.
        MenuStateController.OnStateChanged += OnMenuStateChanged;
    }

    private void OnDestroy(){
        MenuStateController.OnStateChanged -= OnMenuStateChanged;
    }

    public void OnMenuStateChanged(string newState){
        UpdateSelected(MonoSingleton<MenuStateController>.Instance.GetCurrentState());
    }

    public void OnTabButton(TabButtonHelper tabButton){
        MonoSingleton<MenuStateController>.Instance.OpenState(tabButton.menuState);

        // The highlight follows the state the controller reports, not the state the button asked
        // for.
        UpdateSelected(MonoSingleton<MenuStateController>.Instance.GetCurrentState());
    }

    private void UpdateSelected(string currentMenuState){

        TabButtonHelper[] buttons = buttonRoot.GetComponentsInChildren<TabButtonHelper>();

        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].bg.color = buttons[i].menuState == currentMenuState ? selectedColor : unselectedColor;
        }
    }
}
