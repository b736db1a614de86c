/*
 * Connects the game to the Backbone tournament client. Inspector settings are copied into static
 * fields in Awake. Start waits until the backend login, skill-rating and early-access gates pass,
 * then keeps initializing the client for the backend's server type until it succeeds. A
 * once-per-second loop follows that keeps the Backbone login matched to the backend user, with
 * quadratic backoff after failures, and keeps the Backbone nickname matched to the backend
 * username.
 */
using System.Collections;
using UnityEngine;
using Nornevia.Backbone.User;
using Nornevia.Backbone.Core;
using System.Collections.Generic;
using System;
using Nornevia.Backbone.Scheduling;
using Nornevia.Backbone.Leaderboards;
using Nornevia.Backbone.Tournaments;
using Nornevia.Backbone.Votings;

public class BackboneIntegration : MonoBehaviour
{
    /// <summary>
    /// Static copy of requiredLevelForUnlock, set in Awake, so IsLocked can be read without a
    /// reference to this component.
    /// </summary>
    public static int requiredLevel = 0;

    [SerializeField] private int requiredLevelForUnlock = 0;
    [SerializeField] private BackboneClientSetting testEnviroment;
    [SerializeField] private BackboneClientSetting betaEnviroment;
    [SerializeField] private BackboneClientSetting liveEnviroment;

    [SerializeField] private bool enableEarlyAccess = false;

    private WaitForSeconds waitOneSecond = new WaitForSeconds(1);

    private string lastChangedNickname;

    private static bool isEarlyAccessEnabled = false;

    public static bool IsLocked
    {
        // Locked while the backend has no login or the player's skill rating is below
        // requiredLevel. With the default of 0, the login check is the main gate.
        get { return !MonoSingleton<Backend>.Instance.HasLoggedIn || User.Me.SkillRating < requiredLevel; }
    }

    public static bool HasEarlyAccess
    {
        // Only whether the key exists counts; its stored value is never read.
        get { return PlayerPrefs.HasKey("TOURNAMENTS_EA"); }
    }

    public static bool IsEarlyAccessEnabled
    {
        get { return isEarlyAccessEnabled; }
    }

    void Awake()
    {
        requiredLevel = requiredLevelForUnlock;
        isEarlyAccessEnabled = enableEarlyAccess;

        // Sets the tournament list window to 14 days. This static setting is applied before Start
        // begins any Backbone work.
        TournamentData.tournamentListUntilOffset = TimeSpan.FromDays(14);
    }

    IEnumerator Start()
    {
        // In debug builds with early access on, any earlier grant is erased at each launch, so the
        // early-access flow has to grant it again.
        if (Debug.isDebugBuild && IsEarlyAccessEnabled)
        {
            PlayerPrefs.DeleteKey("TOURNAMENTS_EA");
        }

        // On a BETA server with tournaments turned off, the coroutine ends here and Backbone is
        // never initialized or logged in.
        if(enableTournamentsInBeta == false && MonoSingleton<Backend>.Instance.ServerType == ServerType.BETA)
        {
            Debug.LogWarning($"Tournaments are disabled for BETA. TounrnamentSDK will not initialize.");
            yield break;
        }

        // Polls once a second until the player is unlocked and, if early access is required, holds
        // it; GiveEarlyAccess ends this wait within about a second.
        while (IsLocked || (IsEarlyAccessEnabled && !HasEarlyAccess))
        {
            yield return waitOneSecond;
        }
        
        while (!BackboneManager.IsInitialized)
        {
            // The live settings are the default; TEST and BETA servers switch to their own
            // settings. Each failed initialize is retried after a one-second pause.
            BackboneClientSetting setting = liveEnviroment;

            if(MonoSingleton<Backend>.Instance.ServerType == ServerType.TEST)
            {
                setting = testEnviroment;
            }

            if(MonoSingleton<Backend>.Instance.ServerType == ServerType.BETA)
            {
                setting = betaEnviroment;
            }

            yield return BackboneManager.Initialize(setting);
            yield return waitOneSecond;
        }

        StartCoroutine(CheckLoginRoutine());
    }

    [SerializeField]
    bool enableTournamentsInBeta;

