using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Management;
using System.Text.RegularExpressions;
using System.IO;
using System.Security.Principal;
using System.Threading;

namespace DesktopSystemsManagement.SoftwareDistribution.BeldavikScript
{
	/// <summary>
    /// Provides a place to put parameter values that need to be globally accessible to all object in this library.
    /// </summary>
    public static class EngineParameters
    {
        /// <summary>
        /// This is a dirty fubar way to keep track of current action ID.
        /// It should never be accessed from outside the engine code!!
        /// </summary>
        private static int _CurrentActionID = 0;

        /// <summary>
        /// This is a dirty fubar way to keep track of reboot requests from actions during
        /// execution of the script.
        /// 
        /// It should not be used from anything outside of the engine code!!
        /// </summary>
        private static Boolean _rebootReq = false;

        /// <summary>
        /// Variable to set Case Sensitive comparisons throughout the engine code
        /// 
        /// ALWAYS USE THIS PROPERTY WHEN DOING SORTING OR SEARCHING LOOPS ON STRINGS.
        /// 
        /// Use:
        /// stringOne.CompareTo( stringTwo, StringComparison.NoCaseComparison );
        /// string.Compare( stringOne, stringTwo, StringComparison.NoCaseComparison );
        /// </summary>
        public static StringComparison NoCaseComparison
        {
            get
            {
                return StringComparison.OrdinalIgnoreCase;
            }
        }

        /// <summary>
        /// Variable to set Case Sensitive comparisons throughout the engine code
        /// 
        /// ALWAYS USE THIS PROPERTY WHEN DOING DICTIONARY SEARCHES OR LIST COMPARISONS!
        /// 
        /// Use:
        /// IList<string> someList;
        /// if ( someList.Contains<string>( "Some Item", EngineParameters.NoCaseComparer ) ) ...
        /// if ( someList.Contains( "Some Item", StringComparer.OrdinalIgnoreCase ) ) ...
        /// 
        /// Dictionary<string,string> someDictionary = new Dictionary<string,string>( EngineParameters.NoCaseComparer );
        ///  OR
        /// Dictionary<string,string> someDictionary = new Dictionary<string,string>( StringComparer.OrdinalIgnoreCase );
        /// </summary>
        public static StringComparer NoCaseComparer
        {
            get
            {
                return StringComparer.OrdinalIgnoreCase;
            }
        }

        /// <summary>
        /// This is a dirty fubar way to keep track of the current action ID.
        /// 
        /// It should not be used from anything outside of the engine code!!
        /// </summary>
        public static int CurrentActionID
        {
            get
            {
                return _CurrentActionID;
            }
        }

		/// <summary>
		/// Increments CurrentActionID by one and returns it.
		/// </summary>
		/// <returns></returns>
		public static int IncrementAndGetActionID()
        {
			_CurrentActionID++;
            return _CurrentActionID;
        }

        /// <summary>
        /// Returns whether or not a reboot has been requested during execution of the script
        /// </summary>
        public static Boolean RebootRequested
        {
            get
            {
                return _rebootReq;
            }
            set
            {
                _rebootReq = value;
            }
        }

        /// <summary>
        /// Returns whether or not to suspend and reboot when requested.
        /// Pulls this from the command line.
        /// </summary>
        public static bool HandleReboots
        {
            get
            {
                // A script runs with reboot handling when either "-r" or "-rp" is present, so
                // "-rp" turns on both this property and RebootPrompt.
                return EngineParameters.CommandLineArgs.GetSwitch("r") || EngineParameters.CommandLineArgs.GetSwitch("rp");
            }
        }

        /// <summary>
        /// Determines if the user should be prompted before the automatic reboot should occur.
        /// </summary>
        public static bool RebootPrompt
        {
            get
            {
                return EngineParameters.CommandLineArgs.GetSwitch("rp");
            }
        }

        /// <summary>
        /// The script that is normally passed with "-script", or passed by webBELDAVIK.
        /// </summary>
        private static string _scriptFile;

		/// <summary>
		/// Represents the path of a source script file: A BELDAVIKScript file that will either be copied
		/// to a new location or that will be processed while remaining in its original location.
		/// </summary>
		public static string ScriptFile
		{
			get
			{
				// When no explicit script path has been assigned, this falls through to
				// SourceScriptFile, which may open a file dialog or throw.
				if ( _scriptFile == null )
				{
					return SourceScriptFile;
				}
				else
				{
					return _scriptFile;
				}
			}
			
			set
			{
				_scriptFile = value;
			}
		}

		/// <summary>
		/// The scriptfile, normally specified by the "-script" command line argument.
		/// </summary>
		private static string _srcScriptFile = null;

