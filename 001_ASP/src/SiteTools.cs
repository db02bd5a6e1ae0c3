using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Security;
using System.Security.Principal;
using Microsoft.Win32;
using System.IO;
using System.ServiceProcess;
using System.Management;
using System.Data.SqlClient;
using System.Data;
using System.Security.Cryptography;
using System.Security.AccessControl;
using System.Net;
using System.Net.Mail;
using System.DirectoryServices;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Resources;
using System.Linq;
using System.Web.Configuration;

/// <summary>
/// This is a container class of static functions to allow the processing of strings, numbers, files, exceptions, etc.  
/// </summary>
public static class SiteTools
{
    #region Member Protected

    #endregion
    #region Routines - Public & Primary

    /// <summary>
    /// This utility function will pause the program and allow you to step into your code as opposed to the debug console.
    /// </summary>
    public static void Breakpoint()
    {
#if DEBUG
        System.Diagnostics.Debugger.Break();
#endif
    }

    // Constant returned when lookup fails to find the requested string or value.
    public const string ValueNotFound = "VALUE_NOT_FOUND";

    static Random rand = new Random();

    /// <summary>
    /// This method returns a string where each UTF-8 byte of the text has been converted to its equivalent 
    /// hexedecimal value as a text string.
    /// </summary>
    public static string StringToHexString(string s)
    {
        string hexStr = "";
        byte[] bytes = Encoding.UTF8.GetBytes(s);

        foreach (byte b in bytes)
        {
            // Note that Convert.ToString calls ToString() to get the hexadecimal representation of the number.
            // What this means is that you'll get at least 1 digit for each character value.  In the case
            // that we get 1 digit, we'll reformat and pad it to 2 digits so the data is uniform.
            hexStr += Convert.ToString(b, 16).PadLeft(2, '0');
        }

        return hexStr.ToUpper();
    }
    /// <summary>
    /// This method returns a string by converting a hexedecimal string of UTF-8 byte values to its equivalent
    /// character representation.
    /// </summary>
    public static string HexStringToString(string hs)
    {
        byte[] s = new byte[hs.Length / 2];
        string hexChar;

        for (int i = 0; i < hs.Length; i += 2)
        {
            hexChar = hs.Substring(i, 2);
            s[i / 2] = (byte)Convert.ToInt32(hexChar, 16);
        }

        return Encoding.UTF8.GetString(s);
    }

    /// <summary>
    /// This method creates a list of the specified type and adds the array of items.  This utility is to create a
    /// list from an array of items Added for the purpose of adding a nullable Int64 to a list of Int64 NOT nullable.
    /// </summary>
    public static List<T> CreateList<T>(params T[] items)
    {
        List<T> list = new List<T>(items);
        return list;
    }

