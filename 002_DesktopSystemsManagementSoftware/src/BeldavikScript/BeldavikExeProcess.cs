using System;
using System.Diagnostics;

namespace DesktopSystemsManagement.SoftwareDistribution.BeldavikScript
{
	/// <summary>
	/// Starts a program for the engine: an Exe action, which is waited on for its exit code, or a
	/// helper such as the tray balloon, which is left running.
	/// </summary>
	public class BeldavikExeProcess
	{
		private string _file;
		private string _arguments;
		private string _workingDir;
		private bool _waitOnReturn;
		private ProcessWindowStyle _windowStyle;

		/// <param name="windowStyle">A ShowWindow name: SW_HIDE or SW_SHOWNORMAL.</param>
		public BeldavikExeProcess( string file, string arguments, string workingDir, bool waitOnReturn, string windowStyle )
		{
			_file = file;
			_arguments = arguments;
			_workingDir = workingDir;
			_waitOnReturn = waitOnReturn;
			_windowStyle = SiteTools.StringsEqual( windowStyle, "SW_HIDE" ) ? ProcessWindowStyle.Hidden : ProcessWindowStyle.Normal;
		}

		/// <summary>
		/// Starts the program and returns whether it started. When waiting on it, exitCode and output
		/// (standard output and error, unless started through the shell) are filled in; otherwise
		/// exitCode stays -1. Start errors are thrown.
		/// </summary>
		public bool StartProcess( out int exitCode, out string output, bool useShellExecute, string logTag )
		{
			exitCode = -1;
			output = "";

			ProcessStartInfo psi = new ProcessStartInfo( _file, _arguments );
			psi.WorkingDirectory = _workingDir;
			psi.WindowStyle = _windowStyle;
			psi.CreateNoWindow = ( _windowStyle == ProcessWindowStyle.Hidden );
			psi.UseShellExecute = useShellExecute;
			bool capture = _waitOnReturn && !useShellExecute;
			psi.RedirectStandardOutput = capture;
			psi.RedirectStandardError = capture;

			EngineParameters.SessionLog.Log( string.Format( "Starting process: \"{0}\" {1}", _file, _arguments ), logTag );
			using ( Process p = Process.Start( psi ) )
			{
				if ( p == null ) return false;
				if ( _waitOnReturn )
				{
					if ( capture )
					{
						var error = p.StandardError.ReadToEndAsync();
						output = p.StandardOutput.ReadToEnd() + error.Result;
					}
					p.WaitForExit();
					exitCode = p.ExitCode;
					EngineParameters.SessionLog.Log( string.Format( "Process exit code: {0}", exitCode ), logTag );
				}
			}

			return true;
		}
	}
}
