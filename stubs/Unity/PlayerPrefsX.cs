// Stand-in for the PlayerPrefsX script: int, float and string arrays kept as JSON strings in UnityEngine.PlayerPrefs.
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Stores arrays in UnityEngine.PlayerPrefs as JSON strings. A missing key gives defaultSize copies
/// of defaultValue, and unreadable data gives an empty array.
/// </summary>
public static class PlayerPrefsX
{
    static void Set<T>(string key, T[] array) { PlayerPrefs.SetString(key, JsonConvert.SerializeObject(array ?? new T[0])); }
    static T[] Get<T>(string key, T defaultValue, int defaultSize)
    {
        if (!PlayerPrefs.HasKey(key)) return Enumerable.Repeat(defaultValue, defaultSize).ToArray();
        try { return JsonConvert.DeserializeObject<T[]>(PlayerPrefs.GetString(key)) ?? new T[0]; }
        catch (JsonException) { return new T[0]; }
    }

    public static void SetIntArray(string key, int[] intArray) { Set(key, intArray); }
    public static int[] GetIntArray(string key) { return Get(key, 0, 0); }
    public static int[] GetIntArray(string key, int defaultValue, int defaultSize) { return Get(key, defaultValue, defaultSize); }
    public static void SetFloatArray(string key, float[] floatArray) { Set(key, floatArray); }
    public static float[] GetFloatArray(string key, float defaultValue, int defaultSize) { return Get(key, defaultValue, defaultSize); }
    public static void SetStringArray(string key, string[] stringArray) { Set(key, stringArray); }
    public static string[] GetStringArray(string key, string defaultValue, int defaultSize) { return Get(key, defaultValue, defaultSize); }
}
