using System;
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;
using LitJson;

/// <summary>
/// Helpers on JsonData and string. The To* readers take a JsonData of any numeric, string or bool
/// type (a JSON null reads as 0 or false).
/// </summary>
public static class ExtensionMethods {

    public static long ToLong(this JsonData data) {
        if (data == null) return 0;
        if (data.IsLong) return (long)data;
        if (data.IsInt) return (int)data;
        long value;
        // Ticks do not fit a double exactly, so a whole number in a string is parsed as a long.
        if (data.IsString && long.TryParse((string)data, NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) return value;
        return (long)ToDouble(data);
    }

    public static int ToInt(this JsonData data) {
        return (int)data.ToLong();
    }

    public static float ToFloat(this JsonData data) {
        return (float)ToDouble(data);
    }

    public static bool ToBool(this JsonData data) {
        if (data == null) return false;
        if (data.IsBoolean) return (bool)data;
        bool value;
        if (data.IsString && bool.TryParse((string)data, out value)) return value;
        return ToDouble(data) != 0;
    }

    static double ToDouble(JsonData data) {
        if (data == null) return 0;
        if (data.IsDouble) return (double)data;
        if (data.IsInt) return (int)data;
        if (data.IsLong) return (long)data;
        if (data.IsBoolean) return (bool)data ? 1 : 0;
        return double.Parse(data.ToString(), CultureInfo.InvariantCulture);
    }

    /// <summary>False for anything that is not an object, where JsonData's own ContainsKey would
    /// throw or turn an empty JsonData into an object.</summary>
    public static bool ContainsKey(this JsonData data, string key) {
        return data != null && data.IsObject && data.ContainsKey(key);
    }

    /// <summary>The key of the i-th entry in insertion order, the order of the int indexer
    /// (JsonData.Keys can differ from it after a Remove).</summary>
    public static string GetKeyByIndex(this JsonData data, int index) {
        foreach (DictionaryEntry entry in (IDictionary)data) {
            if (index-- == 0) return (string)entry.Key;
        }
        throw new ArgumentOutOfRangeException("index");
    }

    /// <summary>Whether the array holds the string.</summary>
    public static bool ContainsString(this JsonData array, string value) {
        for (int i = 0; i < array.Count; i++) {
            if (array[i] != null && array[i].ToString() == value) return true;
        }
        return false;
    }

    /// <summary>JsonData.ToJson() caches its text and misses changes made below the node it is
    /// called on; this writes the tree as it is now.</summary>
    public static string ToJsonFresh(this JsonData data) {
        JsonWriter writer = new JsonWriter();
        data.ToJson(writer);
        return writer.ToString();
    }

    /// <summary>A deep copy of an object or array.</summary>
    public static JsonData CloneDataFull(this JsonData data) {
        return JsonMapper.ToObject(data.ToJsonFresh());
    }

    /// <summary>Adds to the int at key, starting from 0 when the key is missing.</summary>
    public static void AddOrSetInt(this JsonData data, string key, int add) {
        data[key] = (data.ContainsKey(key) ? data[key].ToInt() : 0) + add;
    }

    public static int GetRandomIndex(this JsonData data) {
        return UnityEngine.Random.Range(0, data.Count);
    }

    public static string ToUpperFirstLetter(this string text) {
        return string.IsNullOrEmpty(text) ? text : char.ToUpper(text[0]) + text.Substring(1);
    }

    public static bool In(this string text, params string[] values) {
        return Array.IndexOf(values, text) >= 0;
    }

    /// <summary>Replaces every character outside the class, such as "0-9a-zA-Z_", with replacement.</summary>
    public static string ReplaceSpecialChars(this string text, string allowedCharClass, string replacement) {
        return Regex.Replace(text, "[^" + allowedCharClass + "]", replacement);
    }
}
