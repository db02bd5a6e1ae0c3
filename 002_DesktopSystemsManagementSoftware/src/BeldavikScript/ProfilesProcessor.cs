using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using Microsoft.Win32;

namespace DesktopSystemsManagement.SoftwareDistribution.BeldavikScript
{
	/// <summary>
	/// Called once for each user profile; returns false when the profile failed.
	/// </summary>
	/// <param name="userKey">The profile's registry hive, e.g. HKEY_USERS\S-1-5-21-...</param>
	/// <param name="ntid">DOMAIN\user, or the bare user name when the SID can't be translated.</param>
	public delegate bool ProfileProc( string userKey, string ntid, string sid, bool isCurrentUser, string profileDir );

	public delegate void ProfileProcLog( string message );

	/// <summary>
	/// Runs a ProfileProc for the user profiles that a target names: EveryUser, DefaultUser,
	/// .DEFAULT, Current, or one user (DOMAIN\user or user). Profiles come from the registry's
	/// ProfileList; their hives are under HKEY_USERS.
	/// </summary>
	public class ProfilesProcessor
	{
		public const string ProfileListKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList";

		private ProfileProc _proc;
		private ProfileProcLog _log;
		private string _target;
		private string[] _excluded;

		public ProfilesProcessor( ProfileProc proc, ProfileProcLog log, string target, string[] excludedAccounts )
		{
			_proc = proc;
			_log = log;
			_target = target;
			_excluded = excludedAccounts;
		}

		/// <summary>
		/// Calls the ProfileProc for each profile of the target; true when every call is.
		/// </summary>
		public bool SmackEm()
		{
			switch ( _target.ToUpper() )
			{
				case ".DEFAULT":
					return Call( @"HKEY_USERS\.DEFAULT", ".DEFAULT", ".DEFAULT", false, "" );
				case "DEFAULTUSER":
					return Call( @"HKEY_USERS\.DEFAULT", "Default User", ".DEFAULT", false,
						Convert.ToString( Registry.GetValue( ProfileListKey, "Default", "" ) ) );
			}

			bool result = true;
			RegistryKey list = SiteTools.RegGetRegistryKey( ProfileListKey, false );
			if ( list == null )
			{
				_log( "No user profiles found: " + ProfileListKey );
				return true;
			}

			foreach ( string sid in list.GetSubKeyNames() )
			{
				string profileDir = Convert.ToString( Registry.GetValue( SiteTools.JoinPath( ProfileListKey, sid ), "ProfileImagePath", "" ) );
				string ntid = GetAccountName( sid, profileDir );
				string user = ntid.Substring( ntid.LastIndexOf( '\\' ) + 1 );
				bool current = SiteTools.StringsEqual( user, Environment.UserName );

				if ( SiteTools.StringArrayContains( user, _excluded ) || SiteTools.StringArrayContains( ntid, _excluded ) )
					continue;
				bool named = SiteTools.StringsEqual( _target, "Current" ) ? current : SiteTools.StringArrayContains( _target, "EveryUser", ntid, user );
				if ( !named )
					continue;

				result &= Call( SiteTools.JoinPath( "HKEY_USERS", sid ), ntid, sid, current, profileDir );
			}
			list.Close();

			return result;
		}

		private bool Call( string userKey, string ntid, string sid, bool current, string profileDir )
		{
			_log( string.Format( "Profile: {0} ({1}) {2}", ntid, sid, profileDir ) );
			return _proc( userKey, ntid, sid, current, profileDir );
		}

		/// <summary>
		/// DOMAIN\user of the SID; where the system can't translate it, the profile folder's name,
		/// which Windows names after the user.
		/// </summary>
		private static string GetAccountName( string sid, string profileDir )
		{
			try
			{
				return new SecurityIdentifier( sid ).Translate( typeof( NTAccount ) ).Value;
			}
			catch
			{
				return Path.GetFileName( profileDir.TrimEnd( '\\', '/' ).Replace( '\\', '/' ) );
			}
		}
	}
}
