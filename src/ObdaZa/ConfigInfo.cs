/*
 * Parses line-based configuration text, held in data after a load, into version, description, size
 * and name fields; AppConfigInfo adds a build number and bundle fields. handleText expects data to
 * be a string, as ResloadInfo.handleData leaves it for text resources, so it runs after loading.
 */
using System;
using UnityEngine;

namespace ObdaZa
{
    public class AppConfigInfo : ConfigInfo
    {
        public int Build { get; set; }
        public string bundlename { get; set; }
        public string platform { get; set; }
    }

    /// <summary>
    /// 配置信息
    /// </summary>
    public class ConfigInfo : ResloadInfo
    {
        public string Version { get; set; }
        public string instruction { get; set; }
        public string sizeinfo { get; set; }
        public float DownSize { get; set; }
        public string appname { get; set; }

        public virtual void handleText()
        {
            // Missing or non-string data becomes null here, and the method returns without
            // touching any field.
            string content = data as string;
            if (string.IsNullOrEmpty(content))
            {
                return;
            }
            // Splitting on both \n and \r with empty entries removed accepts LF and CRLF text
            // alike.
            string[] rows = content.Split(new string[] { "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string row in rows)
            {
                // IndexOf == 0 means the row starts with the key, and splitting on the key leaves
                // the value, e.g. "appname:Demo" gives parts[0] = "Demo".
                if (row.IndexOf("appname:") == 0)
                {
                    string[] parts = row.Split(new string[] { "appname:" }, StringSplitOptions.RemoveEmptyEntries);
                    appname = parts[0];
                }
                if (row.IndexOf("appver:") == 0)
                {
                    string[] parts = row.Split(new string[] { "appver:" }, StringSplitOptions.RemoveEmptyEntries);
                    Version = parts[0];
                }
                if (row.IndexOf("appdes:") == 0)
                {
                    string[] parts = row.Split(new string[] { "appdes:" }, StringSplitOptions.RemoveEmptyEntries);
                    instruction = parts[0];
                    Debug.Log(instruction);
                }
                if (row.IndexOf("appsize:") == 0)
                {
                    string[] parts = row.Split(new string[] { "appsize:" }, StringSplitOptions.RemoveEmptyEntries);
                    sizeinfo = parts[0];
                    // Rows are handled in order, so a later downsize row replaces this value.
                    DownSize = 104.78f;
                }
                if (row.IndexOf("downsize:") == 0)
                {
                    string[] parts = row.Split(new string[] { "downsize:" }, StringSplitOptions.RemoveEmptyEntries);
                    // float.Parse uses the invariant culture and throws on malformed text.
                    DownSize = float.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture);
                }
                // Only AppConfigInfo instances take the build row; "build:42" sets Build to 42,
                // and non-numeric text makes int.Parse throw.
                if (row.IndexOf("build:") == 0 && this is AppConfigInfo)
                    ((AppConfigInfo)this).Build = int.Parse(row.Substring("build:".Length));
            }
        }
    }
}
