using AOT;
using Newtonsoft.Json.Linq;
using Steamworks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace NORDERIO
{
    /// <summary>
    /// Owns the Steamworks session for the process: starts the API, pumps its callbacks every
    /// frame, gets a backend session ticket and finalizes authorized purchases. Only one instance
    /// may ever initialize per play session.
    /// </summary>
    public class SteamHandler : MonoBehaviour
    {
        #region Extra debug
        /// <summary>
        /// Holds the delegate passed to native code so it stays referenced while the hook may still
        /// be called.
        /// </summary>
        protected SteamAPIWarningMessageHook_t m_SteamAPIWarningMessageHook;
        /// <summary>
        /// The attribute lets the static method be handed to native code under AOT builds such as
        /// IL2CPP.
        /// </summary>
        [MonoPInvokeCallback(typeof(SteamAPIWarningMessageHook_t))]
        protected static void SteamAPIDebugTextHook(int nSeverity, StringBuilder pchDebugText)
        {
            Debug.LogWarning(pchDebugText);
        }
        #endregion

        #region Callbacks, observers, actions and other listeners to delegates
        private Callback<ValidateAuthTicketResponse_t> m_validateAuthTicketResponse;
        private Callback<MicroTxnAuthorizationResponse_t> m_microtransactionsResponse;

        public Action<bool> OnMicrotransactionCompleted;
        #endregion

        #region Singleton here because we need to keep one instance
        public static bool ApplicationIsShuttingDown = false;
        protected static bool m_everInitialized = false;
        #endregion

        /// <summary>
        /// Stays true until a ticket is ready or authentication has failed for good; it is also set
        /// false when SteamAPI.Init fails.
        /// </summary>
        public bool WaitingForAuthentication = true;
        /// <summary>
        /// While true, the next ticket attempt starts at once; RetryAuth sets it false so that
        /// later attempts wait three seconds first.
        /// </summary>
        public bool RetryAuthentication = true;
        /// <summary>
        /// Replaced by setAuthenticationerror with a category prefix followed by the numeric auth
        /// response.
        /// </summary>
        public string AuthenticationErrorCode = "Error Code: 000";
        /// <summary>
        /// Hex form of the session ticket, two upper-case hex digits per byte; it stays empty until
        /// a ticket succeeds, and OnDestroy only ends the auth session when it is non-empty.
        /// </summary>
        public string SteamAuthenticationTicket = String.Empty;

        public AppId_t AppID = new AppId_t(1677740);
        /// <summary>
        /// Steam language names mapped to Web API codes. Values must stay unique, because
        /// buildLibrary inverts this table with Add and a repeated value would throw.
        /// </summary>
        private Dictionary<string, string> m_webAPILanguageCodes = new Dictionary<string, string>
        {
            { "arabic", "ar" },
            { "bulgarian", "bg" },
            { "schinese", "zh-CN" },
            { "tchinese", "zh-TW" },
            { "czech", "cs" },
            { "danish", "da" },
            { "dutch", "nl" },
            { "english", "en" },
            { "finnish", "fi" },
            { "french", "fr" },
            { "german", "de" },
            { "greek", "el" },
            { "hungarian", "hu" },
            { "italian", "it" },
            { "japanese", "ja" },
            { "koreana", "ko" },
            { "norwegian", "no" },
            { "polish", "pl" },
            { "portuguese", "pt" },
            { "brazilian", "pt-BR" },
            { "romanian", "ro" },
            { "russian", "ru" },
            { "spanish", "es" },
            { "latam", "es-419" },
            { "swedish", "sv" },
            { "thai", "th" },
            { "turkish", "tr" },
            { "ukrainian", "uk" },
            { "vietnamese", "vn" },
        };
        /// <summary>
        /// Reverse of the table above, built lazily on first use.
        /// </summary>
        private Dictionary<string, string> m_languageCodes;

        #region all aspects of Steam settings
        /// <summary>
        /// Runs before each play session, so the static flags are reset even when domain reload is
        /// turned off in the editor.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void InitOnPlayMode()
        {
            m_everInitialized = false;
            m_instance = null;
        }

        public bool Initialized { get; private set; }
        /// <summary>
        /// Valid only after SteamAPI.Init has succeeded.
        /// </summary>
        public CSteamID UserID { get { return SteamUser.GetSteamID(); } }
        /// <summary>
        /// For example, an ID of 76561198000000000 gives "steam_76561198000000000".
        /// </summary>
        public string UserIDString { get { return "steam_" + UserID.ToString(); } }

        public string UserNickname { get { return SteamFriends.GetPersonaName(); } }

        /// <summary>
        /// Returns the current game's language code in the same format that you set up through Steamworks.
        /// </summary>
        public string CurrentGameLanguage { get { return SteamApps.GetCurrentGameLanguage(); } }

        /// <summary>
        /// Returns the Steam client's current UI language, in the same format that you set up through Steamworks.
        /// </summary>
        public string CurrentUILanguage { get { return SteamUtils.GetSteamUILanguage(); } }


        /// <summary>
        /// Url's to Steam's Web API only supports a few languages.
        /// So Web Api should use a language code.
        /// </summary>
        public string StumbleLanguageCode { get { return I2.Loc.LocalizationManager.CurrentLanguageCode; } }

        /// <summary>
        /// Not all languages are codified by SteamLanguage; therefor we need a string to match the exact language.
        /// </summary>
        public string StumbleLanguage { get { return I2.Loc.LocalizationManager.CurrentLanguage.ToLower(); } }

        /// <summary>
        /// Converts the language used by I2 into a Language Code used by Steam.
        /// </summary>
        public string ConvertToLanguageCode(string language)
        {
            // The reverse table is built here as well, although this method only reads the forward
            // table.
            if (m_languageCodes == null)
            {
                buildLibrary();
            }

            // The lookup is case-sensitive, and any language not in the table falls back to "en".
            if (m_webAPILanguageCodes.ContainsKey(language))
            {
                return m_webAPILanguageCodes[language];
            }

            return "en";
        }

        /// <summary>
        /// Converts a Steam language code into the language used by I2.
        /// </summary>
        public string ConvertCodeToLanguage(string code)
        {
            if (m_languageCodes == null)
            {
                buildLibrary();
            }

            // Any code not in the table falls back to "english".
            if (m_languageCodes.ContainsKey(code))
            {
                return m_languageCodes[code];
            }

            return "english";
        }

        private void buildLibrary()
        {
            m_languageCodes = new Dictionary<string, string>();

            foreach (KeyValuePair<string, string> entry in m_webAPILanguageCodes)
            {
                m_languageCodes.Add(entry.Value, entry.Key);
            }
        }



        private static SteamHandler m_instance;
        /// <summary>
        /// Creates the handler on first access and initializes it at once. After OnApplicationQuit
        /// this returns null rather than creating a new object during teardown.
        /// </summary>
        public static SteamHandler Instance
        {
            get
            {
                if (m_instance == null && ApplicationIsShuttingDown == false)
                {
                    GameObject object_ = new GameObject("SteamHandler");
                    m_instance = object_.AddComponent<SteamHandler>();
                    m_instance.Initialize();
                }

                return m_instance;
            }
        }


        private void OnApplicationQuit()
        {
            ApplicationIsShuttingDown = true;
        }


        /// <summary>
        /// Order matters: DLL and packsize checks, then the restart check, then Init, then callback
        /// registration and the ticket request. Calling this again after a successful Init throws.
        /// </summary>
        public void Initialize()
        {
            // Looking at other bug reports in the internet, setting this fixed the steam-api error.
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

            if (m_everInitialized)
            {
                // This is almost always an error.
                // The most common case where this happens is when SteamAPI.Init() succeed but this still returns false because Initialized is false and you're trying to see if Steam is running by doing: if (!Steamworks.Init()) { FAIL; }.
                throw new System.Exception("Tried to Initialize the SteamAPI twice in one session!");
            }
            // The object must outlive scene loads, because OnDestroy shuts the Steam API down.
            DontDestroyOnLoad(gameObject);

            if (!Packsize.Test())
            {
                Debug.LogError("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.", this);
            }

            if (!DllCheck.Test())
            {
                Debug.LogError("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.", this);
            }

            try
            {
                // If Steam is not running or the game wasn't started through Steam, SteamAPI_RestartAppIfNecessary starts the
                // Steam client and also launches this game again if the User owns it. This can act as a rudimentary form of DRM.
                // Once you get a Steam AppID assigned by Valve, you need to replace AppID inside steam_appid.txt to launch
                // your game from the Editor.
                if (SteamAPI.RestartAppIfNecessary(AppID))
                {
                    // Steam will relaunch the game, so this process quits without initializing.
                    Application.Quit();
                    return;
                }
            }
            catch (System.DllNotFoundException e)
            { // We catch this exception here, as it will be the first occurrence of it.
                Debug.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e, this);

                Application.Quit();
                return;
            }


            // Initializes the Steamworks API.
            // If this returns false then this indicates one of the following conditions:
            // [*] The Steam client isn't running. A running Steam client is required to provide implementations of the various Steamworks interfaces.
            // [*] The Steam client couldn't determine the App ID of game. If you're running your application from the executable or debugger directly then you must have a [code-inline]steam_appid.txt[/code-inline] in your game directory next to the executable, with your app ID in it and nothing else.
            // [*] Your application is not running under the same OS user context as the Steam client, such as a different user or administration access level.
            // [*] Ensure that you own a license for the App ID on the currently active Steam account. Your game must show up in your Steam library.
            // [*] Your App ID is not completely set up, i.e. in Release State: Unavailable, or it's missing default packages.
            // Valve's documentation for this is located here:
            // https://partner.steamgames.com/doc/sdk/api#initialization_and_shutdown
            Initialized = SteamAPI.Init();
            if (!Initialized)
            {
                Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed. Refer to Valve's documentation or the comment above this line for more information.", this);
                Debug.LogError($"SteamHandler.Initialize(): Steamworks is not available...");
                // Clears the waiting flag so nothing waits forever for a ticket that will never
                // come. m_everInitialized stays false in this case.
                WaitingForAuthentication = false;
                return;
            }

            // Set only after Init succeeds, so a failed Init does not block a later call.
            m_everInitialized = true;

            // Callbacks fire only from SteamAPI.RunCallbacks in Update, so they run on the main
            // thread.
            m_microtransactionsResponse = Callback<MicroTxnAuthorizationResponse_t>.Create(onMicrotransactionResponse);
            m_validateAuthTicketResponse = Callback<ValidateAuthTicketResponse_t>.Create(onValidateAuthTicketResponse);

            StartCoroutine(coroutine_getBackendSessionTicket());
        }

        /// <summary>
        /// After a manual retry, every attempt waits three seconds before requesting a ticket.
        /// </summary>
        public void RetryAuth()
        {
            RetryAuthentication = false;
            WaitingForAuthentication = true;

            StartCoroutine(coroutine_getBackendSessionTicket());
        }

        /// <summary>
        /// Fires when the user approves or declines a purchase in the Steam overlay. Only approved
        /// orders are sent to the backend for finalizing. A declined order clears the cached shop
        /// product and does not raise OnMicrotransactionCompleted.
        /// </summary>
        private void onMicrotransactionResponse(MicroTxnAuthorizationResponse_t param)
        {
            if (Application.isEditor)
            {
                Debug.Log($"SteamHandler.onMicrotransactionResponse(order: {param.m_ulOrderID}): Payment was authorized: {(param.m_bAuthorized == 1 ? "True" : "False")}");
            }

            if (param.m_bAuthorized == 1)
            {
                Debug.Log($"SteamHandler.onMicrotransactionResponse(order: {param.m_ulOrderID}): payment was authorized -> finalizing purchase...");
                MonoSingleton<Backend>.Instance.FinalizeSteamTxnV2(param.m_ulOrderID.ToString(), (request) =>
                {
                    if (request.IsSuccess)
                    {
                        if (Application.isEditor)
                        {
                            Debug.Log($"SteamHandler.onMicrotransactionResponse(order: {param.m_ulOrderID}): purchase success!");
                        }
                        Debug.Log(request.Response);
                        OnMicrotransactionCompleted?.Invoke(true);
                    }
                    else
                    {
                        Debug.LogError($"SteamHandler.onMicrotransactionResponse(order: {param.m_ulOrderID}): purchase failed!\n{request.Response}");
                        OnMicrotransactionCompleted?.Invoke(false);
                    }
                });

            }
            else
            {
                ShopViewController.cachedIAPProductID = string.Empty;
            }
        }

        /// <summary>
        /// Requests a ticket and checks the most recent validate response. Some responses are
        /// retried every 3.5 seconds; all other responses fail at once and set the error code.
        /// </summary>
        private IEnumerator coroutine_getBackendSessionTicket()
        {
            if (RetryAuthentication == false)
            {
                yield return new WaitForSeconds(3f);
            }

            if (Application.isEditor)
            {
                Debug.Log($"SteamHandler.coroutine_getBackendSessionTicket(): getting session ticket...");
            }

            // Opens the window in which onValidateAuthTicketResponse will accept a result.
            _gettingSessionTicket = true;

            SteamSessionAuthenticationTicket sessionAuthenticationTicket = getSessionAuthenticationTicket();
            // Checks the response stored by an earlier callback, because no callback can run
            // between the ticket request just above and this line. A fresh ticket's own result is
            // only seen on a later attempt.
            if (_authenticationSessionResponse == EAuthSessionResponse.k_EAuthSessionResponseOK)
            {
                if (Application.isEditor)
                {
                    Debug.Log($"SteamHandler.coroutine_getBackendSessionTicket(): successfull, session ticket is ready for backend.");
                }

                SteamAuthenticationTicket = sessionAuthenticationTicket.ServerHexTicket;
                WaitingForAuthentication = false;
                _authorizationRetries = 0;
            }
            else
            {
                // Because the check is <= 3, up to four retries are made, one for each count from
                // 0 to 3.
                if (_authorizationRetries <= 3)
                {
                    if (_authenticationSessionResponse == EAuthSessionResponse.k_EAuthSessionResponseLoggedInElseWhere ||
                       _authenticationSessionResponse == EAuthSessionResponse.k_EAuthSessionResponseAuthTicketCanceled ||
                       _authenticationSessionResponse == EAuthSessionResponse.k_EAuthSessionResponseAuthTicketInvalidAlreadyUsed)
                    {
                        if (Application.isEditor)
                        {
                            Debug.Log($"SteamHandler.coroutine_getBackendSessionTicket(): authentication failed with reason: {_authenticationSessionResponse} .");
                        }

                        _authorizationRetries++;

                        yield return new WaitForSeconds(3.5f);
                        // Starts a new coroutine rather than looping, so the retry count is kept
                        // in a field.
                        StartCoroutine(coroutine_getBackendSessionTicket());
                    }
                    else
                    {
                        if (Application.isEditor)
                        {
                            Debug.LogError($"SteamHandler.coroutine_getBackendSessionTicket(): session ticked failed with reason <{_authenticationSessionResponse}>.");
                        }

                        setAuthenticationerror(_authenticationSessionResponse);
                        WaitingForAuthentication = false;
                        _authorizationRetries = 0;
                    }
                }
                else
                {
                    if (Application.isEditor)
                    {
                        Debug.LogError($"SteamHandler.coroutine_getBackendSessionTicket(): session ticked failed with reason <{_authenticationSessionResponse}>.");
                    }

                    setAuthenticationerror(_authenticationSessionResponse);
                    WaitingForAuthentication = false;
                    _authorizationRetries = 0;
                }
            }
        }

        /// <summary>
        /// The code is the category prefix followed by the enum's integer value. For example, a
        /// NoLicenseOrExpired response of 2 gives "Error Code: 502". Unlisted responses get no
        /// prefix.
        /// </summary>
        private void setAuthenticationerror(EAuthSessionResponse authSessionResponse)
        {
            AuthenticationErrorCode = "Error Code: ";
            switch (authSessionResponse)
            {
                case EAuthSessionResponse.k_EAuthSessionResponseOK: // we shouldn't ever be here.
                    AuthenticationErrorCode += "00";
                    break;
                case EAuthSessionResponse.k_EAuthSessionResponseUserNotConnectedToSteam:
                case EAuthSessionResponse.k_EAuthSessionResponseLoggedInElseWhere:
                    AuthenticationErrorCode += "10";
                    break;
                case EAuthSessionResponse.k_EAuthSessionResponseAuthTicketCanceled:
                case EAuthSessionResponse.k_EAuthSessionResponseAuthTicketInvalidAlreadyUsed:
                case EAuthSessionResponse.k_EAuthSessionResponseAuthTicketInvalid:
                    AuthenticationErrorCode += "20";
                    break;
                case EAuthSessionResponse.k_EAuthSessionResponseNoLicenseOrExpired:
                    AuthenticationErrorCode += "50";
                    break;
                case EAuthSessionResponse.k_EAuthSessionResponseVACBanned:
                case EAuthSessionResponse.k_EAuthSessionResponseVACCheckTimedOut:
                case EAuthSessionResponse.k_EAuthSessionResponsePublisherIssuedBan:
                    AuthenticationErrorCode += "60";
                    break;
                default:
                    break;
            }

            AuthenticationErrorCode += $"{(int)authSessionResponse}";
        }

        private SteamSessionAuthenticationTicket getSessionAuthenticationTicket()
        {
            SteamSessionAuthenticationTicket sessionAuthenticationTicket = new SteamSessionAuthenticationTicket();
            // Fills a buffer of up to 1024 bytes; TicketLenght receives the number of bytes
            // actually written.
            sessionAuthenticationTicket.AuthenticationTicket = SteamUser.GetAuthSessionTicket(sessionAuthenticationTicket.SessionTicket, 1024, out sessionAuthenticationTicket.TicketLenght);
            sessionAuthenticationTicket.ServerHexTicket = parseAuthenticationTicketForServer(sessionAuthenticationTicket);

            return sessionAuthenticationTicket;
        }

        /// <summary>
        /// Only the first TicketLenght bytes are encoded, so the result is 2 × TicketLenght
        /// characters long.
        /// </summary>
        private string parseAuthenticationTicketForServer(SteamSessionAuthenticationTicket authenticationTicket)
        {
            string hex = string.Empty;
            for (int i = 0; i < authenticationTicket.TicketLenght; i++)
            {
                hex += string.Format("{0:X2}", authenticationTicket.SessionTicket[i]);
            }

            return hex;
        }

        /// <summary>
        /// Observes if was receiving any response from the steam authorization;
        /// if not and the response is OK we were able to receive a valid ticket. 
        /// </summary>
        private void onValidateAuthTicketResponse(ValidateAuthTicketResponse_t validateAuthTicketResponse_T)
        {
            // Ignores responses that arrive while no ticket request is in progress.
            if (_gettingSessionTicket == false)
            {
                Debug.Log($"onValidateAuthTicketResponse: wasn't expecting response yet. ( {validateAuthTicketResponse_T.m_eAuthSessionResponse} )");
                return;
            }

            if (Application.isEditor)
            {
                Debug.Log($"SteamHandler.onValidateAuthTicketResponse({validateAuthTicketResponse_T.m_SteamID}): " +
                         $"{validateAuthTicketResponse_T.m_eAuthSessionResponse}");
            }

            _authenticationSessionResponse = validateAuthTicketResponse_T.m_eAuthSessionResponse;
            _gettingSessionTicket = false;
        }

        private bool _gettingSessionTicket = false;
        private int _authorizationRetries = 0;
        private EAuthSessionResponse _authenticationSessionResponse;
        #endregion

        /// <summary>
        /// Only the registered instance shuts Steam down, and only when Init succeeded. The session
        /// is ended before the API is shut down.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (m_instance != this)
            {
                return;
            }
            m_instance = null;

            if (!Initialized)
            {
                return;
            }

            if (!string.IsNullOrEmpty(SteamAuthenticationTicket))
            {
                SteamUser.EndAuthSession(UserID);
            }

            SteamAPI.Shutdown();
        }

        private void Update()
        {
            if (!Initialized)
            {
                return;
            }
            // Run Steam client callbacks
            SteamAPI.RunCallbacks();
        }
    }
}
