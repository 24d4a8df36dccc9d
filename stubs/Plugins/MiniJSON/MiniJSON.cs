// Stands in for MiniJSON (the Hashtable / ArrayList variant): JSON text read through Newtonsoft.Json.
using System.Collections;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class MiniJSON
{
    // Objects come back as Hashtable, arrays as ArrayList, numbers as double; text that is not JSON gives null.
    public static object JsonDecode(string json)
    {
        if (json == null)
        {
            return null;
        }
        try
        {
            // Newtonsoft's reader also takes comments and single-quoted strings, which MiniJSON's
            // own parser rejects, so such text decodes here rather than giving null.
            JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double };
            JToken token = JToken.ReadFrom(reader);
            return reader.Read() ? null : ToValue(token);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    static object ToValue(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Object:
                Hashtable table = new Hashtable();
                foreach (JProperty property in ((JObject)token).Properties())
                {
                    table[property.Name] = ToValue(property.Value);
                }
                return table;
            case JTokenType.Array:
                ArrayList list = new ArrayList();
                foreach (JToken item in (JArray)token)
                {
                    list.Add(ToValue(item));
                }
                return list;
            case JTokenType.Integer:
            case JTokenType.Float:
                return token.Value<double>();
            case JTokenType.Null:
                return null;
            default:
                return ((JValue)token).Value;
        }
    }
}
