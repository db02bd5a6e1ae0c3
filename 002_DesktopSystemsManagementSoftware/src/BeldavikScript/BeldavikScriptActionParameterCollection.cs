using System;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.XPath;

namespace DesktopSystemsManagement.SoftwareDistribution.BeldavikScript
{
	/// <summary>
	/// List of BeldavikScriptActionParameter objects.
	/// </summary>
	[Serializable]
	public class BeldavikScriptActionParameterCollection : List<BeldavikScriptActionParameter>
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public BeldavikScriptActionParameterCollection()
		{
		}

		/// <summary>
		/// Gets the first parameter in the list that matches the provided name.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public BeldavikScriptActionParameter GetParameter( string name )
		{
			foreach ( BeldavikScriptActionParameter p in this )
			{
				// Names match without regard to case. With duplicate names, only the first entry
				// is ever returned.
				if ( string.Equals( p.Name, name, StringComparison.OrdinalIgnoreCase ) ) return p;
			}

			// Callers must handle null when no parameter has the name.
			return null;
		}

		/// <summary>
		/// Gets listing of all parameter names.
		/// </summary>
		/// <returns></returns>
		public string[] GetParameterNames()
		{
			List<string> rval = new List<string>();

			foreach ( BeldavikScriptActionParameter p in this )
			{
				rval.Add( p.Name );
			}

			return rval.ToArray();
		}
	}
}
