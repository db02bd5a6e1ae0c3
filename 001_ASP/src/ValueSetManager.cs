/*
 * Reads and edits value sets and their per-mask values through stored procedures on
 * BELDAVIKSiteDataContext. Each method opens its own context and disposes it before returning, so
 * nothing is cached and each read queries the database again. Most keys and masks are trimmed on
 * the way in and out. Value sets are matched on key case-insensitively, and InsertValueSet relies
 * on that to refuse duplicates before it adds a set.
 */
using System;
using System.Linq;
using System.Web;

public static class ValueSetManager
{
    #region ValueSets

    // Get all value sets
    public static ValueSet[] ValueSets
    {
        get
        {
            using (BELDAVIKSiteDataContext context = new BELDAVIKSiteDataContext())
            {
                // ToArray runs the query inside the using block, before the context is disposed.
                // The sets are sorted by name, the keys are trimmed, and names and descriptions
                // are kept as returned.
                return (from vs in context.sp_SUDS_GetValueSets()
                        orderby vs.ValueName
                        select new ValueSet()
                        {
                            ValueKey = vs.ValueKey.Trim(),
                            ValueName = vs.ValueName,
                            Description = vs.ValueDescription,
                        }).ToArray();
            }
        }
    }

    #endregion

    #region GetValueSets

    public static ValueSet[] GetValueSets()
    {
        // This is the same as the ValueSets property, so each call queries the database.
        return ValueSets;
    }

    #endregion

    #region GetSiteValues: Get the Site Values

    public static SiteValue[] GetSiteValues(string ValueKey)
    {
        using (BELDAVIKSiteDataContext context = new BELDAVIKSiteDataContext())
        {
            // Values are sorted by OrderKey. ValueKey is taken from the trimmed argument rather
            // than from the row, and masks and data are trimmed.
            return (from dv in context.sp_SUDS_GetValues(ValueKey)
                    orderby dv.OrderKey
                    select new SiteValue()
                    {
                        ValueKey = ValueKey.Trim(),
                        ValueID = dv.ValueID,
                        OUMask = dv.OUMask.Trim(),
                        ValueData = dv.ValueData.Trim(),
                        OrderKey = dv.OrderKey,
                    }
                    ).ToArray();
        }
    }
    /// <summary>
    /// Case-insensitive match on the mask, so "OU1" and "ou1" count as the same entry; the mask
    /// passed in is trimmed, as the stored ones are.
    /// </summary>
    public static bool SiteValueExists(string ValueKey, string OUMask)
    {
        // This loads every value of the set and scans the list in memory.
        return GetSiteValues(ValueKey).Any(v => v.OUMask.Equals(OUMask.Trim(), StringComparison.OrdinalIgnoreCase));
    }

    #endregion

    #region GetValueSet: Get the Value Set

    public static ValueSet GetValueSet(string ValueKey)
    {
        using (BELDAVIKSiteDataContext context = new BELDAVIKSiteDataContext())
        {
            // FirstOrDefault returns null when no set matches the key.
            return (from vs in context.sp_SUDS_GetValueSet(ValueKey)
                    select new ValueSet()
                    {
                        ValueKey = vs.ValueKey.Trim(), // ValueKey key field
                        ValueName = vs.ValueName, // Name of the Value set
                        Description = vs.ValueDescription, // Description of the Value set
                    }).FirstOrDefault();
        }
    }

    #endregion

    #region InsertValueSet: Add a new Value Set

    public static bool InsertValueSet(string ValueKey, string ValueName, string ValueDescription)
    {
        // Check to see if key exists - must be unique!
        if (ValueSets.Where(vs => vs.ValueKey.Equals(ValueKey.Trim(), StringComparison.OrdinalIgnoreCase)).Count() != 0)
        {
            return false;
        }
        // If not, then create
        using (BELDAVIKSiteDataContext context = new BELDAVIKSiteDataContext())
        {
            // The key and name are trimmed before storing, but the description is passed as given.
            context.sp_SUDS_AddValueSet(ValueKey.Trim(), ValueName.Trim(), ValueDescription);
        }
        return true;
    }

    #endregion

    #region UpdateValueSet: Update the Value Set

    public static void UpdateValueSet(string ValueKey, string ValueName, string Description)
    {
        using (BELDAVIKSiteDataContext context = new BELDAVIKSiteDataContext())
        {
            context.sp_SUDS_UpdateValueSet(ValueKey.Trim(), ValueName.Trim(), Description);
        }
    }

    #endregion

    #region DeleteValueSet: Delete the Value Set

    // Remove the ValueSet
    public static void DeleteValueSet(string ValueKey)
    {
        // Delete the ValueSet
        using (BELDAVIKSiteDataContext context = new BELDAVIKSiteDataContext())
        {
            context.sp_SUDS_DeleteValueSet(ValueKey.Trim());
        }
    }

    #endregion

    #region DeleteSiteValue
    // Remove the value
    public static void DeleteSiteValue(int ValueID)
    {
        using (BELDAVIKSiteDataContext context = new BELDAVIKSiteDataContext())
        {
            context.sp_SUDS_DeleteValue(ValueID);
        }
    }
    #endregion

    #region UpdateSiteValue
    // Update the value
    public static void UpdateSiteValue(int ValueID, string OUMask, string ValueData)
    {
        using (BELDAVIKSiteDataContext context = new BELDAVIKSiteDataContext())
        {
            // The mask and data are trimmed here, matching the trimming that GetSiteValues applies
            // when reading.
            context.sp_SUDS_UpdateValue(ValueID, OUMask.Trim(), ValueData.Trim());
        }
    }
    #endregion

    #region InsertSiteValue
    // Add the Value
    public static void InsertSiteValue(string ValueKey, string OUMask, string ValueData)
    {
        using (BELDAVIKSiteDataContext context = new BELDAVIKSiteDataContext())
        {
            context.sp_SUDS_AddValue(ValueKey, OUMask.Trim(), ValueData.Trim());
        }
    }
    #endregion

    #region MoveValueUp
    // Move the value up 
    public static void MoveSiteValueUp(int ValueID)
    {
        using (BELDAVIKSiteDataContext context = new BELDAVIKSiteDataContext())
        {
            // GetSiteValues sorts by OrderKey, so any reordering the procedure makes shows up in
            // its next result.
            context.sp_SUDS_ValueMoveUp(ValueID);
        }
    }
    #endregion

    #region MoveValueDown
    // Move the value down
    public static void MoveSiteValueDown(int ValueID)
    {
        using (BELDAVIKSiteDataContext context = new BELDAVIKSiteDataContext())
        {
            context.sp_SUDS_ValueMoveDown(ValueID);
        }
    }
    #endregion

}