    /// <summary>
    /// This method returns true if the search string matches (entirely or partially) any of the strings to search.
    /// </summary>
    public static bool SearchMultiStringAny(string searchStr, bool entireStr, params string[] toSearch)
    {
        foreach (string searchMe in toSearch)
        {
            if (entireStr)
            {
                if (searchMe.Equals(searchStr, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            else
            {
                if (searchMe.IndexOf(searchStr, StringComparison.OrdinalIgnoreCase) > -1)
                    return true;
            }
        }

        // If we didn't find the match, return false;
        return false;
    }

    /// <summary>
    /// This routine will convert an arbitrary string to HTML format.  Any instances of characters
    /// that have special meaning in HTML (ex. >, <) will be encoded. 
    /// </summary>
    public static string ConvertToHtml(string text)
    {
        text = HttpUtility.HtmlEncode(text);
        return HtmlEncodeNewLines(text);
    }

    /// <summary>
    /// This function replaces any newline characters \r\n with break tags to ensure that carage returns are reflected in the resulting web page.
    /// </summary>
    public static string HtmlEncodeNewLines(string text)
    {
        if (text == null)
            return "";

        // Convert \r\n to <br />
        text = text.Replace("\r", "").Replace("\n", "<br />\r\n");
        return text;
    }

    /// <summary>
    /// This method provides a way to lookup a string resource by name from the first embeded resource of the entry assembly,
    /// or of this assembly where there is none (a hosted web application).
    /// </summary>
    public static string GetStringResourse(string name)
    {
        // Get the resource names of the entry assembly
        Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
        string[] resourceNames = assembly.GetManifestResourceNames();
        if (resourceNames.Length == 0)
            throw new InvalidOperationException("Assembly does not contain any resources.");

        // Retrieve the first resource from the resource file (ideally there should only be one)
        using (ResourceSet resources = new ResourceSet(assembly.GetManifestResourceStream(resourceNames[0])))
        {
            return resources.GetString(name, true);
        }
    }

    /// <summary>
    /// This function will return the path of the launch executable.
    /// </summary>
    public static string GetStartupDirectory()
    {
        return System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
    }

    /// <summary>
    /// This function will return the fully qualified path of a network share by supplying the share name only.  This will allow more
    /// secure access to the relevant scripts processing paths if so chosen.  Returns null if share does not exist.
    /// </summary>
    public static string GetPathFromShare(string share)
    {
        RegistryKey HKLM = Registry.LocalMachine;
        RegistryKey sharesKey = HKLM.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\lanmanserver\Shares");
        object shareObject = sharesKey.GetValue(share);
        sharesKey.Close();
        if (shareObject == null)
            return null;

        // The value is a multi-string registry value so we have to break it up into lines.
        string[] shareLines = (string[])shareObject;

        // Loop through each line and look for path
        foreach (string line in shareLines)
        {
            if (line.ToLower().StartsWith("path"))
            {
                // Split in to key/value pairs.
                string[] tokens = line.Split(new char[] { '=' }, 2);

                // At this point token[0] will contain the name of the registry key (in this case it should be "path"), 
                // and token[1] will contain the value.  
                return tokens[1];
            }
        }

        // If we didn't find a match, return an empty string.
        return "";
    }

    /// <summary>
    /// This function will join a path using the standard windows directory delimiter "\" between paths.
    /// </summary>
    public static string JoinPath(params string[] paths)
    {
        string joinedPath = "";

        foreach (string p in paths)
        {
            if (p == null)
                continue;

            if (joinedPath == "")
                joinedPath = p;
            else
            {
                string pathFormatted = joinedPath.TrimEnd(new char[] { '\\' });
                joinedPath = pathFormatted + @"\" + p.TrimStart(new char[] { '\\' });
            }
        }

        return joinedPath;
    }

    /// <summary>
    /// This function returns true if the path is absolute: from a drive root ("C:\x"), a UNC path ("\\server\share")
    /// or from the file system root ("/x").  Paths such as "x\y", "\x" or "C:x" are relative.
    /// </summary>
    public static bool IsPathAbsolute(string path)
    {
        return Regex.IsMatch(path, @"^(?:[a-zA-Z]:[\\/]|\\\\|/)");
    }

    /// <summary>
    /// This method will return the supplied multiline string with the prefix at the beginning of each line.
    /// It also trims off any whitespaces at the end that might interfere with the prefix being returned.
    /// </summary>
    public static string PrependString(string s, string prefix)
    {
        string[] lines = s.Split(new char[] { '\n' });

        // Purpose of this line is to re-assemble the string bacck into a complete string.
        string indented = "";
        foreach (string line in lines)
        {
            indented += prefix + line.TrimEnd() + System.Environment.NewLine;
        }

        return indented.TrimEnd();
    }

    /// <summary>
    /// This routine splits a list of delimited integers into a System.Array of individual items.
    /// </summary>
    public static int[] SplitInt32List(string listStr, string delimiter)
    {
        List<int> l = new List<int>();

        // If the user leaves listStr null, just return an empty list.
        if (IsStringNullOrEmpty(listStr))
            return l.ToArray();

        string[] rules = listStr.Split(new string[] { delimiter }, StringSplitOptions.RemoveEmptyEntries);

        // There was no error in the originally provided string, send back all rules.
        foreach (string rule in rules)
        {

            // If the user enters the delimiter without actually providing a value, ignore the character the user entered 
            // and process the data as expected.
            int val;

            if (int.TryParse(rule.Trim(), out val))
                l.Add(val);
        }

        return l.ToArray();
    }

    public static string JoinList(ICollection items, string seperator)
    {
        // This method will join a list with the specified seperator.  Use this method rather than List.Concat or string.Join because
        // Concat doesn't allow delimiters and string.Join requires an array of strings (cumbersome).
        string output = "";
        ArrayList strArray = new ArrayList(items);
        
        for (int i = 0; i < strArray.Count; i++)
        {
            output += Convert.ToString(strArray[i]) + ((i < strArray.Count - 1) ? seperator : "");
        }

        return output;
    }

    public static string[] RemoveDuplicates(string[] items)
    {
        return RemoveDuplicates(new List<string>(items)).ToArray();
    }

    public static List<string> RemoveDuplicates(List<string> items)
    {
        List<string> finalItems = new List<string>();

        foreach (string item in items)
        {
            if (!finalItems.Contains(item, StringComparer.OrdinalIgnoreCase))
                finalItems.Add(item);
        }

        return finalItems;
    }

    public static ArrayList RemoveDuplicates(ArrayList items)
    {
        return new ArrayList(RemoveDuplicates(new List<string>((string[])items.ToArray(typeof(string)))));
    }

    public static StringComparison IgnoreCase = StringComparison.OrdinalIgnoreCase;
    #endregion
    #region Routines - Conversions
    /// <summary>
    /// StartupShutdownEvent - Denotes whether a startup or shutdown event occurs.
    /// </summary>
    public enum StartupShutdownEvent { Startup, Shutdown };
    #endregion
    #region Routines - Bit and Boolean Conversions
    /// <summary>
    /// This method will take a string and parse it according to the following baclus ("Yes"), ("No"), (""), (null).
    /// </summary>
    public static bool BitYesNo(string s, bool valueifnotspecified)
    {
        // Return the user-defined value which could be either true or false.
        if (s == null)
            return valueifnotspecified;

        // Return the user-defined value which could be either true or false.
        if (s == "")
            return valueifnotspecified;

        // Return simple check:  and yes string starts with Y we can tell that the user entered yes or anything similar to yes in the
        // case of the "yes" entry.
        if (s.ToLower().StartsWith("y"))
            return true;

        // Finally, return false.
        return false;
    }

    /// <summary>
    /// This method will take a string and parse it according to the following criteria ("Yes"), ("No"), (""), (null).  By default
    /// the default value for a null or empty string is "false".
    /// </summary>
    public static bool BitYesNo(string s)
    {
        return (BitYesNo(s, false));
    }

    /// <summary>
    /// This method will return an int (deimal) representation of the logic boolean.  Note that for the function to return a 1, 
    /// the statement NEEDS to be true.  Any other value will return a 0.
    /// </summary>
    public static int BitInt(bool b)
    {
        if (b == true)
            return 1;
        else
            return 0;
    }

    /// <summary>
    /// This method will return a boolean representation of the integer.  Note that for the function to return true, 
    /// the integer NEEDS to have a value of 1 or greater.  Any other value will return false.
    /// </summary>
    public static bool BitInt(int i)
    {
        if (i >= 1)
            return true;
        else
            return false;
    }
    #endregion
    #region Routines - Registry

    /// <summary>
    /// This method accepts a string and returns the associated <see cref="RegistryKey"/>.  If the hive name
    /// is not valid, an exception is thrown.
    /// </summary>
    public static RegistryKey RegParseHiveName(string hiveName)
    {
        RegistryKey baseKey = null;
        switch (hiveName.ToUpper())
        {
            case "HKCU":
            case "HKEY_CURRENT_USER":
                // The instance CurrentUser and LocalMachine CurrentUser are the same on a local machine, but NOT on a remote workstation.
                baseKey = Registry.CurrentUser;
                break;
            case "HKLM":
            case "HKEY_LOCAL_MACHINE":
                baseKey = Registry.LocalMachine;
                break;
            case "HKCR":
            case "HKEY_CLASSES_ROOT":
                baseKey = Registry.ClassesRoot;
                break;
            case "HKU":
            case "HKEY_USERS":
                baseKey = Registry.Users;
                break;
            case "HKEY_PERFORMANCE_DATA":
                baseKey = Registry.PerformanceData;
                break;
            case "HKEY_CURRENT_CONFIG":
                baseKey = Registry.CurrentConfig;
                break;
            case "HKEY_DYN_DATA":
                baseKey = Registry.DynData;
                break;
            default:
                throw new Exception(String.Format("The hive \"{0}\" is not valid.", hiveName));
        }

        return baseKey;
    }

    /// <summary>
    /// This function will create a registry key using the RegistryKey class instance.  The registry path accepts shortened versions of the
    /// hive name as defined by Microsoft (@see SiteTools.RegParseHiveName).  Note that if the registry key already exists then
    /// this function will exit without problem.
    /// </summary>
    public static void RegCreateRegistryKey(string regPath)
    {
        RegistryKey regKey = RegGetRegistryKey(regPath, true);
        regKey.Close();
    }

    /// <summary>
    /// This function returns a RegistryKey object given the registry path of the object in the form "hive\subkey".  The registry path accepts 
    /// shortened versions of the hive name as defined by Microsoft (@see SiteTools.RegParseHiveName).  Note that the subkey requested
    /// does not have to exist to be created if needed.
    /// </summary>
    public static RegistryKey RegGetRegistryKey(string regPath, bool createAndWritable)
    {
        string[] tokens = regPath.Split(new char[] { '\\' }, 2);
        string hive = tokens[0];
        string sub = tokens[1];
        
        RegistryKey baseKey = RegParseHiveName(hive);
        RegistryKey reg;

        if (createAndWritable)
            reg = baseKey.CreateSubKey(sub.Trim(new char[] { '\\' }));
        else
            reg = baseKey.OpenSubKey(sub.Trim(new char[] { '\\' }));

        baseKey.Close();
        return reg;
    }

    /// <summary>
    /// This function returns true or false specifying whether a particular registry value exists under the subkey.
    /// </summary>
    public static bool RegValueExists(RegistryKey hive, string subkey, string name)
    {
        try
        {
            using RegistryKey reg = hive.OpenSubKey(subkey);
            return RegValueExists(reg, name);
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// This method will check to see if a value with the specified name exists in the supplied key.
    /// </summary>
    public static bool RegValueExists(RegistryKey reg, string name)
    {
        string[] valueNames = reg.GetValueNames();

        foreach (string regValueName in valueNames)
        {
            // Look for the specified value name.
            if (String.Compare(name, regValueName, true) == 0)
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// This function returns true or false specifying whether a particular registry value exists.
    /// </summary>
    public static bool RegValueExists(string regkey, string valueName)
    {
        string nullStr = "NOT_FOUND";

        // Get the value.  If the value doesn't exist, have the registry return an error
        // message rather than the default value.  Since we have a unique message for each
        // case we will know whether the key actually exists or not.
        object o = Registry.GetValue(regkey, valueName, nullStr);
        if (o == null)
            return false;

        if (o is string && ((string)o).Equals(nullStr))
            return false;

        return true;
    }
    /// <summary>
    /// This function returns true or false specifying whether a particular registry key exists.
    /// </summary>
    public static bool RegSubKeyExists(RegistryKey reg, string subkeyName)
    {
        string[] subkeyNames = reg.GetSubKeyNames();

        foreach (string subkey in subkeyNames)
        {
            // Look for the specified value name.
            if (subkey.Equals(subkeyName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// This function returns true or false specifying whether a particular registry key exists.
    /// </summary>
    public static bool RegSubKeyExists(string regkey, string subkeyName)
    {
        return (RegKeyExists(JoinPath(new string[] { regkey, subkeyName })));
    }
    /// <summary>
    /// This function returns true or false specifying whether a particular registry key exists.
    /// </summary>
    public static bool RegKeyExists(string regkey)
    {
        // Open the key read-only: a missing key gives null.  (Registry.GetValue can't tell, since
        // Mono returns the default value for a missing key where Windows returns null.)
        RegistryKey o = RegGetRegistryKey(regkey, false);
        if (o == null)
            return false;

        o.Close();
        return true;
    }
    
    /// <summary>
    /// This function renames a subkey by copying it to the new name and deleting the original subkey.
    /// </summary>
    public static bool RegRenameSubKey(RegistryKey parentKey, string subKeyName, string newSubKeyName)
    {
        RegCopyKey(parentKey, subKeyName, newSubKeyName);
        parentKey.DeleteSubKeyTree(subKeyName);
        return true;
    }
    
    /// <summary>
    /// This function copies a subkey with all of its values and subkeys to a new subkey of the same parent.
    /// </summary>
    public static bool RegCopyKey(RegistryKey parentKey, string keyNameToCopy, string newKeyName)
    {
        using RegistryKey destinationKey = parentKey.CreateSubKey(newKeyName);
        using RegistryKey sourceKey = parentKey.OpenSubKey(keyNameToCopy);

        RegRecursiveCopyKey(sourceKey, destinationKey);
        return true;
    }

    private static void RegRecursiveCopyKey(RegistryKey sourceKey, RegistryKey destinationKey)
    {
        string[] valueNames = sourceKey.GetValueNames();

        foreach (string name in valueNames)
        {
            object objValue = sourceKey.GetValue(name);
            RegistryValueKind valKind = sourceKey.GetValueKind(name);
            destinationKey.SetValue(name, objValue, valKind);
        }

        string[] subKeyNames = sourceKey.GetSubKeyNames();
        foreach (string subKeyname in subKeyNames)
        {
            using RegistryKey subsourceKey = sourceKey.OpenSubKey(subKeyname);
            using RegistryKey subdestinationKey = destinationKey.CreateSubKey(subKeyname);
            RegRecursiveCopyKey(subsourceKey, subdestinationKey);
        }
    }
    #endregion
    #region Routines - String Manipulation
    /// <summary>
    /// This function is identicle to the IIf statement in VB.  If 'result' is true then it will return the string 'ifTrue', else it will return 
    /// the string 'ifFalse'.  This allows you to pass only simple functions or simple value requests to this method.
    /// </summary>
    public static string IIf(bool result, string ifTrue, string ifFalse)
    {
        if (result)
            return ifTrue;
        else
            return ifFalse;

    }
    /// <summary>
    /// This function acts a lot like the (ISNULL) function in recent implementations of VB.  
    /// The function tests string 's' to see if it is null and returns the ifnull string.  This method allows you to pass only simple 
    /// functions or simple vlaue requests to this method.
    /// </summary>
    public static string IfNull(string s, string ifnull, bool emptyStrIsNull)
    {
        if (((s == null) || ((emptyStrIsNull == true) && (s.Trim() == ""))))
            return ifnull;
        else
            return s;
    }
    /// <summary>
    /// This method returns true if the specified string is a null reference or if its value is null or empty (ie "") 
    /// </summary>
    public static bool IsStringNullOrEmpty(this string s)
    {
        if (s == null)
            return true;
        if (s.Trim() == String.Empty)
            return true;
        return false;
    }
    /// <summary>
    /// This routine compares two strings and ignores case considerations.  Nulls are converted to empty strings.
    /// </summary>
    /// <param name="s1">First string</param>
    /// <param name="s2">Second string</param>
    /// <returns>True if equal.</returns>
    public static bool StringsEqual(string s1, string s2)
    {
        return StringsEqual(s1, s2, true);
    }
    /// <summary>
    /// This routine compares two strings and ignores case if ignorceCase is true.  Nulls are converted to empty strings.
    /// </summary>
    /// <param name="s1">First string</param>
    /// <param name="s2">Second string</param>
    /// <param name="ignoreCase">If true, upper or lower case are treated equally.  If false, the strings must have the exact same case.</param>
    /// <returns>True if equal.</returns>
    public static bool StringsEqual(string s1, string s2, bool ignoreCase)
    {
        if (s1 == null)
            s1 = "";
        if (s2 == null)
            s2 = "";

        return s1.Equals(s2, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
    }
    /// <summary>
    /// This function allows comparison of a string and a variable number of additional strings.  It will match the first string
    /// that it finds.  If the string is found it will return true.  If the string
    /// isn't found it will return false.  
    /// The default behavior is case-insensitivity.
    /// </summary>
    public static bool StringArrayContains(string s, params string[] a)
    {
        return StringArrayContains(true, s, a);
    }
    /// <summary>
    /// This function allows comparison of a string and a variable number of additional strings.  It will match the first string
    /// that it finds.  If the string is found it will return true.  If the string
    /// isn't found it will return false.  This method performs a match using the ignoreCase flag to determine whether case should be considered.
    /// </summary>
    public static bool StringArrayContains(bool ignoreCase, string s, params string[] a)
    {
        foreach (string ar in a)
        {
            if (StringsEqual(ar, s, ignoreCase))
                return true;
        }

        return false;
    }
    /// <summary>
    /// This enumeration is used with the following static method <see cref="IsStringMatch"/> to determine what type of string comparison the method
    /// should use to compare the string, and return results.
    /// </summary>
    public enum StringMatchType { Wildcard, RegularExpressions };
    public static bool IsStringMatch(StringMatchType smt, string str, string pattern)
    {
        if (smt == StringMatchType.Wildcard)
        {
            pattern = ConvertBasicPatternToRegex(pattern, true);
        }

        // Return true if the string matches the filter.
        if (Regex.IsMatch(str, pattern, RegexOptions.IgnoreCase) == true)
            return true;

        // Explicity return false if the match fails.
        return false;
    }
    /// <summary>
    /// This function will convert a simple pattern containing asteric (*) meaning many wildcard, and a question mark (?) meaning
    /// single wildcard and will convert it to standard regex.  Additonally, you specify whether you want the function to match the whole string or not (ex. the regex is
    /// built to match or not match part of a string).
    /// </summary>
    /// <param name="str">The string to be converted to regular expressions.</param>
    /// <param name="matchWholeString">If true, the string has the ^ and $ regex symbols appended to it to match the whole string</param>
    /// <returns>The converted string.</returns>
    public static string ConvertBasicPatternToRegex(string str, bool matchWholeString)
    {
        string SINGLEWILDCARD = "XXXSINGLEWILDCARDXXX";
        string MULTIWILDCARD = "XXXMULTIWILDCARDXXX";

        str = str.Replace("?", SINGLEWILDCARD);
        str = str.Replace("*", MULTIWILDCARD);
        str = Regex.Escape(str);
        str = str.Replace(SINGLEWILDCARD, ".");
        str = str.Replace(MULTIWILDCARD, ".*");

        if (matchWholeString)
            str = "^" + str + "$";

        return str;
    }
    #endregion 

    #region Routines - Internet
    /// <summary>
    /// This method takes an IP number that's stored as a Long integer and converts it back to a string IP Address (******).
    /// </summary>
    public static string IPNumberToIPAddress(Int64 ipNumber)
    {
        // Declare Variables
        Int64 IPPortion;
        string IPAddress;

        // Parse the IP string
        IPPortion = 0;
        IPAddress = "";

        int i = 0;
        for (i = 1; i <= 4; i++)
        {
            Int64 power = Convert.ToInt64(Math.Pow(256, (4 - i)));

            IPPortion = (ipNumber & 255 * power) / power;
            IPAddress = IPAddress + IPPortion.ToString() + ".";
        }

        // Trim the last "." from the IP address.
        return IPAddress.Trim(new char[] { '.' });
    }
    /// <summary>
    /// This method converts a string based IP Address (******) to an Int64 value for easy storage.  This number can then be converted
    /// back to a valid IP address string.
    /// </summary>
    public static long IPAddressToIPNumber(string ipAddress)
    {
        // Declare Variables
        Int64 num = 0;


        if ((ipAddress == null) || (ipAddress.Trim() == ""))
            return 0;

        string[] octets = ipAddress.Split('.');

        // Parse the IP string starting at the least significant octet.  In other words, start at the last number and work back to the
        // first number adding each octet * 256^x where x starts at 1 and goes to 3.  For example mult = 256^3, then 256^2, then 256^1, then 256^0 for the
        // seperate octets.
        for (int index = octets.Length - 1; index >= 0; index--)
        {
            num = num + ((Int64.Parse(octets[index])) * Convert.ToInt64(Math.Pow(256, 3 - index)));
        }

        return num;
    }
    #endregion

    #region Routines - File

    #endregion

    #region Routines - Services

    #endregion

    #region Routines - Miscelaneous

    /// <summary>
    /// This method will randomly select 1 item from a string of objects.  This method must be implemented due to the fact that Random.Next() 
    /// accepts only a maximum and a minimum integer to select a valiad value from.  As such if we have a valid list of objects, this function
    /// must be used to get a randomly seleted item from that list.
    /// </summary>
    public static object RandomlySelectFromList(object[] list)
    {
        // Get a random integer from 0 to (list.Length - 1); the shared generator is not thread safe
        int index;
        lock (rand)
            index = rand.Next(0, (list.Length));

        // Return the object at the specified valid continuous range from 0 - (list.Length - 1) 
        return list[index];
    }


    /// <summary>
    /// This method returns the value of a public static property named by its full name "Namespace.Class.Property".  The class is
    /// looked up in every loaded assembly.  An unknown class or property gives null.
    /// </summary>
    public static object GetPropertyFromObjectString(string fullPropertyName)
    {
        int i = fullPropertyName.LastIndexOf('.');
        string typeName = (i > 0) ? fullPropertyName.Substring(0, i) : "";
        string propertyName = fullPropertyName.Substring(i + 1);

        foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
        {
            Type t = a.GetType(typeName, false);
            PropertyInfo pi = (t == null) ? null : t.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Static);
            if (pi != null)
                return pi.GetValue(null, null);
        }

        return null;
    }

    public static string GetSecureStringValue(SecureString ss)
    {
        IntPtr bstrPtr = Marshal.SecureStringToBSTR(ss);

        string str = Marshal.PtrToStringBSTR(bstrPtr);
        Marshal.ZeroFreeBSTR(bstrPtr);

        return str;
    }
    #endregion

}
