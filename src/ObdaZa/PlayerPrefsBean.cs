/*
 * Holds a key with a string, int or float value, and when save is true writes that value to Unity
 * PlayerPrefs under the key at construction. Only the value of the chosen constructor's type is
 * set; the other two keep their defaults. Setting a property later does not write to PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ObdaZa
{
    public class PlayerPrefsBean
    {
        public PlayerPrefsBean(string key, string val, bool save = false)
        {
            Key = key;
            StrValue = val;
            if (save)
            {
                PlayerPrefs.SetString(Key, StrValue);
            }
        }
        public PlayerPrefsBean(string key, int val, bool save = false)
        {
            Key = key;
            IntValue = val;
            if (save)
            {
                PlayerPrefs.SetInt(Key, IntValue);
            }
        }
        public PlayerPrefsBean(string key, float val, bool save = false)
        {
            Key = key;
            FloatValue = val;
            if (save)
            {
                PlayerPrefs.SetFloat(Key, FloatValue);
            }
        }
        public string Key { get; set; }
        public string StrValue { get; set; }
        public int IntValue { get; set; }
        public float FloatValue { get; set; }
    }
}
