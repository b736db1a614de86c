using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class ExtensionMethods
{
    /// <summary>
    /// Null (the type's default) when the text is empty or not valid JSON for T.
    /// </summary>
    public static T ParseJson<T>(this string json)
    {
        if (string.IsNullOrEmpty(json))
            return default(T);
        try
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
        catch (Exception)
        {
            return default(T);
        }
    }

    public static JObject ParseJson(this string json)
    {
        return json.ParseJson<JObject>();
    }

    public static string GetJsonString(this object obj, Formatting formatting = Formatting.None)
    {
        return JsonConvert.SerializeObject(obj, formatting);
    }

    /// <summary>
    /// The value under key converted to T, or defaultValue when the key is missing or null.
    /// </summary>
    public static T GetValue<T>(this JObject obj, string key, T defaultValue)
    {
        JToken token;
        if (obj.TryGetValue(key, out token) && token.Type != JTokenType.Null)
            return token.ToObject<T>();
        return defaultValue;
    }

    public static string Join(this IEnumerable<string> items, string separator)
    {
        return string.Join(separator, items);
    }

    public static List<T> Copy<T>(this List<T> list)
    {
        return new List<T>(list);
    }
}
