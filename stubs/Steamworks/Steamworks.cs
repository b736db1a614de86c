// Stand-in for Steamworks.NET with the Steam client not running: the licence check always asks for a relaunch
// through Steam, Init fails unless a test has signed a Steam user in, and no callback ever comes unless a test posts one.
using System;
using System.Collections.Generic;
using System.Text;

namespace Steamworks
{
    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }
    }

    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong value)
        {
            m_SteamID = value;
        }

        public override string ToString()
        {
            return m_SteamID.ToString();
        }
    }

    public struct HAuthTicket
    {
        public static readonly HAuthTicket Invalid = new HAuthTicket(0);
        public uint m_HAuthTicket;

        public HAuthTicket(uint value)
        {
            m_HAuthTicket = value;
        }
    }

    public enum EAuthSessionResponse
    {
        k_EAuthSessionResponseOK = 0,
        k_EAuthSessionResponseUserNotConnectedToSteam = 1,
        k_EAuthSessionResponseNoLicenseOrExpired = 2,
        k_EAuthSessionResponseVACBanned = 3,
        k_EAuthSessionResponseLoggedInElseWhere = 4,
        k_EAuthSessionResponseVACCheckTimedOut = 5,
        k_EAuthSessionResponseAuthTicketCanceled = 6,
        k_EAuthSessionResponseAuthTicketInvalidAlreadyUsed = 7,
        k_EAuthSessionResponseAuthTicketInvalid = 8,
        k_EAuthSessionResponsePublisherIssuedBan = 9
    }

    public struct MicroTxnAuthorizationResponse_t
    {
        public ulong m_ulOrderID;
        public byte m_bAuthorized;
    }

    public struct ValidateAuthTicketResponse_t
    {
        public CSteamID m_SteamID;
        public EAuthSessionResponse m_eAuthSessionResponse;
    }

    public class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        internal static readonly List<Callback<T>> Registered = new List<Callback<T>>();
        private readonly DispatchDelegate func;

        private Callback(DispatchDelegate func)
        {
            this.func = func;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            Callback<T> callback = new Callback<T>(func);
            Registered.Add(callback);
            SteamAPI.registrations.Add(() => Registered.Remove(callback));
            return callback;
        }

        internal static void Dispatch(T param)
        {
            foreach (Callback<T> callback in Registered.ToArray())
            {
                callback.func(param);
            }
        }
    }

    public static class SteamAPI
    {
        private static readonly List<Action> posted = new List<Action>();
        // Each registered callback's removal, run at Shutdown.
        internal static readonly List<Action> registrations = new List<Action>();
        internal static CSteamID user;
        internal static string personaName;

        // The licence check: without a running Steam client it always asks to relaunch through Steam.
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
        {
            Console.WriteLine("[Steamworks] The Steam client is not running: the game must be started through Steam.");
            return true;
        }

        public static bool Init()
        {
            return user.m_SteamID != 0;
        }

        public static void RunCallbacks()
        {
            Action[] batch = posted.ToArray();
            posted.Clear();
            foreach (Action action in batch)
            {
                action();
            }
        }

        public static void Shutdown()
        {
            posted.Clear();
            registrations.ForEach(remove => remove());
            registrations.Clear();
            SignInForTest(0, null);
        }

        // Each play session starts with no callback registered or waiting and no test user signed in.
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetForPlaySession()
        {
            Shutdown();
        }

        // For tests only: a running Steam client with this user signed in, until Shutdown.
        public static void SignInForTest(ulong steamId, string persona)
        {
            user = new CSteamID(steamId);
            personaName = persona;
        }

        // For tests only: queues a callback, as the Steam client would send it, for the next RunCallbacks.
        public static void PostCallbackForTest<T>(T param)
        {
            posted.Add(() => Callback<T>.Dispatch(param));
        }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            return SteamAPI.user;
        }

        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
        {
            pcbTicket = 0;
            return HAuthTicket.Invalid;
        }

        public static void EndAuthSession(CSteamID steamID)
        {
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            return SteamAPI.personaName ?? string.Empty;
        }
    }

    public static class SteamApps
    {
        public static string GetCurrentGameLanguage()
        {
            return string.Empty;
        }
    }

    public static class SteamUtils
    {
        public static string GetSteamUILanguage()
        {
            return string.Empty;
        }
    }

    public static class Packsize
    {
        public static bool Test()
        {
            return true;
        }
    }

    public static class DllCheck
    {
        public static bool Test()
        {
            return true;
        }
    }
}
