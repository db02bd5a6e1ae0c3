/*
 * Holds a value set's key, name and description, and the per-OU-mask value rows that belong to it.
 * ValueSet gets its rows through ValueSetManager by its ValueKey.
 */
using System;


/// <summary>
/// Simple utility class to encapsulate ValueSet attributes.
/// </summary>
public class ValueSet
{
    #region Properties

    public string ValueKey
    {
        get;
        set;
    }

    public string ValueName
    {
        get;
        set;
    }

    public string Description
    {
        get;
        set;
    }

    #endregion 

    public SiteValue[] GetValues()
    {
        return ValueSetManager.GetSiteValues(ValueKey);
    }

    public string DisplayName
    {
        get
        {
            return ToString();
        }
    }

    public override string ToString()
    {
        // For example, ValueName "Printers" and ValueKey "PRN" give "Printers (PRN)". DisplayName
        // returns this same text as a property.
        return String.Format(@"{0} ({1})", ValueName, ValueKey);
    }
}

public class SiteValue
{
    public int ValueID
    {
        get;
        set;
    }

    public string ValueKey
    {
        get;
        set;
    }

    public string OUMask
    {
        get;
        set;
    }

    public string ValueData
    {
        get;
        set;
    }

    public int OrderKey
    {
        get;
        set;
    }
}
