/*
 * Lets a button switch screens. On start it finds the nearest GUIScreen on its own object or an
 * ancestor and hooks the button's click to NavigateToScreen. A click then hides that screen and
 * shows the target.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUINavigateButton : MonoBehaviour
{
    private GUIScreen parentScreen;

    [SerializeField] private GUIScreen navigateToScreen;

    private void Start()
    {
        // Resolved once here; later re-parenting does not update it.
        parentScreen = GetParentScreen(gameObject);
        
        var button = GetComponent<Button>();
        if (button != null)
        {
            // Without a Button component nothing is hooked, but NavigateToScreen can still be
            // called directly.
            button.onClick.AddListener(NavigateToScreen);
        }
    }

    public void NavigateToScreen()
    {
        // With no target set nothing changes, so the current screen is never hidden without a
        // replacement.
        if (navigateToScreen != null)
        {
            if (parentScreen != null)
            {
                parentScreen.gameObject.SetActive(false);
            }

            navigateToScreen.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Climbs the hierarchy recursively, checking obj itself first, so a GUIScreen on the button's
    /// own object wins; returns null when no ancestor up to the root has one.
    /// </summary>
    private GUIScreen GetParentScreen(GameObject obj)
    {
        GUIScreen scrObj = obj.GetComponent<GUIScreen>();

        if (scrObj == null && obj.transform.parent != null)
        {
            return GetParentScreen(obj.transform.parent.gameObject);    
        }
        
        return scrObj;
    }
}
