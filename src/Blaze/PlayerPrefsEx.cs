using UnityEngine;

namespace Blaze
{
    /// <summary>
    /// Booleans kept in PlayerPrefs' ints, 1 for true.
    /// </summary>
    public static class PlayerPrefsEx
    {
        public static bool GetBool(string key, bool defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        public static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }
    }
}