		/// <summary>
		/// Represents the path of a source script file: A BELDAVIKScript file that will either be copied
		/// to a new location or that will be processed while remaining in its original location.
		/// </summary>
		public static string SourceScriptFile
		{
			get
			{
				// The value is resolved only once. An empty or null cached value makes the next
				// read go through the command line and the dialog again.
				if ( SiteTools.IsStringNullOrEmpty( _srcScriptFile ) )
				{
					_srcScriptFile = CommandLineArgs.GetValue( "script" );
					if ( SiteTools.IsStringNullOrEmpty( _srcScriptFile ) )
					{
						// With no "-script" argument, the user is asked to pick a file. Cancelling
						// the dialog ends the run with an exception rather than returning null.
						OpenFileDialog ofd = new OpenFileDialog();
						ofd.FileName = "script.beldavik";
						ofd.Filter = "BELDAVIKScript Files|*.beldavik|All Files|*.*";
						ofd.Title = "Execute BELDAVIKScript File";
						if ( ofd.ShowDialog() == DialogResult.OK )
						{
							_srcScriptFile = ofd.FileName;
						}
						else
						{
							throw new BeldavikScriptEngineException( "Script file not specified in the command line." );
						}
					}

					// The path is made absolute so that later uses, such as Path.GetDirectoryName
					// in SourceDir, do not depend on the current working directory.
					_srcScriptFile = Path.GetFullPath( _srcScriptFile );

					//If there is no script file, we cannot continue!
					if ( !File.Exists( _srcScriptFile ) ) throw new BeldavikScriptEngineException( "Could not find the script file specified: " + _srcScriptFile );
				}

				return _srcScriptFile;
			}

			set
			{
				_srcScriptFile = value;
			}
		}

		/// <summary>
		/// The GUID ScriptID for the script that is executing.
		/// </summary>
		private static string _scriptId = null;

		/// <summary>
		/// Gets the GUID ScriptID for the script that is executing.
		/// The script file must be set before accessing this property.
		/// ScriptID must be a valid GUID.
		/// </summary>
		public static string ScriptID
		{
			get
			{
				if ( _scriptId == null )
				{
					//Get the ScriptID from the script file.
					string temp = IniFile.GetValue( "Script", "ScriptID", ScriptFile, false, IniFile.ValueNotFound );
					// IniFile.ValueNotFound is used as a sentinel, so a missing entry can be told
					// apart from an empty one.
					if ( temp == IniFile.ValueNotFound )
					{
						throw new BeldavikScriptEngineException( "Required entry \"ScriptID\" not specified in the script." );
					}

					//Validate that the ScriptID is a valid GUID.
					Guid gid = Guid.Empty;
					try
					{
						// The Guid constructor throws on malformed text. Here that is turned into
						// an engine exception that shows the expected format.
						gid = new Guid( temp );
					}
					catch ( Exception ex )
					{
						throw new BeldavikScriptEngineException( "ScriptID \"" + temp + "\" is not a valid ScriptID.  ScriptID must be a GUID (XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX).", ex );
					}

					//Convert the GUID to an upper-case string.
					_scriptId = gid.ToString().ToUpper();
				}

				return _scriptId;
			}
		}

		/// <summary>
		/// Runtime flag indicating if engine is running in SMS as part of a SMS program execution
		/// Returns TRUE if "-sms" present in command line params
		/// Returns FALSE if "-sms" NOT present in command line params
		/// </summary>
		private static int inSms = -1;

		/// <summary>
		/// Runtime flag indicating if engine is running in SMS as part of a SMS program execution
		/// Returns TRUE if "-sms" present in command line params
		/// Returns FALSE if "-sms" NOT present in command line params
		/// </summary>
		public static bool InSms
		{
			get
			{
				// The tri-state int caches the switch. -1 means "not read yet", so the command
				// line is parsed only on the first access.
				if ( inSms == -1 )
				{
					if ( CommandLineArgs.GetSwitch( "sms" ) )
					{
						inSms = 1;
					}
					else
					{
						inSms = 0;
					}
				}

				if ( inSms == 1 )
					return true;
				else
					return false;
			}
		}

		/// <summary>
		/// The debug level to use for writing debug logs.
		/// Gets set to zero by default.
		/// Pulled from the command line if set.
		/// </summary>
		private static int _debugLevel = -1;

		/// <summary>
		/// Gets the debug level to use for writing debug logs.
		/// Gets set to zero by default.
		/// Pulled from the command line if set.
		/// </summary>
		public static int DebugLevel
		{
			get
			{
				if ( _debugLevel == -1 )
				{
					string temp = CommandLineArgs.GetValue( "debug" );
					if ( temp != "" )
					{
						// A non-numeric "-debug" value such as "high" falls back to level 0
						// instead of failing.
						if ( !Int32.TryParse( temp, out _debugLevel ) )
						{
							_debugLevel = 0;
						}
					}
					else
					{
						_debugLevel = 0;
					}
				}

				return _debugLevel;
			}
		}

