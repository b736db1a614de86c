// Stand-in for the GameAnalytics SDK: nothing is sent; each event is kept in a static list and logged.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType
    {
        Source = 1,
        Sink = 2
    }

    public static class GameAnalytics
    {
        public static readonly List<string> Events = new List<string>();

        public static void NewDesignEvent(string eventName)
        {
            Record("Design " + eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Record("Design " + eventName + " " + eventValue.ToString(CultureInfo.InvariantCulture));
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Record("Resource " + flowType + " " + currency + " " + amount.ToString(CultureInfo.InvariantCulture) + " " + itemType + " " + itemId);
        }

        private static void Record(string entry)
        {
            lock (Events)
            {
                Events.Add(entry);
            }
            Debug.Log("GameAnalytics: " + entry);
        }
    }
}
