using System;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Principal;
using System.Text.RegularExpressions;
using Xunit;

[Collection("Site")]
public class PermissionPageTests
{
    private static string[] Options(Browser b)
    {
        return Regex.Matches(b.Html, @"<option[^>]*>([^<]*)</option>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
    }

    private static string[] Checked(Browser b)
    {
        return Regex.Matches(b.Html, @"<input [^>]*checked=""checked""[^>]*value=""(\w+)""").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
    }

    [Fact]
    public void AddsGrantsRevokesAndDeletesAUser()
    {
        var b = new Browser(SiteFixture.Admin).Get("editPermissions.aspx");
        b.Post(null, "textAddUser", " Example\\Someone ", "buttonAddUser", "Add User");
        Assert.Contains("EXAMPLE\\someone", Options(b));
        b.Post(null, "listUsers", "EXAMPLE\\someone", "buttonDeleteUser", "Delete User");
        Assert.DoesNotContain("EXAMPLE\\someone", Options(b));

        b.Post(null, "textAddUser", SiteFixture.Carol.ToUpper(), "buttonAddUser", "Add User");
        Assert.Contains("<option selected=\"selected\" value=\"" + SiteFixture.Carol + "\">", b.Html);
        Assert.Empty(Checked(b));
        b.Post("cbListPermissions$2", "cbListPermissions$2", "SudsViewValueSets");
        b.Post("cbListPermissions$3", "cbListPermissions$2", "SudsViewValueSets", "cbListPermissions$3", "SudsAddValueSets");
        Assert.Equal(new[] { "SudsViewValueSets", "SudsAddValueSets" }, Checked(b));
        var carol = new Browser(SiteFixture.Carol).Get("sudsManager.aspx");
        Assert.Equal(new[] { "linkHome", "linkSudsManager", "linkSudsTester" }, carol.Links());
        Assert.Contains("buttonAddValueSet", carol.Html);

        b.Post("cbListPermissions$2", "cbListPermissions$3", "SudsAddValueSets");
        Assert.Equal(new[] { "SudsAddValueSets" }, Checked(b));
        carol = new Browser(SiteFixture.Carol).Get("Default.aspx");
        Assert.Equal(new[] { "linkHome" }, carol.Links());
        carol.Get("editPermissions.aspx");
        Assert.EndsWith("/siteError.aspx", carol.Url);
        Assert.Contains("The current user does not have sufficient privileges to access the requested page!", carol.Html);
        Assert.Contains("Permission Required = EditPermissions", carol.Html);

        b.Post(null, "buttonDeleteUser", "Delete User");
        Assert.DoesNotContain(SiteFixture.Carol, Options(b));
        Assert.DoesNotContain("cbListPermissions", b.Html);
    }

    [Fact]
    public void AnUnhandledErrorIsMailedAndShownByRights()
    {
        Directory.CreateDirectory(SiteFixture.Mail);
        int mails = Directory.GetFiles(SiteFixture.Mail, "*.eml").Length;

        var admin = new Browser(SiteFixture.Admin).Get("testPage.aspx").Click("buttonGenerateError");

        Assert.EndsWith("/siteError.aspx", admin.Url);
        Assert.Contains("An unhandled exception has occurred on the BELDAVIKScript Centralized Services website.", admin.Html);
        Assert.Contains("System.Exception: This is a test of the exception handling routine.", admin.Html);
        Assert.Contains("Session State", admin.Html);
        var mail = Directory.GetFiles(SiteFixture.Mail, "*.eml").OrderBy(File.GetLastWriteTime).ToArray();
        Assert.Equal(mails + 1, mail.Length);
        var text = File.ReadAllText(mail.Last());
        Assert.Contains("To: site.support@example.local", text);
        Assert.Contains("Subject: *** Website Error ***", text);
        Assert.Contains("This is a test of the exception handling routine.", text);

        var plain = new Browser(SiteFixture.Plain).Get("testPage.aspx").Click("buttonGenerateError");
        Assert.EndsWith("/siteError.aspx", plain.Url);
        Assert.Contains("This is a test of the exception handling routine.", plain.Html);
        Assert.DoesNotContain("System.Exception:", plain.Html);
        Assert.DoesNotContain("Session State", plain.Html);
    }

    [Fact]
    public void TheTestPageShowsTheIdentityAndThePermissionRows()
    {
        var b = new Browser(SiteFixture.Admin).Get("testPage.aspx");

        Assert.Contains("HttpContext.Current.User.Identity.Name = " + SiteFixture.Admin + "<br/>", b.Html);
        Assert.Contains("SiteData.CurrentIdentity.IsAuthenticated = True<br/>", b.Html);
        Assert.Contains("SiteData.UserSiteAccess.UserPermissions = FullControl<br/>", b.Html);

        b.Click("buttonAccessDataBase");
        Assert.Contains("<th scope=\"col\">NTUserID</th><th scope=\"col\">PermissionsMask</th>", b.Html);
        Assert.Contains("<td>" + SiteFixture.Admin + "</td><td>1</td>", b.Html);
    }

    [Fact]
    public void ReadsPermissionOptionData()
    {
        var full = new BELDAVIKSitePermission("K", "Name", "4:6:1", 3);
        Assert.Equal((4, 6, 1, 3), (full.GrantValue, full.RevokeValue, full.RevokeOnGrantValue, full.OrderKey));
        var grantOnly = new BELDAVIKSitePermission("K", "Name", " 8 ", 1);
        Assert.Equal((8, 8, 0), (grantOnly.GrantValue, grantOnly.RevokeValue, grantOnly.RevokeOnGrantValue));
        var none = new BELDAVIKSitePermission("K", "Name", "", 1);
        Assert.Equal((0, 0, 0), (none.GrantValue, none.RevokeValue, none.RevokeOnGrantValue));
        var skipped = new BELDAVIKSitePermission("K", "Name", "x:16", 1);
        Assert.Equal((16, 16), (skipped.GrantValue, skipped.RevokeValue));
    }

    [Fact]
    public void SiteAccessMatchesTheUserAndChecksEveryBit()
    {
        using (var dc = new BELDAVIKSiteDataContext())
            dc.sp_BELDAVIK_SetPermissions(SiteFixture.Viewer, (int)(SitePermissions.SudsViewValueSets | SitePermissions.SudsEditValueSets));

        var viewer = new SiteAccess(new WindowsIdentity(SiteFixture.Viewer));
        Assert.True(viewer.IsNTUserIDMatch(SiteFixture.Viewer.ToUpper()));
        Assert.False(viewer.IsNTUserIDMatch("EXAMPLE\\" + SiteFixture.Viewer));
        Assert.True(viewer.HasPermission(SitePermissions.SudsViewValueSets | SitePermissions.SudsEditValueSets));
        Assert.False(viewer.HasPermission(SitePermissions.SudsViewValueSets | SitePermissions.SudsAddValueSets));
        Assert.False(viewer.HasFullControl);

        var admin = new SiteAccess(new WindowsIdentity(SiteFixture.Admin));
        Assert.True(admin.HasPermission(SitePermissions.EditPermissions | SitePermissions.SudsDeleteValueSets));
        Assert.Equal(SitePermissions.NoPermissions, new SiteAccess(new WindowsIdentity(SiteFixture.Plain)).UserPermissions);
        Assert.Equal("DOM\\user", SiteAccess.NormalizeNTUserID("dom\\USER"));
    }

    [Fact]
    public void UserCredentialsRoundTripEncrypted()
    {
        var key = new SecureString();
        foreach (char c in "a key") key.AppendChar(c);
        var other = new SecureString();
        other.AppendChar('b');

        string encrypted = new UserCredentials("Mailer", "example", "p@ss word").ToEncryptedString(key);
        var back = UserCredentials.FromEncryptedString(encrypted, key);

        Assert.DoesNotContain("Mailer", encrypted);
        Assert.Equal(("mailer", "EXAMPLE", "EXAMPLE\\mailer", "p@ss word"), (back.UserName, back.UserDomain, back.CanonicalName, back.Password));
        Assert.Throws<InvalidDataException>(() => UserCredentials.FromEncryptedString(encrypted, other));
    }
}
