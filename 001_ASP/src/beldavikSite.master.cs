/*
 * Sets the page title from configuration, turns off response caching, and shows each navigation
 * link only when the current user holds the site permission it needs.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class beldavikSite : System.Web.UI.MasterPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Page.Title =
            SiteData.GetWebConfigSetting("PageTitle", "BELDAVIKScript Centralized Services");
        this.Page.Response.Cache.SetCacheability(HttpCacheability.NoCache);
        // The SUDS manager and tester links share the view permission, while the permissions link
        // needs EditPermissions.
        linkSudsManager.Visible = SiteData.UserSiteAccess.HasPermission(SitePermissions.SudsViewValueSets);
        linkPermissions.Visible = SiteData.UserSiteAccess.HasPermission(SitePermissions.EditPermissions);
        linkSudsTester.Visible = SiteData.UserSiteAccess.HasPermission(SitePermissions.SudsViewValueSets);
    }
}
