/*
 * Exposes SOAP web methods that pass their arguments to BELDAVIKSudsTools and return its result: a
 * site value looked up by computer name, either as a bare string or as a full SiteValueResult; a
 * site value looked up by an OU path the caller supplies; or just a computer's OU path.
 */
using System.Web;
using System.Web.Services;

[WebService(Namespace = "http://dsmscript.example/")]
[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
public class BELDAVIKCentralizedServices : System.Web.Services.WebService
{

    [WebMethod]
    public string GetSiteValue(string valueKey, string computerName)
    {
        // Only the SiteValue string is returned, so a failure comes back as one of the
        // BELDAVIKSudsTools marker strings rather than an error.
        return BELDAVIKSudsTools.GetSiteValueByComputerName(valueKey, computerName).SiteValue;
    }

    [WebMethod]
    public SiteValueResult GetSiteValueResult(string valueKey, string computerName)
    {
        return BELDAVIKSudsTools.GetSiteValueByComputerName(valueKey, computerName);
    }

    [WebMethod]
    public SiteValueResult GetSiteValueResultByOU(string valueKey, string ou)
    {
        return BELDAVIKSudsTools.GetSiteValueByComputerOU(valueKey, ou);
    }

    [WebMethod]
    public string GetComputerOU(string computerName)
    {
        return BELDAVIKSudsTools.GetComputerOU(computerName);
    }

   
}
