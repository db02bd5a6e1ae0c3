/// <summary>
/// Expanded information result that is used when running the GetSiteValue Web Method.
/// It starts with GetComputerOU, computes the SiteValue for the specified SUDS key, and returns
/// all this information back to the calling client.
/// </summary>
public class SiteValueResult
{
    /// <summary>
    /// Gets the computer OU path as retrieved by Active Directory
    /// </summary>
    public string ComputerOU
    {
        get;
        set;
    }

    /// <summary>
    /// Gets the SUDS Site Value based on the specified SUDS Key and computer's OU path
    /// </summary>
    public string SiteValue
    {
        get;
        set;
    }

    /// <summary>
    /// Gets the VALUE-KEY that was used to compute the SUDS Site Value.
    /// </summary>
    public string ValueKey
    {
        get;
        set;
    }

    /// <summary>
    /// Gets the display name (value name)
    /// </summary>
    public string ValueName
    {
        get;
        set;
    }

    /// <summary>
    /// Helper to set sitevalue
    /// </summary>
    public SiteValueResult SetSiteValue(string siteValue)
    {
        SiteValue = siteValue;

        // Returns this so callers can set the value and return in one statement.
        return this;
    }
}
