/*
 * Stand-in for the Anti-Cheat Toolkit's ObscuredPrefs (CodeStage.AntiCheat.Storage): stores in
 * PlayerPrefs under the same keys, without encryption; a bool as an int, a Vector3 as its three
 * floats in one string.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace CodeStage.AntiCheat.Storage
{
    public static class ObscuredPrefs
    {
        public static bool HasKey(string key) { return PlayerPrefs.HasKey(key); }
        public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(key); }
        public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }
        public static bool GetBool(string key, bool defaultValue = false) { return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1; }
        public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); }
        public static float GetFloat(string key, float defaultValue = 0f) { return PlayerPrefs.GetFloat(key, defaultValue); }
        public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
        public static string GetString(string key, string defaultValue = "") { return PlayerPrefs.GetString(key, defaultValue); }

        public static void SetVector3(string key, Vector3 value)
        {
            PlayerPrefs.SetString(key, string.Join("|", new[] { value.x, value.y, value.z }.Select(f => f.ToString("R", CultureInfo.InvariantCulture))));
        }

        public static Vector3 GetVector3(string key, Vector3 defaultValue)
        {
            string[] parts = PlayerPrefs.GetString(key, "").Split('|');
            if (parts.Length != 3) return defaultValue;
            float F(int i) { return float.Parse(parts[i], CultureInfo.InvariantCulture); }
            return new Vector3(F(0), F(1), F(2));
        }
    }
}
