/*
 * Wraps Sign in with Apple behind three callback-based calls: a credential check, a quick login
 * and a full sign-in. The signed-in user id is kept in PlayerPrefs, and an in-memory isLoggedIn
 * flag is set only by a successful call in this run. Every failure and every revoked credential
 * clears both the flag and the stored id. On platforms the auth library does not support, no
 * manager is created and every entry point calls back false immediately. Update must keep running,
 * because it pumps the manager that delivers the results.
 */
using System;
using AppleAuth;
using AppleAuth.Enums;
using AppleAuth.Native;
using AppleAuth.Interfaces;
using AppleAuth.Extensions;

using UnityEngine;

public class AppleLoginManager : MonoSingleton<AppleLoginManager>
{
    /// <summary>
    /// This single PlayerPrefs key holds the Apple user id; it is written on successful login and
    /// deleted on every logout path.
    /// </summary>
    public static string playerPrefsKey = "APPLE_USER_ID";

    bool isSupportedPlatform = false;
    bool isLoggedIn = false;

    IAppleAuthManager authManager;

    public override void OnAwake()
    {
        isSupportedPlatform = AppleAuthManager.IsCurrentPlatformSupported;
        if(isSupportedPlatform)
        {
            var deserializer = new PayloadDeserializer();
            authManager = new AppleAuthManager(deserializer);
        }
        
        if(isSupportedPlatform)
        {
            // When the OS reports revoked credentials, the stored id and the logged-in flag are
            // cleared just as on an explicit logout.
            authManager.SetCredentialsRevokedCallback(result =>
            {
                SetLogoutAndDeleteKey();
            });
        }
    }

    void Update()
    {
        if(authManager != null && isSupportedPlatform)
        {
            // Pumping the manager every frame is what lets the success and error callbacks passed
            // below be invoked.
            authManager.Update();
        }
    }

    public void CheckCredentialStatus(Action<bool> callback)
    {
        if(!isSupportedPlatform)
        {
            callback(false);
            return;
        }

        string userId = "";

        // With no stored id there is nothing to check, so the result is false without calling the
        // native API and without changing stored data.
        if(!PlayerPrefs.HasKey(playerPrefsKey))
        {
            Debug.LogError("Apple id not in player prefs!");
            isLoggedIn = false;
            callback(false);
            return;
        }else
        {
            userId = PlayerPrefs.GetString(playerPrefsKey);
        }

        // A key that is present but empty is treated as a broken login and is deleted, so later
        // checks take the missing-key path.
        if(string.IsNullOrEmpty(userId))
        {
            Debug.LogError("Null Apple id in playerprefs!");
            SetLogoutAndDeleteKey();
            callback(false);
            return;
        }

        this.authManager.GetCredentialState(
        userId, 
        state => {
            switch (state) {
                case CredentialState.Authorized:
                    // User ID is still valid.
                    isLoggedIn = true;
                    callback(true);
                    break;

                case CredentialState.Revoked:
                case CredentialState.NotFound:
                    // User ID was revoked or not found, sign in again.
                    SetLogoutAndDeleteKey();
                    callback(false);
                    break;

                // Any other state leaves isLoggedIn and the key unchanged, and reports not logged
                // in.
                default:
                    callback(false);
                    break;
                }
            },
            error => {
                var authorizationErrorCode = error.GetAuthorizationErrorCode();
                Debug.LogWarning("Error while trying to get credential state " + authorizationErrorCode.ToString() + " " + error.ToString());
                SetLogoutAndDeleteKey();
                callback(false);
            });
    }

    public void AttemptQuickLogin(Action<bool> callback)
    {
        if(!isSupportedPlatform)
        {
            callback(false);
            return;
        }

        var quickLoginArgs = new AppleAuthQuickLoginArgs();

        this.authManager.QuickLogin(
            quickLoginArgs,
            credential => {
                // Quick login can return either an Apple ID credential or a saved password
                // credential; either one's user is stored as the logged-in id. Any other
                // credential type counts as a failure.
                var appleIdCredential = credential as IAppleIDCredential;
                var passwordCredential = credential as IPasswordCredential;
                if (appleIdCredential != null) {
                    this.SetLoginAndKey(appleIdCredential.User);
                    callback(true);
                }
                else if (passwordCredential != null) {
                    this.SetLoginAndKey(passwordCredential.User);
                    callback(true);
                }
                else {
                    this.SetLogoutAndDeleteKey();
                    callback(false);
                }
            },
            error => {
                var authorizationErrorCode = error.GetAuthorizationErrorCode();
                Debug.LogWarning("Quick Login Failed " + authorizationErrorCode.ToString() + " " + error.ToString());
                this.SetLogoutAndDeleteKey();
                callback(false);
            });
    }

    public void SignInWithApple(Action<bool> callback)
    {
        if(!isSupportedPlatform)
        {
            callback(false);
            return;
        }

        // Create a request
        var loginArgs = new AppleAuthLoginArgs(LoginOptions.None);

        // Trigger the login
        this.authManager.LoginWithAppleId(
            loginArgs,
            credential => {
                SetLoginAndKey(credential.User);
                callback(true);
            },
            error => {
                var authorizationErrorCode = error.GetAuthorizationErrorCode();
                Debug.LogWarning("Sign in with Apple failed " + authorizationErrorCode.ToString() + " " + error.ToString());
                SetLogoutAndDeleteKey();
                callback(false);
            });
    }

    public bool IsLoggedIn()
    {
        // Both conditions are needed: after a restart the key may still be stored while the flag
        // stays false until a check or login succeeds in this run.
        return PlayerPrefs.HasKey(playerPrefsKey) && isLoggedIn;
    }

    public bool HasKeyInPlayerPrefs()
    {
        return PlayerPrefs.HasKey(playerPrefsKey);
    }

    public string GetAppleId()
    {
        // Returns an empty string when no id is stored.
        return PlayerPrefs.GetString(playerPrefsKey, "");
    }

    public void SetLogoutAndDeleteKey()
    {
        // APPLE_LOGIN is set to 0 along with deleting the id. Save writes both changes to disk at
        // once, so they survive an app kill.
        PlayerPrefs.SetInt("APPLE_LOGIN", 0);
        isLoggedIn = false;
        PlayerPrefs.DeleteKey(playerPrefsKey);
        PlayerPrefs.Save();
    }

    void SetLoginAndKey(string id)
    {
        isLoggedIn = true;
        PlayerPrefs.SetString(playerPrefsKey, id);
        PlayerPrefs.Save();
    }
}
