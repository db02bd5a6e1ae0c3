/*
 * Extension methods that turn loosely formatted strings into typed values with a fallback, plus
 * small helpers for dictionaries, hex text, SecureString and enums. The string helpers treat null
 * and whitespace-only text alike through IsNullOrEmpty. The parsing helpers return the caller's
 * default instead of throwing on blank or unparsable input. Several helpers build on each other:
 * ToInt32 goes through ToNullableInt32, EqualsIgnoreCase and ContainsIgnoreCase normalise through
 * GetValueOrDefault, and the int AsEnumeration overloads use GetEnumAllValues as a mask.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text.RegularExpressions;
using System.Security;
using System.IO;

public static class ValueExtensions
{
    #region Generic extentions

    #region ReadAllLines: Same as File.ReadAllLines(), for the StringReader class!
    /// <summary>
    /// Reads from the reader's current position until ReadLine returns null, so the reader ends up
    /// exhausted. Line terminators are not kept, and an empty reader yields an empty array.
    /// </summary>
    public static string[] ReadAllLines(this StringReader sr)
    {
        List<string> lines = new List<string>();
        while (true)
        {
            string line = sr.ReadLine();
            if (line == null) break;
            lines.Add(line);
        }
        return lines.ToArray();
    }
    #endregion

    #region JoinString: Same as String.Join
    public static string JoinString(this IEnumerable<string> list, string seperator)
    {
        return String.Join(seperator, list.ToArray());
    }
    #endregion

    #region GetValueOrDefault: Return default value if key does not exist
    /// <summary>
    /// A missing key only yields defaultValue, and the dictionary is left unchanged.
    /// </summary>
    public static TValue GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> data, TKey key, TValue defaultValue)
    {
        TValue value;
        if (data.TryGetValue(key, out value))
            return value;
        return defaultValue;
    }
    #endregion

    #region GetValueOrCreate: Create key with default value if key does not exist

    //
    // <param name="creator">A delegate that creates a default value and returns it</param>
    //
    public static TValue GetValueOrCreate<TKey, TValue>(this Dictionary<TKey, TValue> data, TKey key, Func<TValue> creator)
    {
        TValue value;
        if (data.TryGetValue(key, out value))
            return value;
        // The creator runs only on a miss, and its result is stored. Later calls with the same key
        // return that stored instance instead of creating another.
        value = creator();
        data[key] = value;
        return value;
    }

    #endregion

    #region AddToValueList: Add a value to a Dictionary key value list
    //
    // <summary>Add a value to an existing hash</summary>
    public static Dictionary<TKey, List<TValue>> AddToValueList<TKey, TValue>(this Dictionary<TKey, List<TValue>> hash,
        TKey key, TValue value)
    {
        // A null dictionary is replaced by a new one that only the return value carries, so
        // callers must assign the result, for example hash = hash.AddToValueList(k, v).
        if (hash == null)
        {
            hash = new Dictionary<TKey, List<TValue>>();
        }
        if (hash.ContainsKey(key))
        {
            hash[key].Add(value);
        }
        else
        {
            List<TValue> valuelist = new List<TValue>();
            valuelist.Add(value);
            hash[key] = valuelist;
        }
        return hash;
    }
    #endregion

    #region String Extensions

    [System.Diagnostics.DebuggerStepThrough()]
    public static bool IsNullOrEmpty(this string s)
    {
        // Whitespace counts as empty: "  " returns true.
        return (s == null || s.Trim() == "");
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public static bool HasValue(this string s)
    {
        return !IsNullOrEmpty(s);
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public static bool EqualsIgnoreCase(this string a, string b)
    {
        // Null and blank strings both become "", so null, "" and "  " all compare equal. Non-blank
        // strings are compared untrimmed, ordinally and ignoring case.
        return String.Equals(a.GetValueOrDefault("", new string[] { }),
            b.GetValueOrDefault("", new string[] { }),
            StringComparison.OrdinalIgnoreCase);
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public static bool ContainsIgnoreCase(this string a, string b)
    {
        // A null or blank b becomes "", and IndexOf("") returns 0, so the result is true for any
        // a.
        return a.GetValueOrDefault("", new string[] { })
            .IndexOf(b.GetValueOrDefault("", new string[] { }), StringComparison.OrdinalIgnoreCase) > -1;
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public static int GetHashCodeIgnoreCase(this string s)
    {
        return StringComparer.OrdinalIgnoreCase.GetHashCode(s);
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public static bool IsInteger(this string s)
    {
        int value = 0;
        // int.TryParse with the current culture accepts surrounding spaces and a leading sign ("
        // -12 " is true), but rejects group separators and values outside the Int32 range.
        return int.TryParse(s, out value);
    }

    // Return true if string representation is a Decimal number
    [System.Diagnostics.DebuggerStepThrough()]
    public static bool IsNumber(this string s)
    {
        decimal value = 0;
        // Decimal.TryParse uses the current culture's number format, so group separators such as
        // "1,000.5" can be accepted.
        return Decimal.TryParse(s, out value);
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public static bool IsInList(this string s, params string[] list)
    {
        // A non-null s is compared with EqualsIgnoreCase, which turns null entries into "". So a
        // blank s such as "  " also matches a null entry in the list.
        if (s == null)
            return list.Contains(null);
        return list.Any(i => i.EqualsIgnoreCase(s));
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public static int ToInt32(this string s)
    {
        return s.ToInt32(0);
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public static int ToInt32(this string s, int defaultValue)
    {
        // Value is read directly because the default passed in is a non-null int, so
        // ToNullableInt32 cannot return null here.
        return s.ToNullableInt32(defaultValue).Value;
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public static int? ToNullableInt32(this string s, int? defaultValue, params int[] returnDefaultValues)
    {
        if (s.IsNullOrEmpty()) return defaultValue;
        int value = 0;
        if (Int32.TryParse(s, out value))
        {
            // Listed values are treated as "no value". For example, "0".ToNullableInt32(null, 0)
            // returns null, and text that overflows Int32 also falls back to the default.
            if (returnDefaultValues.Contains(value))
                return defaultValue;
            return value;
        }
        return defaultValue;
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public static string GetValueOrDefault(this string s, string defaultValue, params string[] returnDefaultValues)
    {
        if (s.IsNullOrEmpty()) return defaultValue;
        // Values in the list are matched case-insensitively and map to the default. Any other
        // non-blank string is returned untrimmed.
        if (returnDefaultValues.Contains(s, StringComparer.OrdinalIgnoreCase))
            return defaultValue;
        return s;
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public static TArray[] GetArrayOrDefault<TArray>(this TArray[] array)
    {
        // Null becomes an empty array, so callers can enumerate the result without a null check.
        if (array == null) return new TArray[] { };
        return array;
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public static bool ToBoolean(this string s, bool defaultValue)
    {
        if (s.IsNullOrEmpty()) return defaultValue;
        s = s.Trim();
        // The input is matched after trimming, so " Yes" gives true and "no" gives false. Other
        // text such as "1" or "y" returns defaultValue.
        if (Regex.IsMatch(s, @"^(?:yes|no|true|false)$", RegexOptions.IgnoreCase))
        {
            switch (s.ToLower())
            {
                case "true":
                case "yes":
                    return true;
                default:
                    return false;
            }

        }
        return defaultValue;
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public static string ToYesNo(this bool b)
    {
        return ToString(b, "Yes", "No");
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public static Guid? ToGuid(this string guid, Guid? defaultValue)
    {
        if (guid.IsNullOrEmpty()) return defaultValue;
        try
        {
            // Any exception from the Guid constructor, such as bad format, is caught and turned
            // into defaultValue.
            return new Guid(guid);
        }
        catch
        {
            return defaultValue;
        }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public static string ToString(this bool b, string trueString, string falseString)
    {
        if (b) return trueString;
        return falseString;
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public static DateTime ToDateTime(this string s)
    {
        // DateTime.MinValue marks a blank or unparsable string.
        return s.ToDateTime(DateTime.MinValue);
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public static DateTime ToDateTime(this string s, DateTime defaultValue)
    {
        DateTime dt;
        // Parsing follows the current culture.
        if (DateTime.TryParse(s, out dt))
            return dt;
        return defaultValue;
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public static SecureString ToSecureString(this IEnumerable<char> chars)
    {
        SecureString ss = new SecureString();
        // The ForEach below skips a null sequence, which yields an empty SecureString.
        // MakeReadOnly then blocks further appends.
        chars.ForEach(c => ss.AppendChar(c));
        ss.MakeReadOnly();
        return ss;
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public static string GetStringValue(this SecureString secureStr)
    {
        return SiteTools.GetSecureStringValue(secureStr);
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public static string ToHexString(this IEnumerable<byte> bytes)
    {
        string hexStr = "";
        foreach (byte b in bytes)
        {
            // Each byte becomes at least two hex digits: 10 gives "a", padded to "0a". After the
            // final ToUpper, {0x0A, 0xFF} becomes "0AFF".
            hexStr += Convert.ToString(b, 16).PadLeft(2, '0');
        }
        return hexStr.ToUpper();
    }


    [System.Diagnostics.DebuggerStepThrough()]
    public static byte[] HexStringToBytes(this string hexStr)
    {
        List<byte> lb = new List<byte>();
        // Reads two hex digits per byte, so the input needs an even length: "0AFF" gives {0x0A,
        // 0xFF}.
        for (int n = 0; n < hexStr.Length; n += 2)
        {
            string s = hexStr.Substring(n, 2);
            lb.Add((byte)Convert.ToInt32(s, 16));
        }
        return lb.ToArray();
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public static string HexStringToString(this string hs)
    {
        string retval = "";
        for (int n = 0; n < hs.Length; n += 2)
        {
            string s = hs.Substring(n, 2);
            // Each pair becomes one char with that code: "4142" gives "AB".
            retval += ((char)Convert.ToInt32(s, 16)).ToString();
        }
        return retval;
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public static string ToHexString(this IEnumerable<char> chars)
    {
        string hexStr = "";
        foreach (char c in chars)
        {
            // Each char is written as its code in hex, padded to at least two digits: 'A' gives
            // "41".
            hexStr += Convert.ToString((int)c, 16).PadLeft(2, '0');
        }
        return hexStr.ToUpper();
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public static TEnum AsEnumeration<TEnum>(this string enumStr) where TEnum : struct
    {
        // The fallback is the first entry Enum.GetValues returns, and those entries are sorted by
        // unsigned value. That makes it the member with the smallest value, such as 0 when one
        // exists.
        return enumStr.AsEnumeration<TEnum>((TEnum)Enum.GetValues(typeof(TEnum)).GetValue(0));
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public static TEnum AsEnumeration<TEnum>(this string enumStr, TEnum defaultValue) where TEnum : struct
    {
        // Checking the names first keeps Enum.Parse from throwing on unknown text. Numeric text
        // such as "2" is not a name, so it returns defaultValue.
        if (enumStr.HasValue() && Enum.GetNames(typeof(TEnum)).Contains(enumStr, StringComparer.OrdinalIgnoreCase))
        {
            return (TEnum)Enum.Parse(typeof(TEnum), enumStr, true);
        }
        else
        {
            return defaultValue;
        }
    }

    #endregion

    #region Int Extensions

    // Return the bitwise OR of all available values in an enum for inversion later
    [System.Diagnostics.DebuggerStepThrough()]
    public static int GetEnumAllValues<TEnum>()
    {
        // The values are ORed, so the mask keeps every bit of every member, flags or not.
        int mask = 0;
        foreach (TEnum e in Enum.GetValues(typeof(TEnum)))
        {
            mask |= Convert.ToInt32(e);
        }
        return mask;
    }

    /// <summary>
    /// Return the matching value of the enumeration, if exists
    /// </summary>
    /// <typeparam name="TEnum">The Enum Type</typeparam>
    [System.Diagnostics.DebuggerStepThrough()]
    public static TEnum AsEnumeration<TEnum>(this int v) where TEnum : struct
    {
        // For an enum with A=1, B=2 and C=4, the mask is 7, so 10 becomes 10 & 7 = 2, which is B.
        return v.AsEnumeration<TEnum>(GetEnumAllValues<TEnum>());
    }

    /// <summary>
    /// Return the matching value of the enumeration, if exists. Mask off values.
    /// </summary>
    /// <typeparam name="TEnum">The Enum Type</typeparam>
    [System.Diagnostics.DebuggerStepThrough()]
    public static TEnum AsEnumeration<TEnum>(this int v, int mask) where TEnum : struct
    {
        // Enum.Parse accepts the numeric text of the masked value and returns it even when no
        // single member has that value, such as a combination of flags.
        return (TEnum)Enum.Parse(typeof(TEnum), (v & mask).ToString());
    }

    #endregion

    #region IEnumerable Extensions

    [System.Diagnostics.DebuggerStepThrough()]
    public static void ForEach<T>(this IEnumerable<T> list, Action<T> action)
    {
        // A null sequence is ignored rather than enumerated.
        if (list != null)
        {
            foreach (T t in list)
            {
                action(t);
            }
        }
    }

    #endregion

    #endregion

}
