using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;

/// <summary>
/// Utility class to encapsulate user access permissions
/// </summary>
public class SiteAccess
{
    #region Site Access Permissions

    /// <summary>
    /// Anonymous user identifier
    /// </summary>
    public const string Anonymous = "Anonymous";

    /// <summary>
    /// Returns true if the permissions mask is set with FullControl
    /// </summary>
    public bool HasFullControl
    {
        get
        {
            // Grants FullControl only when every FullControl bit is present, so a partial overlap
            // does not count.
            return (UserPermissions & SitePermissions.FullControl) == SitePermissions.FullControl;
        }
    }

    /// <summary>
    /// Gets the calculated permissions mask for difference permissions based on the NTUserID and groups
    /// </summary>
    public SitePermissions UserPermissions
    {
        get;
        private set;
    }

    /// <summary>
    /// Gets the NTUserID assocated with this instance
    /// </summary>
    public string NTUserID
    {
        get;
        private set;
    }

    /// <summary>
    /// Gets all NTGroups that the user has membership to
    /// </summary>
    public string[] NTGroups
    {
        get { return _ntGroups.ToArray(); }
    }

    #endregion

    #region Private Members

    private List<string> _ntGroups;

    #endregion

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    public SiteAccess()
    {
        // Initialize members
        UserPermissions = SitePermissions.NoPermissions;
        // Starts as Anonymous with no groups and NoPermissions, so every early return below leaves
        // a caller with no rights.
        NTUserID = Anonymous;
        _ntGroups = new List<string>();
    }