		/// <summary>
		/// Stores a starting time so that all parts of the BELDAVIKScript Engine can always look at the
		/// exact same time stamp for each session.
		/// Created when SessionTime is first called.
		/// </summary>
		private static DateTime _sessionTime = DateTime.MinValue;

		/// <summary>
		/// Gets the starting time for the current session.
		/// Creaetd when SessionTime() is first called.
		/// </summary>
		public static DateTime SessionTime
		{
			get
			{
				//DateTime does not accept a "null".  It accepts DateTime.MinValue as its default value.
				//So we will check if sesion time is MinValue and then set it to the current time.
				// DateTime.MinValue stands for "not set". The first read fixes the session time,
				// and every later read returns that same instant.
				if ( _sessionTime == DateTime.MinValue )
				{
					//This should be done very early in the engine.
					//This is the session time! Woohoo!
					_sessionTime = DateTime.Now;
				}

				return _sessionTime;
			}
		}

		/// <summary>
		/// The session name for the current instance of BELDAVIK Script Engine.
		/// ***This property must be set before accessing during runtime.***
		/// </summary>
		private static string _sessionName;

		/// <summary>
		/// Gets or sets the session name for the current instance of BELDAVIK Script Engine.
		/// This property will set the "SessionID" performed(?) at the script level.
		/// IMPORTANT: Only set this value at the start of execution!!!!!
		/// </summary>
		public static string SessionName
		{
			get
			{
				// The getter calls the setter, so the first read also writes the registry values
				// and creates the session folder.
				if ( _sessionName == null )
				{
					//If the session name has not been assigned, go ahead
					//and generate one now. There's no reason to generate one when the namespace is referenced
					//if it's not going to be used in the engine, but engine will always will end up calling
					//this value eventually.
					SessionName = GenerateSessionID();
				}
				
				return _sessionName;
			}
			set
			{
				// The field is assigned before the registry writes and folder creation, because
				// SessionDir reads SessionName back and would otherwise recurse into
				// GenerateSessionID.
				_sessionName = value;

                Registry.SetValue( EngineParameters.EngineRegMachineKeyPath, "LastSessionID", _sessionName );
                // SessionTime is read here, so this also fixes the session time if it has not been
                // set yet.
                Registry.SetValue( EngineParameters.EngineRegMachineKeyPath, "LastSessionDateTime", SessionTime.ToString( "G" ) );
                
                //Create the session directory now.
                _createSessionFolder();
			}
		}

		/// <summary>
		/// Provides a centralized way for creating SessionIDs in BELDAVIK Script Engine.
		/// 
		/// This property still uses the old SessionID generator from the BELDAVIKScript Engine 1.2.9
		/// </summary>
		/// <returns></returns>
		public static string GenerateSessionID()
		{
			// The mutex is named, so it is shared across processes. Two engines starting at the
			// same moment cannot both claim the same session ID.
			using Mutex sessionIdMutex = new Mutex( false, @"BELDAVIKScript-SessionID-Generator" );
			try
			{
				//This lock ensures that no SessionIDs are created that are the same.
				//Since MutEx is a kernel object and not just a system object, it's the only
				//way to lock this down to all threads on the CPU.
				sessionIdMutex.WaitOne();

				string sessionId;
				string tmpSessionRegKey;
				while ( true )
				{
					// The session time is reset on every attempt, so the ID and SessionTime always
					// describe the same instant. An example ID is "S20240102-030405-0607".
					_sessionTime = DateTime.Now;
					sessionId = "S" + SessionTime.ToString( "yyyyMMdd-HHmmss-ffff" );
					tmpSessionRegKey = SiteTools.JoinPath( new string[] { EngineRegMachineKeyPath, @"Sessions", sessionId } );

					//Make sure this registry key does not already exist.
					//If it does, try again untill we find a unique one.
					if ( SiteTools.RegKeyExists( tmpSessionRegKey ) )
					{
						// A collision means another session already holds that timestamp key.
						// Waiting 500 ms guarantees a different time on the next try.
						Thread.Sleep( 500 );
					}
					else
					{
						// The key is created while the mutex is still held. This reserves the ID
						// before any other process can check for it.
						SiteTools.RegCreateRegistryKey( tmpSessionRegKey );
						return sessionId;
					}
				}
			}
			finally
			{
				// ReleaseMutex runs even when a registry call throws, so a failed attempt does not
				// block other engines.
				sessionIdMutex.ReleaseMutex();
			}
		}

        /// <summary>
        /// Creates the directory that store all files and logs for this session,
        /// if it doesn't already exist.
        /// </summary>
        private static void _createSessionFolder()
        {
            if ( !Directory.Exists( EngineParameters.SessionDir ) )
				Directory.CreateDirectory( EngineParameters.SessionDir );
        }

