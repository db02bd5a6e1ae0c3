using System;
using System.Linq;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.SessionState;

public partial class valueSetDetails : System.Web.UI.Page, IRequiresSessionState
{
    public string ValueKey { get; set; }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Assert user has access to this site and this page
        SiteData.UserSiteAccess.AssertPageAccess(SitePermissions.SudsViewValueSets);

        // The property is not kept between requests. The first load takes ValueKey from the query
        // string, and postbacks restore it from the hidden field.
        if (!IsPostBack)
        {
            // find ValueKey, save in hidden variable and page property
            string valueKey = Request.QueryString["ValueKey"];
            if (valueKey.IsNullOrEmpty())
            {
                SiteError.ProcessSiteError("ValueKey not specified in the query string!", null, null, SiteData.CurrentURL, false);
            }
            else
            {
                // Set only when the query string supplied a value. Otherwise ValueKey stays null
                // for this request.
                ValueKey = valueKey;
                hiddenValueKey.Value = valueKey;
            }
        }
        else
        {
            ValueKey = hiddenValueKey.Value;
        }

        // ItemTemplate fields enabled if user can edit or delete
        TemplateField tempField = (TemplateField)dvValueSet.Fields[dvValueSet.Fields.Count - 1];
        // The last DetailsView field holds the edit and delete templates. It is shown if the user
        // has either permission.
        bool editSite = HasPermission("EDIT");
        bool deleteSite = HasPermission("DELETE");
        if (editSite || deleteSite)
            tempField.Visible = true;
        else
            tempField.Visible = false;

        // Controls for edit site value
        gvSiteValues.Columns[0].Visible = editSite;
        // The first two grid columns hold the edit controls and are visible only to editors.
        gvSiteValues.Columns[1].Visible = editSite;

        // Controls for add site value
        panelAddValue.Visible = editSite;

        // Focus add site value alias textbox
        textOUMask.Focus();
        // Hide results panel for adding site value contents
        panelAddResult.Visible = false;
    }

    protected void gvSiteValues_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        // Get ID of Site Value from hidden value
        int valueID = 0;
        // Permission is checked again here, not just through hidden columns, because a posted
        // command still reaches this handler.
        if (!HasPermission("EDIT"))
            return;
        if (e.CommandSource is ImageButton)
        {
            System.Web.UI.WebControls.HiddenField hiddenValueID =
                (e.CommandSource as ImageButton).Parent.FindControl("hiddenValueID") as HiddenField;
            // Rows whose hidden ID does not parse as an int are ignored.
            if (int.TryParse(hiddenValueID.Value, out valueID))
            {
                switch (e.CommandName)
                {
                    case "MoveUp":
                        // Move value up
                        ValueSetManager.MoveSiteValueUp(valueID);
                        break;
                    case "MoveDown":
                        // Move value down
                        ValueSetManager.MoveSiteValueDown(valueID);
                        break;
                }
                // Rebind so the grid shows the new order.
                gvSiteValues.DataBind();
            }
        }
    }

    protected bool HasPermission(string perm)
    {
        // Case-insensitive. Any name other than EDIT or DELETE yields false.
        switch (perm.ToUpper())
        {
            case "EDIT":
                return SiteData.UserSiteAccess.HasPermission(SitePermissions.SudsEditValueSets);
            case "DELETE":
                return SiteData.UserSiteAccess.HasPermission(SitePermissions.SudsDeleteValueSets);
        }
        return false;
    }

    protected void buttonAddSiteValue_Click(object sender, EventArgs e)
    {
        if (!HasPermission("EDIT"))
            return;

        // show the results panel
        panelAddResult.Visible = true;

        // If value exists, then skip otherwise add value
        if (ValueSetManager.SiteValueExists(ValueKey, textOUMask.Text))
        {
            // The same OU mask cannot be added twice to one ValueKey.
            labelAddResult.Text = "Unable To Add Value - OU Mask Already Exists!";
        }
        else
        {
            // Add and bind value
            ValueSetManager.InsertSiteValue(ValueKey, textOUMask.Text, textValue.Text);
            // Text boxes are cleared only after a successful insert, so a rejected entry stays for
            // correction.
            gvSiteValues.DataBind();

            // clear alias text box and site value
            textOUMask.Text = "";
            textValue.Text = "";

            // provide user notification
            labelAddResult.Text = "Value Added Succesfully!";
        }
    }

    protected void dvValueSet_ItemDeleted(object sender, DetailsViewDeletedEventArgs e)
    {
        // The deleted value set has no details left to show, so go to the SUDS home.
        SiteData.RedirectSudsHome();
    }
}
