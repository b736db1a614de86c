// The game server stand-in's store paths: Steam prices and orders (an order is paid only once the player
// approves it in the Steam overlay, which only a test's ApproveSteamOrder does here, and gives its
// purchase's rewards once), and the analytics upload, kept as it came once its hash holds.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class BackendServer
{
    const string AnalyticsSecret = "ANALYTICS_SECRET_PLACEHOLDER";

    // Open Steam orders by id: the purchase, its buyer and whether the overlay approved it.
    readonly Dictionary<string, JObject> steamOrders = new Dictionary<string, JObject>();
    long nextSteamOrder = 1000;

    // For tests only: the player approves the order in the Steam overlay.
    public void ApproveSteamOrder(string order)
    {
        lock (steamOrders)
            steamOrders[order]["Approved"] = true;
    }

    partial void StoreRoutes()
    {
        Route(@"^/user/steamprice$", r => SteamPrices(r, true));
        Route(@"^/user/steampricesv2$", r => SteamPrices(r, false));
        Route(@"^/economy/steam/inittxn(?:v2/([^/]+)|v3/)$", InitSteamTxn);
        Route(@"^/economy/steam/finalizetxnv2/(\d+)$", r => Economy(r, (u, g) => FinalizeSteamTxn(u, g, Arg(r, 1))));
    }

    // Items sold for money, priced in cents in the Steam wallet's currency (here: the user's country's).
    Reply SteamPrices(Request request, bool first)
    {
        JObject user = FindUser(request);
        if (user == null)
            return Text(401, "UNAUTHORIZED");
        string country = (string)user["Country"];
        string currency = country == "GB" ? "GBP" : country == "US" ? "USD" : "EUR";
        var prices = new JArray(shared["PurchasableItems"]
            .Select(i => new { id = (string)i["id"], price = i["prices"].FirstOrDefault(p => (string)p["currency"] == "iap") })
            .Where(i => i.price != null)
            .Select(i => new JObject { ["purchaseName"] = i.id, ["priceInCents"] = (int)i.price["amount"], ["currency"] = currency }));
        if (first)
            return Text(200, new JObject { ["currency"] = currency, ["amount"] = prices[0]["priceInCents"].ToString() }.ToString(Formatting.None));
        return Text(200, prices.ToString(Formatting.None));
    }

    Reply InitSteamTxn(Request request)
    {
        string name = Arg(request, 1) ?? (string)JObject.Parse(request.Body)["IapName"];
        var item = PurchasableItem(name);
        JObject user = FindUser(request);
        if (user == null)
            return Text(401, "UNAUTHORIZED");
        if (item == null || !item["prices"].Any(p => (string)p["currency"] == "iap"))
            return Text(400, "NO_ITEM");
        lock (steamOrders)
        {
            string order = (nextSteamOrder++).ToString();
            steamOrders[order] = new JObject { ["Name"] = name, ["UserId"] = user["Id"], ["Approved"] = false };
            return Text(200, order);
        }
    }

    string FinalizeSteamTxn(JObject user, JArray rewards, string order)
    {
        JObject open;
        lock (steamOrders)
        {
            if (!steamOrders.TryGetValue(order, out open) || (int)open["UserId"] != (int)user["Id"])
                return "NO_ORDER";
            if (!(bool)open["Approved"])
                return "NOT_APPROVED";
            steamOrders.Remove(order);
        }
        GiveItemRewards(user, rewards, PurchasableItem((string)open["Name"]));
        return null;
    }

    // Every analytics packet taken at /raw_events, in the order it came.
    public readonly List<JObject> RawEvents = new List<JObject>();

    // The packet's hash covers database, collection, each event's device id and data, and the secret.
    Reply TakeRawEvents(Request request)
    {
        JObject packet;
        try
        {
            packet = JObject.Parse(request.Body);
        }
        catch (JsonReaderException)
        {
            return Text(400, "BAD_PACKET");
        }
        var text = new StringBuilder((string)packet["Database"] + (string)packet["Collection"]);
        foreach (JToken e in packet["Events"] ?? new JArray())
            text.Append((string)e["User"]?["DeviceId"] + (string)e["EventData"]);
        if (Hash(text + AnalyticsSecret) != (string)packet["Hash"])
            return Text(400, "BAD_HASH");
        lock (RawEvents)
            RawEvents.Add(packet);
        return Text(200, "OK");
    }
}
