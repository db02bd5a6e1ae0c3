/*
 * Checks that site values keep their insertion order and that a move swaps a value only with
 * neighbours in its own set.
 */
using System;
using System.Linq;
using Xunit;

/// <summary>
/// The value set rules and the schema's functions behind them, on the site's database.
/// </summary>
[Collection("Site")]
public class ValueSetManagerTests
{
    private static string NewSet()
    {
        string key = "R" + Guid.NewGuid().ToString("N").Substring(0, 12).ToUpper();
        // Key and name are padded to check that insertion trims them and still succeeds.
        Assert.True(ValueSetManager.InsertValueSet(" " + key + " ", " Rules ", "rule tests"));
        return key;
    }

    private static string[] Masks(string key)
    {
        return ValueSetManager.GetSiteValues(key).Select(v => v.OUMask).ToArray();
    }

    [Fact]
    public void ValuesKeepTheirOrderAndMoveOnlyWithinTheirSet()
    {
        string key = NewSet(), other = NewSet();
        foreach (var mask in new[] { "a", "b", "c" }) ValueSetManager.InsertSiteValue(key, mask, mask);
        ValueSetManager.InsertSiteValue(other, "x", "x");
        var ids = ValueSetManager.GetSiteValues(key).Select(v => v.ValueID).ToArray();

        // Moving the first value up or the last one down changes nothing.
        ValueSetManager.MoveSiteValueUp(ids[0]);
        ValueSetManager.MoveSiteValueDown(ids[2]);
        Assert.Equal(new[] { "a", "b", "c" }, Masks(key));

        // Moving a down gives b,a,c; then moving c up gives b,c,a, while the other set keeps its
        // x.
        ValueSetManager.MoveSiteValueDown(ids[0]);
        ValueSetManager.MoveSiteValueUp(ids[2]);
        Assert.Equal(new[] { "b", "c", "a" }, Masks(key));
        Assert.Equal(new[] { "x" }, Masks(other));
    }
}
