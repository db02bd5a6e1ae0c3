/*
 * Runs one scripted action of a session and keeps all of its parameters as string values under a
 * per-action registry key, where other code reads them back. The factories build an action from a
 * pipeline command line or an INI script section. They write the name, type and each parameter
 * through SetActionValue, which also collects profile processing directives. ProcessAction then
 * takes one of two paths. With directives, it hands the matching user profiles to
 * ProfilesProcessor, which calls ProfileProcAction per profile to build and run a sub-action with
 * that profile's data filled in. Without directives, it checks the Condition value, writes
 * defaults and runs a .NET class or an external program. The outcome is the ResultSuccess value
 * the run leaves in the action's key.
 */
using System;
using System.IO;
using System.Reflection;
using System.Web.Services;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using DesktopSystemsManagement.SoftwareDistribution.BeldavikScript.Actions;

namespace DesktopSystemsManagement.SoftwareDistribution.BeldavikScript
{
    /// <summary>
    /// Both constructors are private, so instances come only from the static factories or, for
    /// per-profile sub-actions, from ProfileProcAction.
    /// </summary>
    public class BeldavikActionProcessor
    {

        /// <summary>
        /// Names of the registry values that carry the action's return value and its yes/no success
        /// flag. REG_VALUE_NOT_FOUND is passed as the default to registry reads during profile
        /// processing, so a missing value can be told apart from a present one.
        /// </summary>
        const string RVN_RETURNVALUE = "ReturnValue";
        const string RVN_RESULT = "ResultSuccess";
        const string REG_VALUE_NOT_FOUND = "REG_VALUE_NOT_FOUND";
                
        #region Properties
        

        /// <summary>
        /// CreateFromSection tries the section keys in this enum order, so a section holding both
        /// keys is read as an Action.
        /// </summary>
        public enum BeldavikActionType { Action, Function}

        private double _ActionID;
        public Double ActionID { 
            get { return _ActionID; }
        }
        public string ActionIDName
        {
            // Pads the ID to four digits by adding 10000 and dropping the leading "1": ID 7 gives
            // "10007", then "ACTION-0007". A per-profile sub-action ID of 7.0003 gives
            // "ACTION-0007.0003". IDs of 10000 or more keep a leading digit and no longer pad.
            get { return "ACTION-" + (_ActionID + 10000).ToString().Remove(0, 1); }
        }


        private int _exitCode;
        public int ProcessExitCode
        {
            get { return _exitCode; }
            set { _exitCode = value; }
        }
        
        public string RegKeyPath
        {
            // Each action's values sit under the session key, for example ...\Actions\ACTION-0007.
            // RegKeyPathDefaults is a Defaults subkey beneath it.
            get { return SiteTools.JoinPath(EngineParameters.CurrentSessionRegKeyPath, "Actions", ActionIDName); }
        }
        public string RegKeyPathDefaults
        {
            get { return SiteTools.JoinPath(RegKeyPath, "Defaults"); }
        }

        private BeldavikScriptAction _dsa = null;
        public BeldavikScriptAction ActionDefinition
        {
            get
            {
                // Looked up once by ActionName and then cached, so ActionName must be set before
                // the first read, and a later name change does not refresh it.
                if (_dsa == null)
                {
                    _dsa = EngineParameters.ActionLibrary.GetAction(this.ActionName);
                }
                return _dsa;
            }
        }

        #endregion // Properties


        /// <summary>
        /// Takes the next session-wide ID, so each factory-built action gets its own registry key.
        /// The exit code starts at -1.
        /// </summary>
        private BeldavikActionProcessor()
        {
            this._ProfileProcParams = new List<BeldavikProfileProcParams>();
            this._ActionID = EngineParameters.IncrementAndGetActionID();
            this._exitCode = -1;
        }

        /// <summary>
        /// Builds a per-profile sub-action from a parameter dictionary that must hold ActionName
        /// and ActionType; otherwise the indexer throws. ActionType is parsed case-sensitively.
        /// Every entry is written through SetActionValue, so the sub-action's own key ends up
        /// holding the parent's values plus the profile values.
        /// </summary>
        private BeldavikActionProcessor(double actionid, Dictionary<string, string> actionParams)
        {
            this._ProfileProcParams = new List<BeldavikProfileProcParams>();
            this._ActionID = actionid;
            this._ActionName = actionParams["ActionName"];
            this._Type = (BeldavikActionType)Enum.Parse(typeof(BeldavikActionType), actionParams["ActionType"]);
            this.DataLog("CREATING LOOP SUBACTION: " + ActionIDName);
            foreach (KeyValuePair<string, string> kvp in actionParams)
            {
                SetActionValue(kvp.Key, kvp.Value);
                this.DataLog("ACTION PARAMETER VALUE: {0} = \"{1}\"", kvp.Key, GetActionValue(kvp.Key));
            }
        }

