/*
 * Checks how value sets resolve to site values through the SOAP web service, the plain-text query
 * page, the test page, and the mask and distinguished-name helpers called directly. Value sets are
 * written straight into the shared database under keys made unique per call, so tests never meet
 * each other's data. Masks are tried in their stored order and the first match wins.
 */
using System;
using System.Net;
using Xunit;

[Collection("Site")]
public class SiteValueTests
{
    /// <summary>
    /// The key is P plus 12 uppercase hex digits of a new GUID; its single value matches any OU
    /// under example.local/Sites/HQ.
    /// </summary>
    private static string PrinterSet()
    {
        string key = "P" + Guid.NewGuid().ToString("N").Substring(0, 12).ToUpper();
        ValueSetManager.InsertValueSet(key, "Printer", "");
        ValueSetManager.InsertSiteValue(key, "example.local/Sites/HQ/*", "hq-printer");
        return key;
    }

    [Fact]
    public void TheWebServiceFindsAComputersOU()
    {
        // WebClient answers the sign-in module's 401 challenge with these credentials; the SOAP
        // 1.1 envelope and SOAPAction header are written by hand.
        var web = new WebClient { Credentials = new NetworkCredential(SiteFixture.Admin, "x") };
        web.Headers.Add("Content-Type", "text/xml; charset=utf-8");
        web.Headers.Add("SOAPAction", "\"http://dsmscript.example/GetComputerOU\"");

        var response = web.UploadString("http://127.0.0.1:8088/BELDAVIKCentralizedServices.asmx",
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
            "<GetComputerOU xmlns=\"http://dsmscript.example/\"><computerName>br001</computerName></GetComputerOU></soap:Body></soap:Envelope>");

        Assert.Contains("<GetComputerOUResult>example.local/Sites/Branch</GetComputerOUResult>", response);
    }

    [Fact]
    public void SudsQueryAnswersInPlainText()
    {
        string key = PrinterSet();

        // The key is sent in lower case and still found; WS001's OU
        // example.local/Sites/HQ/Workstations falls under the set's mask.
        var b = new Browser(SiteFixture.Plain).Get("sudsQuery.aspx?valueKey=" + key.ToLower() + "&computerName=WS001");

        Assert.Equal("ComputerName=WS001\nComputerOU=example.local/Sites/HQ/Workstations\nValueKey=" + key.ToLower() + "\nValueName=Printer\nSiteValue=hq-printer\n", b.Html);
    }

    [Fact]
    public void SudsTestShowsTheOUAndValueOfAComputer()
    {
        string key = PrinterSet();
        var b = new Browser(SiteFixture.Admin).Get("sudsTest.aspx");
        Assert.Contains("<option value=\"" + key + "\">Printer (" + key + ")</option>", b.Html);

        // The padded computer name is trimmed before lookup; SRV01 lies in the HQ Servers OU, so
        // the HQ mask applies.
        b.Post(null, "dropValueSet", key, "textComputerName", " SRV01 ", "buttonGetSiteValueTest", "Get Site Value");

        Assert.Equal("example.local/Sites/HQ/Servers", b.Text("labelResultOU"));
        Assert.Equal("hq-printer", b.Text("labelResultValue"));
    }

    [Fact]
    public void ConvertsADistinguishedNameIntoAnOUPath()
    {
        // Only the trailing run of DC parts forms the dotted domain; the other parts follow in
        // reverse order as path segments, CN is dropped and escaped commas stay escaped. In the
        // second case only DC=local trails, so OU=x and DC=example become segments.
        Assert.Equal("corp.example.com/Sales\\, East", BELDAVIKSudsTools.ConvertOUPath("cn=PC\\,1,ou=Sales\\, East,dc=corp,dc=example,dc=com"));
        Assert.Equal("local/x/example", BELDAVIKSudsTools.ConvertOUPath("DC=example,OU=x,DC=local"));
    }

    [Fact]
    public void HexTextAndIntEnumerationsConvertBack()
    {
        // Non-ASCII characters survive the round trip through hex text.
        Assert.Equal("Zürich €", SiteTools.HexStringToString(SiteTools.StringToHexString("Zürich €")));
        Assert.Equal(DayOfWeek.Tuesday, 2.AsEnumeration<DayOfWeek>());
    }

    [Fact]
    public void TheFirstMatchingMaskInOrderWins()
    {
        // ? stands for exactly one character and * for any rest, compared without case: HQ matches
        // H?, HQ2 does not and falls to the second mask, and other.local matches neither.
        string key = "M" + Guid.NewGuid().ToString("N").Substring(0, 12).ToUpper();
        ValueSetManager.InsertValueSet(key, "Masks", "");
        ValueSetManager.InsertSiteValue(key, "example.local/Sites/H?", "one letter");
        ValueSetManager.InsertSiteValue(key, "EXAMPLE.LOCAL/*", "anywhere");

        Assert.Equal("one letter", BELDAVIKSudsTools.GetSiteValueByComputerOU(key, "example.local/Sites/HQ").SiteValue);
        Assert.Equal("anywhere", BELDAVIKSudsTools.GetSiteValueByComputerOU(key, "example.local/Sites/HQ2").SiteValue);
        Assert.Equal("MATCHING_VALUE_NOT_FOUND", BELDAVIKSudsTools.GetSiteValueByComputerOU(key, "other.local/Sites/HQ").SiteValue);

        // Moving the first value down puts the * mask first, and it then wins for HQ as well.
        ValueSetManager.MoveSiteValueDown(ValueSetManager.GetSiteValues(key)[0].ValueID);
        Assert.Equal("anywhere", BELDAVIKSudsTools.GetSiteValueByComputerOU(key, "example.local/Sites/HQ").SiteValue);

        // A set without values reports VALUE_SET_NOT_FOUND, and the COMPUTER_OU_NOT_FOUND marker
        // passed as the OU comes back as the result.
        ValueSetManager.InsertValueSet(key + "E", "Empty", "");
        Assert.Equal("VALUE_SET_NOT_FOUND", BELDAVIKSudsTools.GetSiteValueByComputerOU(key + "E", "example.local").SiteValue);
        Assert.Equal("COMPUTER_OU_NOT_FOUND", BELDAVIKSudsTools.GetSiteValueByComputerOU(key, "COMPUTER_OU_NOT_FOUND").SiteValue);
    }
}
