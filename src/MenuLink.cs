/*
 * A button target that opens the configured menu state, or steps back through the menu hierarchy
 * when the state is "BACK".
 */
using UnityEngine;

public class MenuLink : MonoBehaviour
{
    public string menuState;

    public void ActivateLink()
    {
        if (menuState == "BACK")
        {
            MenuStateController.Instance.BackInHierarchy();
            return;
        }
        MenuStateController.Instance.OpenState(menuState);
    }
}
