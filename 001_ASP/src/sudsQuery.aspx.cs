using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;

public partial class sudsQuery : System.Web.UI.Page, IRequiresSessionState
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string valueKey = Request.QueryString["valueKey"];
        string compName = Request.QueryString["computerName"];

        // does the query have computername
        if (valueKey.HasValue() && compName.HasValue())
        {   // Resolve valueset and cast to a SiteValueResult and return
            // Both query values must be non-empty. Otherwise the page skips this block and renders
            // its normal markup.
            SiteValueResult siteValue = BELDAVIKSudsTools.GetSiteValueByComputerName(valueKey, compName);

            // Build Html response for client and give TXT/HTML response
            Response.Clear();
            // Plain key=value lines, one field per line, for clients that read the response as
            // text.
            Response.ContentType = "text/plain";
            Response.Output.WriteLine("ComputerName={0}", compName);
            Response.Output.WriteLine("ComputerOU={0}", siteValue.ComputerOU);
            Response.Output.WriteLine("ValueKey={0}", siteValue.ValueKey);
            Response.Output.WriteLine("ValueName={0}", siteValue.ValueName);
            Response.Output.WriteLine("SiteValue={0}", siteValue.SiteValue);
            // Ends the response here so no page markup follows the text lines.
            Response.End();
        }
        // if not return
    }
}
