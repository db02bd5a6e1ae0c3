/*
 * Checks the centralized services web client against the site that the shared Site collection
 * fixture starts. A fresh value set is stored through SQL, then looked up by computer name and by
 * OU, including the sentinel strings returned when the computer's OU, a matching value or the
 * value set itself can't be found.
 */
using System;
using System.Net;
using DesktopSystemsManagement.SoftwareDistribution.BeldavikScript.BELDAVIKWebServices;
using Xunit;

[Collection("Site")]
public class CentralizedServicesClientTests
{
    [Fact]
    public void GetsSiteValuesFromTheRunningSite()
    {
        // A random key of C plus twelve uppercase hex digits keeps this run's value set apart from
        // rows left in the same database by earlier runs.
        string key = "C" + Guid.NewGuid().ToString("N").Substring(0, 12).ToUpper();
        SiteFixture.Sql("SELECT beldavik.\"sp_SUDS_AddValueSet\"(:'key', 'Printer', '');" +
            "SELECT beldavik.\"sp_SUDS_AddValue\"(:'key', 'example.local/Sites/HQ/*', 'hq-printer');", key);
        var client = new BELDAVIKCentralizedServices { Credentials = new NetworkCredential(SiteFixture.Admin, "x"), PreAuthenticate = true };

        Assert.Equal("hq-printer", client.GetSiteValue(key, "WS001"));
        var result = client.GetSiteValueResult(key, "SRV01");
        Assert.Equal(("example.local/Sites/HQ/Servers", "hq-printer", key, "Printer"), (result.ComputerOU, result.SiteValue, result.ValueKey, result.ValueName));
        Assert.Equal("MATCHING_VALUE_NOT_FOUND", client.GetSiteValue(key, "BR001"));
        Assert.Equal("COMPUTER_OU_NOT_FOUND", client.GetSiteValue(key, "NOSUCHPC"));
        result = client.GetSiteValueResult("NO-SUCH-KEY", "WS001");
        Assert.Equal(("VALUE_SET_NOT_FOUND", "VALUE_SET_NOT_FOUND"), (result.SiteValue, result.ValueName));
        result = client.GetSiteValueResultByOU(key, "example.local/Sites/HQ/Lab");
        Assert.Equal(("example.local/Sites/HQ/Lab", "hq-printer", key, "Printer"), (result.ComputerOU, result.SiteValue, result.ValueKey, result.ValueName));
    }
}
