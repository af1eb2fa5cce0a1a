// Stand-in for the PlayerPrefsX helper, which stores arrays in PlayerPrefs. Each array is kept as one
// string under its own key, so it is saved with the other preferences and PlayerPrefs.DeleteKey clears it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class PlayerPrefsX
{
    private const char Separator = '\n';

    public static bool[] GetBoolArray(string key, bool defaultValue, int defaultSize)
    {
        return Get(key, defaultValue, defaultSize, bool.Parse);
    }

    public static int[] GetIntArray(string key, int defaultValue, int defaultSize)
    {
        return Get(key, defaultValue, defaultSize, value => int.Parse(value, CultureInfo.InvariantCulture));
    }

    public static float[] GetFloatArray(string key, float defaultValue, int defaultSize)
    {
        return Get(key, defaultValue, defaultSize, value => float.Parse(value, CultureInfo.InvariantCulture));
    }

    /// <summary>An empty list when the key is missing.</summary>
    public static List<string> GetStringList(string key)
    {
        return Get(key, string.Empty, 0, value => value).ToList();
    }

    public static void SetBoolArray(string key, bool[] values)
    {
        Set(key, values);
    }

    public static void SetIntArray(string key, int[] values)
    {
        Set(key, values);
    }

    public static void SetFloatArray(string key, float[] values)
    {
        Set(key, values);
    }

    public static void SetStringArray(string key, string[] values)
    {
        Set(key, values);
    }

    private static T[] Get<T>(string key, T defaultValue, int defaultSize, Func<string, T> parse)
    {
        string stored = PlayerPrefs.GetString(key, null);
        if (stored == null)
        {
            return Enumerable.Repeat(defaultValue, defaultSize).ToArray();
        }
        return stored.Length == 0 ? new T[0] : stored.Split(Separator).Select(parse).ToArray();
    }

    private static void Set<T>(string key, T[] values)
    {
        PlayerPrefs.SetString(key, string.Join(Separator, values.Select(value => Convert.ToString(value, CultureInfo.InvariantCulture))));
    }
}
