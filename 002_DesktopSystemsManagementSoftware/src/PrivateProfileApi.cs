using System;
using System.Runtime.InteropServices;

namespace DesktopSystemsManagement.SoftwareDistribution
{
	/// <summary>
	/// Processes the data of an INI pipe reference [TAG:Data] and returns the text that replaces it.
	/// </summary>
	public delegate string IniPipeProcessorProc( string tag, string data );

	/// <summary>
	/// Rewrites an INI value before the IniFile resolves its variables and references.
	/// </summary>
	public delegate string StringResolversProc( string value );

	/// <summary>
	/// The Windows API calls that read and write INI files.
	/// </summary>
	internal static class PrivateProfileApi
	{
		[DllImport( "kernel32.dll" )]
		public static extern int GetPrivateProfileString( string section, string key, string defaultValue,
			IntPtr returnedString, int size, string file );

		[DllImport( "kernel32.dll" )]
		public static extern bool WritePrivateProfileString( string section, string key, string value, string file );
	}
}
