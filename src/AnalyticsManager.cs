/*
 * Sends gameplay, login, menu, purchase, currency and backend-request events to Firebase
 * Analytics, GameAnalytics and an in-game analytics collector. Setup waits for the shared data:
 * Init runs once, starts Firebase's dependency check when shared data enables it, and hooks
 * Quantum game events, confirmed-input callbacks, purchase, login, menu and backend events. Every
 * Event overload goes to Firebase only once the app handle is set, and to the collector whenever
 * one exists, so events raised before Firebase is ready reach only the collector. Ping samples and
 * input-replacement counts build up in fields during a round and are reset when a new round
 * starts.
 */
using UnityEngine;
using Firebase.Analytics;
using System;
using Quantum;
using Photon.Realtime;
using Photon.Deterministic;
using System.Collections.Generic;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using GameAnalyticsSDK;

public class AnalyticsManager : MonoSingleton<AnalyticsManager>
{
    /// <summary>
    /// Stays null until the dependency check reports Available, so firebaseReady is false on
    /// non-Firebase builds and while the check is still running.
    /// </summary>
    Firebase.FirebaseApp app = null;
    bool firebaseReady { get { return app != null; }  }

    /// <summary>
    /// Counts this client's confirmed inputs that the server replaced after the game started;
    /// totalInputs counts all of this client's confirmed inputs.
    /// </summary>
    int inputReplacementCount = 0;
    /// <summary>
    /// Sum of ping samples, not an average: dividing by pingSampleCount gives the mean for the
    /// round.
    /// </summary>
    int ping = 0;
    int pingSampleCount = 0;
    float pingSampleTimer = 0f;
    int totalInputs = 0;

    public override void OnAwake()
    {
        // Setup is deferred until shared data arrives, because Init reads the UseFirebase flag
        // from it.
        Shared.OnSharedUpdated += Init;
    }

