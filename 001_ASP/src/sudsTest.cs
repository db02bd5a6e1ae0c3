/*
 * Code-behind for a page that tests the site value lookup. The user picks a value set from a
 * drop-down list and types a computer name. The button then calls
 * BELDAVIKSudsTools.GetSiteValueByComputerName and shows the returned computer OU and site value
 * in a results panel. The page uses the same view permission as the value set manager page.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data.SqlClient;
using System.Web;
using System.Web.Caching;
using System.Web.DynamicData;
using System.Web.DynamicData.ModelProviders;
using System.Web.Profile;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.Adapters;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


public class sudsTest : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    
    protected System.Web.UI.WebControls.DropDownList dropValueSet;
    
    protected System.Web.UI.WebControls.ObjectDataSource dsValueSets;
    
    protected System.Web.UI.WebControls.TextBox textComputerName;
    
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
    
    protected System.Web.UI.WebControls.Button buttonGetSiteValueTest;
    
    protected System.Web.UI.WebControls.Label labelResultOU;
    
    protected System.Web.UI.WebControls.Label labelResultValue;
    
    protected System.Web.UI.WebControls.Panel panelResults;

    protected void Page_Load(object sender, System.EventArgs e) {
        SiteData.UserSiteAccess.AssertPageAccess(SitePermissions.SudsViewValueSets);
    }

    protected void buttonGetSiteValueTest_Click(object sender, System.EventArgs e) {
        // The drop-down list's selected value is passed as the value set, and the computer name is
        // trimmed first, so stray spaces around the name are removed.
        SiteValueResult svr = BELDAVIKSudsTools.GetSiteValueByComputerName(dropValueSet.SelectedValue, textComputerName.Text.Trim());

        // Display the results.
        panelResults.Visible = true;
        // The results panel is made visible only after a lookup, so it stays hidden until the
        // button is first clicked.
        labelResultOU.Text = svr.ComputerOU;
        labelResultValue.Text = svr.SiteValue;
    }

    /// <summary>
    /// These are the same typed profile and application accessors as on the other pages.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile {
        get {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }

    protected ASP.global_asax ApplicationInstance {
        get {
            return ((ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
}