		/// <summary>
		/// Revision number for the script.
		/// </summary>
		public static string ScriptRevision
		{
			get
			{
				//Get the Revision from the script file.
				string temp = IniFile.GetValue( "Script", "Revision", ScriptFile, true, IniFile.ValueNotFound );
				if ( temp == IniFile.ValueNotFound )
				{
					throw new BeldavikScriptEngineException( "Required entry \"Revision\" not specified in script!" );
				}

				return temp;
			}
		}

		/// <summary>
		/// Path to a history instance for this script run.
		/// </summary>
		public static string ScriptHistoryInstanceRegKeyPath
		{
			get
			{
				// The resulting layout is ExecutionHistory\<ScriptID>\<SessionName> under the
				// engine's HKLM key.
				return SiteTools.JoinPath( new string[] { ScriptHistoryRegKeyPath, SessionName } );
			}
		}

		/// <summary>
		/// Path to a history instance for this script run of all executions.
		/// </summary>
		public static string ScriptHistoryRegKeyPath
		{
			get
			{
				return SiteTools.JoinPath( new string[] { ExecutionHistoryRegKeyPath, ScriptID } );
			}
		}

		/// <summary>
		/// Registry path to keep history for each ScriptID executed.
		/// 
		/// ScriptHistoryInstanceRegKeyPath + SessionID = current session key in registry.
		/// </summary>
		public static string ExecutionHistoryRegKeyPath
		{
			get
			{
				return SiteTools.JoinPath( new string[] { EngineRegMachineKeyPath, "ExecutionHistory" } );
			}
		}

		/// <summary>
		/// Runtime flag indicating if engine is in DEV mode.  If so, it uses
		/// the DEV engine directory.
		/// Returns TRUE if "-dev" present in command line params
		/// Returns FALSE if "-dev" NOT present in command line params
		/// </summary>
		private static int devMode = -1;

		/// <summary>
		/// Runtime flag indicating if engine is in DEV mode.  If so, it uses
		/// the DEV engine directory.
		/// Returns TRUE if "-dev" present in command line params
		/// Returns FALSE if "-dev" NOT present in command line params
		/// </summary>
		public static bool DevelopmentMode
		{
			get
			{
				if ( devMode == -1 )
				{
					if ( CommandLineArgs.GetSwitch( "dev" ) )
					{
						devMode = 1;
					}
					else
					{
						devMode = 0;
					}
				}

				if ( devMode == 1 )
					return true;
				else
					return false;
			}
		}

        /// <summary>
        /// Path of the BELDAVIKScript Engine's registry key
        /// </summary>
        public static string EngineRegSubKeyPath
        {
            get
            {
				return @"SOFTWARE\OblaNia\BELDAVIK\ScriptEngine";
            }
        }

		/// <summary>
		/// Full path of the BELDAVIKScript Engine's registry key in the HKLM hive
		/// </summary>
		public static string EngineRegMachineKeyPath
		{
            get
            {
                return SiteTools.JoinPath( new string[] { @"HKEY_LOCAL_MACHINE", EngineRegSubKeyPath } );
            }
		}

		/// <summary>
		/// Full path of the BELDAVIKScript Engine's registry key in the HKCU hive
		/// </summary>
		public static string EngineRegUserKeyPath
		{
			get
			{
				return SiteTools.JoinPath( new string[] { @"HKEY_CURRENT_USER", EngineRegSubKeyPath } );
			}
		}

		/// <summary>
		/// Full path of the BELDAVIKScript Engine's registry key for the current session (HKLM)
		/// </summary>
		public static string CurrentSessionRegKeyPath
		{
			get
			{
				return SiteTools.JoinPath( new string[] { EngineRegMachineKeyPath, @"Sessions", SessionName } );
			}
		}

        /// <summary>
        /// Path of the BELDAVIKScript Engine's registry key for the current session
        /// </summary>
        public static string CurrentSessionRegSubKeyPath
        {
            get
            {
                return SiteTools.JoinPath( new string[] { EngineRegSubKeyPath, @"Sessions", SessionName } );
            }
        }

        /// <summary>
        /// Path to the BELDAVIKScript Engine directory
        /// </summary>
        public static string EngineDir
        {
            get
            {
                if ( DevelopmentMode )
                {
                    // The trailing backslash is trimmed so that path joins and comparisons behave
                    // the same whether or not the registry value ends with one.
                    return GetEngineRegStringValue( "DevEngineDir" ).TrimEnd( '\\' );
                }
                else
                {
                    return GetEngineRegStringValue( "EngineDir" ).TrimEnd( '\\' );
                }
            }
        }

