// Stand-in for the game backend's account paths: name changes, profiles, leaderboards, news and the game server regions.
using System;
using System.IO;
using System.Linq;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class BackendServer
{
    // What a later name change costs, in gems.
    public const int NameChangePrice = 100;

    // The regions the client's region popup offers.
    static readonly string[] Regions = { "EU", "US", "ASIA", "SA", "IN" };

    JArray news;

    partial void AccountRoutes()
    {
        using (var reader = new StreamReader(typeof(BackendServer).Assembly.GetManifestResourceStream("News.json")))
            news = JArray.Parse(reader.ReadToEnd());
        defaultUser["AvailableNewsVersion"] = news.Count;
        Route(@"^/user/update$", r => ChangeName(r, 0));
        Route(@"^/user/updateusername$", r => ChangeName(r, NameChangePrice));
        Route(@"^/user/profile/(\d+)$", Profile);
        Route(@"^/highscore/(rank|crowns)/list$", Highscores);
        Route(@"^/user/news$", News);
        Route(@"^/servers$", r => new Reply { Body = new JArray(Regions.Select(Server)).ToString(Formatting.None) });
        Route(@"^/servers/region/([^/]+)$", r => Regions.Contains(r.Match.Groups[1].Value) ? new Reply { Body = Server(r.Match.Groups[1].Value).ToString(Formatting.None) } : Text(404, "NO_REGION"));
    }

    static JObject Server(string region)
    {
        return new JObject { ["Region"] = region };
    }

    public JObject UserById(int id)
    {
        lock (usersByDevice)
            return usersByDevice.Values.FirstOrDefault(u => (int)u["Id"] == id);
    }

    // A user as other players see it: no token, no device id.
    static JObject PublicUser(JObject user)
    {
        var copy = (JObject)user.DeepClone();
        copy.Remove("Token");
        copy.Remove("DeviceId");
        return copy;
    }

    static Reply UserReply(JObject user)
    {
        return new Reply { Body = new JObject { ["User"] = user }.ToString(Formatting.None) };
    }

    Reply ChangeName(Request request, int price)
    {
        JObject user = FindUser(request);
        string name = (string)JObject.Parse(request.Body)["Username"];
        if (user == null || string.IsNullOrEmpty(name))
            return Text(400, "BAD_REQUEST");
        lock (usersByDevice)
        {
            if (usersByDevice.Values.Any(u => u != user && string.Equals((string)u["Username"], name, StringComparison.OrdinalIgnoreCase)))
                return Text(409, "NAME_TAKEN");
            JToken gems = user["Balances"].FirstOrDefault(b => (string)b["Name"] == "gems");
            if (price > 0 && (gems == null || (int)gems["Amount"] < price))
                return Text(400, "NOT_ENOUGH_GEMS");
            if (price > 0)
                gems["Amount"] = (int)gems["Amount"] - price;
            user["Username"] = name;
            return UserReply(user);
        }
    }

    Reply Profile(Request request)
    {
        JObject user = UserById(int.Parse(request.Match.Groups[1].Value));
        if (user == null)
            return Text(404, "NO_USER");
        lock (usersByDevice)
            return new Reply { Body = PublicUser(user).ToString(Formatting.None) };
    }

    // Users ordered by trophies (SkillRating) or crowns, of one country when one is given.
    Reply Highscores(Request request)
    {
        var query = HttpUtility.ParseQueryString(request.Query ?? "");
        int start = int.Parse(query["start"] ?? "0");
        int count = int.Parse(query["count"] ?? "100");
        string country = query["country"];
        string score = request.Match.Groups[1].Value == "rank" ? "SkillRating" : "Crowns";
        lock (usersByDevice)
        {
            var scores = usersByDevice.Values
                .Where(u => string.IsNullOrEmpty(country) || (string)u["Country"] == country)
                .OrderByDescending(u => (int)u[score]).ThenBy(u => (int)u["Id"])
                .Skip(start).Take(count)
                .Select(u => new JObject { ["User"] = PublicUser(u) });
            return new Reply { Body = new JObject { ["scores"] = new JArray(scores) }.ToString(Formatting.None) };
        }
    }

    // The news, newest first; the user has now seen them all.
    Reply News(Request request)
    {
        JObject user = FindUser(request);
        if (user != null)
        {
            lock (usersByDevice)
                user["NewsVersion"] = news.Count;
        }
        return new Reply { Body = news.ToString(Formatting.None) };
    }
}