        /// <summary>
        /// Matches a single %Name% that has no percent sign directly before or after it, so "%%"
        /// escapes are not taken as variables. VarName captures the text between the two signs.
        /// </summary>
        private Regex pmEnvVar = new Regex(@"(?<!%)%(?<VarName>[^%]+)%(?!%)", RegexOptions.Compiled);
        /// <summary>
        /// Stands in for a literal percent sign while variables are resolved, so neither "%%"
        /// escapes nor unresolved names are matched again.
        /// </summary>
        private string percentTag = "XXPCTXX";
        /// <summary>
        /// Counts the profiles this action has processed so far. It feeds the fractional sub-action
        /// ID, so each profile gets its own key.
        /// </summary>
        private int profileCount = 0;

		private string _ActionName;
		public string ActionName
		{
			get { return _ActionName; }
		}

        private BeldavikActionType _Type;
		public BeldavikActionType ActionType
		{
			get { return _Type; }
		}

        

        public BeldavikProfileProcParams.ProfileProcMode ProfileProcessingMode
        {
            get
            {
                return _ppMode;
            }
        }

        public string ProfileProcessingModeParameter
        {
            get
            {
                return _ppModeParam;
            }
        }

        private BeldavikProfileProcParams.ProfileProcMode _ppMode;
        private string _ppModeParam;
        private List<BeldavikProfileProcParams> _ProfileProcParams;

        private void AddProfileProcessingParams(BeldavikProfileProcParams pp)
        {
            _ProfileProcParams.Add(pp);

            if (this._ProfileProcParams.Count > 1)
            {
                // The first directive fixes the mode for the whole action. Later directives must
                // use the same mode, and in User mode the same user parameter (compared by
                // SiteTools.StringsEqual), or the action fails.
                if (pp.Mode != ProfileProcessingMode || (pp.Mode == BeldavikProfileProcParams.ProfileProcMode.User && !SiteTools.StringsEqual(pp.ModeParameter, ProfileProcessingModeParameter)))
                {
                    throw new BeldavikScriptFailureException(string.Format("Cannot have multiple profile processing directives of differing modes in the same action - Mode1:{0}={1} Mode2:{2}={3}", this._ProfileProcParams[0].Mode, this._ProfileProcParams[0].ModeParameter, pp.Mode, pp.ModeParameter));
                }
            }
            else
            {
                this._ppMode = pp.Mode;
                this._ppModeParam = pp.ModeParameter;
            }
        }

        /// <summary>
        /// Returns a new array, so callers cannot change the stored list through it.
        /// </summary>
        public BeldavikProfileProcParams[] ProfileProcessingSets
        {
            get
            {
                return this._ProfileProcParams.ToArray();
            }
        }

