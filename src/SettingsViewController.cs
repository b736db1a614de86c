/*
 * Drives a settings screen. It reads saved choices from PlayerPrefs into fields and labels. Each
 * button handler changes one field, updates its label and writes the new value to PlayerPrefs, and
 * graphics handlers also apply the value to Unity at once. Start builds the lists of window
 * resolutions and frame-rate targets and must run before LoadFromPlayerPrefs, which reads the
 * native resolution that Start finds. The cyclers for resolution, anti-aliasing, controller glyphs
 * and frame rate step an index through a fixed list and wrap at both ends. Prefs are written to
 * disk when the view is disabled.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NORDERIO;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SettingsViewController : MonoBehaviour
{
    /// <summary>
    /// Raised after MUSIC_VOLUME is written, so subscribers can react to the new music level; it is
    /// null when nothing has subscribed.
    /// </summary>
    public static Action OnChangeMusicVolume;
    /// <summary>
    /// Scale of the display's native size applied by SetResolutionValue, kept between 0.5 and 1 and
    /// rounded to hundredths; saved under RESOLUTION.
    /// </summary>
    public float resolution = 0.75f;
    /// <summary>
    /// Amount each resolution-scale button adds or removes; with the defaults, 0.75 moves to 0.8 or
    /// 0.7.
    /// </summary>
    public float resolutionStep = 0.05f;
    /// <summary>
    /// Shadow quality level: 0 is off, 1 low and 2 high, cycled by OnToggleShadows.
    /// </summary>
    public int shadows = 1;
    public bool shaders = true;
    bool playerNames = true;
    bool playerEmotes = true;
    bool targetedAds = true;
    bool dynamicControlStick = true;
    bool touchInput = true;
    bool m_fullscreen = true;
    bool m_vsync = true;
    int m_targetFramerate = 60;
    /// <summary>
    /// Index into m_antialiasingLevels, not a sample count; the default 1 means 2x.
    /// </summary>
    int m_antialiasing = 1;
    /// <summary>
    /// Sample counts handed to QualitySettings.antiAliasing, where 0 means off.
    /// </summary>
    List<int> m_antialiasingLevels = new List<int>() { 0, 2, 4, 8 };
    /// <summary>
    /// Position of m_currentResolution in m_availableResolutions, or -1 when the saved size is not
    /// in the list.
    /// </summary>
    int m_selectedResolution;
    List<displayResolution> m_availableResolutions = new List<displayResolution>();
    displayResolution m_nativeResolution;
    displayResolution m_currentResolution;
    ControllerType m_selectedControllerIcons = ControllerType.XboxController;
    /// <summary>
    /// Cycle order for controller glyph overrides; the buttons wrap from the last entry back to the
    /// first and the other way.
    /// </summary>
    List<ControllerType> m_availableControllerIcons = new List<ControllerType>() { ControllerType.GenericController, ControllerType.XboxController, ControllerType.PlaystationController, ControllerType.SwitchController };
    /// <summary>
    /// Start replaces this list with the full set of frame-rate targets before any FPS button can
    /// use it.
    /// </summary>
    List<int> m_availableFPSModes = new List<int>() { 30, 60, };

    public TMPro.TextMeshProUGUI resolutionValueText;
    public TMPro.TextMeshProUGUI shadowsValueText;
    public TMPro.TextMeshProUGUI shaderValueText;
    public TMPro.TextMeshProUGUI nameValueText;
    public TMPro.TextMeshProUGUI emoteValueText;
    public TMPro.TextMeshProUGUI adValueText;
    public TMPro.TextMeshProUGUI controlStickValueText;
    public TMPro.TextMeshProUGUI controlDeviceValueText;

    public TMPro.TextMeshProUGUI regionDisplay;
    public TMPro.TextMeshProUGUI versionText;
    public Slider soundVolumeSlider;
    public Slider musicVolumeSlider;
    public TMPro.TextMeshProUGUI languageDisplay;
    public List<GameObject> disableIOS;
    public List<GameObject> disableAndroid;
    public GameObject googleLoginButton;
    public GameObject googleLogoutButton;
    public TMPro.TextMeshProUGUI googleStatus;

    public GameObject facebookLoginButton;
    public GameObject facebookLogoutButton;
    public TMPro.TextMeshProUGUI facebookStatus;

    public GameObject appleLoginButton;
    public GameObject appleLogoutButton;
    public TMPro.TextMeshProUGUI appleStatus;

    public GameObject debugButton;

    [Header("Steam version stuff")]
    public List<GameObject> DisableOnSteam;
    public List<GameObject> EnableOnSteam;

    public TMP_Text VsyncText;
    public TMP_Text FullscreenText;
    public TMP_Text antialiasingText;
    public TMP_Text resolutionText;
    public TMP_Text controllerIconsText;
    public TMP_Text targetFPSText;
    public Slider gamepadSensitivitySlider;
    public Slider mouseSensitivitySlider;



    // Start is called before the first frame update
    void Start()
    {
        // Screen.resolutions can list the same size several times, once per refresh rate.
        Resolution[] resolutions = Screen.resolutions;

        for (int i = 0; i < resolutions.Length; i++)
        {
            // displayResolution compares only width and height, so 1920x1080 at 60 Hz and
            // 1920x1080 at 144 Hz become a single entry.
            if (!doesListContain(m_availableResolutions, resolutions[i]))
            {
                m_availableResolutions.Add(new displayResolution(resolutions[i]));
            }
        }


        // The loop has no break, so if several entries match the monitor's size the last one wins;
        // both fields then refer to the same list object.
        for (int i = 0; i < m_availableResolutions.Count; i++)
        {
            if (m_availableResolutions[i].Width == Display.main.systemWidth && m_availableResolutions[i].Height == Display.main.systemHeight)
            {
                m_nativeResolution = m_availableResolutions[i];
                m_currentResolution = m_availableResolutions[i];

            }
        }

        // When the monitor's size is not among the listed modes, the current window size becomes
        // the native size and is added to the list so the cycler can reach it.
        if (m_nativeResolution == null)
        {
            m_nativeResolution = new displayResolution(Screen.width, Screen.height);
            m_currentResolution = m_nativeResolution;

            if (!doesListContain(m_availableResolutions, m_currentResolution))
            {
                m_availableResolutions.Add(m_currentResolution);
            }
        }

        // The list is rebuilt from scratch rather than appended to, because OnLanguageButton calls
        // Start again and appending would repeat every rate.
        m_availableFPSModes = new List<int>() { 30, 60 };
        m_availableFPSModes.Add(75);
        m_availableFPSModes.Add(120);
        m_availableFPSModes.Add(144);
        m_availableFPSModes.Add(165);
        m_availableFPSModes.Add(170);
        m_availableFPSModes.Add(175);
        m_availableFPSModes.Add(180);
        m_availableFPSModes.Add(200);
        m_availableFPSModes.Add(240);
        m_availableFPSModes.Add(280);
        m_availableFPSModes.Add(360);
        m_availableFPSModes.Add(480);


        // Rebuilt here so that rerunning Start after a language change also relabels the version
        // line.
        versionText.text = I2.Loc.LocalizationManager.GetTranslation("GAME_VERSION") + " " + MultiplayerRoomManager.GetVersion();
        // Must stay after the resolution setup, because LoadFromPlayerPrefs uses
        // m_nativeResolution for its defaults.
        LoadFromPlayerPrefs();
    }

    /// <summary>
    /// Linear search by width and height only; it returns true on the first match and false for an
    /// empty list.
    /// </summary>
    bool doesListContain(List<displayResolution> displayResolutions, Resolution resolution)
    {
        for (int i = 0; i < displayResolutions.Count; i++)
        {
            if (displayResolutions[i].IsSameResolution(resolution))
                return true;
        }
        return false;
    }

    bool doesListContain(List<displayResolution> displayResolutions, displayResolution displayResolution)
    {
        for (int i = 0; i < displayResolutions.Count; i++)
        {
            if (displayResolutions[i].IsSameResolution(displayResolution))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the first index whose width and height match, or -1; callers keep -1 in
    /// m_selectedResolution, and the cycle buttons move off it.
    /// </summary>
    int getResolutionIndexFromList(List<displayResolution> displayResolutions, displayResolution displayResolution)
    {
        for (int i = 0; i < displayResolutions.Count; i++)
        {
            if (displayResolutions[i].IsSameResolution(displayResolution))
                return i;
        }
        return -1;
    }

    private void OnEnable()
    {
        // The debug button is shown only when the backend is set to the TEST server.
        bool isTest = Backend.Instance.ServerType == ServerType.TEST;
        debugButton.SetActive(isTest);
        // PHOTON_REGION falls back to EU when nothing is saved; OnRegionButton writes the same
        // key.
        regionDisplay.text = "Server: "  + PlayerPrefs.GetString("PHOTON_REGION", "EU");



        // Runs on every enable with no platform check, hiding each object in DisableOnSteam and
        // showing each in EnableOnSteam.
        for (int i = 0; i < DisableOnSteam.Count; i++)
        {
            DisableOnSteam[i].SetActive(false);
        }

        for (int i = 0; i < EnableOnSteam.Count; i++)
        {
            EnableOnSteam[i].SetActive(true);
        }



        UpdateLinkStatuses();
    }

    public void LateUpdate()
    {
        // Set every frame so the label follows a language change made anywhere, including in the
        // language popup.
        languageDisplay.text = I2.Loc.LocalizationManager.CurrentLanguage;
    }

    private void OnDisable()
    {
        // The Set calls in this class only stage values; Save writes them to disk once when the
        // view closes. The region handler also saves on its own.
        PlayerPrefs.Save();
    }

    public void OnDebugButton()
    {
        MenuStateController.Instance.OpenState("DEBUG_VIEW");
    }

    /// <summary>
    /// Precondition: Start has filled m_availableResolutions and m_nativeResolution. A missing key
    /// falls back to the current field, the slider value or a literal default, so a first run shows
    /// those defaults.
    /// </summary>
    void LoadFromPlayerPrefs()
    {
        shadows = PlayerPrefs.GetInt("SHADOW_SETTING", 1);
        // Values other than 0, 1 or 2 leave the label unchanged.
        if (shadows == 0)
        {
            shadowsValueText.text = I2.Loc.LocalizationManager.GetTranslation("OFF");
        }
        else if (shadows == 1)
        {
            shadowsValueText.text = I2.Loc.LocalizationManager.GetTranslation("LOW");
        }
        else if (shadows == 2)
        {
            shadowsValueText.text = I2.Loc.LocalizationManager.GetTranslation("HIGH");
        }

        playerNames = PlayerPrefs.GetInt("PLAYER_NAMES", playerNames ? 1 : 1) > 0;
        nameValueText.text = playerNames ? I2.Loc.LocalizationManager.GetTranslation("ON") : I2.Loc.LocalizationManager.GetTranslation("OFF");

        playerEmotes = PlayerPrefs.GetInt("PLAYER_EMOTES", playerNames ? 1 : 1) > 0;
        emoteValueText.text = playerEmotes ? I2.Loc.LocalizationManager.GetTranslation("ON") : I2.Loc.LocalizationManager.GetTranslation("OFF");

        targetedAds = PlayerPrefs.GetInt("TARGETED_ADS", targetedAds ? 1 : 1) > 0;
        adValueText.text = targetedAds ? I2.Loc.LocalizationManager.GetTranslation("ON") : I2.Loc.LocalizationManager.GetTranslation("OFF");

        dynamicControlStick = PlayerPrefs.GetInt("DYNAMIC_STICK", dynamicControlStick ? 1 : 1) > 0;
        controlStickValueText.text = dynamicControlStick ? I2.Loc.LocalizationManager.GetTranslation("DYNAMIC") : I2.Loc.LocalizationManager.GetTranslation("STATIC");

        // 1 means touch and 0 means gamepad, matching what OnToggleControlDevice writes.
        touchInput = PlayerPrefs.GetInt("INPUT_DEVICE", 1) > 0;
        controlDeviceValueText.text = touchInput ? I2.Loc.LocalizationManager.GetTranslation("TOUCH") : I2.Loc.LocalizationManager.GetTranslation("GAMEPAD");

        resolution = PlayerPrefs.GetFloat("RESOLUTION", resolution);
        // Shown as a percentage, so 0.75 reads 75%.
        resolutionValueText.text = (resolution * 100.0f) + "%";

        // Unlike SetValueWithoutNotify below, assigning value raises the slider's onValueChanged
        // when the value differs, so any handler wired to it runs during loading.
        soundVolumeSlider.value = PlayerPrefs.GetFloat("SOUND_VOLUME", soundVolumeSlider.value);
        musicVolumeSlider.value = PlayerPrefs.GetFloat("MUSIC_VOLUME", musicVolumeSlider.value);

        m_fullscreen = PlayerPrefs.GetInt("FULLSCREEN", (m_fullscreen == true ? 1 : 0)) == 1 ? true : false;
        m_vsync = PlayerPrefs.GetInt("VSYNC", (m_vsync == true ? 1 : 0)) == 1 ? true : false;
        // Read as an index, so it must be 0 to 3 to index m_antialiasingLevels below.
        m_antialiasing = PlayerPrefs.GetInt("ANTIALIASING", m_antialiasing);
        m_targetFramerate = PlayerPrefs.GetInt("FPS", m_targetFramerate);
        m_selectedControllerIcons = (ControllerType)PlayerPrefs.GetInt("CONTROLLER_GLYPHS", (int)m_selectedControllerIcons);
        int gamepadSensitivity = PlayerPrefs.GetInt("CONTROLLER_SENSITIVITY", 2);
        int mouseSensitivity = PlayerPrefs.GetInt("MOUSE_SENSITIVITY", 2);

        // Defaults to the native size, so without a saved size the native entry is selected.
        int nativeWidth = PlayerPrefs.GetInt("RESOLUTION_WIDTH", m_nativeResolution.Width);
        int nativeHeight = PlayerPrefs.GetInt("RESOLUTION_HEIGHT", m_nativeResolution.Height);
        displayResolution savedResolution = new displayResolution(nativeWidth, nativeHeight);


        m_selectedResolution = getResolutionIndexFromList(m_availableResolutions, savedResolution);
        // When the saved size is no longer offered, the native resolution is shown and
        // m_selectedResolution stays -1.
        m_currentResolution = m_selectedResolution != -1 ? m_availableResolutions[m_selectedResolution] : m_nativeResolution;

        resolutionText.SetText(string.Format("{0} x {1}", m_currentResolution.Width, m_currentResolution.Height));
        antialiasingText.SetText(m_antialiasing == 0 ? I2.Loc.LocalizationManager.GetTranslation("DISABLED") : m_antialiasingLevels[m_antialiasing] + "x");
        controllerIconsText.SetText(NORDERIO.InputHandler.Instance.GetControllerTypeName(m_selectedControllerIcons));
        // With vsync on, the label shows the monitor's refresh rate in gray instead of the chosen
        // target, because the target is not in effect.
        targetFPSText.SetText(m_vsync ? Screen.currentResolution.refreshRate.ToString() : m_targetFramerate.ToString());
        targetFPSText.color = m_vsync ? Color.gray : Color.white;

        // With raycastTarget off, these labels do not catch pointer events, so clicks pass through
        // to the elements beneath them.
        VsyncText.raycastTarget = false;
        FullscreenText.raycastTarget = false;

        VsyncText.SetText(m_vsync ? I2.Loc.LocalizationManager.GetTranslation("ENABLED") : I2.Loc.LocalizationManager.GetTranslation("DISABLED"));
        FullscreenText.SetText(m_fullscreen ? I2.Loc.LocalizationManager.GetTranslation("ENABLED") : I2.Loc.LocalizationManager.GetTranslation("DISABLED"));


        // SetValueWithoutNotify does not raise onValueChanged, so loading does not write the
        // values straight back or call InputHandler.
        gamepadSensitivitySlider.SetValueWithoutNotify(gamepadSensitivity);
        mouseSensitivitySlider.SetValueWithoutNotify(mouseSensitivity);
    }

    #region Resolution
    /// <summary>
    /// With 5 entries, index 4 wraps to 0; starting from -1, the index goes to 0.
    /// </summary>
    public void Button_NextPCResolution()
    {
        m_selectedResolution++;
        if (m_selectedResolution >= m_availableResolutions.Count)
        {
            m_selectedResolution = 0;
        }

        refreshPCResolution();
    }

    /// <summary>
    /// Starting from -1, the index becomes -2, which wraps to the last entry.
    /// </summary>
    public void Button_PreviousPCResolution()
    {
        m_selectedResolution--;
        if (m_selectedResolution < 0)
        {
            m_selectedResolution = m_availableResolutions.Count - 1;
        }
        refreshPCResolution();
    }

    void refreshPCResolution()
    {
        // Width and height are saved instead of the index, because the list's order and contents
        // depend on the monitor; LoadFromPlayerPrefs maps them back to an index.
        m_currentResolution = m_availableResolutions[m_selectedResolution];
        resolutionText.SetText(string.Format("{0} x {1}", m_currentResolution.Width, m_currentResolution.Height));
        PlayerPrefs.SetInt("RESOLUTION_WIDTH", m_currentResolution.Width);
        PlayerPrefs.SetInt("RESOLUTION_HEIGHT", m_currentResolution.Height);
        // Applies the size at once and keeps the current fullscreen choice.
        Screen.SetResolution(m_currentResolution.Width, m_currentResolution.Height, m_fullscreen);


    }
    #endregion

    #region Anti-Aliasing
    /// <summary>
    /// Cycles through 0, 2, 4 and 8 samples, then back to 0.
    /// </summary>
    public void Button_NextAntialiasing()
    {
        m_antialiasing++;
        if (m_antialiasing >= m_antialiasingLevels.Count)
        {
            m_antialiasing = 0;
        }

        refreshAntialiasing();
    }

    public void Button_PreviousAntialiasing()
    {
        m_antialiasing--;
        if (m_antialiasing < 0)
        {
            m_antialiasing = m_antialiasingLevels.Count - 1;
        }
        refreshAntialiasing();
    }

    void refreshAntialiasing()
    {
        // Index 2 shows 4x and sets 4 samples; index 0 shows the disabled label and turns
        // anti-aliasing off.
        antialiasingText.SetText(m_antialiasing == 0 ? I2.Loc.LocalizationManager.GetTranslation("DISABLED") : m_antialiasingLevels[m_antialiasing] + "x");
        // The index is stored, not the sample count, which is what LoadFromPlayerPrefs expects.
        PlayerPrefs.SetInt("ANTIALIASING", m_antialiasing);
        QualitySettings.antiAliasing = m_antialiasingLevels[m_antialiasing];
    }
    #endregion

    #region Vsync
    public void ToggleVsync()
    {
        m_vsync = !m_vsync;
        VsyncText.SetText(m_vsync ? I2.Loc.LocalizationManager.GetTranslation("ENABLED") : I2.Loc.LocalizationManager.GetTranslation("DISABLED"));

        targetFPSText.SetText(m_vsync ? Screen.currentResolution.refreshRate.ToString() : m_targetFramerate.ToString());
        targetFPSText.color = m_vsync ? Color.gray : Color.white;
        PlayerPrefs.SetInt("VSYNC", m_vsync ? 1 : 0);
        // A vSyncCount of 1 waits for each vertical blank, and while it is nonzero Unity ignores
        // Application.targetFrameRate; the FPS buttons are therefore locked while vsync is on.
        QualitySettings.vSyncCount = m_vsync ? 1 : 0;

    }


    #endregion

    #region Fullscreen
    public void ToggleFullscreen()
    {
        m_fullscreen = !m_fullscreen;
        FullscreenText.SetText(m_fullscreen ? I2.Loc.LocalizationManager.GetTranslation("ENABLED") : I2.Loc.LocalizationManager.GetTranslation("DISABLED"));
        PlayerPrefs.SetInt("FULLSCREEN", m_fullscreen ? 1 : 0);
        // Reapplies the current width and height so that only the window mode changes.
        Screen.SetResolution(m_currentResolution.Width, m_currentResolution.Height, m_fullscreen);
    }
    #endregion

    #region Input Icons
    public void Button_NextControllerGlyphType()
    {
        // If the current glyph type is not in the list, index stays 0, so Next lands on the second
        // entry.
        int index = 0;
        for (int i = 0; i < m_availableControllerIcons.Count; i++)
        {
            if (m_availableControllerIcons[i] == m_selectedControllerIcons)
            {
                index = i;
                break;
            }
        }
        index++;

        if (index >= m_availableControllerIcons.Count)
        {
            index = 0;
        }
        m_selectedControllerIcons = m_availableControllerIcons[index];
        refreshControllerIcons();
    }

    public void Button_PreviousControllerGlyphType()
    {
        // Same search as Next; an unknown current type counts as index 0 and so wraps to the last
        // entry.
        int index = 0;
        for (int i = 0; i < m_availableControllerIcons.Count; i++)
        {
            if (m_availableControllerIcons[i] == m_selectedControllerIcons)
            {
                index = i;
                break;
            }
        }
        index--;
        if (index < 0)
        {
            index = m_availableControllerIcons.Count - 1;
        }
        m_selectedControllerIcons = m_availableControllerIcons[index];
        refreshControllerIcons();
    }

    void refreshControllerIcons()
    {
        controllerIconsText.SetText(InputHandler.Instance.GetControllerTypeName(m_selectedControllerIcons));
        // Stored as the enum's integer value, which LoadFromPlayerPrefs casts back.
        PlayerPrefs.SetInt("CONTROLLER_GLYPHS", (int)m_selectedControllerIcons);
        InputHandler.Instance.SetControllerOverrideGlyphs(m_selectedControllerIcons);
    }
    #endregion

    #region FPS
    public void Button_NextFPSMode()
    {
        // Frame-rate choices are locked while vsync is on.
        if (m_vsync)
            return;
        // A target missing from the list, such as a saved 90, counts as index 0, so Next gives 60
        // and Previous wraps to 480.
        int index = 0;
        for (int i = 0; i < m_availableFPSModes.Count; i++)
        {
            if (m_availableFPSModes[i] == m_targetFramerate)
            {
                index = i;
                break;
            }
        }
        index++;

        if (index >= m_availableFPSModes.Count)
        {
            index = 0;
        }
        m_targetFramerate = m_availableFPSModes[index];
        refreshFPSMode();
    }

    public void Button_PreviousFPSMode()
    {
        if (m_vsync)
            return;
        int index = 0;
        for (int i = 0; i < m_availableFPSModes.Count; i++)
        {
            if (m_availableFPSModes[i] == m_targetFramerate)
            {
                index = i;
                break;
            }
        }
        index--;
        if (index < 0)
        {
            index = m_availableFPSModes.Count - 1;
        }
        m_targetFramerate = m_availableFPSModes[index];
        refreshFPSMode();
    }

    void refreshFPSMode()
    {
        // m_vsync is false whenever this runs, because both callers return early when it is on.
        targetFPSText.SetText(m_vsync ? Screen.currentResolution.refreshRate.ToString() : m_targetFramerate.ToString());
        targetFPSText.color = m_vsync ? Color.gray : Color.white;
        PlayerPrefs.SetInt("FPS", m_targetFramerate);

        // Applied at once.
        Application.targetFrameRate = m_targetFramerate;
    }
    #endregion

    public void OnControllerSensitivityChanged()
    {
        // The slider value is truncated to an int, so 2.7 is stored as 2.
        PlayerPrefs.SetInt("CONTROLLER_SENSITIVITY", (int)gamepadSensitivitySlider.value);
        // The pref is written before this call, so the stored value is already current when
        // InputHandler refreshes.
        InputHandler.Instance.UpdateSensitivitySettings();
    }

    public void OnMouseSensitivityChanged()
    {
        PlayerPrefs.SetInt("MOUSE_SENSITIVITY", (int)mouseSensitivitySlider.value);
        InputHandler.Instance.UpdateSensitivitySettings();
    }

    public void OnSoundVolumeChanged()
    {
        PlayerPrefs.SetFloat("SOUND_VOLUME", soundVolumeSlider.value);
        SoundManager.Instance.SetVolume();
    }

    public void OnMusicVolumeChanged()
    {
        // Written before the event fires, so a listener that reads MUSIC_VOLUME sees the new
        // level.
        PlayerPrefs.SetFloat("MUSIC_VOLUME", musicVolumeSlider.value);

        if (OnChangeMusicVolume != null)
        {
            OnChangeMusicVolume();
        }
    }

    public void OnToggleShaders()
    {
        shaders = !shaders;
        shaderValueText.text = shaders ? I2.Loc.LocalizationManager.GetTranslation("HIGH") : I2.Loc.LocalizationManager.GetTranslation("LOW");
        PlayerPrefs.SetInt("SHADERS", shaders ? 1 : 0);
    }

    public void OnRegionButton()
    {
        var popup = PopupManager.Instance.OpenPopup("RegionPopup");
        // The content text lists the choices offered.
        popup.SetHeaderAndContent(I2.Loc.LocalizationManager.GetTranslation("SELECT_REGION"), "EU, US, ASIA");

        // A listener is added each time the popup opens. The chosen region is saved at once rather
        // than waiting for OnDisable, and the label is read back from PlayerPrefs.
        popup.GetComponent<RegionPopupHelper>().OnRegionSubmit.AddListener(delegate (string region)
        {
            PlayerPrefs.SetString("PHOTON_REGION", region);
            regionDisplay.text = "Server: " + PlayerPrefs.GetString("PHOTON_REGION", "EU");
            PlayerPrefs.Save();
        });


    }

    public void OnPrivacyButton()
    {
        var popup = PopupManager.Instance.OpenPopup("PrivacySteamPopup");
        popup.SetHeaderAndContent(I2.Loc.LocalizationManager.GetTranslation("PRIVACY"), "");

    }

    /// <summary>
    /// true steps forward through 0, 1, 2 and back to 0; false steps back, so 0 goes to 2 (HIGH).
    /// </summary>
    public void OnToggleShadows(bool direction)
    {
        if (direction)
        {
            shadows++;
            if (shadows > 2)
            {
                shadows = 0;
            }
        }
        else
        {
            shadows--;
            if (shadows < 0)
            {
                shadows = 2;
            }
        }


        if (shadows == 0)
        {
            shadowsValueText.text = I2.Loc.LocalizationManager.GetTranslation("OFF");
        }
        else if (shadows == 1)
        {
            shadowsValueText.text = I2.Loc.LocalizationManager.GetTranslation("LOW");
        }
        else if (shadows == 2)
        {
            shadowsValueText.text = I2.Loc.LocalizationManager.GetTranslation("HIGH");
        }

        PlayerPrefs.SetInt("SHADOW_SETTING", shadows);
    }

    public void OnTogglePlayerNames()
    {
        playerNames = !playerNames;
        nameValueText.text = playerNames ? I2.Loc.LocalizationManager.GetTranslation("ON") : I2.Loc.LocalizationManager.GetTranslation("OFF");
        // Stored as 1 or 0; LoadFromPlayerPrefs treats any value above 0 as on.
        PlayerPrefs.SetInt("PLAYER_NAMES", playerNames ? 1 : 0);
    }

    public void OnTogglePlayerEmotes()
    {
        playerEmotes = !playerEmotes;
        emoteValueText.text = playerEmotes ? I2.Loc.LocalizationManager.GetTranslation("ON") : I2.Loc.LocalizationManager.GetTranslation("OFF");
        PlayerPrefs.SetInt("PLAYER_EMOTES", playerEmotes ? 1 : 0);
    }

    public void OnToggleTargetedAds()
    {
        targetedAds = !targetedAds;
        adValueText.text = targetedAds ? I2.Loc.LocalizationManager.GetTranslation("ON") : I2.Loc.LocalizationManager.GetTranslation("OFF");
        PlayerPrefs.SetInt("TARGETED_ADS", targetedAds ? 1 : 0);
    }

    public void OnToggleControlStick()
    {
        dynamicControlStick = !dynamicControlStick;
        controlStickValueText.text = dynamicControlStick ? I2.Loc.LocalizationManager.GetTranslation("DYNAMIC") : I2.Loc.LocalizationManager.GetTranslation("STATIC");
        PlayerPrefs.SetInt("DYNAMIC_STICK", dynamicControlStick ? 1 : 0);
    }

    public void OnToggleControlDevice()
    {
        touchInput = !touchInput;
        controlDeviceValueText.text = touchInput ? I2.Loc.LocalizationManager.GetTranslation("TOUCH") : I2.Loc.LocalizationManager.GetTranslation("GAMEPAD");
        PlayerPrefs.SetInt("INPUT_DEVICE", touchInput ? 1 : 0);
    }

    public void OnNextResolution()
    {
        // 0.95 plus 0.05 gives 1.0, and a further press stays at 1 because of the clamp.
        resolution = Mathf.Clamp(resolution + resolutionStep, 0.5f, 1f);
        SetResolutionValue();
    }

    public void OnPreviousResolution()
    {
        resolution = Mathf.Clamp(resolution - resolutionStep, 0.5f, 1f);
        SetResolutionValue();
    }

    public void OnLanguageButton()
    {
        var popup = PopupManager.Instance.OpenPopup("LanguagePopup");
        // On close, Start runs again to rebuild the lists, the version text and every label in the
        // new language, and then the link labels are translated again.
        popup.onClose += () =>
        {
            Start();
            UpdateLinkStatuses();
        };
    }

    void SetResolutionValue()
    {
        // Rounds to hundredths so that repeated float steps show 80% instead of a long fraction.
        resolution = Mathf.Round(resolution * 100.0f) / 100.0f;
        resolutionValueText.text = (resolution * 100.0f) + "%";

        PlayerPrefs.SetFloat("RESOLUTION", resolution);

        // Each size is the monitor's native size times the scale, truncated; 1920 x 1080 at 0.8
        // gives 1536 x 864.
        Screen.SetResolution(
            (int)(Display.main.systemWidth * resolution),
            (int)(Display.main.systemHeight * resolution),
            true);

        // The fullscreen flag for this call is false on the Windows player and true on every other
        // platform.
        bool value = Application.platform != RuntimePlatform.WindowsPlayer;
        Screen.SetResolution(
            (int)(Display.main.systemWidth * resolution),
            (int)(Display.main.systemHeight * resolution),
            value);
    }

    #region Google Login

    public void OnGoogleLinkButton()
    {

    }

    void TryLinkGoogle()
    {

    }
    public void OnDisconnectGoogleButton()
    {

    }

    public class SocialLinkResponse
    {
        public string Username { get; set; }
    }
    #endregion

    #region Facebook Login
    public void OnFacebookLinkButton()
    {


    }
    #endregion

    /// <summary>
    /// When a flag is false, the login button and a red not-connected label are shown; when it is
    /// true, the logout button and a green connected label are shown.
    /// </summary>
    public void UpdateLinkStatuses()
    {
        bool googleLinked = false;
        bool isApple = false;
        googleLoginButton.SetActive(!googleLinked);
        googleLogoutButton.SetActive(googleLinked);
        if (!googleLinked)
        {
            googleStatus.text = I2.Loc.LocalizationManager.GetTranslation("NOT_CONNECTED");
            googleStatus.color = Color.red;
        }
        else
        {
            googleStatus.text = I2.Loc.LocalizationManager.GetTranslation("CONNECTED");
            googleStatus.color = Color.green;
        }

        appleLoginButton.SetActive(!isApple);
        appleLogoutButton.SetActive(isApple);

        if (!isApple)
        {
            appleStatus.text = I2.Loc.LocalizationManager.GetTranslation("NOT_CONNECTED");
            appleStatus.color = Color.red;
        }
        else
        {
            appleStatus.text = I2.Loc.LocalizationManager.GetTranslation("CONNECTED");
            appleStatus.color = Color.green;
        }
    }

    /// <summary>
    /// A width and height pair used in place of Resolution, so entries compare by size alone and
    /// ignore refresh rate.
    /// </summary>
    private class displayResolution
    {
        public int Width;
        public int Height;

        public displayResolution(Resolution resolution)
        {
            Width = resolution.width;
            Height = resolution.height;
        }

        public displayResolution(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public bool IsSameResolution(displayResolution displayResolution)
        {
            return (Width == displayResolution.Width && Height == displayResolution.Height);
        }

        public bool IsSameResolution(Resolution resolution)
        {
            return (Width == resolution.width && Height == resolution.height);
        }
    }
}
