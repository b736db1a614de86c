/*
 * Keeps one instance of each menu screen, loading its prefab from Resources/MenuStates on first
 * use, and switches between them with slide tweens on a shared ActionHandler. OpenState is the
 * single entry point: it redirects, applies its guards, updates the back stack, reorders siblings,
 * then slides the new state in and the old one out. The opening flag blocks further switches until
 * the slide-in ends, unless force is passed. BackInHierarchy prefers a state's parentState and
 * otherwise pops the stack, while Escape goes to popups first.
 */
using BrivoBex;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Handles menu state changes
/// </summary>
public class MenuStateController : MonoSingleton<MenuStateController>
{
    /// <summary>
    /// OnAwake reads this. LoadGameScene sets it before a scene load, so a controller that awakes
    /// afterwards opens that state first.
    /// </summary>
    public static string defaultMenuState = "LOGIN_VIEW";
    public static event Action<string> OnStateChanged;
    public static event Action OnBack;

    /// <summary>
    /// Loaded states, keyed by their MenuState.state value. Entries are never removed here, so each
    /// state is instantiated once and reused.
    /// </summary>
    Dictionary<string, MenuState> menuStates = new Dictionary<string, MenuState>();
    /// <summary>
    /// The back stack of state names. Only states with includeInHierarchy are added, and reopening
    /// a name already on it trims everything after it.
    /// </summary>
    List<string> stateHierarchy = new List<string>();

    public Transform menuStateRoot;
    ActionHandler actionhandler;
    MenuState currentState, previousState;

    /// <summary>
    /// True from the open step of OpenState until the slide-in finishes, or cleared at once without
    /// animation. It blocks OpenState and BackInHierarchy unless they are forced.
    /// </summary>
    bool opening;

    public override bool DontDestroy()
    {
        return false;
    }

    public void LoadGameScene(string sceneName)
    {
        // set default menu state
        MenuStateController.defaultMenuState = "REWARDS_VIEW";
        PlayViewController.showAd = true;

        SkinManager.Instance.UnloadAll();
        // LOADING is opened unforced, so it is ignored if another state is still opening or
        // LOADING is already current.
        OpenState("LOADING", false, true);

        // display loading and start loading the next scene delayed
        actionhandler.Delay(0.5f).Func(gameObject, (go) =>
        {
            SceneManager.LoadScene(sceneName);
        });
    }

    public void Refresh()
    {
        // Toggling the active flag reruns OnDisable and OnEnable on the current state's
        // components, so views built in OnEnable rebuild from current data. currentState must be
        // set.
        currentState.gameObject.SetActive(false);
        currentState.gameObject.SetActive(true);
    }

    public string GetCurrentState()
    {
        if (currentState != null)
        {
            return currentState.state;
        }
        return "";
    }

    public Vector2 GetBannerPos()
    {
        if (currentState != null)
        {
            return currentState.bannerPos;
        }
        return Vector2.zero;
    }

    public BannerPivot GetBannerPivot()
    {
        if (currentState != null)
        {
            return currentState.bannerPivot;
        }
        return BannerPivot.TOP_LEFT;
    }

    public override void OnAwake()
    {
        menuStates.Clear();
        actionhandler = GetComponent<ActionHandler>();
        // The default state opens unforced and without the slide, so it becomes interactable at
        // once.
        OpenState(defaultMenuState, false, false);
    }

    public bool IsOpeningState
    {
        get
        {
            return opening;
        }
    }

