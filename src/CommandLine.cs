/*
 * Parses the process command line once, on the first read of Instance, into a map from each
 * dash-prefixed flag to the argument after it, and exposes three flags as static string
 * properties. A property returns null when its flag is absent and an empty string when the flag is
 * given with no value after it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class CommandLine
{
    /// <summary>
    /// Stays null until the first read of Instance. That read creates the object and fills its map.
    /// </summary>
    private static CommandLine instance;
    public static CommandLine Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new CommandLine();
                // The getters read commands without a null check, so the map must be filled before
                // Instance is returned.
                instance.LoadArguments();
            }
            return instance;
        }
    }
    private Dictionary<string, string> commands;

    private const string CMD_LOGFILE = "-logFile";
    public static string LogFile
    {
        get
        {
            // Returns null if -logFile was not passed and an empty string if it was passed with no
            // value. The same holds for the other two properties.
            return Instance.GetStringValue(CMD_LOGFILE);
        }
    }

    private const string CMD_DEVICEID = "-deviceID";
    public static string DeviceId
    {
        get
        {
            return Instance.GetStringValue(CMD_DEVICEID);
        }
    }
    private const string CMD_TSDKNICK = "-tsdkNick";
    public static string TSDKNick
    {
        get
        {
            return Instance.GetStringValue(CMD_TSDKNICK);
        }
    }


    private void LoadArguments()
    {
        commands = new Dictionary<string, string>();
        // Element 0 is the executable path. It never starts with a dash, so it is never stored.
        var args = System.Environment.GetCommandLineArgs();

        for (int i = 0; i < args.Length; i++)
        {
            // Any argument starting with a dash counts as a flag. With "-deviceID -5", the -5
            // becomes its own key and -deviceID gets an empty value.
            if (args[i].StartsWith("-"))
            {
                if (i + 1 < args.Length)
                {
                    // Example: "game.exe -deviceID abc -tsdkNick" gives {"-deviceID": "abc",
                    // "-tsdkNick": ""}. The value "abc" is also visited by the loop but skipped
                    // because it has no dash.
                    if (!args[i + 1].StartsWith("-"))
                    {
                        // A flag given twice keeps its last value. Keys are case-sensitive.
                        commands[args[i]] = args[i + 1];
                    }
                    else
                    {
                        commands[args[i]] = string.Empty;
                    }
                }
                else
                {
                    commands[args[i]] = string.Empty;
                }
            }
        }
    }

    /// <summary>
    /// Returns 0 when the flag is missing, has an empty value or has a non-numeric value, so 0
    /// cannot be told apart from an explicit "0".
    /// </summary>
    private int GetIntValue(string key)
    {
        int value;
        if (commands.ContainsKey(key) && int.TryParse(commands[key], out value))
        {
            return value;
        }

        return 0;
    }

    private string GetStringValue(string key)
    {
        if (commands.ContainsKey(key))
            return commands[key];

        return null;
    }

    /// <summary>
    /// Checks presence only, so "-x false" still returns true.
    /// </summary>
    private bool GetBoolValue(string key)
    {
        return commands.ContainsKey(key);
    }
}
