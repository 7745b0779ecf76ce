// Stand-in for the SpilGames SDK's JSON helpers (SpilGames.Unity.Json.JSONObject and
// SpilGames.Unity.Core.JsonHelper; not rebuilt here), on Newtonsoft.Json: read a field of a JSON
// text (str holds a string value), and write an object as JSON text.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SpilGames.Unity.Json
{
    public class JSONObject
    {
        readonly JToken m_Token;

        /// <summary>The value when this is a JSON string, else null.</summary>
        public string str;

        public JSONObject(string aJson)
            : this(JToken.Parse(aJson))
        {
        }

        JSONObject(JToken aToken)
        {
            m_Token = aToken;
            str = aToken != null && aToken.Type == JTokenType.String ? (string)aToken : null;
        }

        /// <summary>The named field of this object, or null when there is none.</summary>
        public JSONObject GetField(string aName)
        {
            JToken lField = (m_Token as JObject)?[aName];
            return lField == null ? null : new JSONObject(lField);
        }
    }
}

namespace SpilGames.Unity.Core
{
    public static class JsonHelper
    {
        public static string getJSONFromObject(object aObject)
        {
            return JsonConvert.SerializeObject(aObject);
        }
    }
}
