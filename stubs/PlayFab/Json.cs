// Stand-in for PlayFab.Json (PlayFab Unity SDK's SimpleJson): parses with Newtonsoft.Json into JsonArray/JsonObject.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PlayFab.Json
{
    public class JsonArray : List<object>
    {
    }

    public class JsonObject : Dictionary<string, object>
    {
    }

    public static class PlayFabSimpleJson
    {
        public static T DeserializeObject<T>(string json)
        {
            // Date-like strings stay strings, as in SimpleJson.
            JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
            object parsed = Convert(JToken.ReadFrom(reader));
            if (parsed is T)
            {
                return (T)parsed;
            }
            // Types other than the parsed shape go through Newtonsoft's own mapping here, not
            // through SimpleJson's.
            return JsonConvert.DeserializeObject<T>(json);
        }

        // Objects and arrays become JsonObject/JsonArray; numbers long or double; strings, bools and null as they are.
        private static object Convert(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    JsonObject jsonObject = new JsonObject();
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        jsonObject[property.Name] = Convert(property.Value);
                    }
                    return jsonObject;
                case JTokenType.Array:
                    JsonArray jsonArray = new JsonArray();
                    foreach (JToken item in (JArray)token)
                    {
                        jsonArray.Add(Convert(item));
                    }
                    return jsonArray;
                case JTokenType.Integer:
                    return token.Value<long>();
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