        /// <summary>
        /// Path to the BELDAVIKScript Engine's Sessions directory
        /// </summary>
        public static string SessionsDir
        {
            get
            {
                // No trailing-backslash trim is done here, unlike EngineDir. JoinPath in
                // SessionDir has to handle either form.
                return GetEngineRegStringValue( "SessionsDir" );
            }
        }

        /// <summary>
        /// Path to the BELDAVIKScript Engine's session directory
        /// </summary>
        public static string SessionDir
        {
            get
            {
                // Reading this before SessionName has been assigned generates a new session ID as
                // a side effect.
                return SiteTools.JoinPath( new string[] { SessionsDir, SessionName } );
            }
        }

        /// <summary>
        /// The ActionLibrary file, read from the engine's registry at runtime.
        /// The ActionLibrary Contains the locations of all the files needed to
        /// execute a given action within a BELDAVIKScript Script.
        /// </summary>
        public static string ActionLibraryFile
        {
            get
            {
                return SiteTools.JoinPath( new string[] { EngineDir, GetEngineRegStringValue( "ActionLibraryFile" ) } );
            }
        }

		/// <summary>
		/// A locally cached copy of the action library for this instance of the BELDAVIKScript Engine.
		/// </summary>
		private static BeldavikScriptActionLibrary _alib = null;

		/// <summary>
		/// Local cached copy of the action library for this instance of the BELDAVIKScript Engine.
		/// </summary>
		public static BeldavikScriptActionLibrary ActionLibrary
		{
			get
			{
				if ( _alib == null )
				{
					_alib = BeldavikScriptActionLibrary.OpenLibrary( ActionLibraryFile );
				}

				return _alib;
			}
		}

		/// <summary>
		/// The full path of the source directory for the beldavik script.
		/// Defaults to the folder containing the script file, which is either
		/// specified at the command line, or is the same directory as the
		/// BELDAVIKScript Engine itself is being executed from. Can also be specified
		/// at the command line with "-sourceDir".
		/// </summary>
		private static string _sourcedir = null;

		/// <summary>
		/// Gets/sets the full path of the source directory for the beldavik script.
		/// Defaults to the folder containing the script file, which is either
		/// specified at the command line, or is the same directory as the
		/// BELDAVIKScript Engine itself is being executed from. As an alternative,
		/// the source directory can also be specified at the command line
		/// with "-sourceDir" parameter.
		/// </summary>
		public static string SourceDir
		{
			get
			{
				if ( _sourcedir == null )
				{
					// The "-sourcedir" argument wins. Otherwise the folder of the script file is
					// used, which may prompt for or validate the script.
					_sourcedir = ( CommandLineArgs.GetValue( "sourcedir", null ) ?? Path.GetDirectoryName( SourceScriptFile ) ).TrimEnd( new char[1] { '\\' } );
				}
				return _sourcedir;
			}
			set
			{
				if ( value != null )
				{
					// The trailing backslash is removed on assignment as well, so the getter
					// always returns the path without one.
					_sourcedir = value.TrimEnd( new char[1] { '\\' } );
				}
				else
				{
					_sourcedir = null;
				}
			}
		}

		/// <summary>
		/// Value used in registry if a particular value cannot be found.
		/// </summary>
		public const string ValueNotFound = "VALUE_NOT_FOUND";

		/// <summary>
		/// Exit code for a successful run.
		/// </summary>
		public const int ExitCodeSuccess = 0;

		/// <summary>
		/// Exit code for a failed run.
		/// </summary>
		public const int ExitCodeFailure = 1;

		/// <summary>
		/// Exit code for a failed run that should be retried.
		/// </summary>
		public const int ExitCodeFailRetry = 1003;

		/// <summary>
		/// Exit code for a successful run that requires a reboot.
		/// </summary>
		public const int ExitCodeSuccessRebootRequired = 3010;

		/// <summary>
		/// Exit code for a failed run that requires a reboot.
		/// </summary>
		public const int ExitCodeFailureReboot = 1604;

		/// <summary>
		/// Exit code for a run that initiated a reboot.
		/// </summary>
		public const int ExitCodeRebootInitiated = 1641;

		/// <summary>
		/// Gets the Value currently stored in the "value" for this property
		/// Returns NULL if value doesn't exist or none is set.
		/// </summary>
		/// <param name="name">Property to get the Value for</param>
		/// <returns></returns>
		public static object GetEngineParameterValue( string name )
		{
            // The known names are matched without regard to case. Anything else is looked up as a
            // property of this class by its exact name.
            switch( name.ToLower() )
            {
                case "sessionlog":
                    return SessionLog.LogFile;

                    case "sessionid":
                        return SessionName;

                    case "enginelog":
                        return EngineLog.LogFile;

                    case "operatingsystem":
                        return OperatingSystemData.OSVersionName;

                    case "architecture":
                        return OperatingSystemData.Architecture.ToString();

                    case "servicepack":
                        return OperatingSystemData.ServicePackNumber.ToString();

                    case "osversion":
                        // The "0.0" format gives one decimal place, for example 6.1.
                        return OperatingSystemData.OSVersion.ToString( "0.0" );

                    case "osversionbuild":
                        return string.Format( "{0}.{1}.{2}", OperatingSystemData.MajorVersion, OperatingSystemData.MinorVersion, OperatingSystemData.BuildNumber );

                default:
                    return SiteTools.GetPropertyFromObjectString( "DesktopSystemsManagement.SoftwareDistribution.BeldavikScript.EngineParameters." + name );
            }
		}

