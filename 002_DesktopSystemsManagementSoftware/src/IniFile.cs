/*
 * Reads, writes and deletes INI values through PrivateProfileApi, locating a file either by the
 * path given or by its bare name in the current directory, SYSTEMROOT and PATH. GetValue is the
 * core: it reads the raw text and, when resolution is on, passes it through registered string
 * resolvers and expands environment variables. It then replaces bracketed references one at a
 * time, handing pipes to their registered processor and looking up Section.Key references
 * recursively, and finally decodes \0xHH escapes. The pipe, resolver and logger registries are
 * static and shared by every instance, while a thread-static set tracks references still being
 * resolved. Instance methods forward to the static ones with the stored full path and resolve
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.IO;

namespace DesktopSystemsManagement.SoftwareDistribution
{
    /*******************************************************************
     * INI File Format
     * (Standard)
     * ==========
     * [Server]
     * LogPath=\\server\data$\logs
     * INFPath=%SystPath%\Inf
     * WebPath=BELDAVIKScript
     * ==========
     * 
     * The right-hand side of the "=" is the value, which can contain 
     * references to a value in this or any other INI file using bracket notation.
     * If no other INI file is specified, then the current INI file is used for the
     * reference. For example:
     * 
     * ==========
     * [AutoupdateServer]
     * FileRoot=\\[Server.WebPath]\[Site.Location]\[Client.InstallPath]\Data
     * ==========
     * 
     * Note the presence of [Server.WebPath] and [Site.Location] in the value for
     * FileRoot. These are value references and will be replaced with the values
     * they reference when returning the value for AutoupdateServer.FileRoot.
     * 
     * You may also specify environment variables in your INI files which are
     * resolved using the standard method, i.e., single %'s around the variable
     * name:
     * 
     * INFPath=%SystPath%\Inf
     * 
     * Finally, we've extended the models a bit to support "pipes". The syntax for
     * a pipe is TAG:Data, where "TAG" is the pipe type, such as "LIST","SERIAL",
     * and so on, followed by a colon, and then whatever text is needed to provide
     * configuration of the pipe.
     * 
     * A pipe is referenced with brackets, e.g. [LIST:Data], and its text is
     * replaced by the result of the processor registered for its tag.
     * 
    *******************************************************************/

    /// <summary>
    /// A class which implements, as much as possible, the native functionality
    /// provided by the Windows API to Get and Write INI file values.
    /// </summary>
    public class IniFile
    {
        /// <summary>
        /// GetValue returns FileNotFound when the file cannot be located; ValueNotFound is the
        /// default for lookups and the text inserted for unresolved references, and KeyExists tests
        /// against it.
        /// </summary>
        public static string FileNotFound = "FILE_NOT_FOUND";
        public static string ValueNotFound = "VALUE_NOT_FOUND";

        /// <summary>
        /// Tags are compared case-insensitively, so "list" and "LIST" name the same processor.
        /// </summary>
        private static Dictionary<string, IniPipeProcessorProc> _pipeProcessors =
            new Dictionary<string, IniPipeProcessorProc>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Resolvers run in registration order on every value GetValue resolves, before environment
        /// variables are expanded.
        /// </summary>
        private static List<StringResolversProc> _resolverList =
            new List<StringResolversProc>();

        /// <summary>
        /// Each registered logger receives every formatted message from GetValue and
        /// ResolveCharacterEscapes.
        /// </summary>
        private static List<Logger> _iniLoggers = new List<Logger>();

        /// <summary>
        /// The references being resolved on this thread, as "file|Section.Key", so a cycle of
        /// references ends instead of recursing without end.
        /// </summary>
        [ThreadStatic]
        private static HashSet<string> _resolving;

        /// <summary>
        /// Registering a tag again replaces the earlier processor for it.
        /// </summary>
        public static void RegisterPipeProcessor(string tag, IniPipeProcessorProc proc)
        {
            _pipeProcessors[tag] = proc;
        }

        /// <summary>
        /// GetValue calls this for every pipe-shaped reference and does not catch the exception, so
        /// an unregistered tag in a value makes the whole lookup throw.
        /// </summary>
        public static IniPipeProcessorProc GetPipeProcessor(string tag)
        {
            if (_pipeProcessors.ContainsKey(tag))
            {
                return _pipeProcessors[tag];
            }
            else
            {
                throw new NotSupportedException("No pipe processor registered for tag: " + tag.ToUpper());
            }
        }

        /// <summary>
        /// Resolvers are only ever added; the list has no removal.
        /// </summary>
        public static void RegisterStringResolver(StringResolversProc proc)
        {
            _resolverList.Add(proc);
        }

        public static bool IsPipeProcessorRegisteredForTag(string tag)
        {
            return _pipeProcessors.ContainsKey(tag);
        }

        public static void RegisterIniLogger(Logger l)
        {
            _iniLoggers.Add(l);
        }

        public string FilePath
        {
            get { return _filePath; }
        }

        /// <summary>
        /// Governs only the instance methods; references found inside a value are always resolved.
        /// </summary>
        public bool ResolveReferences
        {
            get { return _resolve; }
            set { _resolve = value; }
        }

        /// <summary>
        /// With searchPath, an existing path is used as is, otherwise the bare file name is
        /// searched for; if that fails or throws, the full path of the given name is kept. The
        /// static methods repeat this file search on every call.
        /// </summary>
        public IniFile(string file, bool searchPath, bool resolve)
        {
            if (searchPath)
            {
                try
                {
                    if (File.Exists(file))
                        _filePath = Path.GetFullPath(file);
                    else
                    {
                        _filePath = FindFileInPath(file);
                        if (_filePath == null)
                            _filePath = Path.GetFullPath(file);
                    }
                }
                catch
                {
                    _filePath = Path.GetFullPath(file);
                }
            }
            else
            {
                _filePath = Path.GetFullPath(file);
            }

            _resolve = resolve;
        }

        /// <summary>
        /// Uses no path search and resolves references.
        /// </summary>
        public IniFile(string file)
            : this(file, false, true)
        {
        }

        private string _filePath;
        private bool _resolve;

        /// <summary>
        /// Returns ValueNotFound for a missing key and FileNotFound when the file cannot be
        /// located.
        /// </summary>
        public string GetValue(string section, string key)
        {
            return GetValue(section, key, _filePath, _resolve, ValueNotFound);
        }

        public string GetValue(string section, string key, string defaultValue)
        {
            return GetValue(section, key, _filePath, _resolve, defaultValue);
        }

        public bool SetValue(string section, string key, string value)
        {
            return SetValue(section, key, value, _filePath);
        }

        public string[] GetSectionNames()
        {
            return GetSectionNames(_filePath);
        }

        public Dictionary<string, string> GetValuesFromSection(string section)
        {
            return GetValuesFromSection(section, _filePath, _resolve);
        }

        public string[] GetKeysFromSection(string section)
        {
            return GetKeysFromSection(section, _filePath);
        }

        public bool KeyExists(string section, string key)
        {
            return KeyExists(section, key, _filePath);
        }

        public string[] GetListFromKeyBase(string section, string keyBase)
        {
            return GetListFromKeyBase(section, keyBase, _filePath, _resolve);
        }

        public bool DeleteKey(string section, string key)
        {
            return DeleteKey(section, key, _filePath);
        }

        public bool DeleteSection(string section)
        {
            return DeleteSection(section, _filePath);
        }

        /// <summary>
        /// Writes to the file exactly as named, with no path search; any exception becomes false.
        /// </summary>
        public static bool SetValue(string section, string key, string value, string file)
        {
            try
            {
                return PrivateProfileApi.WritePrivateProfileString(section, key, value, file);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A null value asks WritePrivateProfileString to remove the key.
        /// </summary>
        public static bool DeleteKey(string section, string key, string file)
        {
            return SetValue(section, key, null, file);
        }

        /// <summary>
        /// A null key asks WritePrivateProfileString to remove the whole section.
        /// </summary>
        public static bool DeleteSection(string section, string file)
        {
            return SetValue(section, null, null, file);
        }

        public static string GetValue(string section, string key, string file,
            bool resolve, string defaultValue)
        {
            // The buffer size bounds how much of a value can be read.
            const int maxsize = 65535;
            int length;
            string value = defaultValue;

            string searchFile;

            // Locate file
            try
            {
                // A path that does not exist is reduced to its file name and searched for; not
                // finding it returns FileNotFound before any read.
                if (File.Exists(file))
                    searchFile = Path.GetFullPath(file);
                else
                {
                    searchFile = FindFileInPath(file);
                    if (searchFile == null)
                        return FileNotFound;
                }
            }
            catch
            {
                return FileNotFound;
            }

            // Search for key
            try
            {
                // The default is passed to the API so a missing key yields the default text; an
                // empty stored value returns length 0 and also leaves value equal to the default.
                // Exceptions here are swallowed, leaving the default.
                IntPtr p = Marshal.AllocHGlobal(maxsize);
                length = PrivateProfileApi.GetPrivateProfileString(section, key, defaultValue,
                    p, maxsize, searchFile);
                // Copy unmanaged string to managed string
                if (length > 0)
                {
                    value = Marshal.PtrToStringAnsi(p, length);
                }
                Marshal.FreeHGlobal(p);
            }
            catch
            {

            }

            // Resolve section.key references, environment variables, and 
            // pipe references
            Regex bracketRegex, inlineFileRegex, pipeRegex;
            Match m, inlineFileMatch, pipeMatch;
            int iIndex, iLength;

            string bracketRef, searchFile2, strVal, pipeTag, pipeData;
            IniPipeProcessorProc pipeProc;
            string[] refSection;

            // The test is by text, so a key whose stored value equals the default is reported as
            // not found and returned without resolution or escape decoding.
            if (value == defaultValue)
            {
                Log("[{0}.{1}] not found in file: {2}", section, key, searchFile);
                Log("[{0}.{1}] <- DEFAULT VALUE = {2}", section, key, defaultValue);

                return defaultValue;
            }

            Log("[{0}.{1}] -> {2} ({3})", section, key, value, searchFile);

            // Order matters: resolvers, then environment variables, then brackets; escapes are
            // decoded after this block even when resolve is false.
            if (resolve)
            {
                // Allow external clients to process the string before it is returned
                foreach (StringResolversProc procedure in _resolverList)
                {   
                    value = procedure(value);
                }

                // Resolve environment variables
                value = Environment.ExpandEnvironmentVariables(value);

                // Resolve references
                bracketRegex = new Regex(@"\[(?<Ref>[^\[\]]+)\]");
                // Matches an inline file override such as "#other.ini#Section.Key".
                inlineFileRegex = new Regex(@"^#(?<File>[^#]+)#(?<Ref>.+)$");
                // Any reference starting with word characters and a colon is a pipe, so a
                // bracketed "C:\Data" would look for a processor tagged "C".
                pipeRegex = new Regex(@"(?<PipeTag>^\w+):(?<PipeData>.+)");

                while (true)
                {
                    bracketRef = null;
                    searchFile2 = null;
                    strVal = null;

                    // The leftmost bracket pair with no brackets inside is matched, and the whole
                    // value is rescanned each time, so brackets in a pipe processor's output are
                    // resolved in turn.
                    m = bracketRegex.Match(value);
                    if (!m.Success)
                    {
                        break;
                    }

                    bracketRef = m.Groups["Ref"].Value;
                    iIndex = m.Index;
                    iLength = m.Length;

                    // Pipe data has its character escapes decoded before the processor receives it
                    // with its tag.
                    pipeMatch = pipeRegex.Match(bracketRef);
                    if (pipeMatch.Success)
                    {
                        // Process pipe
                        pipeTag = pipeMatch.Groups["PipeTag"].Value;
                        pipeData = pipeMatch.Groups["PipeData"].Value;
                        pipeProc = GetPipeProcessor(pipeTag);
                        strVal = pipeProc(pipeTag, ResolveCharacterEscapes(
                            pipeData, string.Format("[{0}.{1}]", section, key)));
                    }
                    else
                    {
                        // Normal key reference - search for inline file reference 
                        // override before parsing for value
                        inlineFileMatch = inlineFileRegex.Match(bracketRef);
                        // The file named inline is located by the recursive GetValue; if it cannot
                        // be found, FILE_NOT_FOUND is inserted as text.
                        if (inlineFileMatch.Success)
                        {
                            searchFile2 = inlineFileMatch.Groups["File"].Value;
                            bracketRef = inlineFileMatch.Groups["Ref"].Value;
                        }

                        if (searchFile2 == null)
                            searchFile2 = searchFile;

                        // A reference without a dot ends the loop, so for "[abc] [S.K]" both
                        // brackets are left as written.
                        if (bracketRef.IndexOf(".") < 0)
                            break;

                        // Only the first dot splits, so "S.K.x" reads key "K.x" from section S.
                        refSection = bracketRef.Split(new char[] { '.' }, 2);
                        // Referenced values are resolved recursively with resolution on, whatever
                        // this call's resolve flag. A missing reference, or one back to a value
                        // still being resolved, inserts VALUE_NOT_FOUND as text.
                        string refId = searchFile2 + "|" + bracketRef;
                        // A ThreadStatic field starts out null on each thread, so the set is
                        // created on first use per thread.
                        if (_resolving == null)
                            _resolving = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        // Example: if A.X is "[A.Y]" and A.Y is "[A.X]", resolving A.X enters A.Y,
                        // then A.X, then meets A.Y again, so VALUE_NOT_FOUND propagates outward as
                        // the value of A.X.
                        if (!_resolving.Add(refId))
                            strVal = ValueNotFound;
                        else
                            try
                            {
                                strVal = GetValue(refSection[0], refSection[1], searchFile2, true, ValueNotFound);
                            }
                            finally
                            {
                                // Removing in finally keeps an exception in the recursive lookup,
                                // such as an unregistered pipe, from leaving an entry that would
                                // block later lookups on this thread.
                                _resolving.Remove(refId);
                            }
                    }

                    // The whole match, brackets included, is replaced.
                    value = value.Remove(iIndex, iLength).Insert(iIndex, strVal);
                }

            }

            // A referenced value was already decoded in its own call and is decoded again here, so
            // "\\0x5C" stored in a referenced key ends up as a single decoded character in the
            // referencing value.
            value = ResolveCharacterEscapes(value, string.Format("[{0}.{1}]", section, key));

            Log("[{0}.{1}] <- {2}", section, key, value);
            return value;
        }

        /// <summary>
        /// Two passes: first each \0xHH not preceded by a backslash becomes the character with that
        /// code, so "a\0x41b" becomes "aAb"; then each \\0xHH loses its leading backslash, leaving
        /// a literal \0xHH. Each replacement rescans from the start, so decoded text can form a new
        /// escape: "\0x5C0x41" becomes "\0x41" and then "A".
        /// </summary>
        public static string ResolveCharacterEscapes(string s, string logTag)
        {
            // Example: \0x5C resolves to \
            Regex regex = new Regex(@"(?<!\\)\\0x(?<HexValue>[a-f0-9]{2})", RegexOptions.IgnoreCase);
            Match m;
            int i;
            string v;
            while (true)
            {
                m = regex.Match(s);
                if (!m.Success)
                {
                    break;
                }

                // Two hex digits give a code from 0 to 255, cast straight to a char.
                i = Convert.ToInt32(m.Groups["HexValue"].Value, 16);

                v = ((char)i).ToString();

                Log("{0} CHARESC: {1} -> {2}", logTag, m.Value, v);

                s = s.Remove(m.Index, m.Length).Insert(m.Index, v);
            }

            // Example: \\0x5C resolves to \0x5C
            regex = new Regex(@"\\(?<EscString>\\0x[a-f0-9]{2})", RegexOptions.IgnoreCase);

            while (true)
            {
                m = regex.Match(s);
                if (!m.Success)
                {
                    break;
                }

                // Only the inner \0xHH is kept; the first pass skipped these because of the
                // preceding backslash.
                v = m.Groups["EscString"].Value;

                Log("{0} ESCAPED CHARESC: {1} -> {2}", logTag, m.Value, v);

                s = s.Remove(m.Index, m.Length).Insert(m.Index, v);

            }
            return s;
        }

        /// <summary>
        /// Null section and key ask the API for every section name as a null-separated list; a
        /// missing file or failed read gives an empty array.
        /// </summary>
        public static string[] GetSectionNames(string file)
        {
            const int maxsize = 65536;
            int length;
            string searchFile, errorMessage = ValueNotFound;
            string[] sections = new string[] { };

            // Locate file
            try
            {
                if (File.Exists(file))
                    searchFile = Path.GetFullPath(file);
                else
                {
                    searchFile = FindFileInPath(file);
                    if (searchFile == null)
                        return sections;
                }
            }
            catch
            {
                return sections;
            }

            // Read section names
            try
            {
                IntPtr p = Marshal.AllocHGlobal(maxsize);
                length = PrivateProfileApi.GetPrivateProfileString(null, null, null,
                    p, maxsize, searchFile);

                if (length > 0)
                    sections = SplitNullTerminatedArray(p, length);
                Marshal.FreeHGlobal(p);
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
            }

            return sections;
        }

        /// <summary>
        /// Each key is read again through GetValue with the given resolve flag; the returned
        /// dictionary compares keys case-insensitively.
        /// </summary>
        public static Dictionary<string, string> GetValuesFromSection(string section,
            string file, bool resolve)
        {
            string[] keys;
            Dictionary<string, string> dictionary =
                new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string searchFile;

            // Locate file
            try
            {
                if (File.Exists(file))
                    searchFile = Path.GetFullPath(file);
                else
                {
                    searchFile = FindFileInPath(file);
                    if (searchFile == null)
                        return dictionary;
                }
            }
            catch
            {
                return dictionary;
            }

            keys = GetKeysFromSection(section, searchFile);

            foreach (string key in keys)
            {
                dictionary[key] = GetValue(section, key, searchFile, resolve, ValueNotFound);
            }

            return dictionary;
        }

        /// <summary>
        /// A null key asks the API for every key name in the section; a missing file or failed read
        /// gives an empty array.
        /// </summary>
        public static string[] GetKeysFromSection(string section, string file)
        {
            const int maxsize = 65536;
            int length;
            string searchFile, errorMessage = ValueNotFound;
            string[] keys = new string[] { };

            // Locate file
            try
            {
                if (File.Exists(file))
                    searchFile = Path.GetFullPath(file);
                else
                {
                    searchFile = FindFileInPath(file);
                    if (searchFile == null)
                        return keys;
                }
            }
            catch
            {
                return keys;
            }

            // Read keys of the section
            try
            {
                IntPtr p = Marshal.AllocHGlobal(maxsize);
                length = PrivateProfileApi.GetPrivateProfileString(section, null, null,
                    p, maxsize, searchFile);
                if (length > 0)
                    keys = SplitNullTerminatedArray(p, length);
                Marshal.FreeHGlobal(p);
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
            }

            return keys;
        }

        public static bool KeyExists(string section, string key, string file)
        {
            // Reads without resolution; a key with an empty value counts as absent.
            if (GetValue(section, key, file, false, ValueNotFound) == ValueNotFound)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Collects keys made of keyBase followed by digits and returns their values ordered by the
        /// numeric suffix, so Item1, Item10, Item2 come back as Item1, Item2, Item10. Item01 and
        /// Item1 share index 1 and the later key wins.
        /// </summary>
        public static string[] GetListFromKeyBase(string section, string keyBase, string file,
            bool resolve)
        {
            SortedList<int, string> list = new SortedList<int, string>();
            List<string> sortedKeyList = new List<string>();
            string[] keys;
            int index;
            // keyBase is used as a regex pattern without escaping.
            Regex regex = new Regex("^" + keyBase + @"(?<Index>\d+)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            keys = GetKeysFromSection(section, file);

            foreach (string key in keys)
            {
                Match m = regex.Match(key);
                if (m.Success)
                {
                    // A digit run too long for an int makes int.Parse throw.
                    index = int.Parse(m.Groups["Index"].Value);
                    list[index] = key;
                }
            }

            foreach (string key in list.Values)
            {
                sortedKeyList.Add(GetValue(section, key, file, resolve, ValueNotFound));
            }

            return sortedKeyList.ToArray();
        }

        /// <summary>
        /// With no loggers registered, messages are dropped.
        /// </summary>
        private static void Log(string message)
        {
            foreach (Logger l in _iniLoggers)
            {
                l.Log(message);
            }
        }

        /// <summary>
        /// Values are passed as format arguments, so braces inside them do not break string.Format.
        /// </summary>
        private static void Log(string message, params string[] formatArgs)
        {
            Log(string.Format(message, formatArgs));
        }

        /// <summary>
        /// Decodes as ASCII and cuts at each null; an empty entry, such as the final double null,
        /// ends the scan, and whitespace-only entries are skipped. Example: "A\0B\0\0" gives A and
        /// B. Text after the last null is dropped.
        /// </summary>
        private static string[] SplitNullTerminatedArray(byte[] buffer)
        {
            string s;
            List<string> items = new List<string>();

            if (buffer.Length < 1)
            {
                return items.ToArray();
            }
            s = Encoding.ASCII.GetString(buffer);

            int i;
            string subStr;

            while (true)
            {
                i = s.IndexOf("\0");

                if (i < 1)
                {
                    break;
                }

                subStr = s.Substring(0, i);
                s = s.Substring(i + 1);
                {
                    if (subStr.Trim() != "") items.Add(subStr);
                }
            }
            return items.ToArray();
        }

        /// <summary>
        /// Copies the reported number of bytes out of the unmanaged buffer before splitting.
        /// </summary>
        private static string[] SplitNullTerminatedArray(IntPtr pointer, int len)
        {
            byte[] buffer = new byte[len];

            Marshal.Copy(pointer, buffer, 0, len);

            return SplitNullTerminatedArray(buffer);
        }

        /// <summary>
        /// Any directory in the name is dropped, then the current directory, SYSTEMROOT and each
        /// PATH entry are tried in order, and the first existing file wins. If PATH is unset, Split
        /// throws on null; the callers here treat any exception as not found.
        /// </summary>
        public static string FindFileInPath(string filename)
        {
            filename = Path.GetFileName(filename);

            string envPath = Environment.GetEnvironmentVariable("PATH");
            List<string> searchPath = new List<string>();

            searchPath.Add(Environment.CurrentDirectory);
            searchPath.Add(Environment.GetEnvironmentVariable("SYSTEMROOT"));
            searchPath.AddRange(envPath.Split(new char[] { ';' }));

            string fullPath = null;
            string pathPart;

            foreach (string path in searchPath)
            {
                pathPart = path.Trim();

                fullPath = JoinPath(pathPart, filename);

                if (File.Exists(fullPath))
                {
                    return fullPath;
                }
            }

            return null;
        }

        /// <summary>
        /// Null parts are skipped and the backslashes at each joint are collapsed, so "C:\Dir\" and
        /// "\file.ini" give "C:\Dir\file.ini". An empty PATH entry yields just the file name,
        /// tested against the current directory.
        /// </summary>
        public static string JoinPath(params string[] paths)
        {
            string joinedPath = "";

            foreach (string path in paths)
            {
                if (path == null)
                {
                    continue;
                }

                if (joinedPath == "")
                {
                    joinedPath = path;
                }
                else
                {
                    joinedPath = joinedPath.TrimEnd(new char[] { '\\' }) + "\\" + path.TrimStart(new char[] { '\\' });
                }
            }
            return joinedPath;
        }
    }
}
