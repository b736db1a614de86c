/*
 * Holds one analytics event: version, scene, menu, UTC and local timestamps, session, metadata,
 * user and a separate server UTC timestamp.
 */
using System.Collections.Generic;
using System;

public class AnalyticsEvent
{
    public string Version { get; set; }
    public string Scene { get; set; }
    public string Menu { get; set; }
    public DateTime TimestampUtc { get; set; }
    public DateTime TimestampLocal { get; set; }
    /// <summary>
    /// AnalyticsPacket's hash reads this string together with the user's DeviceId.
    /// </summary>
    public string EventData { get; set; }
    public string SessionID { get; set; }
    public Dictionary<string, object> Metadata { get; set; }
    public DateTime ServerTimestampUtc { get; set; }
    public UserInformation User { get; set; }
}