    /// <summary>
    /// Runs until the component is no longer active and enabled. Each pass logs out a mismatched
    /// Backbone user, logs in if needed, then syncs the nickname, with a one-second pause between
    /// passes.
    /// </summary>
    private IEnumerator CheckLoginRoutine()
    {
        int failedLoginAttempts = 0;

        while (this.isActiveAndEnabled)
        {
            // If Backbone is logged in as a different external id than the current backend user,
            // such as after an account switch, it is logged out so the next block logs in as the
            // right user.
            if (BackboneManager.IsUserLoggedIn && BackboneManager.Client.User.GetLoginId(LoginProvider.Platform.CustomExternal) != MonoSingleton<Backend>.Instance.User.Id.ToString())
            {
                Debug.LogFormat("Backbone user({0}) logged out.", BackboneManager.Client.User.UserId);

                yield return BackboneManager.Client.Logout();
            }

            if (!BackboneManager.IsUserLoggedIn)
            {
                // Logs in with the backend username, client token and user id as a custom external
                // login.
                var loginOperation = BackboneManager.Client.Login(LoginProvider.CustomExternal(
                                                    true,
                                                    MonoSingleton<Backend>.Instance.User.Username,
                                                    new KeyValuePair<string, object>("clientToken", User.Me.Token),
                                                    new KeyValuePair<string, object>("userId", User.Me.Id.ToString())));
                yield return loginOperation;

                try
                {
                    // Reading the operation's result may throw; that exception is only logged, so
                    // the loop keeps running.
                    if (loginOperation.ReturnValue.HasError)
                        Debug.LogFormat("Backbone login finished with error.");
                }
                catch(Exception err)
                {
                    Debug.LogError(err);
                }

                if(BackboneManager.IsUserLoggedIn)
                {
                    // A user with no logins listed is synced once more from the server.
                    if (BackboneManager.Client.User.Logins.Count == 0)
                    {
                        yield return BackboneManager.Client.SynchUser(false);                 
                    }


                    failedLoginAttempts = 0;

                    Debug.LogFormat("Backbone user({0}) logged in.", BackboneManager.Client.User.UserId);
                }
                else
                {
                    Debug.LogFormat("Backbone user failed to log in.");

                    failedLoginAttempts++;
                    // The wait grows as the square of consecutive failures: 1 s, then 4 s, 9 s, 16
                    // s, with no upper limit. It drops back to zero after the next successful
                    // login.
                    yield return new WaitForSeconds(failedLoginAttempts * failedLoginAttempts);
                }
            }

            if (BackboneManager.IsUserLoggedIn)
            {
                string nickname = MonoSingleton<Backend>.Instance.User.Username;

                // A nickname given on the command line replaces the backend username.
                if(!String.IsNullOrEmpty(CommandLine.TSDKNick))
                {
                    nickname = CommandLine.TSDKNick;
                }

                if(lastChangedNickname != nickname)
                {
                    // Newline, carriage-return, tab, backspace and form-feed characters are
                    // stripped before comparing with or sending to Backbone.
                    nickname = nickname.Replace("\n", "").Replace("\r", "").Replace("\t", "").Replace("\b", "").Replace("\f", "");

                    Debug.LogFormat("Backbone user checking nickname {0} with {1}", BackboneManager.Client.User.UserNick, nickname);
                    if (BackboneManager.Client.User.UserNick != nickname)
                    {
                        Debug.LogFormat("Backbone user changing nickname from {0} to {1}", BackboneManager.Client.User.UserNick, nickname);

                        yield return BackboneManager.Client.ChangeNickname(nickname);
                    }

                    // The raw backend username is recorded here, not the final nickname. When an
                    // override or stripping changes the name, this check runs again on every pass,
                    // but ChangeNickname is still called only when the server nickname differs.
                    lastChangedNickname = MonoSingleton<Backend>.Instance.User.Username;
                }
            }

            yield return waitOneSecond;
        }
    }

    public static void GiveEarlyAccess()
    {
        // Any stored value counts as a grant, because only the key's presence is checked; saving
        // at once keeps the grant across restarts.
        PlayerPrefs.SetString("TOURNAMENTS_EA", "true");
        PlayerPrefs.Save();
    }
}
