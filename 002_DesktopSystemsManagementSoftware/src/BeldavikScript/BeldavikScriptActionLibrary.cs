using System;
using System.Collections.Generic;

namespace DesktopSystemsManagement.SoftwareDistribution.BeldavikScript
{
	/// <summary>
	/// Where the code of an action comes from.
	/// </summary>
	public enum ActionSourceType
	{
		DotNetDll,
		Exe,
		Script
	}

	/// <summary>
	/// What an action returns in its ReturnValue.
	/// </summary>
	public enum ActionReturnType
	{
		Boolean,
		String
	}

	/// <summary>
	/// One parameter of an action definition.
	/// </summary>
	[Serializable]
	public class BeldavikScriptActionParameter
	{
		public string Name { get; set; }
		public bool Required { get; set; }
		public string DefaultValue { get; set; }
	}

	/// <summary>
	/// The definition of an action in the action library: its parameters and where its code is.
	/// </summary>
	[Serializable]
	public class BeldavikScriptAction
	{
		public string Name { get; set; }
		public ActionSourceType SourceType { get; set; }
		/// <summary>
		/// The DLL or program; a relative path is taken from the engine directory.
		/// </summary>
		public string SourceFile { get; set; }
		/// <summary>
		/// "Namespace;Class" of a .NET DLL action.
		/// </summary>
		public string FunctionPath { get; set; }
		public ActionReturnType ReturnType { get; set; }
		public BeldavikScriptActionParameterCollection Parameters { get; set; }

		public BeldavikScriptAction()
		{
			Parameters = new BeldavikScriptActionParameterCollection();
		}
	}

	/// <summary>
	/// The action library: every action the engine can run, read from an XML file.
	/// </summary>
	[Serializable]
	public class BeldavikScriptActionLibrary
	{
		public List<BeldavikScriptAction> Actions { get; set; }

		public BeldavikScriptActionLibrary()
		{
			Actions = new List<BeldavikScriptAction>();
		}

		public static BeldavikScriptActionLibrary OpenLibrary( string file )
		{
			return (BeldavikScriptActionLibrary)XmlSerialization.ReadXmlFileToObject( typeof( BeldavikScriptActionLibrary ), null, file );
		}

		/// <summary>
		/// Finds an action by name, ignoring case; throws when the library has none of that name.
		/// </summary>
		public BeldavikScriptAction GetAction( string name )
		{
			foreach ( BeldavikScriptAction a in Actions )
			{
				if ( string.Equals( a.Name, name, EngineParameters.NoCaseComparison ) ) return a;
			}

			throw new BeldavikScriptEngineException( "Action \"" + name + "\" is not defined in the action library." );
		}
	}
}
