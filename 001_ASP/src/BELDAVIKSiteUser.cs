/// <summary>
/// Holds an NT user or group ID together with its permissions mask.
/// </summary>
public class BELDAVIKSiteUser
{
    public string NTUserID
    {
        get;
        set;
    }

    public SitePermissions Permissions
    {
        get;
        set;
    }
}
