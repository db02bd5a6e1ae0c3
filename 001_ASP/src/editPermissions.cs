using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data.SqlClient;
using System.Linq;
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

/// <summary>
/// Edits per-user permission bit masks. The checkbox state shown is kept in session so a change
/// event can tell which boxes were toggled.
/// </summary>
public class editPermissions : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    
    protected System.Web.UI.ScriptManager ScriptManager1;
    
    protected System.Web.UI.WebControls.TextBox textAddUser;
    
    protected AjaxControlToolkit.TextBoxWatermarkExtender textAddUser_TextBoxWatermarkExtender;
    
    protected System.Web.UI.WebControls.RegularExpressionValidator validAddUserRegex;
    
    protected System.Web.UI.WebControls.RequiredFieldValidator requiredAddUser;
    
    protected System.Web.UI.WebControls.Button buttonAddUser;
    
    protected System.Web.UI.WebControls.ListBox listUsers;
    
    protected System.Web.UI.WebControls.ObjectDataSource dsSiteUsers;
    
    protected System.Web.UI.WebControls.RequiredFieldValidator requiredListAdminSelected;
    
    protected System.Web.UI.WebControls.Button buttonDeleteUser;
    
    protected System.Web.UI.WebControls.CheckBoxList cbListPermissions;
    
    protected System.Web.UI.UpdatePanel UpdatePanel1;
    
    protected System.Web.UI.WebControls.Panel panelPermissions;
    
    // this field is used to store the state of the check boxes
    // in a session to avoid issues with ajax/asych-postbacks
    private const string SSK_PERMSTATE = "SSK_PERMSTATE";       // Permission state session key.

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
        // Page_Load runs before postback event handlers, so this check precedes every action on
        // the page.
        SiteData.UserSiteAccess.AssertPageAccess(SitePermissions.EditPermissions);
    }
    protected void listUsers_DataBound(object sender, System.EventArgs e)
    {
        // Clamps visible rows to 10..50. For example, 3 users give 10 rows, 80 give 50 and 25 give
        // 25.
        listUsers.Rows = GetActualWithinRange(10, 50, listUsers.Items.Count); 
    }

    /// <summary>
    /// Assumes min &lt;= max. Otherwise a value below min returns min even when that exceeds max.
    /// </summary>
    public int GetActualWithinRange(int min, int max, int actual)
    {
        if (actual < min)
            return min;
        if (actual > max)
            return max;
        return actual;
    }

    protected void buttonAddUser_Click(object sender, System.EventArgs e)
    {

        string user = textAddUser.Text.Trim();

        // If the user doesn't exist, add it and set the default user
        // permissions (NoPermissions).
        if (SiteAccess.UserExists(user) == false)
        {
            // Only a new user gets NoPermissions, and an existing user's mask is left untouched.
            SiteAccess.SetUserPermissions(user, SitePermissions.NoPermissions);
        }

        // Make sure box is updated.
        listUsers.DataBind();

        // Select the user that was just added/viewed.
        listUsers.SelectedValue = SiteAccess.NormalizeNTUserID(user);

        // Clear the box and then refresh the 
        // active admin users and selected user's permissions.
        textAddUser.Text = "";
        // Rebuilds the boxes and the session state for the newly selected user, so the next change
        // compares against this user.
        RefreshPermissions();
    }
    protected void listUsers_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        RefreshPermissions();
    }
    protected void RefreshPermissions()
    {
        // If anything is selected then display the selected user's permissions.
        if (listUsers.SelectedIndex >= 0)
        {
            // Make sure the permissions area is visible.
            panelPermissions.Visible = true;

            // Reset the state (clear all selections).
            cbListPermissions.Items.Clear();

            // Get user permission bits.
            int userPermission = (int)SiteAccess.GetUserPermissions(listUsers.SelectedValue);

            // Initialize a new state object.
            PermissionsState p = new PermissionsState();

            // Select the items that correspond to the bits (bit comparison).
            foreach (BELDAVIKSitePermission perm in SiteAccess.PermissionOptions.PermissionOptions)
            {
                ListItem li = new ListItem(perm.PermissionName, perm.PermissionKey);

                // A permission counts as granted only when all its GrantValue bits are set. For
                // example, GrantValue 6 with mask 4 stays unchecked.
                if ((userPermission & perm.GrantValue) == perm.GrantValue)
                {
                    li.Selected = true;
                    // Records what was displayed, which cbListPermissions_SelectedIndexChanged
                    // compares against to find toggled boxes.
                    p.SetState(perm.PermissionKey, true);
                }

                cbListPermissions.Items.Add(li);
            }

            // Save the state to the session.
            SetPermsState(p);
                
        }
        else
        {
            // Cleared so a later change event can't compare against another user's displayed
            // permissions.
            SetPermsState(null);
            panelPermissions.Visible = false; 
        }
    }

    public PermissionsState GetPermsState()
    {
        // 'as' gives null for a missing or differently typed entry, and both cases yield a fresh
        // state.
        PermissionsState p = SiteData.SessionState[SSK_PERMSTATE] as PermissionsState;

        // If no previous session state, create a new one.
        if (p == null)
        {
            p = new PermissionsState();
        }

        return p;
    }

    public void SetPermsState(PermissionsState ps)
    {
        SiteData.SessionState[SSK_PERMSTATE] = ps;
    }
    protected void cbListPermissions_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        // Starts from the stored mask, not the boxes, so bits of permissions not listed are kept.
        int userPermission = (int)SiteAccess.GetUserPermissions(listUsers.SelectedValue);

        // Read previous permission state.
        PermissionsState p = GetPermsState();

        // Modify if different.
        foreach (ListItem li in cbListPermissions.Items)
        {
            // Only boxes that differ from the displayed state are applied, in list order. A later
            // grant's revoke bits can therefore clear bits set earlier in this loop.
            if (li.Selected != p.GetState(li.Value))
            {
                // Get the permission object corresponding to this bit.
                BELDAVIKSitePermission perm = SiteAccess.PermissionOptions.GetPermissionOption(li.Value);

                    
                // A key without a matching permission option is skipped.
                if (perm != null)
                {
                    // If we're granting the bits corresponding to this permission,
                    // then clear bits that are revoked by granting this permission.
                    if (li.Selected)
                    {
                        // Revoke-on-grant bits are cleared before GrantValue is set, so
                        // overlapping bits end up granted. For example, mask 2, RevokeOnGrantValue
                        // 3 and GrantValue 1 give 2 & ~3 = 0, then 0 | 1 = 1. Unchecking clears
                        // RevokeValue, which may differ from GrantValue.
                        userPermission &= ~perm.RevokeOnGrantValue;

                        // Set the bits that correspond to this permission.
                        userPermission |= perm.GrantValue;
                    }
                    else
                    {
                        // Clear the bits corresponding to this permission.
                        userPermission &= ~perm.RevokeValue;
                    }
                }
            }
        }

        // Set the bits for the selected user
        SiteAccess.SetUserPermissions(listUsers.SelectedValue, (SitePermissions)userPermission);

        // Update the UI to reflect permissions.
        RefreshPermissions();
        
    }
    protected void buttonDeleteUser_Click(object sender, System.EventArgs e)
    {
        // Delete the selected user, rebind the list box (to remove the item),
        // and refresh the permissions.
        SiteAccess.DeleteUser(listUsers.SelectedValue);
        // Rebind before refreshing so the list no longer holds the deleted user when the selection
        // is checked.
        listUsers.DataBind();
        RefreshPermissions();
    }
}
