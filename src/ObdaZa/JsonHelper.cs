/*
 * Reads and writes the app's JSON configuration. It returns selected string fields of a sub-app's
 * cached JSON through a callback. It maps packet JSON text onto a `PacketResConfig`. It writes
 * default `WebConfig`, `ExtConfig` and `TipsBean` objects as JSON files under BuildSupport, and
 * loads such text back into the static settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Assertions;
using Application = UnityEngine.Application;

namespace ObdaZa
{
    public class JsonHelper
    {
        //获取子应用配置文件
        public static void getStringsByAppid(string appid, string[] datas, readJsonFinish onfinsh)
        {
            string packetid = Config.PlatformPacketid(appid);
            // For packet "p1" and app "a1", the file read is `Config.CACHE_PATH` + "p1/a1.json",
            // so `CACHE_PATH` is expected to end with a separator.
            string jsonPath = Config.CACHE_PATH + packetid + "/" + appid + ".json";

            try
            {
                if (File.Exists(jsonPath))
                {
                    string jsonStr = string.Empty;
                    //一次性读取整个文件
                    using (FileStream fs = File.OpenRead(jsonPath))
                    {
                        // The buffer is sized to the whole file and filled by a single `Read`
                        // before being decoded as UTF-8.
                        byte[] buffer = new byte[fs.Length];
                        fs.Read(buffer, 0, buffer.Length);
                        //从字节数组转化为string
                        jsonStr = System.Text.Encoding.UTF8.GetString(buffer, 0, buffer.Length);
                    }

                    JsonData json = JsonMapper.ToObject(jsonStr);
                    Dictionary<string, string> result = new Dictionary<string, string>();

                    //如果用户需要的字段不存在json数据表中，跳过该字段
                    foreach (string data in datas)
                    {
                        // Keys missing from the JSON are skipped, so the result can hold fewer
                        // entries than `datas`. The log names the packet, not the missing key.
                        if (((IDictionary) json).Contains(data))
                        {
                            string str = string.Empty;
                            // The explicit cast needs a JSON string value. A number or object
                            // makes LitJson throw, and the catch below reports null.
                            str = (string) json[data];
                            result[data] = str;
                        }
                        else
                        {
                            Debug.Log("error json not find this appname---" + packetid);
                        }
                    }

                    onfinsh.Invoke(result);
                }
                else
                {
                    // A missing file yields a null callback, the same signal as a read or parse
                    // failure.
                    onfinsh.Invoke(null);
                    Debug.LogWarning("JSON flie not find =" + jsonPath);
                }
            }
            catch (Exception)
            {
                // Any exception inside the try ends here, including one thrown by the callback
                // itself, in which case the callback is invoked a second time with null.
                onfinsh.Invoke(null);
            }
        }

        //读取总配置信息
        public static PacketResConfig ReadPacketResConfig(string text, PacketResConfig config)
        {
            Debug.Log("text = " + text);
            // The JSON keys differ from the field names: appid fills `packetid`, appname fills
            // `packetname`, template fills `scenetemplate`, icon fills `packeticonpath`. A missing
            // key throws.
            JsonData jd = JsonMapper.ToObject(text);
            config.packetid = jd["appid"].ToString();
            config.packetname = jd["appname"].ToString();
            config.scenetemplate = jd["template"].ToString();
            config.packeticonpath = jd["icon"].ToString();
            // Version values go through `ToString` and `int.Parse`, so both a JSON number and a
            // numeric string are accepted.
            config.maxver = int.Parse(jd["maxver"].ToString());
            config.minver = int.Parse(jd["minver"].ToString());
            return config;
        }

        //保存http配置信息
        public static void saveHttpConfigToJson()
        {
            // The path is relative to the process working directory. The BuildSupport folder must
            // already exist, and `File.Create` overwrites any existing file.
            string path = "BuildSupport/httpconfig.json";
            string file = string.Empty;

            WebConfig webConfig = new WebConfig();
            file += JsonMapper.ToJson(webConfig);

            using (FileStream fs = File.Create(path))
            {
                byte[] buffer = Encoding.UTF8.GetBytes(file);
                fs.Write(buffer, 0, buffer.Length);
            }
        }

        //保存额外功能配置配置信息
        public static void saveExtConfigToJson()
        {
            string path = "BuildSupport/extconfig.json";
            string file = string.Empty;

            ExtConfig extConfig = new ExtConfig();
            file += JsonMapper.ToJson(extConfig);

            using (FileStream fs = File.Create(path))
            {
                byte[] buffer = Encoding.UTF8.GetBytes(file);
                fs.Write(buffer, 0, buffer.Length);
            }
        }

        public static void saveErrorStrToJson()
        {
            // The output holds `TipsBean`'s built-in default texts, serialized by field name.
            string jsonStr = JsonMapper.ToJson(new TipString.TipsBean());

            string path = "BuildSupport/errorstr.json";
            using (FileStream fs = File.Create(path))
            {
                byte[] buffer = Encoding.UTF8.GetBytes(jsonStr);
                fs.Write(buffer, 0, buffer.Length);
            }
        }

        public static void loadExtConfigJSON(string text)
        {
            Debug.Log("text = " + text);
            ExtConfig config = JsonMapper.ToObject<ExtConfig>(text);
        }

        public static void loadHttpConfigJSON(string text)
        {
            Debug.Log("text = " + text);
            WebConfig config = JsonMapper.ToObject<WebConfig>(text);
            // The addresses are statics of WebConfig's nested request classes: set those named in the file.
            JsonData jd = JsonMapper.ToObject(text);
            // Nested types of `WebConfig` whose names are not top-level keys in the text keep
            // their current values.
            foreach (Type t in typeof(WebConfig).GetNestedTypes())
            {
                if (((IDictionary) jd).Contains(t.Name)) JsonMapper.ToObject(jd[t.Name].ToJson(), t);
            }
        }

        public static void loadErrorStrConfigJSON(string text)
        {
            Debug.Log("text = " + text);
            // Replaces the whole message set. Fields absent from the text keep `TipsBean`'s
            // initializer defaults, because a fresh instance is built.
            TipString.errors = JsonMapper.ToObject<TipString.TipsBean>(text);
        }
    }
}
