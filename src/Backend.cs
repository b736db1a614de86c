/*
 * Wraps the game's HTTP backend as a scene singleton. Each endpoint method builds a path and
 * passes it to Request, which adds JSON, compression and, once a token is held, a signed
 * authorization header, then sends the call through HttpHelper. Each response first goes through a
 * maintenance check, then the OnResponse event, then HandleResponse, and last the caller's
 * callback unless the code is 401. HandleResponse replaces the cached User and saves it to
 * PlayerPrefs whenever the body starts with a User object. OnAwake loads the stored user and
 * clears its token. While maintenance is on, Update polls /onlinecheck every 30 seconds until a
 * reply other than MAINTENANCE ends it and reloads the menu scene.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System;
using Newtonsoft.Json;
using System.Text;
using System.Security.Cryptography;
using System.Linq;
using DG.Tweening;
using NORDERIO;
using AppleAuth;
using AppleAuth.Enums;
using AppleAuth.Interfaces;
using AppleAuth.Native;
using UnityEngine.SceneManagement;
using GameAnalyticsSDK;

public class Backend : MonoSingleton<Backend>
{
    /// <summary>
    /// One outgoing call as Request sees it. path is appended to BaseUrl, body is sent as UTF-8
    /// bytes when not null, and headers is created case-insensitive when null and then filled in
    /// place.
    /// </summary>
    public class BackendRequest {
		public string path;
		public Action<HttpRequest> callback;
		public string body;
		public Dictionary<string, string> headers;
	}

	/// <summary>
	/// PlayerPrefs key under which SaveLocalUser stores the User as JSON and Load reads it back.
	/// </summary>
	private const string playerPrefsKey = "user";
	/// <summary>
	/// Prefixed to the string hashed in GetAuthHeader, so changing it changes every Hash sent in an
	/// authorization header.
	/// </summary>
	private const string Salt = "SALT_PLACEHOLDER";

	/// <summary>
	/// Flipped by Request's response handler. While true, Update polls the online check, and
	/// responses skip OnResponse and HandleResponse.
	/// </summary>
	[HideInInspector] public bool isMaintenance = false;

	private User _user;

	/// <summary>
	/// A null _user triggers Load, which falls back to the default user. This also covers
	/// HandleResponse leaving _user null after a bad payload.
	/// </summary>
	public User User
	{
		get
		{
			if (_user == null)
			{
				Load();
			}
			return _user;
		}
	}

	public HttpServerInfo ServerInfo;
	public string OverrideDeviceId;
	public string OverrideGoogleId;
	public bool UseDnsCache = false;

	//for testing ids
	public string OverrideSteamId;
	/// <summary>
	/// Priority order is the explicit override, then the test Steam id, then the Steam user id when
	/// Steam initialized, else Unity's device identifier. The result feeds the login body, the auth
	/// header and its hash, so reordering changes which identity the backend receives.
	/// </summary>
	public string DeviceId
	{
		get
		{
			if (!string.IsNullOrEmpty(OverrideDeviceId))
				return OverrideDeviceId;
			if (!string.IsNullOrEmpty(OverrideSteamId))
				return OverrideSteamId;
			return  NORDERIO.SteamHandler.Instance.Initialized ? NORDERIO.SteamHandler.Instance.UserIDString : SystemInfo.deviceUniqueIdentifier;
		}
	}

	public string AppleId { 
		get
		{
			return "";
		}
	}

	public string GoogleId { get {
			return "";
		} }

	public string FacebookId { get {
			return "";
		} }

	/// <summary>
	/// Depends only on a non-empty token. OnAwake nulls the token, so this stays false until a
	/// parsed backend User carrying a token replaces the local one.
	/// </summary>
	public bool HasLoggedIn {
		get {
			return User != null && !string.IsNullOrEmpty(User.Token);
		}
	}
    /// <summary>
    /// Uses the resolved address from ResolveBackendIp once one exists, otherwise the host name.
    /// Request appends paths directly, so every path begins with a slash.
    /// </summary>
    public string BaseUrl => Hosts.BackendProtocol + (cachedDns ?? Hosts.BackendHost) + ":" + Hosts.BackendPort;
    /// <summary>
    /// Set true right after the login request starts and cleared in its response callback.
    /// </summary>
    public bool IsLoggingIn { get; private set; }
    /// <summary>
    /// A single flag, not a counter: it is set after a request starts and cleared by whichever
    /// response arrives next.
    /// </summary>
    public bool IsRequesting { get; private set; }
    public ServerType ServerType { get { return ServerInfo.serverType; } }
    
    public static event Action<bool> OnLogin;
    public static event Action<HttpRequest> OnResponse;
    public static event Action OnUnauthorized;
    public static event Action OnBackendUpdate;
    public static event Action OnBanned;
    public static event Action<int, int> OnSkillRatingChanged;

    public static string AdvertisingId { get; private set; }
    /// <summary>
    /// Result of RequestAdvertisingIdentifierAsync in OnAwake. HandleAdId stores the id in both
    /// branches; this flag only changes what is logged.
    /// </summary>
    private bool adIdAvailable;

    private DateTime sharedUpdated = DateTime.UtcNow;

    /// <summary>
    /// Stores the advertising id that Login later sends in its body.
    /// </summary>
    private void HandleAdId(string advertisingId, bool trackingEnabled, string error) {
        Debug.Log("advertisingId "+advertisingId+" "+trackingEnabled+" "+error);
        if (adIdAvailable) {
            AdvertisingId = advertisingId;
        } else {
            Debug.LogError("Got callback for ad id but not available");
            AdvertisingId = advertisingId;
        }
    }
    
    /// <summary>
    /// Keyed by the full path including the query string, so each start/count/country combination
    /// in ListRanks and ListCrowns has its own entry. Entries are never removed.
    /// </summary>
    private Dictionary<string, CachedItem<HttpRequest>> ResponseCache = new Dictionary<string, CachedItem<HttpRequest>>();

    /// <summary>
    /// Null until a DNS lookup succeeds; BaseUrl then uses it in place of the host name.
    /// </summary>
    private string cachedDns;
    /// <summary>
    /// Stamped whenever _user is loaded from PlayerPrefs or replaced from a backend response.
    /// </summary>
    public DateTime lastUserRefresh;

    /// <summary>
    /// If the key is missing or parsing yields null, the default user replaces it and is written
    /// back, so the next start finds a stored user.
    /// </summary>
    private void Load() {
        if (PlayerPrefs.HasKey(playerPrefsKey)) {
            _user = PlayerPrefs.GetString(playerPrefsKey).ParseJson<User>();
        }
        if (_user == null) {
            _user = GetDefaultUser();
            SaveLocalUser();
        }
        lastUserRefresh = DateTime.UtcNow;
    }

    private const string HighscoreCacheKey = "highscoreCache";

    /// <summary>
    /// Startup steps: request the ad id once, log the Steam state, load the stored user and drop
    /// its token, apply a command-line device id, and optionally start DNS resolution.
    /// </summary>
    public override void OnAwake() {
        if (string.IsNullOrEmpty(AdvertisingId)) {
            adIdAvailable = UnityEngine.Application.RequestAdvertisingIdentifierAsync(HandleAdId);
            if (!adIdAvailable) {
                Debug.Log("Ad id NOT available");
            } else {
                Debug.Log("Ad id is available!");
            }
        }

		var steamHandler = NORDERIO.SteamHandler.Instance;
		if (steamHandler.Initialized)
        {
			Debug.Log("Steam initialized correctly. Current steam user: " + steamHandler.UserNickname + " ( " + steamHandler.UserID + " )");
		}
        else
        {
			Debug.LogError("Steam failed to initialize...");
		}

		var inputHandler = NORDERIO.InputHandler.Instance;
		Load();
		// Clearing the token keeps HasLoggedIn false, so requests before the next login carry no
		// authorization header.
		User.Token = null; // not logged in, yet
		// A command-line device id overrides the inspector value and, through DeviceId, the Steam
		// id.
		if (!string.IsNullOrEmpty(CommandLine.DeviceId)) {
			OverrideDeviceId = CommandLine.DeviceId;
		}
        if (!string.IsNullOrEmpty(OverrideDeviceId)) {
            Debug.LogError("WARNING! Override deviceid in use: " + OverrideDeviceId);
        }
        if (!string.IsNullOrEmpty(OverrideGoogleId)) {
            Debug.LogError("WARNING! Override googleid in use: " + OverrideGoogleId);
        }

        if (UseDnsCache) {
            ResolveBackendIp();
        }
    }

    /// <summary>
    /// After a null result it schedules itself again through InvokeHelper, with no limit on
    /// attempts.
    /// </summary>
    private void ResolveBackendIp() {
        NetUtils.DnsLookup(Hosts.BackendHost, (ip) => {
            if (ip == null) {
                InvokeHelper.Invoke(ResolveBackendIp, 1);
            } else {
                cachedDns = ip;
            }
        });
    }

    /// <summary>
    /// Builds a fresh user from the bundled Backend/DefaultUser JSON. It is stamped with the
    /// current DeviceId, Id 0 and no token, so Login sends Id 0 for it.
    /// </summary>
    public User GetDefaultUser() {
        var json = Resources.Load<TextAsset>("Backend/DefaultUser").text;
        Debug.Log("Load default user from resources: "+json);
        var user = json.ParseJson<User>();
        user.DeviceId = DeviceId;
        user.Id = 0;
        user.Token = null;
        return user;
    }

    /// <summary>
    /// The hash covers Salt, DeviceId, GoogleId, token, timestamp, path and body, joined without
    /// separators. FacebookId and AppleId are sent but not hashed. Request passes the path, not the
    /// full URL, so the hash does not depend on BaseUrl, and a null body hashes like an empty one.
    /// </summary>
    private JObject GetAuthHeader(string url, string body) {
        long timestamp = (long)NetUtils.TimestampSeconds();
        body = body ?? "";
        var result = new JObject();
        result["DeviceId"] = DeviceId;
        result["GoogleId"] = GoogleId;
        result["FacebookId"] = FacebookId;
        result["AppleId"] = AppleId;
        result["Token"] = User.Token;
        result["Timestamp"] = timestamp;
        var hash = NetUtils.Hash(Salt + DeviceId + GoogleId + User.Token + timestamp + url + body);
        result["Hash"] = hash;
        return result;
    }

    /// <summary>
    /// Serialized without indentation. The same string is both hashed in GetAuthHeader and sent, so
    /// they always match.
    /// </summary>
    public void Request(string path, Action<HttpRequest> callback, JObject body, Dictionary<string, string> headers = null) {
        Request(path, callback, body.ToString(Formatting.None), headers);
    }

    /// <summary>
    /// Overload resolution picks this version for request objects such as SearchUsers'
    /// UserSearchRequest. JObject arguments go to the overload above.
    /// </summary>
    public void Request(string path, Action<HttpRequest> callback, object body, Dictionary<string, string> headers = null) {
        Request(path, callback, body.GetJsonString(), headers);
    }

    public void Request(string path, Action<HttpRequest> callback, string body = null, Dictionary<string, string> headers = null) {
        Request(new BackendRequest() {
            path = path,
            callback = callback,
            body = body,
            headers = headers
        });
    }

    /// <summary>
    /// Adds content type, auth and compression entries to the caller's dictionary in place. A
    /// dictionary passed in keeps its own comparer; GetServers, for example, passes a default one.
    /// </summary>
    public void Request(BackendRequest request) {
        if (request.headers == null) {
            request.headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }   
        request.headers["content-type"] = "application/json";
        
        // The login sent right after start goes out unsigned because OnAwake cleared the token.
        // Later calls are signed once a token is held.
        if (HasLoggedIn) {
            request.headers["authorization"] = GetAuthHeader(request.path, request.body).ToString(Formatting.None);
        }
        
        request.headers["use_response_compression"] = "true";

        var url = BaseUrl + request.path;

        var http = HttpHelper.Instance.CreateWebRequest(url, (req) => {
            IsRequesting = false;

            // Maintenance is checked first, so a MAINTENANCE body reaches only the caller's
            // callback and never OnResponse or HandleResponse. For example, while in maintenance,
            // an /onlinecheck reply with any other body clears the flag, runs EndMaintenance, and
            // then falls through to normal handling.
            if (isMaintenance) {
                if (req.Response != "MAINTENANCE") {
                    isMaintenance = false;
                    EndMaintenance();
                }
                else {
					// Update polls /onlinecheck every interval, so only other paths are logged
					// here.
					if (url != BaseUrl + "/onlinecheck") {
						Debug.Log("Maintenance is on, stop sending requests!");
                    }
					if (request.callback != null)
						request.callback(req);

					return;
				}
            }
            else {
                if (req.Response == "MAINTENANCE") {
                    isMaintenance = true;
                    StartMaintenance();
                    if (request.callback != null)
                        request.callback(req);
                    return;
                }
            }

            if (OnResponse != null) {
                OnResponse(req);
            }

            // HandleResponse runs before the caller's callback, so callbacks read the User already
            // replaced and saved from this response.
            if (request.callback == null || request.callback != HandleResponse)
                HandleResponse(req);


            // On 401 the caller's callback is skipped. HandleResponse has already handled that
            // code, raising OnUnauthorized unless the body was BANNED or it was a network error.
            if (req.ResponseCode != 401) {
                if (request.callback != null) {
                    request.callback(req);
                }
            } 
        }, request.body == null ? null : Encoding.UTF8.GetBytes(request.body), request.headers, "application/json");
        // Compression settings come from ServerInfo, while the use_response_compression header is
        // set on every call.
        http.RequestCompression = ServerInfo.RequestCompression;
        http.ResponseDecompression = ServerInfo.ResponseDecompression;
        http.StartRequest();
        IsRequesting = true;
    }

    /// <summary>
    /// The key is only the url, so different bodies or headers for the same url share one entry. A
    /// new entry starts empty with CacheTimeSeconds 30. Only successful responses are stored;
    /// failures still reach the callback but leave the old item in place. When the entry HasValue
    /// and does not report ShouldUpdate, the stored HttpRequest is returned without a network call.
    /// </summary>
    public void CachedRequest(string url, Action<HttpRequest> callback, string body = null, Dictionary<string, string> headers = null) {
        CachedItem<HttpRequest> resp;
        if (ResponseCache.ContainsKey(url)) {
            resp = ResponseCache[url];
        } else {
            resp = ResponseCache[url] = new CachedItem<HttpRequest>(null);
            resp.CacheTimeSeconds = 30;
        }
        if (!resp.HasValue || resp.ShouldUpdate) {
            Request(url, (req) => {
                if (req.IsSuccess) {
                    resp.Item = req;
                }
                callback?.Invoke(req);
            }, body, headers);
        } else {
            Debug.Log("Cached request from cache: "+url);
            callback?.Invoke(resp.Item);
        }
    }

    public void CachedRequest(string url, Action<HttpRequest> callback, JObject body, Dictionary<string, string> headers = null) {
        CachedRequest(url, callback, body.ToString(Formatting.None), headers);
    }

    /// <summary>
    /// A user payload is detected by prefix. Only bodies starting exactly with {"User": are parsed,
    /// so leading whitespace or another first key skips the update.
    /// </summary>
    private void HandleResponse(HttpRequest request) {
        try {
            if (!request.IsError) {
                if (request.Response.StartsWith("{\"User\":")) {
                    var deviceId = User.DeviceId;
                    _user = request.Response.ParseJson<BackendUserResponse>().User;
                    lastUserRefresh = DateTime.UtcNow;
                    if (_user == null) {
                        Debug.LogError("User was null when parsed from backend response!. Response: " + request.Response);
                        return;
                    }
                    // Balance timers, the creation time and the battle pass end time are computed
                    // right after parsing, before the save and before OnBackendUpdate listeners
                    // read them.
                    for (int i = 0; i < _user.Balances.Count; i++) {
                        _user.Balances[i].GetNextTime();
                    }
                    _user.GetCreationTime(true);
                    if (_user.BattlePass != null) {
                        _user.BattlePass.GetEndTime();
                    }
                    SaveLocalUser();
                    if (OnBackendUpdate != null) {
                        OnBackendUpdate();
                    }
                    Debug.Log("User information updated!");
                }
                else {
                    Debug.Log("Not trying to parse user for response from " + request.Url);
                }
            } else {
                // Network errors raise nothing. A BANNED body takes precedence over a 401 code.
                if (!request.IsNetworkError) {
                    if (request.Response == "BANNED") {
                        OnBanned?.Invoke();
                    } else if (request.ResponseCode == 401) {
                        OnUnauthorized?.Invoke();
                    }
                }
            }
        } catch (Exception e) {
            // The exception is logged and not rethrown, so Request still goes on to the caller's
            // callback.
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Shape used to pull the User out of responses whose JSON begins with a User key.
    /// </summary>
    private class BackendUserResponse {
        public User User;
    }

    /// <summary>
    /// Sends the stored Id with every identity and the Steam ticket. On success, RewardHash is set
    /// only after OnLogin and the callback have run, so they still see the previous value. It is
    /// not written to PlayerPrefs here.
    /// </summary>
    public void Login(Action<HttpRequest> callback = null) {
        var data = new JObject();
        data["Id"] = User.Id;
        data["DeviceId"] = DeviceId;
        data["Version"] = Application.version;
        data["FacebookId"] = FacebookId;
        data["AppleId"] = AppleId;
        data["GoogleId"] = GoogleId;
        data["AdvertisingId"] = AdvertisingId;
        data["SteamTicket"] = NORDERIO.SteamHandler.Instance.SteamAuthenticationTicket;

        Debug.Log("Login Version: "+Application.version);

        Request("/user/login", (req) => {
            IsLoggingIn = false;
            if (OnLogin != null) {
                OnLogin(req.IsSuccess);
            }
            if (callback != null) {
                callback(req);
            }
            if (req.IsSuccess)
            {
                User.RewardHash = JObject.Parse(req.Response).GetValue<string>("RewardHash", null);
            }
        }, data);
        IsLoggingIn = true;
    }

    public void UpdateUsername(string newUsername, Action<HttpRequest> callback)
    {
        var data = new JObject();
        data["Username"] = newUsername;
        Request("/user/update", callback, data);
    }

    /// <summary>
    /// Same body as UpdateUsername but sent to a different endpoint.
    /// </summary>
    public void UpdateUsernameWithCost(string newUsername, Action<HttpRequest> callback)
    {
        var data = new JObject();
        data["Username"] = newUsername;
        Request("/user/updateusername", callback, data);
    }

    /// <summary>
    /// Example: version 5 and type "items" request /shared/5/items.
    /// </summary>
    public void GetShared(int currentVersion, string sharedType, Action<HttpRequest> callback = null)
    {
        Request("/shared/" + currentVersion + "/" + sharedType, callback);
    }

    /// <summary>
    /// Version travels as a header rather than in the path. Request adds its own entries to this
    /// same dictionary.
    /// </summary>
    public void GetServers(Action<HttpRequest> callback = null) {
        var headers = new Dictionary<string, string>();
        headers["version"] = Application.version;
        Request("/servers", callback, headers: headers);
    }

    public void GetServers(string region, Action<HttpRequest> callback = null)
    {
        var headers = new Dictionary<string, string>();
        headers["version"] = Application.version;
        Request("/servers/region/"+region, callback, headers: headers);
    }

    public void UserProfile(int userID, Action<HttpRequest> callback = null)
    {
        Request("/user/profile/"+userID, callback);
    }

    /// <summary>
    /// Example: start 0, count 50 and the default country give
    /// /highscore/rank/list?start=0&amp;count=50&amp;country= ; the values are concatenated without
    /// escaping.
    /// </summary>
    public void ListRanks(int start, int count, Action<HttpRequest> callback = null, string country="")
    {
        CachedRequest("/highscore/rank/list?start=" + start + "&count=" + count+"&country="+country, callback);
    }

    public void ListCrowns(int start, int count, Action<HttpRequest> callback = null, string country="")
    {
        CachedRequest("/highscore/crowns/list?start=" + start + "&count=" + count + "&country=" + country, callback);
    }

    /// <summary>
    /// Also called by Update during maintenance. Request leaves its path out of the maintenance log
    /// line.
    /// </summary>
    public void OnlineCheck(Action<HttpRequest> callback = null)
    {
        Request("/onlinecheck", callback);
    }

    public void AddFriend(string friendId, Action<HttpRequest> callback = null)
    {
        Request("/user/friend/add/" + friendId, callback);
    }

    public void RemoveFriend(string friendId, Action<HttpRequest> callback = null)
    {
        Request("/user/friend/remove/" + friendId, callback);
    }

    public void GiveCurrency(string currencyName, int amount, Action<HttpRequest> callback = null)
    {
        Request("/tests/" + currencyName + "/give/" + amount, callback);
    }

    public void GiveRewardPack(string rewardPackName, Action<HttpRequest> callback = null)
    {
        Request("/economy/rewardpack/give/" + rewardPackName, callback);
    }

    public void GiveOneTimeRewardPack(string rewardPackName, Action<HttpRequest> callback = null)
    {
        Request("/economy/rewardpack/onetime/" + rewardPackName, callback);
    }

    public void Purchase(string itemId, Action<HttpRequest> callback = null)
    {
        Request("/economy/purchase/" + itemId, callback);
    }
    
    public void PurchaseSkin(string id, Action<HttpRequest> callback = null)
    {
        Request("/economy/purchaseskinv2/" + id, callback);
    }

    public void PurchaseOfferSkin(string id, Action<HttpRequest> callback = null)
    {
        Request("/economy/purchaseofferskin/" + id, callback);
    }

    public void PurchaseSkinVariant(string skinId, string variantId, Action<HttpRequest> callback = null)
    {
        Request("/economy/purchaseskinvariant/" + skinId + "/" + variantId, callback);
    }

    public void PurchaseSkinV4(int minTier, Action<HttpRequest> callback = null)
    {
        Request("/economy/purchaserandomskinv4/"+minTier, callback);
    }

    public void SkinDrop(string category, int count = 1, Action<HttpRequest> callback = null)
    {
        Request("/economy/skindrop/" + category + "/" + count, callback);
    }

    public void PurchaseDrop(string category, int count = 1, Action<HttpRequest> callback = null)
    {
        Request("/economy/purchasedrop/" + category + "/" + count, callback);
    }

    public void BuyCurrency(string currencyName, int amount, Action<HttpRequest> callback = null)
    {
        Request("/economy/currency/buy/" + currencyName + "/" + amount, callback);
    }

    public void BuyCurrencyDiscount(string currencyName, string discountCurrencyName, int amount, Action<HttpRequest> callback = null)
    {
        Request("/economy/currency/buy/" + currencyName + "/" +discountCurrencyName+"/"+ amount, callback);
    }


    /// <summary>
    /// The receipt must be JSON text, since it is parsed and then serialized again as the body.
    /// </summary>
    public void PurchaseRealmoney(string itemId, string receipt, Action<HttpRequest> callback = null) {
        Request("/economy/purchase/" + itemId, callback, receipt.ParseJson());
    }

    public void SearchUsers(UserSearchRequest request, Action<HttpRequest> callback = null)
    {
        Request("/user/search", callback, request);
    }

    public void FinishRound(int round, Action<HttpRequest> callback = null)
    {
        Request("/round/finish/"+round, callback);
    }

    public void FinishRoundV2(int round, Action<HttpRequest> callback = null)
    {
        Request("/round/finishv2/" + round, callback);
    }

    public void CheckPlayers(CheckPlayersPost request, Action<HttpRequest> callback = null)
    {
        Request("/round/check", callback, request);
    }

    public void NonCacheStress(Action<HttpRequest> callback = null) {
        Request("/tests/stresstest1", callback);
    }

    public void CacheStress(Action<HttpRequest> callback = null) {
        Request("/tests/cachetest1", callback);
    }

    public void GetNews(Action<HttpRequest> callback = null) {
        Request("/user/news", callback);
    }
    public void PurchasePass(Action<HttpRequest> callback = null)
    {
        Request("/battlepass/purchase", callback);
    }

    public void ClaimPassReward(ClaimPassRewardRequest request, Action<HttpRequest> callback = null)
    {
        Request("/battlepass/claim", callback, request);
    }

    public void PurchasePassTier(Action<HttpRequest> callback = null)
    {
        Request("/battlepass/purchasetier", callback);
    }


    public void PurchasePassV2(Action<HttpRequest> callback = null)
    {
        Request("/battlepass/purchasev2", callback);
    }

    public void ClaimPassRewardV2(ClaimPassRewardRequest request, Action<HttpRequest> callback = null)
    {
        Request("/battlepass/claimv2", callback, request);
    }

    public void PurchasePassTierV2(Action<HttpRequest> callback = null)
    {
        Request("/battlepass/purchasetierv2", callback);
    }

    public void RefreshEconomy(Action<HttpRequest> callback = null)
    {
        Request("/user/refresheconomy", callback);
    }

    public void InitSteamTxn(Action<HttpRequest> callback = null)
    {
        Request("/economy/steam/inittxn", callback);
    }

    public void InitSteamTxnV2(string purchaseName, Action<HttpRequest> callback = null)
    {
        Request("/economy/steam/inittxnv2/" + purchaseName, callback);
    }

    /// <summary>
    /// Unlike the earlier versions, the purchase name and language go in the body, and the path
    /// ends with a slash.
    /// </summary>
    public void InitSteamTxnV3(string purchaseName, string languageCode, Action<HttpRequest> callback = null)
    {
        var request = new SteamInitTxnRequest();
        request.IapName = purchaseName;
        request.LanguageCode = languageCode;
        Request("/economy/steam/inittxnv3/", callback, request);
    }

    public void FinalizeSteamTxn(string orderID, Action<HttpRequest> callback = null)
    {
        Request("/economy/steam/finalizetxn/" + orderID, callback);
    }

    public void FinalizeSteamTxnV2(string orderID, Action<HttpRequest> callback = null)
    {
        Request("/economy/steam/finalizetxnv2/" + orderID, callback);
    }

    public void GetSteamIAPPrice(Action<HttpRequest> callback = null)
    {
        Request("/user/steamprice", callback);
    }

    public void GetSteamPurchasePrices(Action<HttpRequest> callback = null)
    {
        Request("/user/steampricesv2", callback);
    }

    /// <summary>
    /// Id and token come from User.Me rather than this class's User, and are sent alongside
    /// GoogleId.
    /// </summary>
    public void TryLinkGoogle(Action<HttpRequest> callback = null)
    {
        var request = new SocialLinkPost();
        request.UserId = User.Me.Id;
        request.Token = User.Me.Token;
        request.GoogleId = GoogleId;
        Request("/user/linkgoogle", callback, request);
    }

    public void TryLinkFacebook(Action<HttpRequest> callback = null)
    {
        var request = new SocialLinkPost();
        request.UserId = User.Me.Id;
        request.Token = User.Me.Token;
        request.FacebookId = FacebookId;
        Request("/user/linkfacebook", callback, request);
    }

    public void TryLinkApple(Action<HttpRequest> callback = null)
    {
        var request = new SocialLinkPost();
        request.UserId = User.Me.Id;
        request.Token = User.Me.Token;
        request.AppleId = AppleId;
        Request("/user/linkapple", callback, request);
    }

    /// <summary>
    /// Sends a body of the form {"reason": reason}.
    /// </summary>
    public void CheatingDetected(string reason, Action<HttpRequest> callback = null)
    {
        var request = new JObject();
        request["reason"] = reason;
        Request("/user/cheat", callback, request);
    }
    
    /// <summary>
    /// Goes through the User property, so calling it with no user loaded first loads one.
    /// PlayerPrefs.Save writes to disk immediately.
    /// </summary>
    public void SaveLocalUser() {
		PlayerPrefs.SetString(playerPrefsKey, User.GetJsonString());
		PlayerPrefs.Save();
    }

    private void StartMaintenance() {
        Debug.Log("Maintenance has started!");
        // Opens MaintenancePopup; it stays open until EndMaintenance reloads the menu scene.
        PopupManager.Instance.OpenPopup("MaintenancePopup", 0);
	}

    /// <summary>
    /// Setting the default menu state before LoadScene makes the reloaded menu open at the login
    /// view. Shared data is then refreshed.
    /// </summary>
    private void EndMaintenance() {
        Debug.Log("Maintenance has ended!");
        MenuStateController.defaultMenuState = "LOGIN_VIEW";
        SceneManager.LoadScene("menu");
        Shared.Instance.UpdateShared();
    }

    /// <summary>
    /// Accumulates only while in maintenance and resets after each check. It keeps its value when
    /// maintenance ends, so the first poll of a later maintenance period can come sooner than 30
    /// seconds.
    /// </summary>
    private float maintenanceCheckTimer;
    private float maintenanceCheckInterval = 30;

    /// <summary>
    /// isMaintenance is the only gate. At 60 frames per second, the 30-second interval fires the
    /// check about every 1800 frames.
    /// </summary>
    private void Update() {
        if (isMaintenance) {
            maintenanceCheckTimer += Time.deltaTime;
            if (maintenanceCheckTimer >= maintenanceCheckInterval) {
                OnlineCheck();
                maintenanceCheckTimer = 0;
            }
        }
    }
}
