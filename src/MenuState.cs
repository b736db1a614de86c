/*
 * Describes one menu screen for MenuStateController. It holds the screen's name, parent,
 * back-stack and sibling ordering settings, banner placement, and a scale pop played on scaleRoot
 * when it opens or closes.
 */
using BrivoBex;
using UnityEngine;
using UnityEngine.Events;

public class MenuState : MonoBehaviour
{
    /// <summary>
    /// Must match the prefab's resource name under MenuStates, because the controller loads by that
    /// name but stores the state under this value.
    /// </summary>
    public string state;
    public string parentState;

    public bool includeInHierarchy = true;
    public BannerType bannerType = BannerType.NONE;
    public Vector2 bannerPos = Vector2.zero;

    /// <summary>
    /// The controller places higher values later among siblings, so they draw above lower ones.
    /// </summary>
    public int ordering;

    public bool blockBack;

    public UnityEvent OnMenuOpen;
    public UnityEvent OnMenuClose;

    public GameObject scaleRoot;

    public BannerPivot bannerPivot;

    public void PlayOpenAnimation()
    {
        ActionHandler handler = this.GetComponent<ActionHandler>();
        // Both animations do nothing unless scaleRoot is set and an ActionHandler is on this
        // object. ClearActions cancels an unfinished scale from the other animation.
        if (scaleRoot != null && handler != null)
        {
            handler.ClearActions();
            handler.ScaleTo(scaleRoot, Vector3.one * 1.07f, Vector3.one, .4f, Easing.EasingType.QUINTIC_OUT);
            // The root snaps to 1.07 at once and then eases back to 1 over 0.4 s.
            scaleRoot.transform.localScale = Vector3.one * 1.07f;
        }
    }

    public void PlayCloseAnimation()
    {
        ActionHandler handler = this.GetComponent<ActionHandler>();
        if (scaleRoot != null && handler != null)
        {
            handler.ClearActions();
            handler.ScaleTo(scaleRoot, Vector3.one, Vector3.one * 1.07f, .4f, Easing.EasingType.LINEAR);
            scaleRoot.transform.localScale = Vector3.one;
        }
    }
}