        public bool HasProfileProcessingSets
        {
            get
            {
                if (this._ProfileProcParams.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Every pair is written to the action key whether or not it is a directive. A pair that
        /// BeldavikProfileProcParams.TryParse accepts is also recorded as a profile processing set,
        /// and that step throws if its mode conflicts with an earlier directive.
        /// </summary>
        public void SetActionValue(string name, string value)
        {
            BeldavikProfileProcParams ppParams = null;
            if (BeldavikProfileProcParams.TryParse(name, value, out ppParams))
            {
                DataLog("FOUND PROFILE PROCESSING DIRECTIVE:");
                DataLog("   Action Parameter Name = {0}", ppParams.ParameterName);
                DataLog("   Directive String = {0}", ppParams.Directive);
                DataLog("   Mode = {0}", ppParams.Mode);
                DataLog("   Mode Parameter = {0}", string.IsNullOrEmpty(ppParams.ModeParameter) ? "None" : ppParams.ModeParameter);
                DataLog("   Value Category = {0}", ppParams.ValueCategory);
                DataLog("   Value Parameters = {0}", ppParams.ValueParameters.Length == 0 ? "None" : string.Join(", ", ppParams.ValueParameters));
                this.AddProfileProcessingParams(ppParams);
            }

            Registry.SetValue(RegKeyPath, name, value);
        }

        public void SetDefaultValue(string name, string value)
        {
            // A null default is stored as an empty string, since Registry.SetValue does not accept
            // a null value.
            if (value == null) value = "";

            Registry.SetValue(RegKeyPathDefaults, name, value);
        }

        public void SetReturnValue(string value)
        {
            this.SetActionValue(RVN_RETURNVALUE, value);
        }

        public string GetReturnValue()
        {
            return this.GetActionValue(RVN_RETURNVALUE);
        }
        
        /// <summary>
        /// Stored as "yes" or "no". GetResult reads it back through BitYesNo with false passed as
        /// the fallback.
        /// </summary>
        public void SetResult(bool result)
        {
            this.SetActionValue(RVN_RESULT, SiteTools.IIf(result, "yes", "no"));
        }
        public bool GetResult()
        {
            return SiteTools.BitYesNo(GetActionValue(RVN_RESULT), false);
        }

        public string GetActionValue(string name)
        {
            // The ValueNotFound sentinel is the default, so a missing value comes back as null
            // rather than as the sentinel. If the key itself is missing, Registry.GetValue gives
            // null and Convert.ToString turns that into an empty string.
            string value = Convert.ToString(Registry.GetValue(RegKeyPath, name, EngineParameters.ValueNotFound));
            if (value == EngineParameters.ValueNotFound)
                return null;
            else
                return value;
        }

        public string[] GetActionParameterNames()
        {
            // CreateSubKey opens the key, creating it if needed, so an action with no stored
            // values yields an empty array rather than an error. Only the action key's own value
            // names are listed, not those in its Defaults subkey.
            Microsoft.Win32.RegistryKey rk = Registry.LocalMachine.CreateSubKey(SiteTools.JoinPath(EngineParameters.CurrentSessionRegSubKeyPath, @"Actions", ActionIDName));
            try
            {
                return rk.GetValueNames();
            }
            finally
            {   
                rk.Dispose();
            }
        }

        public bool HasActionParameter(string name)
        {
            // Compares names case-insensitively and reads the name list from the registry on every
            // call.
            foreach (string param in this.GetActionParameterNames())
            {
                if( param.Equals(name, StringComparison.OrdinalIgnoreCase) )
                    return true;
            }

            return false;
        }
        
        public Dictionary<string, string> GetValues()
        {
            // Keys are case-insensitive, so the sub-action constructor's ActionName and ActionType
            // lookups succeed whatever case the names were stored in.
            Dictionary<string, string> pp = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string val in GetActionParameterNames())
            {
                pp[val] = GetActionValue(val);
            }
            return pp;
        }

        
        /// <summary>
        /// Per-profile callback for ProfilesProcessor. It collects the action's values, adds
        /// Profile-* entries, resolves each directive's value and runs a sub-action with the
        /// result. It returns true when the profile is skipped or when the sub-action succeeds or
        /// is skipped, and false otherwise.
        /// </summary>
        public bool ProfileProcAction(string userkey, string ntid, string sid, bool currentUser, string profileDir)
        {
            this.profileCount++;
            Dictionary<string, string> pp = GetValues();
            string value = "";
            bool reserved = false;

            if (SiteTools.IsStringNullOrEmpty(profileDir)) profileDir = "";

            string[] idparts;
            string userdomain, username;

            // "DOMAIN\name" splits at the backslash and the domain is uppercased. A bare name
            // takes the machine name, uppercased, as its domain.
            if(ntid.Contains(@"\"))
            {
                idparts = ntid.Split('\\');
                userdomain = idparts[0].ToUpper();
                username = idparts[1];     
            }
            else
            {
                userdomain =  Environment.MachineName.ToUpper();
                username = ntid;
            }
           
                       
            Log("Retrieving Profile Value(s)...");
            // These entries go into every sub-action's parameters, whichever directives are
            // present.
            pp["Profile-UserKey"] = userkey;
            pp["Profile-Username"] = username;
            pp["Profile-Userdomain"] = userdomain;
            pp["Profile-SID"] = sid;
            pp["Profile-IsCurrentUser"] = currentUser.ToString();
            pp["Profile-ProfileDirectory"] = profileDir;
            
            bool skip = false;

            // Each directive resolves one value. A ShellFolder, RegistryValue, Environment or
            // ProfileDirectory lookup that finds nothing sets skip, which ends the loop before any
            // later directive is resolved.
            foreach (BeldavikProfileProcParams ppParams in this.ProfileProcessingSets)
            {
                switch (ppParams.ValueCategory)
                {
                    case BeldavikProfileProcParams.ProfileProcValueCategory.ShellFolder:
                        if (ppParams.ValueParameters.Length < 1) throw new BeldavikScriptFailureException("Missing value parameter for profile processing mode: ShellFolder");

                        string usFPath = SiteTools.JoinPath(userkey, @"Software\Microsoft\Windows\CurrentVersion\Explorer\User Shell Folders");
                        if (SiteTools.RegKeyExists(usFPath))
                        {
                            RegistryKey uskey = SiteTools.RegGetRegistryKey(usFPath, false);

                            value = Convert.ToString(uskey.GetValue(ppParams.ValueParameters[0], REG_VALUE_NOT_FOUND, Microsoft.Win32.RegistryValueOptions.DoNotExpandEnvironmentNames));
                            if (!SiteTools.IsStringNullOrEmpty(value))
                            {
                                value = value.Replace("%USERPROFILE%", profileDir);
                            }
                            uskey.Close();
                        }
                        else
                        {
                            value = REG_VALUE_NOT_FOUND;
                        }

                        this.LogFormat("ShellFolder: {0} = \"{1}\"", ppParams.ValueParameters[0], value);
                        if (value == REG_VALUE_NOT_FOUND || SiteTools.IsStringNullOrEmpty(value))
                        {
                            Log(0, "Profile missing ShellFolder value!", "NOTE: ");
                            skip = true;
                        }
                        break;

                    case BeldavikProfileProcParams.ProfileProcValueCategory.RegistryValue:
                        // Needs two parameters: a subkey path under the user hive and a value name
                        // within it.
                        if (ppParams.ValueParameters.Length < 2) throw new BeldavikScriptFailureException("Missing value parameter for profile processing mode: RegistryValue");
                        
                        value = (Registry.GetValue(SiteTools.JoinPath(userkey, ppParams.ValueParameters[0]), ppParams.ValueParameters[1], REG_VALUE_NOT_FOUND) ?? REG_VALUE_NOT_FOUND).ToString();
                        this.LogFormat("RegistryValue: {0}, {1} = \"{2}\"", ppParams.ValueParameters[0], ppParams.ValueParameters[1], value);
                        if (value == REG_VALUE_NOT_FOUND || SiteTools.IsStringNullOrEmpty(value))
                        {
                            Log(0, "Profile missing RegistryValue value!", "NOTE: ");
                            skip = true;
                        }                        
                        break;

                    case BeldavikProfileProcParams.ProfileProcValueCategory.Environment:
                         if (ppParams.ValueParameters.Length < 1) throw new BeldavikScriptFailureException("Missing value parameter for profile processing mode: Environment");
	                    // Reads the per-user variables stored in the user hive's Environment key.
	                    value = (Registry.GetValue(SiteTools.JoinPath(userkey,@"Environment"), ppParams.ValueParameters[0], REG_VALUE_NOT_FOUND) ?? REG_VALUE_NOT_FOUND).ToString();
                        this.LogFormat("Environment: {0} = \"{1}\"",ppParams.ValueParameters[0],value);
                        if (value == REG_VALUE_NOT_FOUND || SiteTools.IsStringNullOrEmpty(value))
                        {
                            Log(0, "Profile missing Environment value!", "NOTE: ");
                            skip = true;
                        }
                        break;

                    case BeldavikProfileProcParams.ProfileProcValueCategory.ProfileDirectory:
                        value = profileDir;
                        if (SiteTools.IsStringNullOrEmpty(profileDir))
                        {
                            this.LogFormat("NOTE: Profile Directory does not exist for account!");
                            skip = true;
                        }
                        else
                        {
                            this.LogFormat("ProfileDirectory: \"{0}\"", value);
                        }
                        break;

                    case BeldavikProfileProcParams.ProfileProcValueCategory.UserHive:
                        // The hive key path itself is the value, so this category never sets skip;
                        // Username, Userdomain and SID below never do either.
                        value = userkey;
                        this.LogFormat("UserHive: {0}", value);
                        break;

                    case BeldavikProfileProcParams.ProfileProcValueCategory.Username:
                        if (ntid.Contains(@"\"))
                        {
                            value = ntid.Split(@"\".ToCharArray())[1];
                        }
                        else
                            value = ntid;
                        this.LogFormat("Username: {0}", value);
                        break;

                    case BeldavikProfileProcParams.ProfileProcValueCategory.Userdomain:
                        if (ntid.Contains(@"\"))
                        {
                            value = ntid.Split(@"\".ToCharArray())[0].ToUpper();
                        }
                        else
                            value = Environment.MachineName.ToUpper();
                        this.LogFormat("Userdomain: {0}", value);
                        break;

                    case BeldavikProfileProcParams.ProfileProcValueCategory.SID:
                        value = sid.ToUpper();
                        this.LogFormat("SID: {0}", value);
                        break;
                }

                // The skip check comes before variable resolution, so a missing value is never
                // expanded or stored.
                if (skip) break;

                // Resolve any profile environment variables
                value = value.Replace("%%", percentTag);
                bool setReserved = false;
                // Matching restarts from the beginning of the rewritten string after each
                // replacement, so text inserted by one replacement is scanned as well.
                for (Match m = pmEnvVar.Match(value); m.Success; m = pmEnvVar.Match(value))
                {
                    string varname = m.Groups["VarName"].Value;
                    setReserved = true;

                    string varvalue;
                    // USERNAME, USERDOMAIN and USERPROFILE, in any case, take this profile's own
                    // data. Any other name is looked up in the user hive's Environment key, then
                    // the machine environment. If both miss, the name is wrapped in placeholders
                    // so it ends as a literal "%Name%" and is not matched again.
                    switch (varname.ToLower())
                    {
                        case "username":
                            varvalue = username;
                            break;
                        
                        case "userdomain":
                            varvalue = userdomain;
                            break;
                        
                        case "userprofile":
                            varvalue = profileDir;
                            break;

                        default:
                            varvalue = GetProfileEnvironmentVariable(userkey, varname, REG_VALUE_NOT_FOUND);
                            if (varvalue == REG_VALUE_NOT_FOUND)
                            {
                                varvalue = GetMachineEnvironmentVariable(varname, percentTag + varname + percentTag);
                            }                            
                            break;
                    }
                    value = value.Remove(m.Index, m.Length).Insert(m.Index, varvalue);
                }

                // Placeholders become "%" again; this counts as a change, so the resolved value is
                // logged.
                if (value.Contains(percentTag))
                {
                    value = value.Replace(percentTag, "%");
                    setReserved = true;
                }

                if (setReserved)
                {
                    this.LogFormat("Environment Variable(s) Resolved: {0}", value);
                }

                // The directive builds the final value, which replaces the raw directive text that
                // GetValues read under this parameter name.
                pp[ppParams.ParameterName] = ppParams.InsertProfileDataReturnScriptValue(value);
            }

            // Recurse to complete action processing for this profile
            this.Log(0, "Begin Action Processing for Profile: " + ntid);
            // Each profile gets its own sub-action ID, so its values sit under a separate registry
            // key. The third profile processed for action 7 gets 7 + 3 * 0.0001 = 7.0003.
            BeldavikActionProcessor dsap = new BeldavikActionProcessor(this._ActionID + (profileCount * 0.0001), pp);
            // The sub-action, and so its registry key, is created before the skip checks. When
            // skip is set, the sub-action's condition is not evaluated. Only a Skip condition is
            // handled here; other condition results are left to the sub-action's ProcessAction. A
            // skipped profile returns true, so it does not fail the run.
            if (skip || dsap.ConditionResult == BELDAVIKProcessActionConditionResult.Skip)
            {
                this.Log(0, "Skipping Action Processing for Profile: " + ntid);
                return true;
            }
            if (reserved)
            {
                Log("ERROR: Occurred retrieving profile values. Skipping profile from processing.");
                return false;
            }
            
            BELDAVIKProcessActionResult result = dsap.ProcessAction();
            this.Log(0, "End Action Processing for Profile: " + ntid);

            // For a single profile, Skipped counts the same as Success.
            if (result == BELDAVIKProcessActionResult.Skipped || result == BELDAVIKProcessActionResult.Success)
            {
                return true;
            }
            else
            {
                return false;
            }
           
        }

        public string GetProfileEnvironmentVariable(string hku, string name, string defaultValue)
        {
            // The ?? covers a missing key, for which Registry.GetValue gives null; a missing value
            // already yields defaultValue.
            return (Registry.GetValue(SiteTools.JoinPath(hku, "Environment"), name, defaultValue) ?? defaultValue).ToString();
        }
        
        public string GetMachineEnvironmentVariable(string name, string defaultValue)
        {
            // Reads machine-wide variables from the Session Manager Environment key.
            return Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Session Manager\Environment", name, defaultValue).ToString();
        }
        

        public BELDAVIKProcessActionConditionResult ConditionResult
        {
            // Evaluated on first read only. Skip, Proceed and EvaluationError are all cached, so
            // later reads do not re-evaluate; calling EvaluateCondition directly does.
            get
            {
                if (_conditionResult == BELDAVIKProcessActionConditionResult.Unresolved)
                {
                    EvaluateCondition();                    
                }
                return _conditionResult;
            }
        }

        private BELDAVIKProcessActionConditionResult _conditionResult = BELDAVIKProcessActionConditionResult.Unresolved;
		/// <summary>
		/// No Condition value means Proceed. Otherwise the expression is evaluated and passed to
		/// Convert.ToBoolean: a result of "False" gives Skip, while "yes" makes Convert.ToBoolean
		/// throw. Any failure in evaluation or conversion is logged and ends as EvaluationError;
		/// nothing is thrown to the caller.
		/// </summary>
		public void EvaluateCondition()
		{
            string condExpr = GetActionValue("Condition");            
			object test;
			bool result;		
			if( condExpr == null )
			{
                DataLog("Condition Expression: NOT FOUND");
				_conditionResult = BELDAVIKProcessActionConditionResult.Proceed;
			}

            else
			{
				try
				{
					Log("Condition Expression: " + condExpr);
					DataLog("Condition Expression: " + condExpr);
					test = ExpressionEvaluator.Evaluate(condExpr);
                    DataLog("Condition Evaluation Result: {0}", test);
					try
					{
						result = Convert.ToBoolean(test);
						this.DataLog("Condition Value: {0}", result);
						if( result == true )
							_conditionResult = BELDAVIKProcessActionConditionResult.Proceed;
						else
							_conditionResult = BELDAVIKProcessActionConditionResult.Skip;

						this.DataLog("Condition Result: {0}", _conditionResult);
						this.LogFormat("Condition Result: {0}", _conditionResult);
					}
					catch (Exception e)
					{
						// The wrapper message is the one the outer catch logs.
						throw new Exception("Condition Expression does not evaluate to TRUE or FALSE!",e);
					}
				}

				catch(Exception e)
				{							
					Log("ERROR: Unable to evaluation condition expression - " + e.Message);
					_conditionResult = BELDAVIKProcessActionConditionResult.EvaluationError;
				}
			}
		}

        public BELDAVIKProcessActionResult ProcessAction()
        {

            this.LogFormat("Processing {0}: {1}", this.ActionType.ToString(), this.ActionName);

            // On this path the action's own condition and defaults are not applied;
            // ProfileProcAction checks each sub-action's condition instead.
            if (this.HasProfileProcessingSets)
            {
                this.Log(1, "NOTE: Profile Processing Directives Found - Performing profile processing...");
                foreach (BeldavikProfileProcParams ppParams in this._ProfileProcParams)
                {
                    this.Log(1, "ProfileProc: " + ppParams.Directive);
                }

                // Maps the mode to the target string handed to ProfilesProcessor. User mode passes
                // the user named in the directive.
                string ppTarget = "";
                switch (this.ProfileProcessingMode)
                {
                    case BeldavikProfileProcParams.ProfileProcMode.EveryUser: ppTarget = "EveryUser"; break;
                    case BeldavikProfileProcParams.ProfileProcMode.DefaultUser: ppTarget = "DefaultUser"; break;
                    case BeldavikProfileProcParams.ProfileProcMode.DefaultProfile: ppTarget = ".DEFAULT"; break;
                    case BeldavikProfileProcParams.ProfileProcMode.CurrentUser: ppTarget = "Current"; break;
                    case BeldavikProfileProcParams.ProfileProcMode.User: ppTarget = this.ProfileProcessingModeParameter; break;
                }

                // ProfileProcAction is called once per profile and Log receives
                // ProfilesProcessor's messages. The three service account names are passed along
                // as a list.
                ProfileProc ppmd = new ProfileProc(this.ProfileProcAction);
                ProfileProcLog ppl = new ProfileProcLog(this.Log);
                ProfilesProcessor pp = new ProfilesProcessor(ppmd, ppl, ppTarget, new string[] { "LOCAL SERVICE", "NETWORK SERVICE", "SYSTEM" }); 
                
                bool ppResult = pp.SmackEm();
                // The result is stored as "yes" or "no", and the return value as "True" or "False"
                // from the bool's text.
                this.SetResult(ppResult);
                this.SetReturnValue(""+ppResult);
            }

            else
            {
                // Skip returns Skipped and EvaluationError returns Failure without running
                // anything. Proceed falls through to the run.
                if (this.ConditionResult == BELDAVIKProcessActionConditionResult.Skip)
                {
                    return BELDAVIKProcessActionResult.Skipped;
                }
                else if (this.ConditionResult == BELDAVIKProcessActionConditionResult.EvaluationError)
                {
                    return BELDAVIKProcessActionResult.Failure;
                }

                // Apply action defaults
                foreach (BeldavikScriptActionParameter param in this.ActionDefinition.Parameters)
                {
                    if (!param.Required)
                    {
                        SetDefaultValue(param.Name, param.DefaultValue);
                    }
                }

                LogDebug(2, "Source Type = {0}", this.ActionDefinition.SourceType);
                switch (this.ActionDefinition.SourceType)
                {
                    case ActionSourceType.DotNetDll:
                        LogDebug(2, ".NET Source File = {0}", this.ActionDefinition.SourceFile);
                        LogDebug(2, "Function Path = " + this.ActionDefinition.FunctionPath);

                        // Engine variables are substituted first. A path that is still relative is
                        // then taken from the engine directory.
                        string sfPath = EngineParameters.ResolveEngineVariables(this.ActionDefinition.SourceFile);
                        if (!SiteTools.IsPathAbsolute(sfPath))
                        {
                            sfPath = SiteTools.JoinPath(EngineParameters.EngineDir, sfPath);
                        }
                        Assembly a = Assembly.LoadFrom(sfPath);

                        // FunctionPath must be exactly "Namespace;Class". For example,
                        // "Tools.Actions; CopyFile" trims to the type "Tools.Actions.CopyFile".
                        // The type lookup ignores case and throws if the type is not found.
                        string[] fp = this.ActionDefinition.FunctionPath.Split(';');
                        if (fp.Length != 2) throw new BeldavikScriptEngineException(string.Format("Invalid Function Path format for .NET DLL Action \"{0}\" in {1}; Function Path = {2}", this.ActionName, EngineParameters.ActionLibraryFile, this.ActionDefinition.FunctionPath));
                        string fpNamespace = fp[0].Trim();
                        string fpClass = fp[1].Trim();

                        LogDebug(2, "Namespace = \"{0}\"", fpNamespace);
                        LogDebug(2, "Class = \"{0}\"", fpClass);
                        Type t = a.GetType(String.Format("{0}.{1}", fpNamespace, fpClass), true, true);
                        LogDebug(2, "Type = " + t.ToString());
                        // The action class must have a constructor taking (BeldavikActionProcessor,
                        // BeldavikScriptAction) and derive from BeldavikScriptDotNetActionBase.
                        ConstructorInfo ci = t.GetConstructor(new Type[] { typeof(BeldavikActionProcessor), typeof(BeldavikScriptAction) });
                        LogDebug(2, "Contructor = " + ci.ToString());
                        LogDebug(2, "Invoking Constructor...");
                        BeldavikScriptDotNetActionBase instance = (BeldavikScriptDotNetActionBase)ci.Invoke(new object[] { this, this.ActionDefinition });
                        LogDebug(2, "Instance Type = " + instance.GetType().ToString());
                        LogDebug(2, "Calling Execute...");
                        // The instance receives this processor and can set values and the result
                        // through it.
                        instance.Execute();
                        break;

                    case ActionSourceType.Exe:
                    case ActionSourceType.Script:
                        // The program starts in the engine directory with no window. Its arguments
                        // name the session and the action, for example "SessionID=S1
                        // ActionID=ACTION-0007 ActionName=CopyFile".
                        string exePath = this.ActionDefinition.SourceFile;
                        string exeArgs = string.Format("SessionID={0} ActionID={1} ActionName={2}", EngineParameters.SessionName, this.ActionIDName, this.ActionDefinition.Name);
                        string exeDir = EngineParameters.EngineDir;
                        string exeWinConfig = "SW_HIDE";
                        bool exeCreateNoWindow = true;

                        string output = "";
                        int exitCode = -1;
                        bool started = false;
                        BeldavikExeProcess exe = new BeldavikExeProcess(exePath, exeArgs, exeDir, exeCreateNoWindow, exeWinConfig);

                        try
                        {
                            started = exe.StartProcess(out exitCode, out output, false, this.LogTag);
                        }
                        catch (Exception e)
                        {
                            started = false;
                            this.Log(e.Message, "ERROR: ");
                        }
                        // A start that throws or reports failure, or a nonzero exit code, forces
                        // the result to "no". After exit code 0, the result is whatever
                        // ResultSuccess value is already in the key.
                        if (!started || exitCode != 0)
                        {
                            this.SetResult(false);
                            Log("ERROR: Action failed to execute properly!");
                        }
                        break;
                }
            }

            // Both branches end here, and the outcome is read from the registry rather than from a
            // local variable.
            bool actionResult = this.GetResult();
            BELDAVIKProcessActionResult result = actionResult ? BELDAVIKProcessActionResult.Success : BELDAVIKProcessActionResult.Failure;

            // The return value is logged only when the action's return type is not Boolean.
            if (this.ActionDefinition.ReturnType != ActionReturnType.Boolean)
            {
                LogFormat("Return Value = \"{0}\"", this.GetReturnValue()); 
            }

            LogFormat("Result = {0} ({1})", actionResult, result);
            LogFormat("{0} Processing Complete!", this.ActionType);

            return result;
        }
		      
        #region Action Factories

        public static BeldavikActionProcessor CreateFromPipeLine(string type, string line)
        { 
            // The type name is parsed case-insensitively, so "function" gives Function.
            return BeldavikActionProcessor.CreateFromPipeLine((BeldavikActionProcessor.BeldavikActionType)Enum.Parse(typeof(BeldavikActionProcessor.BeldavikActionType), type, true), line);
        }
        
        public static BeldavikActionProcessor CreateFromPipeLine(BeldavikActionProcessor.BeldavikActionType type, string line)
		{
			// Built before the section check. When the line names a section, CreateFromSection
			// builds its own processor and the type passed here is not used.
			BeldavikActionProcessor dsaction = new BeldavikActionProcessor();
            dsaction._Type = type;
			string[] args = CommandLineArguments.SplitCommandLine(line);
			
			dsaction.DataLog("READ ACTION FROM PIPELINE: TYPE=\"{0}\" PARAMETERS=\"{1}\"",type, line);
            
            // A second argument "Section=Install" is lowercased and stripped to "install". In that
            // case the first argument is not used.
            if( args.Length > 1 && args[1].Trim().ToLower().StartsWith("section=") )
            {
                string section = args[1].Trim().ToLower().Replace("section=", "");
                return BeldavikActionProcessor.CreateFromSection(section);
            }
            else
            {
                dsaction._ActionName = args[0];
                // ActionName and ActionType are stored as values so GetValues includes them; the
                // sub-action constructor requires both.
                dsaction.SetActionValue("ActionName", dsaction.ActionName);
                dsaction.SetActionValue("ActionType", dsaction.ActionType.ToString());
                dsaction.DataLog("ACTION ID = {0}", dsaction.ActionIDName);
                dsaction.DataLog("ACTION NAME = {0}", dsaction.ActionName);
                dsaction.DataLog("ACTION TYPE = {0}", dsaction.ActionType);

                // The arguments after the name are parsed: named values are stored as given, and
                // switches as "yes" or "no".
                if (args.Length > 1)
                {
		            string[] subpa = new string[args.Length - 1];
                    System.Array.Copy(args, 1, subpa, 0, subpa.Length);

		            CommandLineArguments cmdln = new CommandLineArguments(subpa);
		            string[] names = cmdln.GetValueNames();
		            for (int i = 0; i < names.Length; i++)
		            {
			            dsaction.SetActionValue(names[i], cmdln.GetValue(names[i]));
                        dsaction.DataLog("ACTION PARAMETER VALUE: {0} = \"{1}\"", names[i], dsaction.GetActionValue(names[i]));
                    }
		            names = cmdln.GetSwitchNames();
		            for (int i = 0; i < names.Length; i++)
		            {
			            dsaction.SetActionValue(names[i], SiteTools.IIf( cmdln.GetSwitch(names[i]), "yes", "no"));
                        dsaction.DataLog("ACTION PARAMETER SWITCH: {0} = \"{1}\"", names[i], dsaction.GetActionValue(names[i]));  
                    }
                }
                return dsaction;
            }
 
		}

        public static BeldavikActionProcessor CreateFromSection(string section)
        {
            BeldavikActionProcessor dsaction = new BeldavikActionProcessor();
            return CreateFromSection(section, dsaction);
        }
        
        private static BeldavikActionProcessor CreateFromSection(string section, BeldavikActionProcessor dsaction)
        {
            
            string searchedpath = "";
            dsaction.DataLog("READ ACTION FROM SECTION = \"{0}\"", section);

            foreach (BeldavikActionProcessor.BeldavikActionType actiontype in Enum.GetValues(typeof(BeldavikActionProcessor.BeldavikActionType)))
            {
                searchedpath += string.Format("[{0}.{1}]|", section,actiontype.ToString());
                // The first enum member whose key exists in the section supplies the action name
                // and fixes the type.
                dsaction._ActionName = IniFile.GetValue(section, actiontype.ToString(), EngineParameters.ScriptFile, true, IniFile.ValueNotFound);
                dsaction.DataLog("[{0}.{1}] = {2}", section, actiontype.ToString(), dsaction._ActionName);
                if (dsaction._ActionName != IniFile.ValueNotFound)
                {
                    dsaction._Type = actiontype;
                    break;
                }
            }

            if (dsaction._ActionName == IniFile.ValueNotFound)
            {
                // "[install.Action]|[install.Function]|" becomes "[install.Action] OR
                // [install.Function]" in the error message.
                searchedpath = searchedpath.Trim(new char[] { '|' }).Replace("|", " OR ");
                throw new BeldavikScriptEngineException(string.Format("Required action parameter missing: {0} in {1}",searchedpath,EngineParameters.ScriptFile));
            }
            else
            {
                dsaction.SetActionValue("ActionName", dsaction.ActionName);
                dsaction.SetActionValue("ActionType", dsaction.ActionType.ToString());

                dsaction.DataLog("ACTION ID = {0}", dsaction.ActionIDName);
                dsaction.DataLog("ACTION NAME = {0}", dsaction.ActionName);
                dsaction.DataLog("ACTION TYPE = {0}", dsaction.ActionType);

                string[] keys = IniFile.GetKeysFromSection(section, EngineParameters.ScriptFile);
                foreach (string key in keys)
                {
                    // Every key except the one naming the type (compared case-insensitively)
                    // becomes a parameter. With "Action=CopyFile", for example, CopyFile is the
                    // name and "Action" is not stored.
                    if (key.ToLower() != dsaction.ActionType.ToString().ToLower())
                    {
                        dsaction.SetActionValue(key, IniFile.GetValue(section, key, EngineParameters.ScriptFile, true, ""));
                        dsaction.DataLog("ACTION PARAMETER: {0} = \"{1}\"", key, dsaction.GetActionValue(key));
                    }
                }
            }

            return dsaction;
        }

        #endregion //Action Factories

		#region Logging...

        public void Log(string message)
        {
            Log(0, message, "");
        }
        public void Log(string message, string prefix)
        {
            Log(0, message, prefix);
        }
        public void Log(int indent, string message)
        {
            Log(indent, message, "");
        }
        /// <summary>
        /// Each indent level adds three spaces in front of the prefix, and the action tag comes
        /// first. With indent 1 and "NOTE: ", the tag passed is "[ACTION-0007:CopyFile]    NOTE: ".
        /// </summary>
        public void Log(int indent, string message, string prefix)
        {
            if (indent > 0)
            {
                prefix = new string(' ', indent * 3) + prefix;
            }
            EngineParameters.SessionLog.Log(message, this._logTag + prefix);            
        }

        public void LogDebug(int level, string message)
        {
            EngineParameters.SessionLog.LogDebug(level, message);
        }
        public void LogDebug(int level, string message, params object[] formatArgs)
        {
            this.LogDebug(level, string.Format(message, formatArgs));
        }

        
        public void LogFormat(string message, params object[] formatArgs)
        {
            LogFormat(0, message, formatArgs);
        }

        public void LogFormat(int indent, string message, params object[] formatArgs)
        {
            Log(indent, string.Format(message, formatArgs));
        }


        public string LogTag
        {
            get { return _logTag; }
        }
        private string _logTag
        {
            get
            {
                // Gives "[ACTION-0007:CopyFile] "; _logIDTag below omits the name.
                return "[" + this.ActionIDName + ":" + _ActionName + "] ";
            }
        }
        private string _logIDTag
        {
            get
            {
                return "[" + this.ActionIDName + "] ";
            }
        }

        /// <summary>
        /// The message always goes through string.Format, so literal braces must be doubled even
        /// when no arguments are passed.
        /// </summary>
        public void DataLog(string message, params object[] formatArgs)
        {
            EngineParameters.DataLog.Log(string.Format(message, formatArgs), this._logIDTag);
        }

		#endregion Logging...

        
	}
}
