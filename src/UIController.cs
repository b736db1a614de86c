/*
 * Drives the in-match HUD for a Quantum game session, reacting to simulation events and polling
 * the verified frame each LateUpdate. Awake subscribes to Quantum events and callbacks, loads the
 * player's four emote choices from PlayerPrefs, and switches the layout to the Steamworks
 * controls. Events such as qualification, elimination, round end and game start slide and fade
 * panels through the ActionHandler on this object and disable gameplay input. Each LateUpdate
 * recomputes the round timer and then the qualified or eliminated counts into the same right-hand
 * label, places the on-screen controls once, and hides the waiting panel if the start events were
 * missed. Emote sending is gated by canOpenEmoteMenu, which only changes on EventEmoteStateChanged
 * for the current target's player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrivoBex;
using Quantum;
using Quantum.Collections;
using SuperSystems.UnityBackboneSystems;
using NORDERIO;
using TMPro;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Debug = UnityEngine.Debug;
using Input = UnityEngine.Input;
using Random = UnityEngine.Random;

public class UIController : MonoSingleton<UIController> 
{
    [Header("Trailer")]
    public GameObject MainObject;

    [Header("")] 
    public GameObject controls;
    public GameObject checkpointNotification;
    public GameObject startTimer;
    public UIButton spectateLeftButton;
    public UIButton spectateRightButton;
    public UIButton emoteButton;
    public List<UIButton> emoteButtons = new List<UIButton>();
    public List<Graphic> colorPanels = new List<Graphic>();

    public GameObject spectateRoot;
    public TextMeshProUGUI startTimerLabel;
    public GameObject roundFinished;
    public GameObject playerQualified;
    public GameObject playerEliminated;
    public TextMeshProUGUI pingLabel;
    public GameObject waitingRoot;
    public UICircle circleMask;
    public TextMeshProUGUI levelName;

    public TextMeshProUGUI introObjective;
    public Graphic introBG;
    public Color raceColor;
    public Color eliminationColor;
    public Color teamColor;
    public Color defaultColor;
    public GameObject levelIntro;
    public GameObject hudRoot;

    public RectTransform playerNameRoot;

    public PowerupHUDController powerupController;
    
    public GameObject connectionIndicator;
    /// <summary>
    /// Seconds left before the connection indicator is hidden; the input-confirmed callback sets it
    /// to 0.1 and LateUpdate counts it down.
    /// </summary>
    private float connectionIndicatorTimer;
    
    //HUD
    public GameObject  normalObjective;
    public TextMeshProUGUI leftPanelHeader;
    public TextMeshProUGUI leftPanelDescription;
    public TextMeshProUGUI rightPanelHeader;
    public TextMeshProUGUI rightPanelDescription;
    
    
    public GameObject scoreRoot;
    public TextMeshProUGUI scoreALabel;
    public TextMeshProUGUI scoreBLabel;


    public GameObject leaveRoot;
    public GameObject emoteSelectRoot;
    public RectTransform control_thumbstick;
    public RectTransform control_jumpButton;
    public RectTransform control_emoteButton;
    public GameObject rocketUI;
    /// <summary>
    /// Set on the first InitControls call so the saved control layout is applied only once.
    /// </summary>
    private bool initControls;
    [SerializeField] private GameObject m_steamworksControls;
    /// <summary>
    /// One action per emote slot, filled in Awake and run by keyboard or gamepad emote input; it
    /// has four entries, matching the four saved emote preferences.
    /// </summary>
    private System.Action[] m_emoteActions = new System.Action[4];
    [SerializeField] private CanvasGroup m_emoteCanvas;
    private RocketUIHelper m_steamRocketUI; 
    
    [SpaceAttribute]
    [SerializeField] private GameObject m_mobileSpectateDescription;
    [SerializeField] private GameObject m_steamSpectateDescription;

    public override bool DontDestroy() {
        return false;
    }
    
    /// <summary>
    /// Panel states are reset first so the scene opens on the waiting panel with the HUD hidden,
    /// whatever the prefab was saved with.
    /// </summary>
    private void Awake() 
    {
        waitingRoot.SetActive(true);
        hudRoot.SetActive(false);
        checkpointNotification.SetActive(false);
        leaveRoot.SetActive(false);
        
        QuantumEvent.Subscribe<EventPlayerFinished>(this, (EventPlayerFinished e) => {
            OnPlayerQualified(e.Player, e.RoundNumber);
        });
        
        QuantumEvent.Subscribe<EventPlayerEliminated>(this, (EventPlayerEliminated e) => {
            OnPlayerEliminated(e.Player);
        });
        
        QuantumEvent.Subscribe<EventGameEnd>(this, (EventGameEnd e) => {
            OnRoundFinished(e.RoundNumber);
        });
        
        QuantumEvent.Subscribe<EventPowerupCollected>(this, (EventPowerupCollected e) => {
            OnPowerupCollected(e.Player, e.PowerUp);
        });
        
        QuantumEvent.Subscribe<EventOnLevelPicked>(this, (EventOnLevelPicked e) => {
            OnLevelPicked();
        });
        
        QuantumEvent.Subscribe<EventOnLevelIntroStart>(this, (EventOnLevelIntroStart e) => {
            OnLevelIntroStart();
        });
        
        QuantumEvent.Subscribe<EventOnStartTimer>(this, (EventOnStartTimer e) => {
            OnStartTimer();
        });
        
        QuantumEvent.Subscribe<EventOnGameStarting>(this, (EventOnGameStarting e) => {
            OnGameStarting(e.SecondToStart);
        });
        
        QuantumEvent.Subscribe<EventGameStart>(this, (EventGameStart e) => {
            OnGameStart();
        });
        
        // Fires for every confirmed input; only the local player's inputs that the server replaced
        // light the connection indicator, and each such input restarts the 0.1 second timer so the
        // indicator stays visible while replacements keep arriving.
        QuantumCallback.Subscribe<CallbackInputConfirmed>(this, (cb) => {
            if (!cb.Game.PlayerIsLocal(cb.Input.Player))
                return;
            
            if ((cb.Input.Flags & Photon.Deterministic.DeterministicInputFlags.ReplacedByServer) == Photon.Deterministic.DeterministicInputFlags.ReplacedByServer)
            {
                connectionIndicatorTimer = 0.1f;
                NetUtils.SetActiveFast(connectionIndicator, true);
            }
        });
        
        QuantumEvent.Subscribe<EventEmoteStateChanged>(this, (e) => {
            OnEmoteStateChanged(e.Player, e.Active);
        });
        
        // Starts dimmed because canOpenEmoteMenu starts false; OnEmoteStateChanged later sets 1 or
        // 0.5.
        emoteButton.GetComponent<CanvasGroup>().alpha = 0.5f;
        MonoSingleton<GameTargetManager>.Instance.OnStartSpectate += OnStartSpectate;

        emoteButton.OnPressed += OnEmoteMenuOpen;

        // Each of the four slots falls back to its default emote id when the player has saved
        // nothing; the id is both the sprite path suffix under EmoteIcons and the key passed to
        // SkinManager.GetEmote.
        var emote0 = PlayerPrefs.GetString("USER_EMOTE0", "emote_happy");
        var emote1 = PlayerPrefs.GetString("USER_EMOTE1", "emote_cry");
        var emote2 = PlayerPrefs.GetString("USER_EMOTE2", "emote_hi");
        var emote3 = PlayerPrefs.GetString("USER_EMOTE3", "emote_gg");
        string[] emotes = { emote0, emote1, emote2, emote3 };
        Image[] m_steamEmoteIcons;

        for (int i = 0; i < emoteButtons.Count; i++)
        {
            // Copying i into a local gives each lambda its own slot number; capturing i directly
            // would make every button use the final loop value.
            var index = i;
               
            emoteButtons[i].GetComponentInChildren<Image>().sprite = 
                UIArtManager.Instance.GetSprite("EmoteIcons/"+ emotes[i] );
            // The same emotes array is captured by every handler, so slot i always sends emotes[i]
            // as read at Awake.
            emoteButtons[i].OnDown += () => OnEmoteActivate(index, emotes);
        }

        InputHandler.Instance.SetActiveGameplayState(true);

        //Set Steamworks VERSION
        
        controls.SetActive(false);
        m_steamworksControls.SetActive(true);
        
        spectateLeftButton.gameObject.SetActive(false);
        spectateRightButton.gameObject.SetActive(false);
        
        m_mobileSpectateDescription.SetActive(false);
        m_steamSpectateDescription.SetActive(true);
        
        // Passing true includes inactive children, and the found helper's object replaces the
        // serialized rocketUI, so the TEAMCTF branch of UpdateQualifiedCount later activates the
        // Steamworks rocket UI.
        m_steamRocketUI = m_steamworksControls.GetComponentInChildren<RocketUIHelper>(true);
        rocketUI = m_steamRocketUI.gameObject;
        
        // Steam emote icons are matched by object name, "Emote 1" to "Emote 4" mapping to slots 0
        // to 3; images with other names are left unchanged.
        m_steamEmoteIcons = m_steamworksControls.GetComponentsInChildren<Image>();
        
        for (int i = 0; i < m_steamEmoteIcons.Length; i++)
        {
            if (m_steamEmoteIcons[i].name == "Emote 1")
            {
                m_steamEmoteIcons[i].sprite = UIArtManager.Instance.GetSprite("EmoteIcons/"+ emotes[0] );   
            }
            else if (m_steamEmoteIcons[i].name == "Emote 2")
            {
                m_steamEmoteIcons[i].sprite = UIArtManager.Instance.GetSprite("EmoteIcons/"+ emotes[1] );
            } 
            else if (m_steamEmoteIcons[i].name == "Emote 3")
            {
                m_steamEmoteIcons[i].sprite = UIArtManager.Instance.GetSprite("EmoteIcons/"+ emotes[2] );
            }
            else if (m_steamEmoteIcons[i].name == "Emote 4")
            {
                m_steamEmoteIcons[i].sprite = UIArtManager.Instance.GetSprite("EmoteIcons/"+ emotes[3] );
            }
        }
       
        for (int i = 0; i < emoteButtons.Count; i++)
        {
            var index = i;
            
            // These actions are the ones updateEmoteInput invokes, so keyboard or gamepad emotes
            // go through the same OnEmoteActivate path as the buttons.
            m_emoteActions[i] = () => OnEmoteActivate(index, emotes);
        }
    }

    private void Start()
    {
        spectateLeftButton.OnPressed += OnPreviousSpectate;
        spectateRightButton.OnPressed += OnNextSpectate;
    }

    public void OnLeaveButton() 
    {
        MonoSingleton<MultiplayerRoomManager>.Instance.ManualLeave();
    }

    /// <summary>
    /// Only the GameTargetManager delegate is removed here, and only if that singleton still
    /// exists, since it may already be destroyed during scene teardown.
    /// </summary>
    private void OnDestroy()
    {
        if (MonoSingleton<GameTargetManager>.Instance != null)
        {
            MonoSingleton<GameTargetManager>.Instance.OnStartSpectate -= OnStartSpectate;
        }
    }

    public void OnPreviousSpectate() 
    {
        MonoSingleton<GameTargetManager>.Instance.PreviousSpectate();
    }

    public void OnNextSpectate() 
    {
        MonoSingleton<GameTargetManager>.Instance.NextSpectate();
    }
    
    private void OnPowerupCollected(PlayerRef player, int powerup)
    {
        // Powerup events arrive for every player; only the local player's pickup updates the
        // powerup HUD.
        if (player == MonoSingleton<GameTargetManager>.Instance.GetLocalPlayerID())
        {
            powerupController.PowerupChanged(powerup);
        }
    }

    private void OnStartSpectate() {
        // Leave is offered to eliminated players and tournament spectators; gameplay input and the
        // Steamworks controls are turned off because the player is no longer driving a character.
        var spectator =  MonoSingleton<GameTargetManager>.Instance.IsEliminated();
        
        leaveRoot.SetActive(spectator || TournamentMatchHandler.IsSpectator());
        controls.SetActive(false);
        playerQualified.SetActive(false);
        playerEliminated.SetActive(false);

        // The spectate panel is kept hidden while the round-finished panel is itself active; the
        // later check uses activeInHierarchy, so it also shows spectating when roundFinished is
        // active but a parent is inactive.
        var active = !roundFinished.activeSelf;
        spectateRoot.SetActive(active);

        InputHandler.Instance.SetActiveGameplayState(false);
        m_steamworksControls.SetActive(false);

        if(!roundFinished.activeInHierarchy)
            spectateRoot.SetActive(true);
    }
    

    //CHECK IF PLAYER IS LOCAL
    private void OnPlayerQualified(PlayerRef player, int round) {
        
        // Events arrive for every player; only the local player gets the banner and loses control
        // input.
        if(player == MonoSingleton<GameTargetManager>.Instance.GetLocalPlayerID()) {
            controls.SetActive(false);
            var handler = GetComponent<ActionHandler>();
            // The banner starts offset 1280 on x at alpha 0, then slides to the anchor over 0.3
            // seconds while fading in over 0.25, and is hidden after a 2 second delay.
            playerQualified.GetComponent<RectTransform>().anchoredPosition = new Vector3(1280, 0f);
            
            playerQualified.SetActive(true);
            playerQualified.GetComponent<CanvasGroup>().alpha = 0f;
            
            handler.MoveTo(playerQualified, Vector3.zero, 0.3f, TransformType.RECT_TRANSFORM, Easing.EasingType.QUINTIC_OUT);
            handler.FadeTo(playerQualified, 1f, 0.25f, Easing.EasingType.LINEAR);
            handler.Delay(2f).Func(gameObject, go => playerQualified.SetActive(false));

            InputHandler.Instance.SetActiveGameplayState(false);
            m_steamworksControls.SetActive(false);
        }
    }

    private void OnPlayerEliminated(PlayerRef player) 
    {
        if(player == MonoSingleton<GameTargetManager>.Instance.GetLocalPlayerID()) 
        {
            controls.SetActive(false);
            
            var handler = GetComponent<ActionHandler>();
            playerEliminated.GetComponent<RectTransform>().anchoredPosition = new Vector3(1280, 0f);
            
            playerEliminated.SetActive(true);
            playerEliminated.GetComponent<CanvasGroup>().alpha = 0f;
            
            // Unlike qualification, the slide and fade are each queued behind a 1 second Delay,
            // and the banner is hidden by a 3 second Delay.
            handler.Delay(1f).MoveTo(playerEliminated, Vector3.zero, 0.3f, TransformType.RECT_TRANSFORM, Easing.EasingType.QUINTIC_OUT);
            handler.Delay(1f).FadeTo(playerEliminated, 1f, 0.25f, Easing.EasingType.LINEAR);
            handler.Delay(3f).Func(gameObject, go => playerEliminated.SetActive(false));
            
            InputHandler.Instance.SetActiveGameplayState(false);
            m_steamworksControls.SetActive(false);
        }
    }

    /// <summary>
    /// Runs for every client on EventGameEnd, not just the local player, so the round-finished
    /// panel appears for spectators as well.
    /// </summary>
    private void OnRoundFinished(int round) {
        spectateRoot.SetActive(false);
        controls.SetActive(false);

        var handler = GetComponent<ActionHandler>();
        roundFinished.GetComponent<RectTransform>().anchoredPosition = new Vector3(1280, 0f);
        
        roundFinished.SetActive(true);
        roundFinished.GetComponent<CanvasGroup>().alpha = 0f;

        // After 1.5 seconds the spectate, eliminated and qualified panels are cleared so they do
        // not overlap the round-finished panel sliding in at the same delay.
        handler.Delay(1.5f).Func(gameObject, go => {
            spectateRoot.SetActive(false);
            playerEliminated.SetActive(false); 
            playerQualified.SetActive(false);
        });
        
        InputHandler.Instance.SetActiveGameplayState(false);
        
        handler.Delay(1.5f).MoveTo(roundFinished, Vector3.zero, 0.3f, TransformType.RECT_TRANSFORM, Easing.EasingType.QUINTIC_OUT);
        handler.Delay(1.5f).FadeTo(roundFinished, 1f, 0.25f, Easing.EasingType.LINEAR);
        
        m_steamworksControls.SetActive(false);
    }
    
    /// <summary>
    /// Input polling runs in Update, while HUD values that read the verified frame are refreshed in
    /// LateUpdate.
    /// </summary>
    private void Update()
    {
        updateSpectatedTarget();
        updateEmoteInput();
        updateLeaveInput();
    }

    private void updateSpectatedTarget()
    {
        // Spectate switching only works while the spectate panel is shown.
        if (!spectateRoot.activeSelf)
            return;

        // The d-pad wins; A and D are checked only when no d-pad direction was reported, and
        // GetKeyDown fires once per press.
        var dpad = InputHandler.Instance.GetDpadDirection(true);
        if (dpad == DpadDirection.none)
        {
            if(Input.GetKeyDown(KeyCode.A))
                dpad = DpadDirection.left;
            else if(Input.GetKeyDown(KeyCode.D))
                dpad = DpadDirection.right;
        }

        if (dpad == DpadDirection.right)
        {
            OnNextSpectate();
        }
        else if (dpad == DpadDirection.left)
        {
            OnPreviousSpectate();
        }
    }

    private void updateEmoteInput()
    {
        var emoteInput = InputHandler.Instance.GetEmoteInput();
        
        // The input value minus one selects the action slot, so an input whose integer value is 1
        // runs slot 0; nothing is sent while emoting is not allowed for the target.
        if(emoteInput != SelectedEmote.none && canOpenEmoteMenu)
        {
            m_emoteActions[(int)emoteInput-1].Invoke();
        }
    }

    private void updateLeaveInput()
    {
        if (!leaveRoot.activeSelf)
            return;

        // The leave panel hides itself after the OK press so that later frames do not call
        // ManualLeave again.
        if ( InputHandler.Instance.GetOkButtonInput() ) 
        {
            OnLeaveButton();
            leaveRoot.SetActive(false);
        }
    }

    /// <summary>
    /// Set once the HUD labels and panel colours for the level type have been filled in, so that
    /// setup runs at most once per scene.
    /// </summary>
    private bool initUI;
    void LateUpdate()
    {
        if (connectionIndicatorTimer > 0)
        {
            connectionIndicatorTimer -= Time.deltaTime;
            // The indicator is only hidden once the timer drops below zero; a timer landing
            // exactly on zero stops the countdown without hiding it.
            if (connectionIndicatorTimer < 0 && connectionIndicator.activeSelf == true)
            {
                NetUtils.SetActiveFast(connectionIndicator, false);
            }
        }

        CheckForNoEvent();
        // The order matters: the round timer writes the right label first, then
        // UpdateQualifiedCount overwrites it with counts for race and elimination levels, so only
        // team levels show the timer.
        UpdateRoundTimer();
        UpdateQualifiedCount();
        // The ping is scaled by 0.7 and truncated, so a reported ping of 100 is shown as "Ping
        // 70".
        pingLabel.text = "Ping "+ (int)(MonoSingleton<MultiplayerRoomManager>.Instance.GetPing() * 0.7f);

        HandleEmotes();
        InitControls();
    }

    private void InitControls()
    {
        if (!initControls)
        {
            initControls = true;
            // Positions and scale come from PlayerPrefs with built-in defaults; the emote
            // selection menu is placed relative to the emote button, with its offset scaled like
            // the buttons.
            float scale = PlayerPrefs.GetFloat("BUTTON_SIZE", 1f);

            Vector3 scaleVect = new Vector3(scale, scale, scale);

            Vector2 thumbstickPos, jumpPos, emotePos, emoteControlPos;
            thumbstickPos.x = PlayerPrefs.GetFloat("CONTROL_STICK_X", 150f);
            thumbstickPos.y = PlayerPrefs.GetFloat("CONTROL_STICK_Y", 150f);

            jumpPos.x = PlayerPrefs.GetFloat("CONTROL_JUMP_X", -150f);
            jumpPos.y = PlayerPrefs.GetFloat("CONTROL_JUMP_Y", 150f);

            emotePos.x = PlayerPrefs.GetFloat("CONTROL_EMOTE_X", -114f);
            emotePos.y = PlayerPrefs.GetFloat("CONTROL_EMOTE_Y", 355f);

            // With scale 1.5 and the default emote position (-114, 355), the offset becomes (-66,
            // 67.5), which places the menu at (-180, 422.5).
            emoteControlPos = emotePos + new Vector2(-44f, 45f) * scale;
            
            emoteSelectRoot.GetComponent<RectTransform>().anchoredPosition = emoteControlPos;
            emoteSelectRoot.transform.localScale = scaleVect;

            control_thumbstick.anchoredPosition = thumbstickPos;
            control_jumpButton.anchoredPosition = jumpPos;
            control_emoteButton.anchoredPosition = emotePos;

            control_thumbstick.localScale = scaleVect;
            control_jumpButton.localScale = scaleVect;
            control_emoteButton.localScale = scaleVect;
        }
    }

    void OnEmoteMenuOpen()
    {
        if (canOpenEmoteMenu)
        {
            emoteSelectRoot.SetActive(true);
            emoteButton.gameObject.SetActive(false);
        }
    }

    public void OnCloseEmoteDisplay()
    {
        emoteSelectRoot.SetActive(false);
        emoteButton.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Closes the selection menu first, so a button tap and a keyboard emote both leave the HUD in
    /// the same state.
    /// </summary>
    void OnEmoteActivate(int emoteIndex, string[] emotes)
    {
        emoteSelectRoot.SetActive(false);
        emoteButton.gameObject.SetActive(true);

        var emoteID = emotes[emoteIndex];

        var emote = MonoSingleton<SkinManager>.Instance.GetEmote(emoteID);

        // The emote is sent for the current target's entity; when there is no target, no command
        // is sent, but the menu has already been closed.
        PlayerVisualController localFG = MonoSingleton<GameTargetManager>.Instance.GetTarget();

        if (localFG != null)
        {
            var foxEntity = localFG.GetEntity();
            var c = new CommandEmote() { fgEntity = foxEntity, emoteID = emote.ID };
            QuantumRunner.Default.Game.SendCommand(c);
        }
    }

    void HandleEmotes()
    {        
    }

    private bool canOpenEmoteMenu;
    /// <summary>
    /// Only changes for the current target's player; both the mobile emote button and the
    /// Steamworks emote canvas dim to 0.5 when emoting is not allowed and return to 1 when it is.
    /// </summary>
    private void OnEmoteStateChanged(PlayerRef player, bool active)
    {
        PlayerVisualController localFG = MonoSingleton<GameTargetManager>.Instance.GetTarget();
        if (localFG != null && localFG.GetPlayer() == player)
        {
            canOpenEmoteMenu = active;

            if (active)
            {
                emoteButton.GetComponent<CanvasGroup>().alpha = 1f;
            }
            else
            {
                emoteButton.GetComponent<CanvasGroup>().alpha = 0.5f;
            }

            m_emoteCanvas.alpha = active ? 1.0f : 0.5f;
        }
    }
    
        
    //ADDITIONAL CHECK TO MAKE SURE THAT WAITING PANEL GETS HIDDEN, IF THERE IS SLOW DEVICE
    private unsafe void CheckForNoEvent()
    {
        // Fallback for when the start events were missed: once the verified frame is more than one
        // frame past GameStartFrame and the game has not ended, the waiting panel is swapped for
        // the HUD.
        if (waitingRoot.activeSelf)
        {
            var game = QuantumRunner.Default?.Game;
            var frame = game?.Frames.Verified;
            if (frame == null) return;
            if (!frame.Global->GameEnd && frame.Global->FrameTimer > frame.RuntimeConfig.GameStartFrame + 1)
            {
                waitingRoot.SetActive(false);
                controls.SetActive(true);
                hudRoot.SetActive(true);
                HideTimer();
                // Uses the first local player; if that player is already in the Eliminated list,
                // or this client is a tournament spectator, it moves straight to spectating.
                PlayerRef player = game.GetLocalPlayers()[0];
                if (frame.ResolveList(frame.Global->Eliminated).Contains(player) || TournamentMatchHandler.IsSpectator())
                    MonoSingleton<GameTargetManager>.Instance.NextSpectate();
                Debug.LogError("slow device, simulation started long time ago.");
            }
        }
    }
    
    private unsafe void UpdateQualifiedCount()
    {
        var game = QuantumRunner.Default?.Game;
        var frame = game?.Frames.Verified;

        if (frame != null)
        {
            // The map's user asset gives the level type, which picks both the one-time label setup
            // and the per-frame values shown.
            var level = frame.FindAsset<MapConfig>(frame.Map.UserAsset.Id);
            // Resets the right panel colour each frame where the counts replace the timer; team
            // levels keep the overtime tint the timer just set.
            if (level.type == LevelType.RACE || level.type == LevelType.ELIMINATION) rightPanelDescription.color = defaultColor;
           
            if (level.type == LevelType.RACE)
            {
                // Setup is skipped once the game has ended, so a client joining at game end does
                // not set up the objective panels.
                if (!initUI && !frame.Global->GameEnd)
                {
                    normalObjective.SetActive(true);
                    rightPanelHeader.text = LocalizationManager.GetTranslation("QUALIFIED_LABEL").ToUpper();
                    leftPanelDescription.text = LocalizationManager.GetTranslation("RACE_TO_FINISH").ToUpper();
                    introObjective.text = LocalizationManager.GetTranslation("RACE_TO_FINISH").ToUpper();

                    initUI = true;
                    for (var i = 0; i < colorPanels.Count; i++)
                    {
                        colorPanels[i].color = raceColor;
                    }
                }

                // For a race level the right panel shows finishers against the qualifying slots,
                // for example 4 winners of 10 slots as "4/10".
                var winners = frame.ResolveList(frame.Global->Winners);
                var qualifiedRequired = frame.Global->MaxQualified;
                rightPanelDescription.text = winners.Count + "/" + qualifiedRequired;

            }
            else if (level.type == LevelType.ELIMINATION)
            {
                if (!initUI && !frame.Global->GameEnd)
                {
                    normalObjective.SetActive(true);
                    initUI = true;
                    rightPanelHeader.text = LocalizationManager.GetTranslation("ELIMINATED_LABEL").ToUpper();
                    
                    if (SceneManager.GetActiveScene().name == "level15_laser")
                    {
                        leftPanelDescription.text = LocalizationManager.GetTranslation("AVOID_LASERS").ToUpper();
                        introObjective.text = LocalizationManager.GetTranslation("AVOID_LASERS").ToUpper();
                    }
                    else
                    {
                        leftPanelDescription.text = LocalizationManager.GetTranslation("DONT_FALL").ToUpper();
                        introObjective.text = LocalizationManager.GetTranslation("DONT_FALL").ToUpper();
                    }

                   
                    for (var i = 0; i < colorPanels.Count; i++)
                    {
                        colorPanels[i].color = eliminationColor;
                    }
                }

                // The label shows Losers against the non-qualifying slots: 20 round players with
                // 10 qualifying give a total of 10, so 3 losers read "3/10"; the Eliminated list
                // read into the qualified variable does not feed the label.
                var eliminated = frame.ResolveList(frame.Global->Losers);
                var qualified = frame.ResolveList(frame.Global->Eliminated);

                var qualifiedRequired = frame.Global->RoundPlayerCount - frame.Global->MaxQualified;
                rightPanelDescription.text = eliminated.Count + "/" + qualifiedRequired;

            }
            else if (level.type == LevelType.TEAMCOLLECT)
            {
                if (!initUI && !frame.Global->GameEnd)
                {
                    normalObjective.SetActive(true);
                    scoreRoot.SetActive(true);
                    leftPanelDescription.text = LocalizationManager.GetTranslation("SCORE_GOALS").ToUpper();
                    introObjective.text = LocalizationManager.GetTranslation("SCORE_GOALS").ToUpper();
                    initUI = true;
                    rightPanelHeader.text = LocalizationManager.GetTranslation("TIME").ToUpper();
                    for (var i = 0; i < colorPanels.Count; i++)
                    {
                        colorPanels[i].color = teamColor;
                    }
                }
                // Team levels show both team scores every frame and leave the right label to
                // UpdateRoundTimer.
                scoreALabel.text = frame.Global->TeamAScore.ToString();
                scoreBLabel.text = frame.Global->TeamBScore.ToString();
            }
            else if (level.type == LevelType.TEAMCTF)
            {
                if (!initUI && !frame.Global->GameEnd)
                {
                    normalObjective.SetActive(true);
                    scoreRoot.SetActive(true);
                    leftPanelDescription.text = LocalizationManager.GetTranslation("CAPTURE_FLAGS").ToUpper();
                    introObjective.text = LocalizationManager.GetTranslation("CAPTURE_FLAGS").ToUpper();
                    initUI = true;
                    rightPanelHeader.text = LocalizationManager.GetTranslation("TIME").ToUpper();
                    // rocketUI is the Steamworks rocket helper object chosen in Awake.
                    rocketUI.SetActive(true);
                    
                    for (var i = 0; i < colorPanels.Count; i++)
                    {
                        colorPanels[i].color = teamColor;
                    }
                }
                scoreALabel.text = frame.Global->TeamAScore.ToString();
                scoreBLabel.text = frame.Global->TeamBScore.ToString();
            }
        }
    }
    
    //UPDATES LABEL ON THE BACK OF THE TIMER
    private unsafe void UpdateRoundTimer()
    {
        var game = QuantumRunner.Default?.Game;
        var frame = game?.Frames.Verified;

        if (frame != null)
        {
            var level = frame.FindAsset<MapConfig>(frame.Map.UserAsset.Id);
            
            // Remaining seconds are the round time minus elapsed frames divided by the update
            // rate, in integer division; with a round time of 120, an update rate of 60 and 610
            // elapsed frames, 610 / 60 is 10 and the timer is 110.
            var roundMax = frame.Global->RoundTime;
            int passedFrames = frame.Global->FrameTimer - frame.RuntimeConfig.GameStartFrame;
            int timer = roundMax - passedFrames / frame.UpdateRate;
            // The shown value is clamped to the map's own RoundTime, so it cannot exceed the
            // level's configured length even if the global round time is larger.
            int displayTimer = Mathf.Clamp(timer, 0, level.RoundTime);
            
            // A negative timer switches the label to OVERTIME in the elimination colour and
            // returns before the default colour is restored.
            if (timer < 0)
            {
                rightPanelDescription.text = LocalizationManager.GetTranslation("OVERTIME");
                rightPanelDescription.color = eliminationColor;
            
                return;
            }
            rightPanelDescription.color = defaultColor;
            rightPanelDescription.text = displayTimer+"s";
        }
    }

    //CHANGES TEXT LABEL IN THE CENTER
    public void OnGameStarting(int seconds)
    {
        startTimerLabel.text = seconds.ToString();
    }

    public void OnGameStart() 
    {
        // GO stays visible for the 1 second delay inside HideTimer before the timer fades out.
        startTimerLabel.text = LocalizationManager.GetTranslation("GO");
        
        HideTimer();
    }

    public void OnLevelPicked()
    {
        // Points the level display inside the waiting panel at the active scene's name.
        waitingRoot.GetComponentInChildren<LevelDisplayController>().TargetToLevel(SceneManager.GetActiveScene().name);
    }

    //ON LEVEL INTRO
    public void OnLevelIntroStart()
    {
        //SHOW LEVEL INTRO
        levelName.text = MonoSingleton<LevelManager>.Instance.GetLevel(SceneManager.GetActiveScene().name)
                             .friendlyName.ToUpper();
        var handler = gameObject.GetComponent<ActionHandler>();
        // Over one second the circle mask padding grows from 720 to 2500 with a sine-out curve, so
        // t = 0 gives 720 and t = 1 gives 2500; the waiting panel is disabled as the reveal ends.
        handler.Func(gameObject, go => { }, (go, t) => circleMask.SetPadding((int)Mathf.Lerp(720, 2500, Easing.SineOut(t))), 1f);
        handler.Delay(1f).Disable(waitingRoot);
        levelIntro.SetActive(true);
    }
    
      //ON GAME STARTS
    public void OnStartTimer()
    {
        //SHOW HUD
        hudRoot.SetActive(true);
        // The intro panel is closed when the start countdown begins, and tournament spectators are
        // moved to a spectate target at this point.
        levelIntro.SetActive(false);

        if (TournamentMatchHandler.IsSpectator())
            MonoSingleton<GameTargetManager>.Instance.NextSpectate();
    }

    public void OnExitButton()
    {
        MonoSingleton<MultiplayerRoomManager>.Instance.ManualLeave();
    }
    
    //ANIMATE AND HIDE
    void HideTimer()
    {
        // After a 1 second delay the start timer fades out over 0.3 seconds and is then disabled;
        // the delay is counted from the call, which comes from either OnGameStart or
        // CheckForNoEvent.
        gameObject.GetComponent<ActionHandler>().Delay(1f)
            .FadeTo(startTimer, 1f, 0f, 0.3f, Easing.EasingType.LINEAR)
            .Disable(startTimer);
    }
}
