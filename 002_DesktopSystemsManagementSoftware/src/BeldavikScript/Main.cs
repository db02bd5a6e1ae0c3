/*
 * Reads Windows version and processor data once through kernel32 calls and exposes it as static
 * properties, with OSVersionName turning version and product type into a display name looked up in
 * registry values under the engine's machine key. BeldavikProfileProcParams parses a script
 * parameter value containing a directive such as {Mode=param:Category=a,b}. It records the mode,
 * value category and comma-separated values. It keeps the parameter value with the directive
 * swapped for a placeholder, so per-profile data can be put in later through
 * InsertProfileDataReturnScriptValue.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Globalization;
using Microsoft.Win32;




namespace DesktopSystemsManagement.SoftwareDistribution.BeldavikScript
{
    public static class OperatingSystemData
    {
        #region structs
        /// <summary>
        /// Sequential layout with a 128-character inline string lets GetVersionEx fill the fields
        /// in place, provided dwOSVersionInfoSize holds the marshalled size first.
        /// </summary>
        [ StructLayout( LayoutKind.Sequential ) ]
        struct OSVERSIONINFOEX
        {
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            [MarshalAs( UnmanagedType.ByValTStr, SizeConst = 128 )] public string szCSDVersion;
            public short wServicePackMajor;
            public short wServicePackMinor;
            public short wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        }

        /// <summary>
        /// Values line up with the wProductType byte that ProductType casts directly.
        /// </summary>
        public enum OperatingSystemProductType
        {
            Workstation = 1,
            DomainController = 2,
            Server = 3
        }

        /// <summary>
        /// Bit values, so the cast of wSuiteMask in Suites can yield several suites at once.
        /// </summary>
        [ Flags ]
        public enum OperatingSystemSuites
        {
            SmallBusiness = 1,
            Enterprise = 2,
            BackOffice = 4,
            Communications = 8,
            Terminal = 16,
            SmallBusinessRestricted = 32,
            EmbeddedNT = 64,
            DataCenter = 128,
            SingleUserts = 256,
            Personal = 512,
            Blade = 1024,
            EmbeddedRestricted = 2048,
            SecurityAppliance = 4096,
            StorageServer = 8192,
            ComputeServer = 16384
        }

        /// <summary>
        /// Architecture casts the raw processor code, so codes not listed here come back as unnamed
        /// numeric enum values.
        /// </summary>
        public enum WindowsArchitecture
        {
            x86 = 0,
            IA64 = 6,
            x64 = 9
        }

        [StructLayout( LayoutKind.Sequential )]
        public struct SYSTEM_INFO
        {
            internal _PROCESSOR_INFO_UNION uProcessorInfo;
            public int dwPageSize;
            public IntPtr lpMinimumApplicationAddress;
            public IntPtr lpMaximumApplicationAddress;
            public IntPtr dwActiveProcessorMask;
            public int dwNumberOfProcessors;
            public int dwProcessorType;
            public int dwAllocationGranularity;
            public short dwProcessorLevel;
            public short dwProcessorRevision;
        }

        /// <summary>
        /// Explicit offsets make wProcessorArchitecture the low 16 bits of dwOemId, matching the
        /// union in the native structure.
        /// </summary>
        [StructLayout( LayoutKind.Explicit )]
        public struct _PROCESSOR_INFO_UNION
        {
            [FieldOffset( 0 )]
            internal int dwOemId;
            [FieldOffset( 0 )]
            internal short wProcessorArchitecture;
            [FieldOffset( 2 )]
            internal short wReserved;
        }

        #endregion structs
        #region Win32 Api Signatures
        [DllImport("kernel32.dll")]
        static extern bool GetVersionEx( ref OSVERSIONINFOEX osVersionInfo );
        [DllImport( "kernel32.dll" )]
        static extern void GetSystemInfo( ref SYSTEM_INFO systemInfo );
        [DllImport( "kernel32.dll" )]
        static extern void GetNativeSystemInfo( ref SYSTEM_INFO systemInfo );
        /// <summary>
        /// Declared with no return value, so the result arrives only through the out parameter,
        /// which stays false if the call sets nothing.
        /// </summary>
        [DllImport( "kernel32.dll" )]
        static extern void IsWow64Process( IntPtr hProcess, out bool Wow64Process );
        #endregion Win32 Api Signatures
        #region static old stuff
        /// <summary>
        /// Filled by _GetOperatingSystemInfo; every version and architecture property reads these
        /// copies instead of calling the OS again.
        /// </summary>
        static OSVERSIONINFOEX _osInfo;
        static SYSTEM_INFO _sysInfo;
        #endregion static old stuff

        public static int MajorVersion { get { return _osInfo.dwMajorVersion; } }
        public static int MinorVersion { get { return _osInfo.dwMinorVersion; } }
        public static int BuildNumber { get { return _osInfo.dwBuildNumber; } }
        public static string ServicePackName { get { return _osInfo.szCSDVersion; } }
        /// <summary>
        /// Joins major and minor into a decimal string, for example 2 and 0 give "2.0" and 2.0f;
        /// InvariantCulture keeps the dot parseable on any locale.
        /// </summary>
        public static float ServicePackNumber { get { return float.Parse( String.Format( "{0}.{1}", _osInfo.wServicePackMajor, _osInfo.wServicePackMinor ), CultureInfo.InvariantCulture ); } }
        public static float OSVersion { get { return float.Parse( String.Format( "{0}.{1}", _osInfo.dwMajorVersion, _osInfo.dwMinorVersion ), CultureInfo.InvariantCulture ); } }
        /// <summary>
        /// Tries the most specific registry value first, for example "6.1 Workstation", then "6.1"
        /// alone, and falls back to "UnknownOperatingSystem" when neither gives a string.
        /// </summary>
        public static string OSVersionName 
        {
            get
            {
                string retVal = null;
                string k = SiteTools.JoinPath( new string[] { 
                    EngineParameters.EngineRegMachineKeyPath, "WinVersionNames" } );
                // Registry.GetValue gives null here both for a missing key and for a missing
                // value, and "as string" also turns a non-string value into null, so each case
                // moves on to the next lookup.
                retVal = Registry.GetValue( k, String.Format( CultureInfo.InvariantCulture, "{0:0.0} {1}", OSVersion, ProductType ), null ) as string;
                if ( retVal == null )
                {
                    retVal = Registry.GetValue( k, String.Format( CultureInfo.InvariantCulture, "{0:0.0}", OSVersion ), null ) as string;
                }
                if ( retVal == null )
                {
                    retVal = "UnknownOperatingSystem";
                }
                return retVal;
            }
        }
        public static OperatingSystemProductType ProductType { get { return (OperatingSystemProductType) _osInfo.wProductType; } }
        public static OperatingSystemSuites Suites { get { return (OperatingSystemSuites) _osInfo.wSuiteMask; } }
        public static WindowsArchitecture Architecture { get { return (WindowsArchitecture) _sysInfo.uProcessorInfo.wProcessorArchitecture; } }

        /// <summary>
        /// Queries the current process on each read, not the cached data.
        /// </summary>
        public static bool RunningWOW64
        {
            get
            {
                bool retVal = false;
                IsWow64Process( Process.GetCurrentProcess().Handle, out retVal );
                return retVal;
            }
        }

        /// <summary>
        /// Runs once before the first static member is used, so the properties never see unfilled
        /// structures.
        /// </summary>
        static OperatingSystemData()
        {
            _GetOperatingSystemInfo();
        }

        /// <summary>
        /// Internal, so callers in the assembly can refresh the cached data; it rebuilds both
        /// structures from scratch.
        /// </summary>
        internal static void _GetOperatingSystemInfo()
        {
            _sysInfo = new SYSTEM_INFO();
            _osInfo = new OSVERSIONINFOEX();
            // GetVersionEx checks this size field, so it must be set before the call.
            _osInfo.dwOSVersionInfoSize = Marshal.SizeOf( _osInfo );

            GetVersionEx( ref _osInfo );

            // A 32-bit process under WOW64 sees an emulated architecture from GetSystemInfo, so
            // the native call is used to report the real one.
            if ( RunningWOW64 ) GetNativeSystemInfo( ref _sysInfo );
            else GetSystemInfo( ref _sysInfo );
        }
    }

    public class BeldavikProfileProcParams
    {
        #region Profile Processing Enums
        public enum ProfileProcMode
        {
            EveryUser,
            DefaultUser,
            DefaultProfile,
            CurrentUser,
            User,
        };

        public enum ProfileProcValueCategory
        {
            ShellFolder,
            RegistryValue,
            UserHive,
            Username,
            Userdomain,
            Environment,
            ProfileDirectory,
            SID,
        };
        #endregion Profile Processing Enums

        /// <summary>
        /// Marks where the directive stood in the stored parameter value.
        /// </summary>
        const string RS_PROFILEDATA = "<@PROFILEDATA@>";

        public string ModeParameter { get { return _modeParam; } }
        /// <summary>
        /// Returns a new array each time, so callers cannot change the parsed list.
        /// </summary>
        public string[] ValueParameters { get { return _valueParams.ToArray(); } }
        public ProfileProcMode Mode { get { return _mode; } }
        public ProfileProcValueCategory ValueCategory { get { return _valueCat; } }
        public string ParameterValue { get { return _paramValue; } }
        public string ParameterName { get { return _paramName; } }
        public string Directive { get { return _directiveStr; } }

        string _modeParam;
        List<string> _valueParams;
        ProfileProcMode _mode;
        ProfileProcValueCategory _valueCat;
        string _paramValue;
        string _paramName;
        string _directiveStr;

        /// <summary>
        /// Private, so instances come only from TryParse.
        /// </summary>
        private BeldavikProfileProcParams() { _valueParams = new List<string>(); }

        public string InsertProfileDataReturnScriptValue(string str)
        {
            return _paramValue.Replace( RS_PROFILEDATA, str );
        }

        /// <summary>
        /// Returns false only when no directive is found; an unknown mode or category throws
        /// BeldavikScriptFailureException instead. Only the first directive in the value is parsed.
        /// </summary>
        public static bool TryParse(string paramName, string paramValue, out BeldavikProfileProcParams ppp)
        {
            // The mode part runs up to the first colon and the value part up to the first closing
            // brace, so neither part can contain those characters.
            Regex r = new Regex( @"\{(?<ModeData>[^\:]+)\:(?<ValueData>[^\}]+)\}", RegexOptions.IgnoreCase );
            ppp = null;
            Match m = r.Match( paramValue );

            if ( m.Success )
            {
                ppp = new BeldavikProfileProcParams();
                ppp._paramName = paramName;
                ppp._directiveStr = m.Value;

                string[] subsplit;
                string modedatalabel;
                string modedata = m.Groups[ "ModeData" ].Value.Trim();
                // For "User=alice" the label is "User" and the parameter "alice"; any text after a
                // second '=' is dropped.
                if ( modedata.Contains( "=" ) )
                {
                    subsplit = modedata.Split( '=' );
                    modedatalabel = subsplit[ 0 ].Trim();
                    modedata = subsplit[ 1 ].Trim();
                }
                else
                {
                    modedatalabel = modedata.Trim();
                    modedata = "";
                }

                try
                {
                    // Case-insensitive, so "everyuser" matches EveryUser; Enum.Parse also accepts
                    // numeric text.
                    ppp._mode = (ProfileProcMode) Enum.Parse( typeof( ProfileProcMode ), modedatalabel, true );
                    ppp._modeParam = modedata;
                }
                catch
                {
                    // Any parse failure is reported with the label and the whole matched
                    // directive.
                    throw new BeldavikScriptFailureException( String.Format(
                        "Invalid mode for profile processing: Mode={0} FromLine={1}",
                        modedatalabel, m.Value ) );
                }

                string valuedata = m.Groups[ "ValueData" ].Value.Trim();
                string valuedatalabel;
                if ( valuedata.Contains( "=" ) )
                {
                    subsplit = valuedata.Split( '=' );
                    valuedatalabel = subsplit[ 0 ].Trim();
                    valuedata = subsplit[ 1 ].Trim();
                }
                else
                {
                    valuedatalabel = valuedata.Trim();
                    valuedata = "";
                }

                try
                {
                    ppp._valueCat = (ProfileProcValueCategory) Enum.Parse( typeof( ProfileProcValueCategory ), valuedatalabel, true );
                }
                catch
                {
                    throw new BeldavikScriptFailureException( String.Format(
                        "Invalid value category for profile processing: ValueCat={0} FromLine={1}",
                        valuedatalabel, m.Value ) );
                }

                // With no '=' the value text is empty and Split still yields one empty string, so
                // ValueParameters then holds a single empty entry.
                foreach ( string s in valuedata.Split( ',' ) )
                {
                    ppp._valueParams.Add( s.Trim() );
                }

                // Cuts out the matched directive at its own index and inserts the placeholder
                // there, leaving the surrounding text unchanged.
                ppp._paramValue = paramValue.Remove( m.Index, m.Length ).Insert( m.Index, RS_PROFILEDATA );

                return true;
            }
            return false;
        }
    }
}
