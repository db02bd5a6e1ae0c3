/*
 * Code-behind for a page that lists value sets and adds new ones. A MultiView switches between the
 * list and a form for a new value set. Page_Load checks view access and shows the add button only
 * to users who have the add permission. Inserting calls ValueSetManager.InsertValueSet; if it
 * succeeds, the page redirects to the details page for the new key, otherwise it shows an error
 * message about a duplicate key.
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
using System.Web.UI.WebControls.WebParts;


public class sudsManager : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    
    protected System.Web.UI.WebControls.Button buttonAddValueSet;
    
    protected System.Web.UI.WebControls.Panel panelAddValueSetButton;
    
    protected System.Web.UI.WebControls.GridView gvValueSets;
    
    protected System.Web.UI.WebControls.LinqDataSource dsValueSets;
    
    protected System.Web.UI.WebControls.View vwListValueSets;
    
    protected System.Web.UI.WebControls.TextBox textKey;
    
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
    
    protected System.Web.UI.WebControls.TextBox textName;
    
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
    
    protected System.Web.UI.WebControls.TextBox textDescription;
    
    protected System.Web.UI.WebControls.Button buttonInsertValueSet;
    
    protected System.Web.UI.WebControls.Button buttonCancel;
    
    protected System.Web.UI.WebControls.Label labelErrorMessage;
    
    protected System.Web.UI.WebControls.Panel panelErrorMessage;
    
    protected System.Web.UI.WebControls.View vwNewValueSet;
    
    /// <summary>
    /// The handlers use view index 0 for the list and index 1 for the new value set form.
    /// </summary>
    protected System.Web.UI.WebControls.MultiView mvValueSets;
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
    
    protected void Page_Load(object sender, System.EventArgs e) {
        // The access check runs before any other work in the request.
        SiteData.UserSiteAccess.AssertPageAccess(SitePermissions.SudsViewValueSets);

        // The error panel is hidden on each request, so the message appears only on the postback
        // where the insert failed.
        panelErrorMessage.Visible = false;

        // If no privileges, hide the add button so users don't try to take action.
        panelAddValueSetButton.Visible = SiteData.UserSiteAccess.HasPermission(SitePermissions.SudsAddValueSets);
    }
    
    protected void buttonAddValueSet_Click(object sender, System.EventArgs e) {
        mvValueSets.ActiveViewIndex = 1;
        // Focus puts the cursor in the key field once the form is shown.
        textKey.Focus();
    }
    
    protected void buttonCancel_Click(object sender, System.EventArgs e) {
        // Going back to the list does not clear the form's text boxes, so their values are still
        // there if the form is opened again.
        mvValueSets.ActiveViewIndex = 0;
    }
    
    protected void buttonInsertValueSet_Click(object sender, System.EventArgs e) {
        // The handler reads a false result as a key that already exists.
        bool success = ValueSetManager.InsertValueSet(textKey.Text, textName.Text, textDescription.Text);

        if (success)
        {
            // The redirect uses the same key text that was passed to the insert.
            SiteData.RedirectValueSetDetails(textKey.Text);
        }
        else
        {
            panelErrorMessage.Visible = true;
            labelErrorMessage.Text = "Value key already exists!  Please enter a unique value key.";
        }
    }
    
    protected void textKey_PreRender(object sender, System.EventArgs e) {
        // The attribute is set at PreRender, so it is added to each rendering of the box and calls
        // a client function named filterKey on every keypress.
        textKey.Attributes["onkeypress"] = "filterKey(event)";
    }
}