    void Update()
    {
        // Escape first closes a blocking popup. With no popup active it steps back, and with a
        // non-blocking popup open it does nothing.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (PopupManager.Instance.IsBlockingPopupOpen())
            {
                PopupManager.Instance.CloseBlockingPopup();
            }
            else if (!PopupManager.Instance.IsPopupActive())
            {
                BackInHierarchy();
            }
        }
    }

    void OrderStates()
    {
        List<MenuState> states = new List<MenuState>();
        foreach(KeyValuePair<string, MenuState> pair in menuStates)
        {
            states.Add(pair.Value);
        }
        // Sorts the highest ordering first, then moves each state to the front of the siblings in
        // turn, so the highest ordering ends up last and draws on top. Example: orderings 1, 5, 3
        // sort to 5, 3, 1 and end as siblings 1, 3, 5.
        states.Sort((a, b) =>
        {
            if (a.ordering > b.ordering)
                return -1;
            if (b.ordering > a.ordering)
                return 1;
            return 0;
        });

        for (int i = 0; i < states.Count; i++)
        {
            states[i].transform.SetAsFirstSibling();
        }
    }

    public void OpenState(string openState, bool force = false, bool playAnimation = true)
    {
        Debug.Log("try to open menustate: " + openState);
        if (openState == "BACK")
        {
            BackInHierarchy();
            return;
        }

        if (openState == "PLAY_VIEW" && TournamentMatchHandler.RecentPlayedTournament > 0)
        {
            Debug.Log("tournament is in progress, redirecting to hub");
            // The recursive call re-enters with the hub's name, so every guard below applies to
            // the hub instead.
            OpenState("TOURNAMENT_HUB_VIEW", force, playAnimation);
            return;
        }

        if ((currentState != null && openState == currentState.state))
        {
            Debug.Log("can't open the same menu twice");
            return; // can't open the same menu twice
        }

        if (opening && !force)
        {
            Debug.LogError("can't open new state while previous is still opening");
            return;
        }

        if (stateHierarchy.Contains(openState)) // this eats the hierarchy in a way that the button works like a back button
        {
            // Example: with a stack of A, B, C, D, opening B gives lastIndex 2 and removes C and
            // D, leaving A, B. A state that is not loaded yet fails both tests here and is pushed
            // after loading instead.
            int lastIndex = stateHierarchy.IndexOf(openState) + 1;
            stateHierarchy.RemoveRange(lastIndex, stateHierarchy.Count - lastIndex);
        }
        else if (menuStates.ContainsKey(openState) && menuStates[openState].includeInHierarchy)
        {
            stateHierarchy.Add(openState);
        }

        // state is not created yet, load it from resources
        if (!menuStates.ContainsKey(openState))
        {
            // The prefab must carry a MenuState and a CanvasGroup. Its state value must equal
            // openState, or the lookup below fails with the not-found error.
            GameObject prefab = Resources.Load("MenuStates/" + openState) as GameObject;
            if (prefab != null)
            {
                GameObject newMenu = Instantiate(prefab, menuStateRoot, false);
                MenuState state = newMenu.GetComponent<MenuState>();
                menuStates.Add(state.state, state);
                // Starts without input. The open step below enables it once it is shown.
                state.GetComponent<CanvasGroup>().interactable = false;
                if (state.includeInHierarchy)
                {
                    stateHierarchy.Add(openState);
                }

                Debug.Log("loaded menu state from resources");
            }
        }

        OrderStates(); // reflect sibling index based on ordering

        // if state is forced, just stop all the action handler actions
        // mostly this should be used when setting up specific state
        // a state still sliding out loses its close callback, so it is put away here
        if (force)
        {
            actionhandler.ClearActions();
            if (previousState != null && previousState.state != openState)
                previousState.gameObject.SetActive(false);
        }

        // open state
        if (menuStates.ContainsKey(openState))
        {
            // OnStateChanged fires before any animation, after currentState has switched, so
            // listeners see the new state through GetCurrentState.
            opening = true;

            MenuState state = menuStates[openState];
            previousState = currentState;
            currentState = state;
            if (OnStateChanged != null)
                OnStateChanged(openState);
            // The state's own scale pop always plays. Only the controller's slide is skipped when
            // playAnimation is false.
            state.PlayOpenAnimation();
            if (playAnimation)
            {
                OpenAnimation(state.gameObject, () =>
                {
                    state.GetComponent<CanvasGroup>().interactable = true;
                    opening = false;                    
                });
            }
            else
            {
                state.GetComponent<CanvasGroup>().interactable = true;
                opening = false;
            }

            // The previous state loses input at once and slides out below, and CloseAnimation
            // deactivates it. On the next forced open, the forced branch hides it at once instead.
            if (previousState != null)
            {
                previousState.PlayCloseAnimation();
                previousState.GetComponent<CanvasGroup>().interactable = false;
                CloseAnimation(previousState.gameObject, () =>
                {
                });
            }
        }
        else
        {
            Debug.LogError("menu state not found!" + openState);
        }
    }

    /// <summary>
    /// Activates the menu, sets its anchored position 720 units above rest and slides it to zero
    /// over 0.35 s. onFinished runs after the slide through a Func chained on the same handler.
    /// </summary>
    void OpenAnimation(GameObject menu, Action onFinished)
    {
        menu.SetActive(true);

        RectTransform rect = menu.GetComponent<RectTransform>();
        rect.anchoredPosition = new Vector2(0, 720);
        
        actionhandler.MoveTo(menu, Vector3.zero, 0.35f, TransformType.RECT_TRANSFORM, Easing.EasingType.SINE_IN_OUT).Func(gameObject, (go) =>
        {
            if (onFinished != null)
                onFinished();
        });
    }

    void CloseAnimation(GameObject menu, Action onFinished)
    {
        // Slides to 720 units below over 0.35 s and deactivates the menu only when the slide
        // completes. A ClearActions before then drops the deactivation, which the forced branch of
        // OpenState makes up for.
        actionhandler.MoveTo(menu, new Vector2(0, -720), 0.35f, TransformType.RECT_TRANSFORM, Easing.EasingType.SINE_IN_OUT).Func(gameObject, (go) =>
        {
            menu.SetActive(false);
            if (onFinished != null)
                onFinished();
        });
    }

    public void BackInHierarchy(bool forceBack = false)
    {
        // can't go back while other menu state is opening, this could cause problems
        if (opening && !forceBack)
        {
            if (Debug.isDebugBuild)
            {
                Debug.LogWarning("Can't go back, opening other state");
            }
            return;
        }

        // currentState must be set here. A blockBack state stays until a forced back, such as the
        // one in SomethingFailed.
        if (currentState.blockBack && !forceBack)
        {
            if (Debug.isDebugBuild && currentState.state != "PLAY_VIEW")
            {
                Debug.LogWarning("Can't go back. Current state <" + currentState.state + "> blocks it");
            }
            return;
        }

        // go to parent state
        if (!string.IsNullOrEmpty(currentState.parentState))
        {
            // A parentState wins over the stack, and OpenState then trims the stack back to that
            // parent if the parent is on it.
            OpenState(currentState.parentState, forceBack, true);
        }
        else // go to previous state in hierarchy
        {
            if (stateHierarchy.Count > 1)
            {
                // OnBack fires only when the stack is popped, not on parent jumps.
                if (OnBack != null)
                    OnBack();
                stateHierarchy.RemoveAt(stateHierarchy.Count - 1);
                // Pops the current entry and opens the new top. OpenState finds that name on the
                // stack, so its trim removes nothing. Example: A, B, C becomes A, B, and B opens.
                OpenState(stateHierarchy[stateHierarchy.Count - 1], forceBack, true);
            }
            else
            {
                if (Debug.isDebugBuild)
                {
                    Debug.LogError("No states to go back to");
                }
            }
        }
    }
}
