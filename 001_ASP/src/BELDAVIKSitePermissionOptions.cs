/*
 * Loads the site's permission options from a database view, ordered by OrderKey, and parses each
 * row's colon-separated data into grant and revoke values. PermissionsState keeps a
 * case-insensitive on/off flag per permission key. Its Clear method seeds every key with false,
 * taking the keys from SiteAccess.PermissionOptions, which caches the options in session state.
 * Constructing or clearing a PermissionsState therefore needs a current HTTP session.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Utility class that hold the information about permissions options defined
/// for the website.
/// </summary>
public class BELDAVIKSitePermission
{
    public string PermissionKey 
    {
        get;
        set;
    }

    public string PermissionName
    {
        get;
        set;
    }

    public int GrantValue
    {
        get;
        set;
    }

    public int RevokeValue
    {
        get;
        set;
    }

    public int RevokeOnGrantValue
    {
        get;
        set;
    }

    public int OrderKey
    {
        get;
        set;
    }

    public BELDAVIKSitePermission(string key, string name, string data, int orderKey)
    {
        PermissionKey = key;

        PermissionName = name;

        OrderKey = orderKey;

        // A data string "4:8:2" gives Grant 4, Revoke 8 and RevokeOnGrant 2. A string "4" gives
        // Grant 4 and Revoke 4, because Revoke defaults to Grant, and RevokeOnGrant 0.
        if (!data.IsNullOrEmpty())
        {
            int[] dataValues = SiteTools.SplitInt32List(data, @":");

            if (dataValues.Length >= 1)
            {
                GrantValue = dataValues[0];
                RevokeValue = GrantValue;
            }

            if (dataValues.Length >= 2)
            {
                RevokeValue = dataValues[1];
            }

            if (dataValues.Length >= 3)
            {
                RevokeOnGrantValue = dataValues[2];
            }
        }
    }
}

public class BELDAVIKSitePermissionOptions
{
    public BELDAVIKSitePermission[] PermissionOptions
    {
        get;
        private set;
    }

    public BELDAVIKSitePermission GetPermissionOption(string permKey)
    {
        // Keys are compared without regard to case. A key with no matching option returns null.
        return PermissionOptions
            .Where(po => po.PermissionKey.Equals(permKey, StringComparison.OrdinalIgnoreCase))
            .FirstOrDefault();
    }

    public BELDAVIKSitePermissionOptions()
    {
        // Build array from database
        using(var dc = new BELDAVIKSiteDataContext())
        {
            // ToArray reads the rows while the data context is still open, before the using block
            // disposes it.
            PermissionOptions = dc.vw_BELDAVIK_PermissionOptions
                .OrderBy(o => o.OrderKey)
                .Select(o => new BELDAVIKSitePermission(
                    o.PermKey, o.PermName, o.PermData, o.OrderKey
                ))
                .ToArray();
        }
    }
}

public class PermissionsState
{
    private Dictionary<string, bool> _state = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

    public PermissionsState()
    {
        Clear();
    }

    public bool GetState(string permKey)
    {
        // An unknown key reads as false instead of throwing.
        return (_state.ContainsKey(permKey) && _state[permKey]);
    }

    public bool SetState(string permKey, bool state)
    {
        _state[permKey] = state;
        return state;
    }

    public void Clear()
    {
        _state.Clear();

        // Each defined key starts as false, so GetState and the dictionary contents list every
        // option even before anything is set.
        foreach(var perm in SiteAccess.PermissionOptions.PermissionOptions)
        {
            _state[perm.PermissionKey] = false;
        }
    }
}
