/*
 * Diagnostic page limited to users with full control. On load it writes identity and permission
 * values as HTML lines into a label, or writes the exception text there instead if reading them
 * fails. One button binds the rows from the permissions stored procedure to a grid and writes any
 * exception into the same label. Another button throws an exception to exercise error handling.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Web.SessionState;



public partial class testPage : System.Web.UI.Page, IRequiresSessionState
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // The access check runs before any identity data is gathered or written.
        SiteData.UserSiteAccess.AssertPageAccess(SitePermissions.FullControl);

        using (StringWriter sw = new StringWriter())
        {
            // Each WriteLine ends in an HTML break, so the label shows one value per line.
            sw.NewLine = "<br/>\r\n";
            try
            {   // Get Full Identity and Site User Access
                sw.WriteLine("HttpContext.Current.User.Identity.Name = {0}",
                             HttpContext.Current.User.Identity.Name);
                sw.WriteLine("HttpContext.Current.User.Identity.IsAuthenticated = {0}",
                             HttpContext.Current.User.Identity.IsAuthenticated);
                sw.WriteLine("HttpContext.Current.User.Identity.AuthenticationType = {0}",
                             HttpContext.Current.User.Identity.AuthenticationType);
                sw.WriteLine("SiteData.CurrentIdentity.IsAnonymous = {0}",
                             SiteData.CurrentIdentity.IsAnonymous);
                sw.WriteLine("SiteData.CurrentIdentity.IsAuthenticated = {0}",
                             SiteData.CurrentIdentity.IsAuthenticated);
                sw.WriteLine("SiteData.CurrentIdentity.Name = {0}",
                             SiteData.CurrentIdentity.Name);
                sw.WriteLine("SiteData.NTUserID = {0}",
                             SiteData.NTUserID);
                sw.WriteLine("SiteData.UserSiteAccess.UserPermissions = {0}",
                             SiteData.UserSiteAccess.UserPermissions.ToString());
            }
            catch(Exception ex)
            {
                // The exception text is split on newlines, and TrimEnd drops the leftover carriage
                // returns. Spaces become non-breaking spaces, so stack trace indentation survives
                // HTML whitespace collapsing.
                ex.ToString().Split('\n').ToList().ForEach(l =>
                                                               {
                                                                   sw.WriteLine( l.TrimEnd().Replace(" ", "&nbsp;") );
                                                               });
                
            }
            // This runs after success or failure, so the label shows either the values or the
            // exception lines.
            labelIdentityData.Text = sw.ToString();
        }
    }

    protected void buttonAccessDataBase_Click(object sender, EventArgs e)
    {
        using (StringWriter sw = new StringWriter())
        {
            sw.NewLine = "<br/>\r\n";
            try
            {   // Get Full Identity and Site User Access

                using (BELDAVIKSiteDataContext ctx = new BELDAVIKSiteDataContext())
                {
                    // DataBind reads the results inside the using block, before the context is
                    // disposed.
                    gvText.DataSource = ctx.sp_BELDAVIK_GetPermissions().Select(p => p);
                    gvText.DataBind();
                }

            }
            catch (Exception ex)
            {
                // Unlike Page_Load, the exception text is written as one block without escaping
                // spaces.
                sw.WriteLine(ex.ToString());
                labelIdentityData.Text = sw.ToString();
            }
        }
    }

    protected void buttonGenerateError_Click(object sender, EventArgs e)
    {
        throw new Exception("This is a test of the exception handling routine.");
    }
}