		/// <summary>
		/// Replaces all internal "engine parameters" in the form of <%ParameterName%> with the values of those parameters if they
		/// can be resolved.
		/// </summary>
		/// <param name="s">The string to resolve.</param>
		/// <exception cref="BeldavikScriptEngineException">May be thrown if a there is a problem finding the
		/// value for a property or getting it's string value.</exception>
		/// <returns></returns>
		public static string ResolveEngineVariables( string s )
		{
			// Names may not contain '<' or '>', so a token cannot span a nested "<%...%>" pair.
			Regex r = new Regex( "<%(?<Name>[^<>]+)%>", RegexOptions.Compiled );

			while ( true )
			{
				//Get the next match.
				Match m = r.Match( s );

				//If there are no more matches, exit the loop.
				if ( !m.Success ) break;

				//Get the parameter name within the variable.
				string paramName = m.Groups[ "Name" ].Value.Trim();

				//Get the value for the parameter from the name.
				object pval = GetEngineParameterValue( paramName );
				if ( pval == null ) throw new BeldavikScriptEngineException( "The engine variable <%" + paramName + "%> has no value." );
				string rval = pval.ToString();

				//Remove the variable from the string.
				s = s.Remove( m.Index, m.Length );

				//Insert the value of the variable into the string.
				s = s.Insert( m.Index, rval );
			}

			return s;
		}

		/// <summary>
		/// Gets a string value from the engine's registry key in HKLM.
		/// Throws a BeldavikScriptEngineException if the value or the key is missing.
		/// </summary>
		/// <param name="valueName"></param>
		/// <returns></returns>
		public static string GetEngineRegStringValue( string valueName )
		{
			// Registry.GetValue returns the default when the value is missing but the key exists,
			// and returns null when the key itself is missing. The two checks below rely on that
			// difference.
			string rval = (string)Registry.GetValue( EngineParameters.EngineRegMachineKeyPath, valueName, ValueNotFound );
			if ( rval == ValueNotFound )
			{
				throw new BeldavikScriptEngineException( "BELDAVIKScript Engine missing value in Windows Registry: " + EngineRegMachineKeyPath + ", " + valueName + "\r\nReinstall BELDAVIK Script Engine!" );
			}
            // A value of a non-string type would make the cast above throw before either check is
            // reached.
            if ( rval == null )
            {
                throw new BeldavikScriptEngineException( "BELDAVIKScript Engine missing key in Windows Registry: " + EngineRegMachineKeyPath + "\r\nReinstall BELDAVIK Script Engine!" );
            }

			return rval;
		}

		/// <summary>
		/// Command line arguments that were passed to the engine.
		/// </summary>
		private static CommandLineArguments _cmdArgs = null;

		/// <summary>
		/// Gets a copy of the command line arguments that were passed to the engine.
		/// </summary>
		public static CommandLineArguments CommandLineArgs
		{
			get
			{
				//Make sure we're only using one command line object.  Saves the creation of new
				//objects during different parts of the DLL.
				if ( _cmdArgs == null ) _cmdArgs = new CommandLineArguments();
				return _cmdArgs;
			}
		}

		/// <summary>
		/// Logger class used to log methods called and actions taken within the engine itself.
		/// </summary>
		private static Logger _engineLog = null;

		/// <summary>
		/// Logger class used to log methods called and actions taken within the engine itself.
		/// </summary>
		public static Logger EngineLog
		{
			get
			{
				if ( _engineLog == null )
				{
					// engine.log lives in the engine directory and is shared by all sessions. The
					// other logs are kept per session.
					_engineLog = new Logger( SiteTools.JoinPath( new string[] { EngineDir, "engine.log" } ) );
				}

				return _engineLog;
			}
		}

		/// <summary>
		/// Logger class used to log runtime activities within the BELDAVIKScript Engine to the current session's log file.
		/// </summary>
		private static Logger _sessionLog = null;

		/// <summary>
		/// Logger class used to log runtime activities within the BELDAVIKScript Engine to the current session's log file.
		/// </summary>
		public static Logger SessionLog
		{
			get
			{
				if ( _sessionLog == null )
				{
					// Creating the session log also forces a SessionName, which creates the
					// session folder before the file is written.
					_sessionLog = new Logger( SiteTools.JoinPath( new string[] { SessionDir, "session.log" } ) );
				}

				return _sessionLog;
			}
		}

