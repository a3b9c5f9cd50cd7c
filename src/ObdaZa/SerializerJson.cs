/*
 * Turns objects to JSON and back through Unity's JsonUtility, using a single shared instance that
 * callers reach through the static field because the constructor is private.
 */
namespace ObdaZa
{
    using System;
    using UnityEngine;

    public class SerializerJson: ISerializer
    {
        public static readonly SerializerJson instance = new SerializerJson();

        private SerializerJson ()
        {
        }

        public string Serialize<T>(T obj, bool readableOutput = false) where T : class, new()
        {
            try 
            {
                string strJson = JsonUtility.ToJson(obj);
                return strJson;
            }
            catch (Exception e)
            {
                // The original exception's text becomes the message of a new plain Exception, so
                // callers see type Exception rather than the original type.
                throw new Exception(e.ToString());
            }
        }

        public T Deserialize<T>(string json) where T : class, new()
        {
            return JsonUtility.FromJson<T>(json);
        }
    }
}
