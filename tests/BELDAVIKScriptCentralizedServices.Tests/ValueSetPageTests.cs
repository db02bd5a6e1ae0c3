/*
 * Walks a new value set through the manager and details pages as the admin, posting the GridView
 * and DetailsView commands the way their links and image buttons would, then checks which
 * master-page links each permission level is shown.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

[Collection("Site")]
public class ValueSetPageTests
{
    /// <summary>
    /// Takes only rows whose first cell ends in *, giving mask=value pairs in display order.
    /// </summary>
    private static string[] Values(Browser b)
    {
        return Regex.Matches(b.Html, @"<td>([^<]*\*)</td><td>([^<]*)</td>").Cast<Match>().Select(m => m.Groups[1].Value + "=" + m.Groups[2].Value).ToArray();
    }

    [Fact]
    public void AddsEditsReordersAndDeletesAValueSet()
    {
        string key = "T" + Guid.NewGuid().ToString("N").Substring(0, 12).ToUpper();
        var b = new Browser(SiteFixture.Admin).Get("sudsManager.aspx").Click("buttonAddValueSet");
        b.Post(null, "textKey", key, "textName", "Test set", "textDescription", "For the tests", "buttonInsertValueSet", "Add");
        // Adding the set redirects to its details page, which the rest of the test keeps posting
        // back to.
        Assert.EndsWith("/valueSetDetails.aspx?ValueKey=" + key, b.Url);

        var list = new Browser(SiteFixture.Admin).Get("sudsManager.aspx");
        Assert.Contains(">" + key + "</a></td><td>Test set</td><td>For the tests</td>", list.Html);
        // The same key in lower case with a leading space is rejected as a duplicate.
        list.Click("buttonAddValueSet").Post(null, "textKey", " " + key.ToLower(), "textName", "Again", "buttonInsertValueSet", "Add");
        Assert.Equal("Value key already exists!  Please enter a unique value key.", list.Text("labelErrorMessage"));

        b.Post(null, "textOUMask", "example.local/Sites/HQ/*", "textValue", "hq", "buttonAddSiteValue", "Add Value");
        Assert.Equal("Value Added Succesfully!", b.Text("labelAddResult"));
        b.Post(null, "textOUMask", "example.local/*", "textValue", "any", "buttonAddSiteValue", "Add Value");
        // A mask differing only in case and a trailing space counts as existing, so the list keeps
        // two values.
        b.Post(null, "textOUMask", "EXAMPLE.LOCAL/* ", "textValue", "again", "buttonAddSiteValue", "Add Value");
        Assert.Equal("Unable To Add Value - OU Mask Already Exists!", b.Text("labelAddResult"));
        Assert.Equal(new[] { "example.local/Sites/HQ/*=hq", "example.local/*=any" }, Values(b));

        // An image button posts its click point as name.x and name.y; the first move-down button
        // belongs to the first row, so the two rows swap.
        b.Post(null, b.InputName("imageMoveDown") + ".x", "1", b.InputName("imageMoveDown") + ".y", "1");
        Assert.Equal(new[] { "example.local/*=any", "example.local/Sites/HQ/*=hq" }, Values(b));

        // Edit$1 puts row 1 into edit mode; the Update link's postback target is then read from
        // its HTML-encoded __doPostBack call.
        b.Post("gvSiteValues", "__EVENTARGUMENT", "Edit$1");
        string update = Regex.Match(b.Html, @"__doPostBack\(&#39;ctl00\$MainContent\$(gvSiteValues\$\w+\$\w+)&#39;,&#39;&#39;\)"">Update").Groups[1].Value;
        b.Post(update, b.InputName(@"title=""Value"""), "hq-2");
        Assert.Equal(new[] { "example.local/*=any", "example.local/Sites/HQ/*=hq-2" }, Values(b));

        // Delete$0 removes the first row, the * mask.
        b.Post("gvSiteValues", "__EVENTARGUMENT", "Delete$0");
        Assert.Equal(new[] { "example.local/Sites/HQ/*=hq-2" }, Values(b));

        // The description is posted empty and shown as an empty cell after the update.
        b.Post("dvValueSet$linkEdit");
        b.Post("dvValueSet$linkUpdate", b.InputName(@"title=""Name"""), "Renamed", b.InputName(@"title=""Description"""), "");
        Assert.Matches(@"<td>Name</td><td>Renamed</td>\s*</tr><tr>\s*<td>Description</td><td></td>", b.Html);

        // Deleting the set returns to the manager page, where the key no longer appears.
        b.Post("dvValueSet$linkDelete");
        Assert.EndsWith("/sudsManager.aspx", b.Url);
        Assert.DoesNotContain(key, b.Html);
    }

    [Fact]
    public void TheMastersLinksFollowThePermissions()
    {
        // The viewer gets only SudsViewValueSets straight through the stored procedure, so this
        // test does not depend on the permissions page.
        using (var dc = new BELDAVIKSiteDataContext())
            dc.sp_BELDAVIK_SetPermissions(SiteFixture.Viewer, (int)SitePermissions.SudsViewValueSets);

        Assert.Equal(new[] { "linkHome", "linkSudsManager", "linkSudsTester", "linkPermissions" }, new Browser(SiteFixture.Admin).Get("Default.aspx").Links());
        Assert.Equal(new[] { "linkHome", "linkSudsManager", "linkSudsTester" }, new Browser(SiteFixture.Viewer).Get("Default.aspx").Links());
        Assert.Equal(new[] { "linkHome" }, new Browser(SiteFixture.Plain).Get("Default.aspx").Links());
    }
}
