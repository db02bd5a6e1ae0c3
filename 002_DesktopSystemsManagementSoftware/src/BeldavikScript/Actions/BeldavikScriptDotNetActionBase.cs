using System;
using System.Linq;
using DesktopSystemsManagement.SoftwareDistribution.BeldavikScript.Actions;

namespace DesktopSystemsManagement.SoftwareDistribution.BeldavikScript.Actions
{
	/// <summary>
	/// Used by custom-built .NET BELDAVIK Actions.  Custom actions are independently-defined
	/// BELDAVIK Actions that do not take advantage of the series of generic actions that are built
	/// into the BELDAVIK Script Engine itself.
	/// </summary>
	public abstract class BeldavikScriptDotNetActionBase
	{
		/// <summary>
		/// Defines the behavior of this action.  This function must be overridden by any class that
		/// inherits this class.
		/// </summary>
		public abstract void Execute();

		/// <summary>
		/// Access the BeldavikActionProcessor that is performing the action.
		/// </summary>
		public BeldavikActionProcessor ActionProcessor
		{
			get { return _ap; }
		}

		/// <summary>
		/// Access the BeldavikScriptAction used in the action definition.
		/// </summary>
		public BeldavikScriptAction ActionDefinition
		{
			get { return _dsa; }
		}

		/// <summary>
		/// Name of the session for BELDAVIK Script
		/// </summary>
		public string SessionName
		{
            get
            {
                return EngineParameters.SessionName;
            }
		}

		/// <summary>
		/// Name combined with the current ActionID for the same information used within a SessionName.
		/// </summary>
		public string ActionIDName
		{
			get { return _ap.ActionIDName; }
		}

		/// <summary>
		/// Retrieves the value of a parameter for an action from its definition.
		/// </summary>
		/// <param name="paramName"></param>
		/// <returns></returns>
		public string GetParameterValue( string paramName )
		{
			// By default the value is logged to the session and is not hidden.
			return GetParameterValue( paramName, true, false );
		}

		/// <summary>
		/// Retrieves the value of a parameter for an action from its definition.
		/// </summary>
		/// <param name="logSession"></param>
		/// <param name="paramName"></param>
		/// <returns></returns>
		public string GetParameterValue( string paramName, bool logSession )
		{
			return GetParameterValue( paramName, logSession, false );
		}

		/// <summary>
		/// Retrieves the value of a parameter for an action from its definition.
		/// </summary>
		/// <param name="logSession"></param>
		/// <param name="paramName"></param>
		/// <returns></returns>
		public string GetParameterValue( string paramName, bool logSession, bool hideValue )
		{
			//Retrieve the value from the action processor
			string value = _ap.GetActionValue( paramName );

			//Check if the action has been set yet.
			if ( value == null )
			{
				// If paramName is not in the action definition, GetParameter returns null and the
				// next line throws NullReferenceException.
				BeldavikScriptActionParameter param = _dsa.Parameters.GetParameter( paramName );

				//If the parameter is required, but was not specified, throw a failure
				//and exit the action.
				if ( param.Required )
				{
					throw new BeldavikScriptFailureException( string.Format( "Required parameter value missing for action:\r\n" +
						"\tAction ID={0}\r\n" +
						"\tAction Name={1}\r\n" +
						"\tParameter Name={2}", ActionIDName, _dsa.Name, paramName ) );
				}

				//If it's not required and it's missing, log it, and if the session logging is established
				//already, log it to the session.
				DataLog( "GetParameterValue: {0} = \"{1}\" (Default Value)", paramName, _hideValue( hideValue, param.DefaultValue ) );
				// The data log always records the value. The session log gets it only when
				// logSession is true, and hideValue masks the value in both.
				if ( logSession )
					LogFormat( "Parameter: {0} = \"{1}\" (Default Value)", paramName, _hideValue( hideValue, param.DefaultValue ) );

				return param.DefaultValue;
			}
			else
			{
				//Otherwise return the value.
				DataLog( "GetParameterValue: {0} = \"{1}\"", paramName, _hideValue( hideValue, value ) );
				if ( logSession )
					LogFormat( "Parameter: {0} = \"{1}\"", paramName, _hideValue( hideValue, value ) );

				return value;
			}
		}

		/// <summary>
		/// Returns a string - either that value to display, or the string "(Value Hidden)"
		/// </summary>
		/// <param name="hide"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		private string _hideValue( bool hide, string value )
		{
			if ( hide )
			{
				return "(Value Hidden)";
			}
			else
			{
				return value;
			}
		}

		/// <summary>
		/// Retrieves the default value of a parameter for an action from its
		/// definition.
		/// </summary>
		/// <param name="paramName"></param>
		/// <returns></returns>
		public string GetDefaultValue( string paramName )
		{
			return _dsa.Parameters.GetParameter( paramName ).DefaultValue;
		}

		/// <summary>
		/// Sets the ReturnValue for the current action.
		/// </summary>
		/// <param name="value"></param>
		public void SetReturnValue( string value )
		{
			SetReturnValue( value, false );
		}