    unsafe void Init()
    {
        // Unsubscribing first makes Init run only once, even if shared data is updated again
        // later; otherwise every update would add duplicate subscriptions.
        Shared.OnSharedUpdated -= Init;
        if (MonoSingleton<Shared>.Instance.sharedData.UseFirebase)
        {
            Debug.Log("Initializing firebase...");
            System.Diagnostics.Stopwatch firebaseTimer = new System.Diagnostics.Stopwatch();
            firebaseTimer.Start();

            // Firebase analytics
            Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
                {
                    var dependecyStatus = task.Result;
                    if (dependecyStatus == Firebase.DependencyStatus.Available)
                    {
                        // Assigning the app here is what turns firebaseReady true, so the app-open
                        // event on the next line and every later Event call also go to Firebase.
                        app = Firebase.FirebaseApp.DefaultInstance;
                        FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);

                        Event(FirebaseAnalytics.EventAppOpen);

                        firebaseTimer.Stop();
                        Debug.Log("Firebase OK: " + app.Name + ", init took ms: " + firebaseTimer.ElapsedMilliseconds);
                    }
                    else
                    {
                        Debug.LogError(String.Format("Could not resolve all Firebase dependencies: {0}", dependecyStatus));
                    }
                });
        }
        else
        {
            Debug.Log("NOT initializing firebase...");
        }

        // Trigger quantum events for analytics in all cases
        QuantumEvent.Subscribe<EventPlayerFinished>(this, e => this.OnPlayerQualified(e.Player, e.RoundNumber));
        QuantumEvent.Subscribe<EventPlayerEliminated>(this, e => this.OnPlayerEliminated(e.Player, e.RoundNumber));
        QuantumEvent.Subscribe<EventGameStart>(this, e =>
        {
            // The ping sum, sample count and timer are cleared at each round start, so samples
            // never carry over from one round into the next.
            ResetPing();
            this.OnRoundStart(e.RoundNumber);
        });

        QuantumEvent.Subscribe<EventGameEnd>(this, e => this.OnRoundFinished(e.RoundNumber));
        QuantumCallback.Subscribe<CallbackInputConfirmed>(this, cb =>
        {
            // Only inputs from the local player are counted; inputs of remote players are ignored.
            if (!cb.Game.PlayerIsLocal(cb.Input.Player))
            {
                return;
            }

            // Masking with the flag and comparing to it tests whether the ReplacedByServer bit is
            // set, whatever other flags are present.
            bool wasReplacement = (cb.Input.Flags & DeterministicInputFlags.ReplacedByServer) == DeterministicInputFlags.ReplacedByServer;
            totalInputs++;
            // Replacements are counted only once the verified frame's GameStart is set, while
            // totalInputs also counts inputs from before the start.
            if (wasReplacement && cb.Game.Frames.Verified.Global->GameStart)
            {
                inputReplacementCount++;
            }
        });

        Purchaser.OnPurchaseCompleted += OnPurchaseIAPCompleted;

        // Backend events
        Backend.OnLogin += OnLogin;
        MenuStateController.OnStateChanged += OnMenuState;
        Backend.OnResponse += OnBackendResponse;
    }

    /// <summary>
    /// Turns a request path into a token by replacing slashes with underscores and trimming
    /// underscores at both ends. For example "/shared/items/" becomes "_shared_items_", then
    /// "shared_items". An empty or all-slash path gives an empty string.
    /// </summary>
    string UnderscorePath(string path)
    {
        string udPath = path.Replace("/", "_");
        while (udPath.StartsWith("_"))
        {
            udPath = udPath.Substring(1);
        }
        while (udPath.EndsWith("_"))
        {
            udPath = udPath.Substring(0, udPath.Length - 1);
        }
        return udPath;
    }
    
    void OnBackendResponse(HttpRequest request)
    {
        // Upper-casing after the underscore step turns "/shared/items" into "SHARED_ITEMS", which
        // the next check then folds into a single name.
        string udPath = UnderscorePath(request.Path).ToUpper();

        // Cut down some backend requests to one
        if (udPath.StartsWith("SHARED_"))
        {
            udPath = "SHARED";
        }

        if (request.IsSuccess)
        {
            // The design event name has the form BACKEND:SUCCESS:<token>, with the response time
            // in ms as the event value.
            GameAnalytics.NewDesignEvent("BACKEND:SUCCESS:" + udPath, request.ResponseTimeMs);
        }
        else
        {
            GameAnalytics.NewDesignEvent("BACKEND:FAILED:" + udPath, request.ResponseTimeMs);
        }

        if (MonoSingleton<AnalyticsCollector<AnalyticsEvent>>.Instance != null)
        {
            Dictionary<string, object> _params = new Dictionary<string, object>();
            _params["success"] = request.IsSuccess;
            _params["response_code"] = request.ResponseCode;
            // The collector gets the raw request path, not the upper-cased token used for
            // GameAnalytics.
            _params["path"] = request.Path;
            _params["response_time_ms"] = request.ResponseTimeMs;
            MonoSingleton<AnalyticsCollector<AnalyticsEvent>>.Instance?.StoreEvent("backend_response", _params);
        }

    }

    void OnMenuState(string state)
    {
        // Only the matchmaking menu state is reported; every other state is ignored.
        if (state == "MATCHMAKING")
        {
            Event("START_MATCHMAKING");
        }
    }

    void OnLogin(bool success)
    {
        if (success)
        {
            // A successful login is reported only to Firebase, and only if it is ready. The user
            // id is set first so the login event is tied to this device id. A failed login goes
            // through Event and reaches the collector even without Firebase.
            if (firebaseReady)
            {
                FirebaseAnalytics.SetUserId(User.Me.DeviceId);
                Event(FirebaseAnalytics.EventLogin);
            }
        }
        else
        {
            Event("LOGIN_FAILED");
        }
    }

    private void OnDestroy()
    {
        // Only these four plain C# events are removed here; removing a handler that was never
        // added has no effect, so this also works if Init never ran.
        Purchaser.OnPurchaseCompleted -= OnPurchaseIAPCompleted;
        Backend.OnLogin -= OnLogin;
        MenuStateController.OnStateChanged -= OnMenuState;
        Backend.OnResponse -= OnBackendResponse;
    }

    public void ResetPing()
    {
        ping = 0;
        pingSampleCount = 0;
        pingSampleTimer = 0f;
    }

    public unsafe void LateUpdate()
    {
        // The null-conditional chain yields null when there is no runner or game yet, and sampling
        // is skipped.
        Frame f = QuantumRunner.Default?.Game?.Frames.Verified;
        if (f == null)
        {
            return;
        }
        if (f.Global->GameStart)
        {
            // Sampling runs only while the game has started. Once more than 5 s have passed, one
            // ping reading is added and the timer restarts at zero, dropping the overshoot. At
            // about 60 fps that is one sample every 301 frames or so.
            pingSampleTimer += Time.deltaTime;
            if (pingSampleTimer > 5f)
            {
                ping += MonoSingleton<MultiplayerRoomManager>.Instance.GetPing();
                pingSampleTimer = 0f;
                pingSampleCount++;
            }
        }
    }

    public void OnPurchaseIAPCompleted(bool success, Product product)
    {
        if (success)
        {
            string purchaseID = product.definition.id;
            // The purchased product's store id is looked up as an item in shared data. That item
            // must have at least one reward, because the first reward's minimum is reported as the
            // gem amount.
            var itemData = MonoSingleton<Shared>.Instance.sharedData.GetPurchasableItem(purchaseID);

            int amount = itemData.rewards[0].min;
            var typeInfo = itemData.rewards[0].typeInfo;

            // Every successful purchase is logged as gems earned with source type "iap". Failed
            // purchases log nothing.
            EarnCurrencyEvent("gems", purchaseID, amount, "iap");
        }
    }

    void OnRoundStart(int roundNumber)
    {
        Event("ROUND_START", "ROUND_NUMBER", roundNumber);
    }

    void OnRoundFinished(int roundNumber)
    {
        var networkingMode = PhotonServerSettings.Instance.AppSettings.Protocol;
        string region = PlayerPrefs.GetString("PHOTON_REGION", defaultValue: "EU");
        NetworkReachability networkReachability = Application.internetReachability;

        Event("ROUND_END", "ROUND_NUMBER", roundNumber);
    }

    void OnPlayerQualified(PlayerRef player, int roundNumber)
    {
        // Only the local player's own results are reported.
        if (QuantumRunner.Default.Session.IsLocalPlayer(player))
        {
            Event("PLAYER_QUALIFIED", "ROUND_NUMBER", roundNumber);
            // Qualifying in round 3 also logs PLAYER_WON.
            if (roundNumber == 3)
            {
                Event("PLAYER_WON");
            }
        }
    }

    void OnPlayerEliminated(PlayerRef player, int roundNumber)
    {
        if (QuantumRunner.Default.Session.IsLocalPlayer(player))
        {
            Event("PLAYER_ELIMINATED", "ROUND_NUMBER", roundNumber);
        }
    }

    public void GamePlayed()
    {
        // The skin is read from PlayerPrefs, with "SKIN1" when no skin was saved, and reported as
        // a GameAnalytics design event.
        GameAnalytics.NewDesignEvent("SKINS:USED:" + PlayerPrefs.GetString("USER_SKIN", "SKIN1"));
        Event("GAME_PLAYED");
        // The lifetime game count lives in PlayerPrefs. Milestones fire only on exact values after
        // the increment: a stored 4 becomes 5 and logs FIVE_GAMES_PLAYED once, and 6 logs nothing.
        int gamesPlayed = PlayerPrefs.GetInt("GAMES_PLAYED", 0);
        gamesPlayed++;
        if (gamesPlayed == 5)
        {
            Event("FIVE_GAMES_PLAYED");
        }
        if (gamesPlayed == 10)
        {
            Event("TEN_GAMES_PLAYED");
        }
        if (gamesPlayed == 15)
        {
            Event("FIFTEEN_GAMES_PLAYED");
        }
        if (gamesPlayed == 20)
        {
            Event("TWENTY_GAMES_PLAYED");
        }
        if (gamesPlayed == 50)
        {
            Event("FIFTY_GAMES_PLAYED");
        }


        PlayerPrefs.SetInt("GAMES_PLAYED", gamesPlayed);
        Debug.Log("added game played to pps, games played: " + gamesPlayed);
        // Saving right away keeps the count if the app is killed before PlayerPrefs would be saved
        // on its own.
        PlayerPrefs.Save();
    }

    // Firebase Event API
    public void Event(string name, string parameterName, float parameterValue)
    {
        if (firebaseReady)
        {
            FirebaseAnalytics.LogEvent(name: name, parameterName: parameterName, parameterValue: parameterValue);
        }
        // The collector call does not depend on firebaseReady, so this pair is stored even while
        // Firebase is disabled or still starting.
        MonoSingleton<AnalyticsCollector<AnalyticsEvent>>.Instance?.StoreEvent(name, new KeyValuePair<string, object>(parameterName, parameterValue));
    }
    public void Event(string name, string parameterName, string parameterValue)
    {
        if (firebaseReady)
        {
            FirebaseAnalytics.LogEvent(name: name, parameterName: parameterName, parameterValue: parameterValue);
        }
        MonoSingleton<AnalyticsCollector<AnalyticsEvent>>.Instance?.StoreEvent(name, new KeyValuePair<string, object>(parameterName, parameterValue));
    }
    public void Event(string name, string parameterName, int parameterValue)
    {
        if (firebaseReady)
        {
            FirebaseAnalytics.LogEvent(name: name, parameterName: parameterName, parameterValue: parameterValue);
        }
        MonoSingleton<AnalyticsCollector<AnalyticsEvent>>.Instance?.StoreEvent(name, new KeyValuePair<string, object>(parameterName, parameterValue));
    }
    // One parameter given as a { name, value } pair.
    public void Event(string name, string[] parameter)
    {
        // Element 0 is the parameter name and element 1 is its value, sent through the string
        // overload; an array shorter than two throws IndexOutOfRangeException.
        Event(name, parameter[0], parameter[1]);
    }
    public void Event(string name)
    {
        if (firebaseReady)
        {
            FirebaseAnalytics.LogEvent(name: name);
        }
        // The cast picks StoreEvent's dictionary overload and sends the event with no parameters.
        MonoSingleton<AnalyticsCollector<AnalyticsEvent>>.Instance?.StoreEvent(name, ((Dictionary<string, object>)null));
    }

    // Wrappers for sepcific earn spend events
    public void EarnCurrencyEvent(string currency, string sourceID, int amount, string sourceType = "undefined")
    {
        if (firebaseReady)
        {
            // Firebase's standard currency-name and value parameters are used, plus custom
            // SOURCE_ID and SOURCE_TYPE keys. The collector below gets the same data under
            // lower-case keys.
            Parameter[] earnParam =
            {
                new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, currency),
                new Parameter(FirebaseAnalytics.ParameterValue, amount),
                new Parameter("SOURCE_ID", sourceID),
                new Parameter("SOURCE_TYPE", sourceType),
            };
            
            string earnCurEventName = FirebaseAnalytics.EventEarnVirtualCurrency;
            FirebaseAnalytics.LogEvent(earnCurEventName, earnParam);
        }

        if (MonoSingleton<AnalyticsCollector<AnalyticsEvent>>.Instance != null)
        {
            Dictionary<string, object> _params = new Dictionary<string, object>();
            _params["currency"] = currency;
            _params["amount"] = amount;
            _params["source_id"] = sourceID;
            _params["source_type"] = sourceType;
            MonoSingleton<AnalyticsCollector<AnalyticsEvent>>.Instance?.StoreEvent("EARN_CURRENCY", _params);
        }
    }

    public void SpendCurrencyEvent(string currency, string itemName, int amount, string itemType = "undefined")
    {
        if (firebaseReady)
        {
            // The item name, currency and amount use Firebase's standard parameters; the item type
            // goes under the custom key TYPE.
            Parameter[] spendParam =
            {
                new Parameter(FirebaseAnalytics.ParameterItemName, itemName),
                new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, currency),
                new Parameter(FirebaseAnalytics.ParameterValue, amount),
                new Parameter("TYPE", itemType),
            };

            string spendEventName = FirebaseAnalytics.EventSpendVirtualCurrency;
            FirebaseAnalytics.LogEvent(spendEventName, spendParam);
        }

        if (MonoSingleton<AnalyticsCollector<AnalyticsEvent>>.Instance != null)
        {
            Dictionary<string, object> _params = new Dictionary<string, object>();
            _params["currency"] = currency;
            _params["amount"] = amount;
            _params["item_name"] = itemName;
            _params["item_type"] = itemType;
            MonoSingleton<AnalyticsCollector<AnalyticsEvent>>.Instance?.StoreEvent("SPEND_CURRENCY", _params);
        }
    }
}
