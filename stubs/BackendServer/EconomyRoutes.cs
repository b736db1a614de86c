// Stand-in for the game server's economy: purchases, drops, reward packs, the battle pass and round
// rewards, priced and drawn from the server's copy of the shared data. Each answers {"User":...}
// with this request's rewards in the user's Rewards, or 400 with a reason and the user unchanged.
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class BackendServer
{
    static readonly Random dice = new Random();

    partial void EconomyRoutes()
    {
        Route(@"^/economy/purchase/([^/]+)$", r => Economy(r, (u, g) => PurchaseItem(u, g, Arg(r, 1))));
        Route(@"^/economy/(?:purchasedrop|skindrop)/([^/]+)/(\d+)$", r => Economy(r, (u, g) => PurchaseDrop(u, g, Arg(r, 1), int.Parse(Arg(r, 2)))));
        Route(@"^/economy/(?:purchaseofferskin|purchaseskinv2)/([^/]+)$", r => Economy(r, (u, g) => PurchaseSkin(u, g, Arg(r, 1))));
        Route(@"^/economy/purchaseskinvariant/([^/]+)/([^/]+)$", r => Economy(r, (u, g) => PurchaseVariant(u, g, Arg(r, 1), Arg(r, 2))));
        Route(@"^/economy/purchaserandomskinv4/(\d+)$", r => Economy(r, (u, g) => PurchaseRandomSkin(u, g, int.Parse(Arg(r, 1)))));
        Route(@"^/economy/currency/buy/([^/]+)/(?:([^/]+)/)?(\d+)$", r => Economy(r, (u, g) => BuyCurrency(u, g, Arg(r, 1), Arg(r, 2), int.Parse(Arg(r, 3)))));
        Route(@"^/economy/rewardpack/(give|onetime)/([^/]+)$", r => Economy(r, (u, g) => GiveRewardPack(u, g, Arg(r, 2), Arg(r, 1) == "onetime")));
        Route(@"^/user/refresheconomy$", r => Economy(r, (u, g) => null));
        Route(@"^/battlepass/purchase(?:v2)?$", r => Economy(r, PurchasePass));
        Route(@"^/battlepass/purchasetier(?:v2)?$", r => Economy(r, PurchasePassTier));
        Route(@"^/battlepass/claim(?:v2)?$", r => Economy(r, (u, g) => ClaimPassReward(u, g, JObject.Parse(r.Body))));
        Route(@"^/round/finish(?:v2)?/(\d+)$", r => Economy(r, (u, g) => FinishRound(u, int.Parse(Arg(r, 1)))));
    }

    static string Arg(Request request, int group)
    {
        return request.Match.Groups[group].Success ? request.Match.Groups[group].Value : null;
    }

    // Runs one economy change on the user: balances recharge first; the change either refuses with a
    // reason before touching the user, or applies and fills the given rewards.
    Reply Economy(Request request, Func<JObject, JArray, string> change)
    {
        JObject user = FindUser(request);
        if (user == null)
            return Text(401, "UNAUTHORIZED");
        lock (user)
        {
            Recharge(user);
            var rewards = new JArray();
            string refused = change(user, rewards);
            if (refused != null)
                return Text(400, refused);
            user["Rewards"] = rewards;
            return new Reply { Body = new JObject { ["User"] = user }.ToString(Formatting.None) };
        }
    }

    JObject Balance(JObject user, string name)
    {
        var balance = user["Balances"].Children<JObject>().FirstOrDefault(b => (string)b["Name"] == name);
        if (balance == null)
        {
            balance = new JObject { ["Name"] = name, ["Amount"] = 0, ["SecondsPerUnit"] = 0, ["MaxAmount"] = 0, ["SecondsSince"] = 0 };
            ((JArray)user["Balances"]).Add(balance);
        }
        return balance;
    }

    // A balance with SecondsPerUnit gains a unit each period below its MaxAmount; "Charged" is when
    // the running period began.
    void Recharge(JObject user)
    {
        DateTime now = DateTime.UtcNow;
        foreach (JObject balance in user["Balances"].Children<JObject>())
        {
            int period = (int)balance["SecondsPerUnit"], max = (int)balance["MaxAmount"];
            if (period <= 0)
                continue;
            DateTime charged = balance["Charged"] != null ? (DateTime)balance["Charged"] : now;
            int units = (int)((now - charged).TotalSeconds / period);
            if ((int)balance["Amount"] + units >= max)
            {
                balance["Amount"] = Math.Max(max, (int)balance["Amount"]);
                charged = now;
            }
            else
            {
                balance["Amount"] = (int)balance["Amount"] + units;
                charged = charged.AddSeconds(units * period);
            }
            balance["Charged"] = charged;
            balance["SecondsSince"] = (int)(now - charged).TotalSeconds;
        }
    }

    bool CanPay(JObject user, string currency, long amount)
    {
        return currency != "iap" && (int)Balance(user, currency)["Amount"] >= amount;
    }

    void Pay(JObject user, string currency, int amount)
    {
        JObject balance = Balance(user, currency);
        if ((int)balance["SecondsPerUnit"] > 0 && (int)balance["Amount"] >= (int)balance["MaxAmount"])
            balance["Charged"] = DateTime.UtcNow;
        balance["Amount"] = (int)balance["Amount"] - amount;
    }

    // Gives one reward and records it; a skin is named by id, or drawn from a tier given as a
    // number. A skin already owned is recorded and followed by its dust refund.
    void Give(JObject user, JArray rewards, string type, string typeInfo, int amount)
    {
        int tier;
        if (type == "SKIN" && int.TryParse(typeInfo, out tier))
        {
            var skins = shared["Skins_v4"].Where(s => (int)s["tier"] == tier).ToList();
            if (skins.Count == 0)
                return;
            typeInfo = (string)skins[dice.Next(skins.Count)]["SkinID"];
        }
        rewards.Add(new JObject { ["Type"] = type, ["TypeInfo"] = typeInfo, ["Amount"] = amount });
        if (type == "CURRENCY")
        {
            JObject balance = Balance(user, typeInfo);
            balance["Amount"] = (int)balance["Amount"] + amount;
            return;
        }
        string list = type == "SKIN" ? "Skins" : type == "EMOTE" ? "Emotes" : type == "ANIMATION" ? "Animations" : "Footsteps";
        var owned = (JArray)(user[list] ?? (user[list] = new JArray()));
        if (owned.Any(s => (string)s == typeInfo))
        {
            if (type == "SKIN")
                Give(user, rewards, "CURRENCY", "dust", DuplicateDust(typeInfo));
            return;
        }
        owned.Add(typeInfo);
    }

    int DuplicateDust(string skinId)
    {
        var skin = shared["Skins_v4"].FirstOrDefault(s => (string)s["SkinID"] == skinId);
        var refunds = shared["GeneralSettings"]["DuplicateDust"];
        int tier = skin == null ? 0 : (int)skin["tier"];
        return refunds == null || refunds.Count() == 0 ? 0 : (int)refunds[Math.Min(Math.Max(tier, 0), refunds.Count() - 1)];
    }

    void GiveDrop(JObject user, JArray rewards, string dropId)
    {
        var def = shared["GeneralSettings"]["DropSettings"]["DropDefs"].FirstOrDefault(d => (string)d["ID"] == dropId);
        foreach (var reward in def == null ? Enumerable.Empty<JToken>() : def["rewards"])
            Give(user, rewards, (string)reward["type"], (string)reward["typeInfo"], (int)reward["amount"]);
    }

    JToken DropPurchase(string id)
    {
        return shared["GeneralSettings"]["DropSettings"]["Purchases"].FirstOrDefault(p => (string)p["ID"] == id);
    }

    JToken PurchasableItem(string id)
    {
        return shared["PurchasableItems"].FirstOrDefault(i => (string)i["id"] == id);
    }

    // Each of the item's rewards, its amount drawn between min and max.
    void GiveItemRewards(JObject user, JArray rewards, JToken item)
    {
        foreach (var reward in item["rewards"])
            Give(user, rewards, (string)reward["type"], (string)reward["typeInfo"], dice.Next((int)reward["min"], (int)reward["max"] + 1));
    }

    // An item's later prices are its charges and free units, so the last price the user covers is
    // taken.
    string PurchaseItem(JObject user, JArray rewards, string id)
    {
        var item = PurchasableItem(id);
        if (item == null)
            return "NO_ITEM";
        var price = item["prices"].LastOrDefault(p => CanPay(user, (string)p["currency"], (int)p["amount"]));
        if (price == null)
            return "NOT_ENOUGH";
        Pay(user, (string)price["currency"], (int)price["amount"]);
        GiveItemRewards(user, rewards, item);
        return null;
    }

    // Each of count drops is drawn from the purchase's Drops, one entry a chance.
    string PurchaseDrop(JObject user, JArray rewards, string id, int count)
    {
        var purchase = DropPurchase(id);
        if (purchase == null || count < 1)
            return "NO_DROP";
        var price = purchase["Prices"][0];
        if (!CanPay(user, (string)price["Currency"], (long)price["Amount"] * count))
            return "NOT_ENOUGH";
        Pay(user, (string)price["Currency"], (int)price["Amount"] * count);
        var drops = purchase["Drops"].Select(d => (string)d).ToList();
        for (int i = 0; i < count; i++)
            GiveDrop(user, rewards, drops[dice.Next(drops.Count)]);
        return null;
    }

    // A named skin costs its tier's variant price in dust.
    string PurchaseSkin(JObject user, JArray rewards, string skinId)
    {
        var skin = shared["Skins_v4"].FirstOrDefault(s => (string)s["SkinID"] == skinId);
        if (skin == null)
            return "NO_SKIN";
        if (user["Skins"].Any(s => (string)s == skinId))
            return "OWNED";
        string refused = PayTierPrice(user, (int)skin["tier"]);
        if (refused == null)
            Give(user, rewards, "SKIN", skinId, 1);
        return refused;
    }

    string PurchaseVariant(JObject user, JArray rewards, string skinId, string variant)
    {
        var skin = shared["Skins_v4"].FirstOrDefault(s => (string)s["SkinID"] == skinId);
        var variants = (JArray)(user["SkinVariants"] ?? (user["SkinVariants"] = new JArray()));
        if (skin == null)
            return "NO_SKIN";
        if (variants.Any(v => (string)v == variant))
            return "OWNED";
        string refused = PayTierPrice(user, (int)skin["tier"]);
        if (refused == null)
            variants.Add(variant);
        return refused;
    }

    string PayTierPrice(JObject user, int tier)
    {
        var price = shared["GeneralSettings"]["VariantPrices"].FirstOrDefault(p => (int)p["Tier"] == tier);
        if (price == null)
            return "NO_PRICE";
        if (!CanPay(user, "dust", (int)price["VariantCost"]))
            return "NOT_ENOUGH";
        Pay(user, "dust", (int)price["VariantCost"]);
        return null;
    }

    // A random skin of the given tier or above that the user lacks, at that tier's price.
    string PurchaseRandomSkin(JObject user, JArray rewards, int minTier)
    {
        var skins = shared["Skins_v4"].Where(s => (int)s["tier"] >= minTier && !user["Skins"].Any(o => (string)o == (string)s["SkinID"])).ToList();
        if (skins.Count == 0)
            return "OWN_ALL";
        return PurchaseSkin(user, rewards, (string)skins[dice.Next(skins.Count)]["SkinID"]);
    }

    // Buys the pack that gives this amount of the currency, paid in the discount currency when the
    // pack takes it.
    string BuyCurrency(JObject user, JArray rewards, string currency, string discount, int amount)
    {
        var item = shared["PurchasableItems"].FirstOrDefault(i => i["rewards"].Any(r => (string)r["typeInfo"] == currency && (int)r["min"] == amount)
            && i["prices"].Any(p => (string)p["currency"] != "iap"));
        if (item == null)
            return "NO_ITEM";
        var price = item["prices"].FirstOrDefault(p => (string)p["currency"] == discount) ?? item["prices"].First(p => (string)p["currency"] != "iap");
        if (!CanPay(user, (string)price["currency"], (int)price["amount"]))
            return "NOT_ENOUGH";
        Pay(user, (string)price["currency"], (int)price["amount"]);
        Give(user, rewards, "CURRENCY", currency, amount);
        return null;
    }

    // Each group of a pack gives at most one drop, picked by its chances.
    string GiveRewardPack(JObject user, JArray rewards, string name, bool once)
    {
        var pack = shared["RewardPacks"].FirstOrDefault(p => (string)p["Name"] == name);
        var claimed = (JArray)(user["ClaimedRewardPacks"] ?? (user["ClaimedRewardPacks"] = new JArray()));
        if (pack == null)
            return "NO_PACK";
        if ((once || (bool)pack["CanClaimOnce"]) && claimed.Any(c => (string)c == name))
            return "CLAIMED";
        claimed.Add(name);
        foreach (var group in pack["Drops"])
        {
            double roll = dice.NextDouble();
            var drop = group.FirstOrDefault(d => (roll -= (double)d["chance"]) < 0);
            if (drop != null)
                Give(user, rewards, (string)drop["type"], (string)drop["typeInfo"], dice.Next((int)drop["min"], (int)drop["max"] + 1));
        }
        return null;
    }

    JToken Pass(JObject user)
    {
        int id = (int)user["BattlePass"]["PassID"];
        return id < 0 ? shared["BattlePass"] : shared["BattlePasses"].FirstOrDefault(p => (int)p["PassID"] == id);
    }

    string PurchasePass(JObject user, JArray rewards)
    {
        int cost = (int)Pass(user)["PremiumCost"];
        if ((bool)user["BattlePass"]["HasPurchased"])
            return "OWNED";
        if (!CanPay(user, "gems", cost))
            return "NOT_ENOUGH";
        Pay(user, "gems", cost);
        user["BattlePass"]["HasPurchased"] = user["HasBattlePass"] = true;
        return null;
    }

    // Raises the tokens to the next tier's threshold.
    string PurchasePassTier(JObject user, JArray rewards)
    {
        var pass = Pass(user);
        int cost = (int)pass["TierCost"], tokens = (int)user["BattlePass"]["PassTokens"];
        var next = pass["Tiers"].FirstOrDefault(t => (int)t["Tokens"] > tokens);
        if (next == null)
            return "LAST_TIER";
        if (!CanPay(user, "gems", cost))
            return "NOT_ENOUGH";
        Pay(user, "gems", cost);
        AddPassTokens(user, (int)next["Tokens"] - tokens);
        return null;
    }

    void AddPassTokens(JObject user, int tokens)
    {
        user["BattlePass"]["PassTokens"] = (int)user["BattlePass"]["PassTokens"] + tokens;
        user["PassTokens"] = user["BattlePass"]["PassTokens"];
    }

    // A skin reward names a drop purchase: one of its skin drops is drawn.
    string ClaimPassReward(JObject user, JArray rewards, JObject claim)
    {
        bool premium = (bool)claim["IsPremium"];
        int index = (int)claim["TierIndex"];
        var pass = user["BattlePass"];
        var tiers = Pass(user)["Tiers"];
        var claimed = (JArray)pass[premium ? "PremiumPassRewards" : "FreePassRewards"];
        if (index < 0 || index >= tiers.Count() || (int)pass["PassTokens"] < (int)tiers[index]["Tokens"])
            return "NOT_REACHED";
        if (premium && !(bool)pass["HasPurchased"])
            return "NOT_PURCHASED";
        if (claimed.Any(c => (int)c == index))
            return "CLAIMED";
        claimed.Add(index);
        foreach (var reward in tiers[index][premium ? "PremiumReward" : "FreeReward"] ?? new JArray())
        {
            if ((string)reward["type"] != "SKIN")
            {
                Give(user, rewards, (string)reward["type"], (string)reward["typeInfo"], (int)reward["amount"]);
                continue;
            }
            var drops = DropPurchase((string)reward["typeInfo"])["Drops"].Select(d => (string)d)
                .Where(d => shared["GeneralSettings"]["DropSettings"]["DropDefs"].Any(def => (string)def["ID"] == d && (string)def["rewards"][0]["type"] == "SKIN")).ToList();
            GiveDrop(user, rewards, drops[dice.Next(drops.Count)]);
        }
        return null;
    }

    // The shared round reward for the rounds won; winning every round also gives a crown.
    string FinishRound(JObject user, int wonRounds)
    {
        var rewards = shared["RoundRewards"];
        int last = rewards.Count() - 1;
        var reward = rewards[Math.Min(Math.Max(wonRounds, 0), last)];
        user["Experience"] = (int)user["Experience"] + (int)reward["XP"];
        user["SkillRating"] = (int)user["SkillRating"] + (int)reward["Trophies"];
        if (wonRounds >= last)
            user["Crowns"] = (int)user["Crowns"] + 1;
        AddPassTokens(user, (int)reward["PassTokens"]);
        return null;
    }
}
