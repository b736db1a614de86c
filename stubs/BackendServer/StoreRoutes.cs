// The game server stand-in's store paths: the analytics upload, kept as it came once its hash holds.
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class BackendServer
{
    const string AnalyticsSecret = "ANALYTICS_SECRET_PLACEHOLDER";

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
