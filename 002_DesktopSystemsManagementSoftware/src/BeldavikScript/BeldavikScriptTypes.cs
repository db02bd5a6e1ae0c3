using System;

namespace DesktopSystemsManagement.SoftwareDistribution.BeldavikScript
{
	/// <summary>
	/// A problem of the engine itself or of its installation; the script can't go on.
	/// </summary>
	public class BeldavikScriptEngineException : Exception
	{
		public BeldavikScriptEngineException( string message ) : base( message )
		{
		}

		public BeldavikScriptEngineException( string message, Exception innerException ) : base( message, innerException )
		{
		}
	}

	/// <summary>
	/// A script or action error that fails the current action.
	/// </summary>
	public class BeldavikScriptFailureException : Exception
	{
		public BeldavikScriptFailureException( string message ) : base( message )
		{
		}
	}

	/// <summary>
	/// Outcome of an action's Condition.
	/// </summary>
	public enum BELDAVIKProcessActionConditionResult
	{
		Unresolved,
		Proceed,
		Skip,
		EvaluationError
	}

	/// <summary>
	/// Outcome of processing an action.
	/// </summary>
	public enum BELDAVIKProcessActionResult
	{
		Success,
		Failure,
		Skipped
	}
}
