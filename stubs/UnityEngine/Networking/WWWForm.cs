// Stand-in for Unity's WWWForm: url-encoded form fields.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// This stub has no AddBinaryData, so the body never becomes multipart/form-data as Unity's
    /// can.
    /// </summary>
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var f in fields) { if (sb.Length > 0) sb.Append('&'); sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value)); }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }
}