    /// <summary>
    /// Constructor that builds an instance based on a specified NT User ID
    /// </summary>
    public SiteAccess(WindowsIdentity wi) : this()
    {
        // If NULL idenity, then exit
        if (wi == null)
        {
            // The NTUserID becomes a marker string, which never equals a real user name, so the
            // cached session object is rebuilt on the next request.
            NTUserID = @"IDENDITY_IS_NULL";
            return;
        }

        if (wi.IsAnonymous)
        {
            // The suffix keeps this ID from matching any stored permission row, so no rights are
            // granted.
            NTUserID = wi.Name + @" (IsAnonymous)";
            return;
        }

        if (wi.IsAuthenticated == false)
        {
            NTUserID = wi.Name + @" (IsAuthenticated=False)";
            return;
        }

        NTUserID = NormalizeNTUserID(wi.Name);

        // Get all the NT Groups that the user is a member of
        try
        {
            foreach(IdentityReference idr in wi.Groups)
            {
                // Translate can throw for an unresolvable group SID; SiteData.UserSiteAccess catches
                // that and falls back to an anonymous instance.
                var ntAccount = (NTAccount)idr.Translate(typeof(NTAccount));
                _ntGroups.Add(ntAccount.Value);
            }
        }
        catch (NotImplementedException)
        {
            // The runtime can't list groups (Mono): only the user's own permission row counts.
        }

        // Every permission row is read and filtered in memory, because matching needs the group
        // list held in this object.
        using(var dc = new BELDAVIKSiteDataContext())
        {
            // Get list of all permissions for user NT ID and appropriate groups
            var permMasks = dc.sp_BELDAVIK_GetPermissions()
                .AsEnumerable()
                .Where(ps => IsNTUserIDMatch(ps.NTUserID))
                .Select(ps => ps.PermissionsMask)
                .ToArray();

            // OR the mask values together
            int mask = 0;
            // The masks of the user and of all matching groups are unioned, so a grant from any
            // source applies and no row can remove a bit; no match gives 0.
            foreach(var pmv in permMasks)
            {
                mask |= pmv;
            }

            // Save calculated permissions
            UserPermissions = (SitePermissions) mask;
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Returns true if the ntUserID (user or group) is equivant to the one listed in this instance
    /// </summary>
    public bool IsNTUserIDMatch(string ntUserID)
    {
        // Is (User ID) or (User ID is one of the Groups) then...
        return ntUserID.Equals(NTUserID, StringComparison.OrdinalIgnoreCase) ||
            _ntGroups.Contains(ntUserID, StringComparer.OrdinalIgnoreCase);

    }

    /// <summary>
    /// Returns true if the specified permission exists in the current permission mask
    /// </summary>
    public bool HasPermission(SitePermissions perm)
    {
        // FullControl satisfies every request; otherwise all bits of perm must be set, so a
        // combined flag value needs each part.
        return (HasFullControl || ((UserPermissions & perm) == perm));
    }

    /// <summary>
    /// Asserts that the current user has the specified permission. If permission does not exist
    /// then a site error is processed.
    /// </summary>
    public void AssertPermission(SitePermissions perm)
    {
        // This does not throw or return a result; what happens on failure is up to
        // SiteError.ProcessSiteError.
        if (!HasPermission(perm))
            SiteError.ProcessSiteError(@"The current user does not have the required permission!",
                string.Format("Current User = {0}\r\nPermission Required = {1}", NTUserID, perm.ToString()),
                null, SiteData.CurrentURL, false);
    }

    /// <summary>
    /// Checks permissions and, if permission fails, processes a site error
    /// reporting insufficient privileges for the requested page.
    /// </summary>
    public void AssertPageAccess(SitePermissions perm)
    {
        if (!HasPermission(perm))
            SiteError.ProcessSiteError(@"The current user does not have sufficient privileges to access the requested page!",
                string.Format("Current User = {0}\r\nPermission Required = {1}", NTUserID, perm.ToString()),
                null, SiteData.CurrentURL, false);
    }

    /// <summary>
    /// The following function ensures that the domain portion of the identity is UPPERCASE
    /// and the user name is in all lower case
    /// </summary>
    public static string NormalizeNTUserID(string ntid)
    {
        // Split user name from domain...
        var ndp = ntid.Split(new char[] { '\\' }, 2);

        // If split was successful, then set the domain to uppercase
        if (ndp.Length == 2)
            return ndp[0].ToUpper() + @"\" + ndp[1].ToLower();

        // Else just return the UserName in lowercase
        return ntid.ToLower();
    }

    /// <summary>
    /// Sets the user permissions
    /// </summary>
    public static void SetUserPermissions(string ntUserID, SitePermissions perms)
    {
        // We need set permission rights in order to do
        // actual set...
        SiteData.UserSiteAccess.AssertPermission(SitePermissions.EditPermissions);

        using(var dc = new BELDAVIKSiteDataContext())
        {
            // The ID is normalized before it is stored, so rows written here match IDs produced by
            // the constructor.
            dc.sp_BELDAVIK_SetPermissions(NormalizeNTUserID(ntUserID), (int) perms);
        }
    }

    /// <summary>
    /// Gets all defined AD user accounts
    /// </summary>
    public static BELDAVIKSiteUser[] GetSiteUsers()
    {
        using (var dc = new BELDAVIKSiteDataContext())
        {
            return dc.tb_BELDAVIK_SitePermissions
                .OrderBy(u => u.NTUserID)
                .Select(u => new BELDAVIKSiteUser()
                {
                    NTUserID = u.NTUserID,
                    Permissions = (SitePermissions)u.PermissionsMask,
                })
                .ToArray();
        }
    }

    /// <summary>
    /// Returns the permissions for the specified user, if no permissions are found
    /// then SitePermissions.NoPermissions is returned.
    /// </summary>
    public static SitePermissions GetUserPermissions(string ntUserID)
    {
        using (var dc = new BELDAVIKSiteDataContext())
        {
            // No row yields the default 0, which is returned as the cast of 0 rather than a
            // separate not-found value.
            var permMask = dc.tb_BELDAVIK_SitePermissions
                .Where(u => (u.NTUserID == ntUserID))
                .Select(u => u.PermissionsMask)
                .FirstOrDefault();

            return (SitePermissions) permMask;
        }
    }


    /// <summary>
    /// Deletes the specified user mapping
    /// </summary>
    public static void DeleteUser(string ntUserID)
    {
        // We need set permission rights in order to do
        // actual delete...
        SiteData.UserSiteAccess.AssertPermission(SitePermissions.EditPermissions);

        using (var dc = new BELDAVIKSiteDataContext())
        {
            dc.sp_BELDAVIK_DeleteUser(ntUserID);
        }
    }

    /// <summary>
    /// Returns true if the specified user exists
    /// </summary>
    public static bool UserExists(string ntUserID)
    {
        using (var dc = new BELDAVIKSiteDataContext())
        {
            // The exact comparison is left to the database, unlike the case-insensitive matching
            // in IsNTUserIDMatch.
            return dc.tb_BELDAVIK_SitePermissions.Where(u => (u.NTUserID == ntUserID)).Count() > 0;
        }
    }
    #endregion

    #region Permissions Options

    private const string SSK_PERMISSIONOPTIONS = @"SSK_PERMISSIONOPTIONS";

    public static BELDAVIKSitePermissionOptions PermissionOptions
    {
        get
        {
            // Options are loaded once per session and cached; database changes appear only in a
            // new session.
            var po = SiteData.SessionState[SSK_PERMISSIONOPTIONS] as BELDAVIKSitePermissionOptions;

            if (po == null)
            {
                po = new BELDAVIKSitePermissionOptions();
                SiteData.SessionState[SSK_PERMISSIONOPTIONS] = po;
            }

            return po;
        }
    }
    #endregion
}