		/// <summary>
		/// Logger class used to log the BELDAVIKScript parser activity.
		/// </summary>
		private static Logger _parserLog = null;

		/// <summary>
		/// Logger class used to log the BELDAVIKScript parser activity.
		/// </summary>
		public static Logger ParserLog
		{
			get
			{
				if ( _parserLog == null )
				{
					_parserLog = new Logger( SiteTools.JoinPath( new string[] { SessionDir, "parser.log" } ) );
				}

				return _parserLog;
			}
		}

		/// <summary>
		/// Logger class used to log certain return values and data used by actions.
		/// </summary>
		private static Logger _dataLog = null;

		/// <summary>
		/// Logger class used to log certain return values and data used by actions.
		/// </summary>
		public static Logger DataLog
		{
			get
			{
				if ( _dataLog == null )
				{
					_dataLog = new Logger( SiteTools.JoinPath( new string[] { SessionDir, "action-data.log" } ) );
				}

				return _dataLog;
			}
		}

		/// <summary>
		/// Writes the settings for a reboot-required balloon message to the registry and displays it.
		/// </summary>
		public static bool DisplayRebootBalloonMessage()
		{
			string path = SiteTools.JoinPath( new string[] { EngineParameters.EngineRegMachineKeyPath, "RebootBalloon" } );

			Registry.SetValue( path, "BalloonTitle", "Reboot Required" );
			Registry.SetValue( path, "BalloonText", "Your computer requires a restart in order to complete the last software installation." +
				@"  Please save your work and restart the computer." );
			Registry.SetValue( path, "BalloonIcon", "Info" );
			Registry.SetValue( path, "BalloonTimeout", "30" );
			Registry.SetValue( path, "TrayIcon", "Setup" );

			// NagInterval and BalloonTimeout are stored as strings, because the tray balloon
			// program reads its settings from this key.
			Registry.SetValue( path, "NagInterval", "300" );
			Registry.SetValue( path, "EndNagOnClick", "No" );

			// An empty log tag is passed for the reboot notice.
			return DisplayBalloonMessage( path, "" );
		}

		/// <summary>
		/// Display a message to the user.  Starts a detached instance of BeldavikScriptTrayBalloon.exe with the supplied registry key path
		/// that contains all of the balloon message properties.
		/// Used to display messages to the end user or admin throughout the engine. *Should* work on WinXP, Vista, and Windows 7.
		/// </summary>
		/// <param name="settingsRegPath"></param>
		public static bool DisplayBalloonMessage( string settingsRegPath, string logTag )
		{
			string file = SiteTools.JoinPath( new string[] { EngineParameters.EngineDir, "BeldavikScriptTrayBalloon.exe" } );
			string parameters = string.Format( "ParamRegPath=\"{0}\"", settingsRegPath );
			string dir = EngineParameters.SessionDir;
			string window = "SW_SHOWNORMAL";
			// The balloon is started detached and not waited on, so the script continues while the
			// message is shown.
			Boolean waitOnReturn = false;
			string output = "";
			int exitCodeOut = -1;
			Boolean rval = false;

			BeldavikExeProcess p = new BeldavikExeProcess( file, parameters, dir, waitOnReturn, window );
			try
			{
				rval = p.StartProcess( out exitCodeOut, out output, true, logTag );
			}
			catch ( Exception ex )
			{
				rval = false;
                EngineParameters.SessionLog.Log( ex.Message, "ERROR: " );
			}

			return rval;
		}

		/// <summary>
		/// Returns TRUE if the user running this instance of BELDAVIKScript Engine is in the Windows Administrator group.
		/// This is necessary to properly install many applications since admin rights are needed.
		/// </summary>
		public static Boolean IsCurrentUserAdmin
		{
			get
			{
				WindowsIdentity securityIdentifier = WindowsIdentity.GetCurrent();
				WindowsPrincipal principal = new WindowsPrincipal( securityIdentifier );
				return principal.IsInRole( WindowsBuiltInRole.Administrator );
			}
		}

		/// <summary>
		/// Returns TRUE if the computer this script is running on is a member of a domain.
		/// </summary>
		public static Boolean IsJoinedDomain
		{
			get
			{
				// The WMI object path selects the local computer's Win32_ComputerSystem instance
				// by its machine name.
				using ( ManagementObject mngObj = new ManagementObject( string.Format( @"\\.\root\cimv2:Win32_ComputerSystem.Name='{0}'", Environment.MachineName ) ) )
				{
					return (Boolean)mngObj.GetPropertyValue( "PartOfDomain" );
				}
			}
		}

