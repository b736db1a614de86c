/*
 * Groups analytics events with a target database and collection and signs them with a hash over
 * those fields and a constant secret, which CheckHash recomputes and compares.
 */
using Nornevia.Backbone;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

public class AnalyticsPacket
{
    const string Secret = "ANALYTICS_SECRET_PLACEHOLDER";
    public List<AnalyticsEvent> Events { get; set; }
    public string Hash { get; set; }

    /// <summary>
    /// When incoming JSON lacks this property, Json.NET fills in the DefaultValue during
    /// deserialization.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue("default_project")]
    public string Database { get; set; }

    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue("default_collection")]
    public string Collection { get; set; }

    public bool CheckHash()
    {
        return Hash == CalculateHash();
    }

    public string CalculateHash()
    {
        // Concatenates Database, Collection, each event's DeviceId then EventData in list order
        // with no separator, then Secret, before hashing.
        return NetUtils.Hash(Database + Collection + Events.Select(e => e.User.DeviceId + e.EventData).Join("") + Secret);
    }
}
