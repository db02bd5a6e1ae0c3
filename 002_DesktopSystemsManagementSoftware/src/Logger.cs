using System;
using System.IO;
using DesktopSystemsManagement.SoftwareDistribution.BeldavikScript;

namespace DesktopSystemsManagement.SoftwareDistribution
{
	/// <summary>
	/// Appends timestamped lines to a log file, making its folder when needed.
	/// </summary>
	public class Logger
	{
		private static readonly object _lock = new object();

		/// <summary>
		/// Full path of the file this logger appends to.
		/// </summary>
		public string LogFile { get; private set; }

		public Logger( string file )
		{
			LogFile = file;
		}

		public void Log( string message )
		{
			Log( message, "" );
		}

		/// <summary>
		/// Writes "yyyy-MM-dd HH:mm:ss prefixmessage" as one line.
		/// </summary>
		public void Log( string message, string prefix )
		{
			lock ( _lock )
			{
				string dir = Path.GetDirectoryName( LogFile );
				if ( !SiteTools.IsStringNullOrEmpty( dir ) && !Directory.Exists( dir ) )
					Directory.CreateDirectory( dir );

				File.AppendAllText( LogFile, DateTime.Now.ToString( "yyyy-MM-dd HH:mm:ss" ) + " " + prefix + message + Environment.NewLine );
			}
		}

		public void LogFormat( string format, params object[] formatArgs )
		{
			Log( string.Format( format, formatArgs ) );
		}

		/// <summary>
		/// Writes the message only when level is at or below the engine's debug level.
		/// </summary>
		public void LogDebug( int level, string message )
		{
			if ( level <= EngineParameters.DebugLevel )
				Log( message, "DEBUG: " );
		}
	}
}