		///<summary>
		/// Returns TRUE if the computer this script is running on is part of a Domain and FALSE if it is part of a Workgroup
		///</summary>
		public static Boolean ComputerDomain
		{
			get
			{
				using ( ManagementObject mngObj = new ManagementObject( string.Format( @"\\.\root\cimv2:Win32_ComputerSystem.Name='{0}'", Environment.MachineName ) ) )
				{
					return (Boolean)mngObj.GetPropertyValue( "PartOfDomain" );
				}
			}
		}

		/// <summary>
		/// Gets the URL for the BELDAVIKCentralizedServices
		/// </summary>
		public static string BELDAVIKCentralizedServicesURL
		{
			get
			{
				return Properties.Settings.Default.BeldavikScriptEngineLib_BELDAVIKWebServices_BELDAVIKCentralizedServices;
			}
		}

        /// <summary>
        /// Stores the number of hours that sessions should be kept on the system before offering to automatically delete them.
        /// A value of <= 0 indicates sessions should not be auto deleted by the engine.
        /// </summary>
        private static int _maxSessionAge = -1;

        /// <summary>
        /// Returns the number of hours that sessions should be kept on the system before offering to automatically delete them.
        /// A value of <= 0 indicates sessions should not be auto deleted by the engine.  The "MaxSessionAge" registry value can be
        /// created under the engine's HKLM registry key to set this value.
        /// </summary>
        public static int MaxSessionAge
        {
            get
            {
                //If it hasn't been loaded yet, read it from the registry
                if ( _maxSessionAge == -1 )
                {
                    // The default is 60 hours when the registry value is missing. A value that is
                    // not a DWORD makes the cast throw.
                    _maxSessionAge = (int)Registry.GetValue( EngineRegMachineKeyPath, "MaxSessionAge", 60 );
                }

                return _maxSessionAge;
            }
        }

        /// <summary>
        /// Full path of the Windows Run key in HKLM, used to resume a script after a reboot.
        /// </summary>
        public static string WindowsRunKey
        {
            get
            {
                return @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
            }
        }

        /// <summary>
        /// Name of the Run key value used to resume the current session after a reboot.
        /// </summary>
        public static string WindowsRunValueName
        {
            get
            {
                // The value name includes the session, so several suspended sessions can each have
                // their own Run entry.
                return "ResumeBELDAVIKScript" + SessionName;
            }
        }

        /// <summary>
        /// Create the runkey in HKLM to resume this script when the computer restarts.
        /// Also saves the command line arguments for setting up parameter values.
        /// Run as admin on Vista and Win7, so it has the proper rights.
        /// </summary>
        public static void SetResumeRunKey()
        {
			//Get the command line values and populate them into the dictionary.
            Dictionary<string, string> values = new Dictionary<string,string>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, Boolean> switches = new Dictionary<string, bool>( StringComparer.OrdinalIgnoreCase );
			foreach ( string key in CommandLineArgs.GetValueNames() )
			{
				// Every original named argument is copied, so the resumed run gets the same
				// parameters.
				values[ key ] = CommandLineArgs.GetValue( key );
			}
			foreach (string key in CommandLineArgs.GetSwitchNames())
			{
				switches[ key ] = CommandLineArgs.GetSwitch( key );
			}

			//Set the session name.
            values[ "SessionName" ] = SessionName;

			//Set the source directory.
			values[ "SourceDir" ] = SourceDir.TrimEnd( '\\' );
			values[ "Script" ] = SourceScriptFile;

			//Set the admin role.
            switches[ "admin" ] = true;

			//Build the command line to pass to BELDAVIKScript
            string parms = "";
            foreach ( string key in values.Keys )
            {
                // Values are wrapped in double quotes. A value that itself contains a quote would
                // break the command line.
                parms += string.Format( " {0}=\"{1}\"", key, values[ key ] );
            }
            foreach ( string key in switches.Keys )
            {
                // Only switches that are true are written, because an absent switch already reads
                // as false.
                if ( switches[ key ] ) parms += " -" + key;
            }

			//Create the registry value
			Registry.SetValue( EngineParameters.WindowsRunKey, EngineParameters.WindowsRunValueName, string.Format( "{0} {1}", Environment.GetEnvironmentVariable( "DSMSCRIPT" ), parms.Trim() ) );
        }

		/// <summary>
		/// Removes the run key that would otherwise start up the BELDAVIK Script Engine at reboot.
		/// </summary>
        public static void ClearWindowsRunKey()
        {
			//Delete the registry value
			RegistryKey regKey = SiteTools.RegGetRegistryKey( WindowsRunKey, true );
			// With throwOnMissingValue set to false, the delete does nothing when the value is
			// missing, so clearing twice is harmless.
			regKey.DeleteValue( WindowsRunValueName, false );
			regKey.Close();
        }

	}
}
