/*
 * Drives the permissions page, the forced-error button and the test page through Browser, each
 * time as a particular signed-in fixture user. Browser carries only text, hidden and
 * selected-option fields on its own, so checkbox states are passed explicitly on every post that
 * must keep them. Autopostback checkboxes are imitated by naming the checkbox as the event target.
 * The assertions read the rendered HTML with small regular expressions.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

[Collection("Site")]
public class PermissionPageTests
{
    /// <summary>
    /// Returns the inner text of every option element in page order, which for the user list is
    /// each user name.
    /// </summary>
    private static string[] Options(Browser b)
    {
        return Regex.Matches(b.Html, @"<option[^>]*>([^<]*)</option>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
    }

    /// <summary>
    /// Returns the values of the checked inputs in page order; the pattern needs checked="checked"
    /// to come before value inside the tag.
    /// </summary>
    private static string[] Checked(Browser b)
    {
        return Regex.Matches(b.Html, @"<input [^>]*checked=""checked""[^>]*value=""(\w+)""").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
    }

    [Fact]
    public void AddsGrantsRevokesAndDeletesAUser()
    {
        var b = new Browser(SiteFixture.Admin).Get("editPermissions.aspx");
        // Padding and case are normalized: " Example\Someone " is listed as EXAMPLE\someone, with
        // the domain upper and the account lower.
        b.Post(null, "textAddUser", " Example\\Someone ", "buttonAddUser", "Add User");
        Assert.Contains("EXAMPLE\\someone", Options(b));
        b.Post(null, "listUsers", "EXAMPLE\\someone", "buttonDeleteUser", "Delete User");
        Assert.DoesNotContain("EXAMPLE\\someone", Options(b));

        // Adding the name in upper case still selects the stored SiteFixture.Added entry, and a
        // new user starts with no permissions checked.
        b.Post(null, "textAddUser", SiteFixture.Added.ToUpper(), "buttonAddUser", "Add User");
        Assert.Contains("<option selected=\"selected\" value=\"" + SiteFixture.Added + "\">", b.Html);
        Assert.Empty(Checked(b));
        // Naming a checkbox as the event target stands in for its autopostback; since Post never
        // carries checkboxes, the second post repeats the one already checked.
        b.Post("cbListPermissions$2", "cbListPermissions$2", "SudsViewValueSets");
        b.Post("cbListPermissions$3", "cbListPermissions$2", "SudsViewValueSets", "cbListPermissions$3", "SudsAddValueSets");
        Assert.Equal(new[] { "SudsViewValueSets", "SudsAddValueSets" }, Checked(b));
        // Adding a user who already exists leaves the granted permissions as they were.
        b.Post(null, "cbListPermissions$2", "SudsViewValueSets", "cbListPermissions$3", "SudsAddValueSets", "textAddUser", SiteFixture.Added.ToUpper(), "buttonAddUser", "Add User");
        Assert.Equal(new[] { "SudsViewValueSets", "SudsAddValueSets" }, Checked(b));
        // A second browser signed in as that user sees the add button, so the grant takes effect
        // for that user's own requests.
        var added = new Browser(SiteFixture.Added).Get("sudsManager.aspx");
        Assert.Contains("buttonAddValueSet", added.Html);

        // Posting with box 2 as target but only box 3 in the form unchecks box 2, revoking the
        // view permission.
        b.Post("cbListPermissions$2", "cbListPermissions$3", "SudsAddValueSets");
        Assert.Equal(new[] { "SudsAddValueSets" }, Checked(b));
        // Without EditPermissions the user is redirected to the error page, which names the
        // missing permission.
        added = new Browser(SiteFixture.Added).Get("editPermissions.aspx");
        Assert.EndsWith("/siteError.aspx", added.Url);
        Assert.Contains("The current user does not have sufficient privileges to access the requested page!", added.Html);
        Assert.Contains("Permission Required = EditPermissions", added.Html);

        // No listUsers value is given, so Post takes it from the option still marked selected;
        // with the user gone, no permission checkboxes are rendered.
        b.Post(null, "buttonDeleteUser", "Delete User");
        Assert.DoesNotContain(SiteFixture.Added, Options(b));
        Assert.DoesNotContain("cbListPermissions", b.Html);
    }

    [Fact]
    public void AnUnhandledErrorIsMailedAndShownByRights()
    {
        // Created first so the count works even before any mail was written; the forced error must
        // add exactly one .eml file.
        Directory.CreateDirectory(SiteFixture.Mail);
        int mails = Directory.GetFiles(SiteFixture.Mail, "*.eml").Length;

        var admin = new Browser(SiteFixture.Admin).Get("testPage.aspx").Click("buttonGenerateError");

        Assert.EndsWith("/siteError.aspx", admin.Url);
        Assert.Contains("An unhandled exception has occurred on the BELDAVIKScript Centralized Services website.", admin.Html);
        Assert.Contains("System.Exception: This is a test of the exception handling routine.", admin.Html);
        Assert.Contains("Session State", admin.Html);
        // Sorted by write time so that Last() is the mail just produced.
        var mail = Directory.GetFiles(SiteFixture.Mail, "*.eml").OrderBy(File.GetLastWriteTime).ToArray();
        Assert.Equal(mails + 1, mail.Length);
        var text = File.ReadAllText(mail.Last());
        Assert.Contains("To: site.support@example.local", text);
        Assert.Contains("Subject: *** Website Error ***", text);
        Assert.Contains("This is a test of the exception handling routine.", text);

        // A user without FullControl is sent to the error page for the test page itself and sees
        // neither the identity line nor session details.
        var plain = new Browser(SiteFixture.Plain).Get("testPage.aspx");
        Assert.EndsWith("/siteError.aspx", plain.Url);
        Assert.Contains("Permission Required = FullControl", plain.Html);
        Assert.DoesNotContain("HttpContext.Current.User.Identity.Name", plain.Html);
        Assert.DoesNotContain("Session State", plain.Html);
    }

    [Fact]
    public void TheTestPageShowsTheIdentityAndThePermissionRows()
    {
        var b = new Browser(SiteFixture.Admin).Get("testPage.aspx");

        // The admin holds FullControl, which the table behind the database button stores as mask
        // 1.
        Assert.Contains("HttpContext.Current.User.Identity.Name = " + SiteFixture.Admin + "<br/>", b.Html);
        Assert.Contains("SiteData.CurrentIdentity.IsAuthenticated = True<br/>", b.Html);
        Assert.Contains("SiteData.UserSiteAccess.UserPermissions = FullControl<br/>", b.Html);

        b.Click("buttonAccessDataBase");
        Assert.Contains("<th scope=\"col\">NTUserID</th><th scope=\"col\">PermissionsMask</th>", b.Html);
        Assert.Contains("<td>" + SiteFixture.Admin + "</td><td>1</td>", b.Html);
    }
}
