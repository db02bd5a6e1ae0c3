using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.SessionState;

public partial class siteError : System.Web.UI.Page, IRequiresSessionState
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // check and dump site error from SiteData
        SiteError siteError = SiteData.GetSiteError();
        bool isAdminUser = false;

        // Is user an admin?
        try
        {
            // If this fails, isAdminUser stays false and only the restricted details are shown.
            isAdminUser = SiteData.UserSiteAccess.HasFullControl;
        }
        catch
        {
            // swallow any errors or problems with determining access
        }

        // When no error is stored, the page shows no error details.
        if (siteError != null)
        {
            try
            {
                // show extended error info to admins
                literalErrorDetails.Text =
                    (isAdminUser)
                        ? siteError.GetHtmlTable(showExtendedErrorInfo: true)
                            : siteError.GetHtmlTable(showExtendedErrorInfo: false);
            }
            catch
            {
                // If building the restricted table fails, the extended table is shown instead,
                // whatever the user's access.
                literalErrorDetails.Text = siteError.GetHtmlTable(showExtendedErrorInfo: true);
            }

            // must be handled and retrieved only once
            SiteData.ClearSiteError();
        }
    }
}