		/// <summary>
		/// Sets the ReturnValue for the current action.
		/// </summary>
		/// <param name="value"></param>
		public void SetReturnValue( string value, bool hideValue )
		{
			DataLog( "SetReturnValue = \"{0}\"", _hideValue( hideValue, value ) );
			_ap.SetReturnValue( value );
		}

		/// <summary>
		/// Sets the success/failure result for the current action.
		/// </summary>
		/// <param name="success"></param>
		public void SetResult( Boolean success )
		{
			//If the return value has not been set yet, set it.
			//Otherwise it's a custom return value and should be left alone..
			string rv = _ap.GetReturnValue();
			// A null return value means none has been set. Only then is "True" or "False" written,
			// so a custom return value set earlier is kept.
			if ( rv == null )
			{
				SetResult( success, true );
			}
			else
			{
				SetResult( success, false );
			}
		}

		/// <summary>
		/// Sets the success/failure result for the current action.
		/// </summary>
		/// <param name="success"></param>
		public void SetResult( Boolean success, Boolean setValue )
		{
			if ( setValue )
			{
				// bool.ToString gives "True" or "False", capitalized.
				SetReturnValue( success.ToString() );
			}

			DataLog( "SetResult = {0}", success.ToString() );
			_ap.SetResult( success );
		}

		/// <summary>
		/// Stores a reference to the action processor running this action.
		/// </summary>
		private BeldavikActionProcessor _ap = null;

		/// <summary>
		/// Stores a reference to the action definition used when executing this action.
		/// </summary>
		private BeldavikScriptAction _dsa = null;

		/// <summary>
		/// Requires a valid BeldavikActionProcessor and BeldavikScriptActionDefinition for this action.
		/// 
		/// **NOTE**
		/// Subclasses of BeldavikScriptDotNetActionBase must also include a copy of the default constructor
		/// so the exe running the action knows what it is looking for:  
		/// 
		/// public ActionNameHere( BeldavikActionProcessor ap )
		///		:base( ap, BeldavikActionLibrary.FindAction( typeof(ActionNameHere).Namespace + ".DefaultActionName" ) )
		/// {
		///		Optionally you can add to this constructor if you want to override
		///		the default action definition with a custom one with parameter values loaded
		///		beforehand, etc.  This constructor is used by both the BELDAVIK Service Host and
		///		BELDAVIK Script Engine.  Both of them fully support both this (somewhat) custom
		///		classes and inherited BELDAVIK Actions!
		/// 
		/// }
		/// </summary>
		/// <param name="ap"></param>
		/// <param name="dsa"></param>
		protected BeldavikScriptDotNetActionBase( BeldavikActionProcessor ap, BeldavikScriptAction dsa )
		{
			// Neither argument is checked for null. The members that use them would throw on first
			// use instead.
			_ap = ap;
			_dsa = dsa;
		}

		/// <summary>
		/// Passes a Log message to the BELDAVIK Script Engine session log.
		/// </summary>
		/// <param name="message"></param>
		public void Log( string message )
		{
			Log( 0, message, "" );
		}

		/// <summary>
		/// Passes a Log message to the BELDAVIK Script Engine session log with the given prefix.
		/// Prefixes exist to add things like "ERROR:" or "DEBUG:" to the log line.
		/// </summary>
		/// <param name="message"></param>
		public void Log( string message, string prefix )
		{
			Log( 0, message, prefix );
		}


		/// <summary>
		/// Passes the Log message to the BELDAVIK Script Engine session log.
		/// Includes the number of tabs to use in the file.
		/// </summary>
		/// <param name="indent"></param>
		/// <param name="message"></param>
		public void Log( int indent, string message )
		{
			Log( indent, message, "" );
		}

		/// <summary>
		/// Passes the Log message to the BELDAVIK Script Engine session log.
		/// Includes the number of tabs to use in the file.
		/// </summary>
		/// <param name="indent"></param>
		/// <param name="message"></param>
		public void Log( int indent, string message, string prefix )
		{
			_ap.Log( indent, message, prefix );
		}

		/// <summary>
		/// Passes a Log message to the BELDAVIK Script Engine session log.
		/// </summary>
		/// <param name="message"></param>
		public void LogFormat( string message, params object[] formatArgs )
		{
			LogFormat( 0, message, formatArgs );
		}

		/// <summary>
		/// Passes the Log message to the BELDAVIK Script Engine session log.
		/// Includes the number of tabs to use in the file.
		/// </summary>
		/// <param name="indent"></param>
		/// <param name="message"></param>
		public void LogFormat( int indent, string message, params object[] formatArgs )
		{
			// The message is always used as a format string, so literal braces in it must be
			// doubled.
			_ap.Log( indent, string.Format( message, formatArgs ) );
		}

		/// <summary>
		/// Passes a message to the DataLog.  Does NOT log it to the main BELDAVIKScript engine session
		/// log!  That is performed automatically anyway whenever using the SetResult or SetReturnValue
		/// methods.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="formatArgs"></param>
		public void DataLog( string message, params object[] formatArgs )
		{
			_ap.DataLog( message, formatArgs );
		}
	}
}
