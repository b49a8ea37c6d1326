// Stand-in for the Prime31 prefs plugin: hands on to the engine's PlayerPrefs.
using UnityEngine;

namespace Prime31
{
    public static class P31Prefs
    {
        public static int getInt(string key, int defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static void setInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        public static string getString(string key, string defaultValue)
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }

        public static void setString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }
    }
}
