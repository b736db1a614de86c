using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

public static class NetUtils
{
    /// <summary>
    /// Resolves on a worker thread and calls back on the main thread with the first IPv4 address,
    /// or with null when the name does not resolve.
    /// </summary>
    public static void DnsLookup(string host, Action<string> callback)
    {
        GetIp(host).ContinueWith(task =>
        {
            UnityThreadDispatcher.RunOnMainThread(() => callback(task.Result));
        });
    }

    /// <summary>
    /// An address is returned as it is; a name gives its first IPv4 address (else its first
    /// address), or null when it does not resolve.
    /// </summary>
    public static async Task<string> GetIp(string host)
    {
        IPAddress address;
        if (IPAddress.TryParse(host, out address))
            return host;
        try
        {
            IPAddress[] addresses = await Dns.GetHostAddressesAsync(host);
            IPAddress found = addresses.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? addresses.FirstOrDefault();
            return found?.ToString();
        }
        catch (Exception)
        {
            return null;
        }
    }

    public static double TimestampSeconds()
    {
        return TimestampMillis() / 1000.0;
    }

    public static long TimestampMillis()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    /// <summary>
    /// SHA-256 of the UTF-8 text, as lowercase hex.
    /// </summary>
    public static string Hash(string text)
    {
        using (var sha = SHA256.Create())
        {
            byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
            var result = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
            {
                result.Append(b.ToString("x2"));
            }
            return result.ToString();
        }
    }

    /// <summary>
    /// Calls SetActive only when the state changes, so no OnEnable/OnDisable runs for nothing.
    /// </summary>
    public static void SetActiveFast(this GameObject gameObject, bool state)
    {
        if (gameObject.activeSelf != state)
        {
            gameObject.SetActive(state);
        }
    }

    /// <summary>
    /// Hours, minutes and seconds with the given unit labels. leadingZeros pads minutes and seconds
    /// to two digits; skipEmpty leaves out leading units that are zero. 3725 seconds give
    /// "1h 2m 5s"; 125 with skipEmpty gives "2m 5s", with leadingZeros "0h 02m 05s".
    /// </summary>
    public static string HumanTimeVerbose(int seconds, bool leadingZeros, bool skipEmpty, string hourLabel, string minuteLabel, string secondLabel)
    {
        int hours = seconds / 3600;
        int minutes = seconds / 60 % 60;
        int secs = seconds % 60;
        string format = leadingZeros ? "00" : "0";

        var parts = new StringBuilder();
        if (!skipEmpty || hours > 0)
            parts.Append(hours + hourLabel + " ");
        if (!skipEmpty || hours > 0 || minutes > 0)
            parts.Append(minutes.ToString(format) + minuteLabel + " ");
        parts.Append(secs.ToString(format) + secondLabel);
        return parts.ToString();
    }
}
