// Stand-in for the Backbone SDK's login providers and user profile: who the client logs in as.
using System;
using System.Collections.Generic;
using Nornevia.Backbone.User;

namespace Nornevia.Backbone.User
{
    public class LoginProvider
    {
        public enum Platform { Anonym, CustomExternal }

        internal Platform Type { get; private set; }
        internal bool CreateAccount { get; private set; }
        internal string Nick { get; private set; }
        internal string LoginId { get; private set; }
        internal Dictionary<string, object> Parameters { get; } = new Dictionary<string, object>();

        // The login id is the "userId" parameter (the game backend's user); "clientToken" is kept with the rest.
        public static LoginProvider CustomExternal(bool createAccount, string nick, params KeyValuePair<string, object>[] parameters)
        {
            var provider = new LoginProvider { Type = Platform.CustomExternal, CreateAccount = createAccount, Nick = nick };
            foreach (var p in parameters) provider.Parameters[p.Key] = p.Value;
            provider.LoginId = provider.Parameters.TryGetValue("userId", out var id) ? id?.ToString() : null;
            return provider;
        }

        public static LoginProvider Anonym(bool createAccount, string nick, string token)
        {
            return new LoginProvider { Type = Platform.Anonym, CreateAccount = createAccount, Nick = nick, LoginId = token };
        }
    }
}

namespace Nornevia.Backbone.Profiles
{
    public class UserProfile
    {
        public long UserId { get; internal set; }
        public string UserNick { get; internal set; }
        internal int NickHash { get; set; }
        public string UserNickHash => "#" + NickHash;
        public Dictionary<LoginProvider.Platform, string> Logins { get; } = new Dictionary<LoginProvider.Platform, string>();
        public DateTime LastUpdate { get; internal set; }

        public string GetLoginId(LoginProvider.Platform platform)
        {
            return Logins.TryGetValue(platform, out var id) ? id : null;
        }
    }
}
