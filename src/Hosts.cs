using System;

/// <summary>
/// Where the backend and the analytics upload live. Host and port come from the environment
/// (BACKEND_HOST, BACKEND_PORT, ANALYTICS_HOST, ANALYTICS_PORT), read on each use; the default is
/// the backend stand-in on loopback, 127.0.0.1:5080, and analytics go to the backend's address.
/// </summary>
public static class Hosts
{
    public const string DefaultHost = "127.0.0.1";
    public const int DefaultPort = 5080;

    public static string BackendProtocol => "http://";
    public static string BackendHost => Setting("BACKEND_HOST", DefaultHost);
    public static int BackendPort => int.Parse(Setting("BACKEND_PORT", DefaultPort.ToString()));

    public static string AnalyticsProtocol => "http://";
    public static string AnalyticsHost => Setting("ANALYTICS_HOST", BackendHost);
    public static int AnalyticsPort => int.Parse(Setting("ANALYTICS_PORT", BackendPort.ToString()));

    private static string Setting(string name, string defaultValue)
    {
        string value = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(value) ? defaultValue : value;
    }
}
