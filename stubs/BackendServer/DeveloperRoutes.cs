// Stand-in for the game server's friend, search, social link, cheat report, round check and developer
// test paths.
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class BackendServer
{
    partial void DeveloperRoutes()
    {
        Route(@"^/user/friend/(add|remove)/([^/]+)$", ChangeFriend);
        Route(@"^/user/search$", SearchUsers);
        Route(@"^/user/link(google|facebook|apple)$", LinkSocial);
        Route(@"^/user/cheat$", ReportCheat);
        Route(@"^/round/check$", CheckPlayers);
        Route(@"^/tests/([^/]+)/give/(\d+)$", r => Economy(r, (u, g) => { Give(u, g, "CURRENCY", Arg(r, 1), int.Parse(Arg(r, 2))); return null; }));
        Route(@"^/tests/(?:stresstest1|cachetest1)$", r => Text(200, "OK"));
    }

    // Friends are kept by user id.
    Reply ChangeFriend(Request request)
    {
        JObject user = FindUser(request);
        if (user == null)
            return Text(401, "UNAUTHORIZED");
        string id = Arg(request, 2);
        int friendId;
        if (!int.TryParse(id, out friendId) || UserById(friendId) == null || friendId == (int)user["Id"])
            return Text(404, "NO_USER");
        lock (user)
        {
            var friends = (JArray)user["Friends"];
            JToken known = friends.FirstOrDefault(f => (string)f == id);
            if (Arg(request, 1) == "add" && known == null)
                friends.Add(id);
            else if (Arg(request, 1) == "remove" && known != null)
                known.Remove();
            return UserReply(user);
        }
    }

    // Other players whose name holds the given text, of the given country, with at least the given trophies.
    Reply SearchUsers(Request request)
    {
        JObject user = FindUser(request);
        JObject search = JObject.Parse(request.Body);
        string name = (string)search["Username"], country = (string)search["Country"];
        int trophies = (int?)search["MinTrophies"] ?? 0;
        lock (usersByDevice)
        {
            var found = usersByDevice.Values
                .Where(u => u != user && (string.IsNullOrEmpty(name) || ((string)u["Username"]).IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0))
                .Where(u => (string.IsNullOrEmpty(country) || (string)u["Country"] == country) && (int)u["SkillRating"] >= trophies)
                .Select(PublicUser);
            return new Reply { Body = new JArray(found).ToString(Formatting.None) };
        }
    }

    // Links the social account's id to the user that the body names and the request signs for.
    Reply LinkSocial(Request request)
    {
        JObject user = FindUser(request);
        JObject link = JObject.Parse(request.Body);
        if (user == null || (int?)link["UserId"] != (int)user["Id"] || (string)link["Token"] != (string)user["Token"])
            return Text(401, "UNAUTHORIZED");
        string field = Arg(request, 1) == "google" ? "GoogleId" : Arg(request, 1) == "facebook" ? "FacebookId" : "AppleId";
        if (string.IsNullOrEmpty((string)link[field]))
            return Text(400, "NO_ID");
        lock (user)
        {
            user[field] = link[field];
            return new Reply { Body = new JObject { ["Username"] = user["Username"] }.ToString(Formatting.None) };
        }
    }

    // The client's report of its own player's cheating, kept with its reason.
    Reply ReportCheat(Request request)
    {
        JObject user = FindUser(request);
        if (user == null)
            return Text(401, "UNAUTHORIZED");
        lock (user)
        {
            var reports = (JArray)(user["CheatReports"] ?? (user["CheatReports"] = new JArray()));
            reports.Add(JObject.Parse(request.Body)["reason"]);
        }
        return Text(200, "OK");
    }

    // The ids of the round's players whose token isn't theirs or who play a skin they don't own.
    Reply CheckPlayers(Request request)
    {
        JObject check = JObject.Parse(request.Body);
        var ids = check["UserIDs"].Select(i => (int)i).ToList();
        var failed = new JArray();
        for (int i = 0; i < ids.Count; i++)
        {
            JObject player = UserById(ids[i]);
            if (player == null || (string)player["Token"] != (string)check["Tokens"][i] || !player["Skins"].Any(s => (string)s == (string)check["Skins"][i]))
                failed.Add(ids[i]);
        }
        return new Reply { Body = failed.ToString(Formatting.None) };
    }
}
