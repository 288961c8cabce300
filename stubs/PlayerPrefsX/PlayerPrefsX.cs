// Stand-in for PlayerPrefsX (Unify-wiki ArrayPrefs2): int and float arrays kept in UnityEngine.PlayerPrefs as comma-separated strings.
using System;
using System.Globalization;
using UnityEngine;

public static class PlayerPrefsX
{
    /// <summary>The stored array; null for a missing key (StateManager.loadState then zero-fills it).</summary>
    public static int[] GetIntArray(string key)
    {
        return PlayerPrefs.HasKey(key) ? Array.ConvertAll(Split(key), s => int.Parse(s, CultureInfo.InvariantCulture)) : null;
    }

    public static float[] GetFloatArray(string key)
    {
        return PlayerPrefs.HasKey(key) ? Array.ConvertAll(Split(key), s => float.Parse(s, CultureInfo.InvariantCulture)) : null;
    }

    public static bool SetIntArray(string key, int[] intArray)
    {
        if (intArray == null) return false;
        PlayerPrefs.SetString(key, string.Join(",", Array.ConvertAll(intArray, v => v.ToString(CultureInfo.InvariantCulture))));
        return true;
    }

    public static bool SetFloatArray(string key, float[] floatArray)
    {
        if (floatArray == null) return false;
        PlayerPrefs.SetString(key, string.Join(",", Array.ConvertAll(floatArray, v => v.ToString("R", CultureInfo.InvariantCulture))));
        return true;
    }

    static string[] Split(string key)
    {
        string s = PlayerPrefs.GetString(key);
        return string.IsNullOrEmpty(s) ? new string[0] : s.Split(',');
    }
}
