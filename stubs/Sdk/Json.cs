// Stand-in for the MiniJSON and NewJSON helpers: JSON text to plain collections, parsed by Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, numbers long or double; null when the text is not JSON.</summary>
        public static object Deserialize(string json)
        {
            return PlainJson.Decode(json, () => new Dictionary<string, object>(), () => new List<object>());
        }
    }
}

public static class NewJSON
{
    /// <summary>Objects become Hashtable, arrays ArrayList, numbers long or double; null when the text is not JSON.</summary>
    public static object JsonDecode(string json)
    {
        return PlainJson.Decode(json, () => new Hashtable(), () => new ArrayList());
    }
}

internal static class PlainJson
{
    public static object Decode(string json, Func<IDictionary> newObject, Func<IList> newArray)
    {
        if (json == null)
        {
            return null;
        }
        try
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                reader.FloatParseHandling = FloatParseHandling.Double;
                return Plain(JToken.ReadFrom(reader), newObject, newArray);
            }
        }
        catch (JsonReaderException)
        {
            return null;
        }
    }

    private static object Plain(JToken token, Func<IDictionary> newObject, Func<IList> newArray)
    {
        switch (token.Type)
        {
            case JTokenType.Object:
                IDictionary map = newObject();
                foreach (KeyValuePair<string, JToken> p in (JObject)token)
                {
                    map[p.Key] = Plain(p.Value, newObject, newArray);
                }
                return map;
            case JTokenType.Array:
                IList list = newArray();
                foreach (JToken t in token)
                {
                    list.Add(Plain(t, newObject, newArray));
                }
                return list;
            case JTokenType.Integer:
                object value = ((JValue)token).Value;
                return value is long ? value : (double)token;
            case JTokenType.Float:
                return (double)token;
            default:
                return ((JValue)token).Value;
        }
    }
}
