// Stand-in for the Sign in with Apple plugin's manager: this platform has no Sign in with Apple, so every request
// fails through its error callback, delivered on the next Update().
using System;
using System.Collections.Generic;
using AppleAuth.Enums;
using AppleAuth.Interfaces;
using AppleAuth.Native;

namespace AppleAuth
{
    public interface IAppleAuthManager
    {
        void GetCredentialState(string userId, Action<CredentialState> successCallback, Action<IAppleError> errorCallback);
        void QuickLogin(AppleAuthQuickLoginArgs quickLoginArgs, Action<ICredential> successCallback, Action<IAppleError> errorCallback);
        void LoginWithAppleId(AppleAuthLoginArgs loginArgs, Action<ICredential> successCallback, Action<IAppleError> errorCallback);
        void SetCredentialsRevokedCallback(Action<string> credentialsRevokedCallback);
        void Update();
    }

    public struct AppleAuthLoginArgs
    {
        public readonly LoginOptions Options;

        public AppleAuthLoginArgs(LoginOptions options)
        {
            Options = options;
        }
    }

    public struct AppleAuthQuickLoginArgs
    {
    }

    public class AppleAuthManager : IAppleAuthManager
    {
        private readonly Queue<Action> pending = new Queue<Action>();

        public AppleAuthManager(PayloadDeserializer payloadDeserializer)
        {
        }

        public static bool IsCurrentPlatformSupported
        {
            get { return false; }
        }

        public void GetCredentialState(string userId, Action<CredentialState> successCallback, Action<IAppleError> errorCallback)
        {
            NotSupported(errorCallback);
        }

        public void QuickLogin(AppleAuthQuickLoginArgs quickLoginArgs, Action<ICredential> successCallback, Action<IAppleError> errorCallback)
        {
            NotSupported(errorCallback);
        }

        public void LoginWithAppleId(AppleAuthLoginArgs loginArgs, Action<ICredential> successCallback, Action<IAppleError> errorCallback)
        {
            NotSupported(errorCallback);
        }

        // Nothing is ever signed in here, so nothing is ever revoked.
        public void SetCredentialsRevokedCallback(Action<string> credentialsRevokedCallback)
        {
        }

        public void Update()
        {
            while (pending.Count > 0)
            {
                pending.Dequeue()();
            }
        }

        private void NotSupported(Action<IAppleError> errorCallback)
        {
            AppleError error = new AppleError((int)AuthorizationErrorCode.NotHandled, "Sign in with Apple is not supported on this platform.");
            pending.Enqueue(() => errorCallback(error));
        }
    }
}
