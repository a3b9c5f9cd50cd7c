// Stand-in for SimpleJSON: JSONNode over a Newtonsoft.Json token; a missing key gives an empty node.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            using (var r = new Newtonsoft.Json.JsonTextReader(new System.IO.StringReader(aJSON)) { DateParseHandling = Newtonsoft.Json.DateParseHandling.None })
                return new JSONNode(JToken.ReadFrom(r));
        }
    }

    public class JSONNode
    {
        private readonly JToken token;   // null for a missing key

        internal JSONNode(JToken token) { this.token = token; }

        public JSONNode this[string aKey]
        {
            get { var o = token as JObject; return new JSONNode(o == null ? null : o[aKey]); }
        }

        public IEnumerable<JSONNode> Childs
        {
            get
            {
                if (token is JArray a) foreach (var t in a) yield return new JSONNode(t);
                else if (token is JObject o) foreach (var p in o.Properties()) yield return new JSONNode(p.Value);
            }
        }

        private string Value
        {
            get
            {
                if (token == null || token.Type == JTokenType.Null) return null;
                if (token is JValue v) return Convert.ToString(v.Value, CultureInfo.InvariantCulture);
                return token.ToString(Newtonsoft.Json.Formatting.None);
            }
        }

        public int AsInt { get { double d; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0; } }
        public float AsFloat { get { return (float)AsDouble; } }
        public double AsDouble { get { double d; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0; } }
        public bool AsBool
        {
            get
            {
                if (token != null && token.Type == JTokenType.Boolean) return (bool)token;
                bool b; if (bool.TryParse(Value, out b)) return b;
                // A value of 0, or a string such as "0", gives false here, while SimpleJSON
                // returns true for any non-empty value that bool.TryParse rejects.
                return AsDouble != 0;
            }
        }

        public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }
    }
}
