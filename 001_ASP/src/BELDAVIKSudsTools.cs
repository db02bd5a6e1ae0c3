/*
 * Computes SUDS site values for a computer. It looks up the computer's distinguished name in the
 * Active Directory global catalog and rewrites it as a domain/OU/OU path. It then returns the
 * first value row, in stored-procedure order, whose OU mask wildcard-matches that path. Lookup
 * failures are reported as marker strings placed in SiteValueResult rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Configuration;

/// <summary>
/// Helper methods to compute SUDS site values from a computer's OU path
/// </summary>
public static class BELDAVIKSudsTools
{
    /// <summary>
    /// These markers appear as ordinary values: ComputerOuNotFound can stand in for the OU path,
    /// and all three can appear as the SiteValue.
    /// </summary>
    public const string ComputerOuNotFound = @"COMPUTER_OU_NOT_FOUND";
    public const string ValueSetNotFound = @"VALUE_SET_NOT_FOUND";
    public const string MatchingValueNotFound = @"MATCHING_VALUE_NOT_FOUND";

    public static SiteValueResult GetSiteValueByComputerName(string valueKey, string computerName)
    {
        return GetSiteValueByComputerOU(valueKey, GetComputerOU(computerName));
    }

    public static SiteValueResult GetSiteValueByComputerOU(string valueKey, string computerOU)
    {
        // ValueName starts as the not-found marker, so an early return for an unknown key flags
        // both the name and the value.
        var svr = new SiteValueResult()
        {
            ComputerOU = computerOU,
            ValueKey = valueKey,
            ValueName = ValueSetNotFound,
            SiteValue = MatchingValueNotFound,
        };

        var valueSet = ValueSetManager.GetValueSet(valueKey);

        // Value set not found
        if (valueSet == null)
            return svr.SetSiteValue(ValueSetNotFound);

        svr.ValueName = valueSet.ValueName;

        // Computer not found in OU
        if (computerOU == ComputerOuNotFound)
            return svr.SetSiteValue(ComputerOuNotFound);

        using (var dc = new BELDAVIKSiteDataContext())
        {
            // The list is built before the context is disposed. Its order decides precedence,
            // because the first matching mask wins.
            var values = dc.sp_SUDS_GetValues(valueKey).ToList();

            // A value set that exists but has no rows is reported as ValueSetNotFound, not
            // MatchingValueNotFound.
            if (values.Count() > 0)
            {
                foreach (var siteValue in values)
                {
                    if (SiteTools.IsStringMatch(SiteTools.StringMatchType.Wildcard, computerOU, siteValue.OUMask))
                        return svr.SetSiteValue(siteValue.ValueData);
                }
            }
            else
                return svr.SetSiteValue(ValueSetNotFound);
        }

        // This is reached only when rows exist but none of their masks match the OU path.
        return svr.SetSiteValue(MatchingValueNotFound);
    }
    #region GetComputerOU

    /// <summary>
    /// Attempts to get the computer's OU path via Active Directory LDAP.
    /// </summary>
    public static string GetComputerOU(string computerName)
    {
        // Create a ADSearcher object
        string searchCriteria = String.Format(@"(&(objectCategory=computer)(CN={0}))", EscapeLdapFilterValue(computerName));

        string searchRoot = ConfigurationManager.AppSettings[@"GlobalCatalogSearchRoot"];

        if (searchRoot.Contains(@"://") == false)
            searchRoot = @"GC://" + searchRoot;

        using DirectoryEntry entry = new DirectoryEntry(searchRoot);

        using DirectorySearcher mySearcher = new DirectorySearcher(entry);

        // The computer name is escaped, so it matches only a literal CN and cannot add wildcards
        // or extra filter terms.
        mySearcher.Filter = searchCriteria;

        // Search from subtree
        mySearcher.SearchScope = SearchScope.Subtree;

        // Return property names only
        mySearcher.PropertyNamesOnly = true;

        // Find computer
        SearchResult result = mySearcher.FindOne();


        // If computer name not found return "COMPUTER_OU_NOT_FOUND"...
        if (result == null)
            return ComputerOuNotFound;


        using DirectoryEntry de = result.GetDirectoryEntry();

        // The search asked only for property names, so the value is read from the bound entry,
        // which loads it on access.
        string OU = GetDirectoryEntryProperty(de, @"distinguishedName");

        // Convert ldap path into LPARS/OU/OU path
        return ConvertOUPath(OU);
    }

    /// <summary>
    /// Escapes the characters that have a special meaning in an LDAP search filter.
    /// </summary>
    private static string EscapeLdapFilterValue(string value)
    {
        // A null input is returned unchanged.
        if (value == null)
            return value;

        var sb = new StringBuilder();

        foreach (char ch in value)
        {
            // Each special filter character becomes a backslash and two hex digits, so "PC(1)*"
            // becomes "PC\281\29\2a". All other characters are copied unchanged.
            switch (ch)
            {
                case '\\':
                    sb.Append(@"\5c");
                    break;
                case '*':
                    sb.Append(@"\2a");
                    break;
                case '(':
                    sb.Append(@"\28");
                    break;
                case ')':
                    sb.Append(@"\29");
                    break;
                case '\0':
                    sb.Append(@"\00");
                    break;
                default:
                    sb.Append(ch);
                    break;
            }
        }

        return sb.ToString();
    }

    #endregion

    # region Convert OU Path

    /// <summary>
    /// Converts OU path into path: LPARS/OU/OU
    /// </summary>
    public static string ConvertOUPath(string distinguishedName)
    {
        // Split on commas that are not escaped...
        string[] splits = Regex.Split(distinguishedName, @"(?<!\\),");

        // List that builds normalized path: LPARS / OU / OU
        var li = new List<string>();

        // Flag that we are processing DC entries to compute LPARS FQDN
        bool dcFlag = false;

        // The components were split only on commas not preceded by a backslash, so "OU=Smith\, J"
        // stays whole and keeps its backslash. For example,
        // "CN=PC01,OU=Desktops,OU=Sites,DC=corp,DC=example,DC=com" builds the list [Desktops,
        // Sites, corp.example.com], which is reversed into "corp.example.com/Sites/Desktops".
        foreach (string split in splits)
        {
            // The limit of 2 keeps any '=' inside the value as part of the name.
            string[] ldapObject = split.Split(new char[] { '=' }, 2);

            if (ldapObject.Length == 2)
            {
                string otype = ldapObject[0];
                string oname = ldapObject[1];

                // Type matching ignores case. CN entries and any type other than OU or DC are
                // dropped from the path.
                switch (otype.ToUpper())
                {
                    case @"CN":
                        break;

                    case @"OU":
                        // Resetting the flag makes a DC that follows an OU start a new element
                        // instead of joining an earlier domain.
                        dcFlag = false;
                        li.Add(oname);
                        break;

                    case @"DC":

                        if (dcFlag)
                        {
                            // Consecutive DC parts are joined with dots into the last element,
                            // building one domain name.
                            li[li.Count - 1] += @"." + oname;
                            continue;

                        }
                        else
                        {
                            li.Add(oname);
                            dcFlag = true;
                        }

                        break;
                }
            }
            else
            {
                // A component with no '=' is kept as it is.
                li.Add(split);
            }
        }

        // Reverse order of list
        li.Reverse();

        // Join array elements separated by '/'
        return String.Join(@"/", li.ToArray());
    }
    #endregion

    /// <summary>
    /// Returns SiteTools.ValueNotFound when the property is missing or empty, and only the first
    /// value of a multi-valued property. Any error is rethrown with the property name and original
    /// exception type, and keeps the original as the inner exception.
    /// </summary>
    public static string GetDirectoryEntryProperty(DirectoryEntry de, string propertyName)
    {
        string resultValue = SiteTools.ValueNotFound;

        try
        {
            PropertyValueCollection pvc = de.Properties[propertyName];

            if (pvc != null && pvc.Count > 0)
            {
                resultValue = Convert.ToString(pvc[0]);
            }
        }
        catch (Exception ex)
        {
            throw new Exception(String.Format("ERROR: Unable to get property value \"{0}\" from AD object -> {1}: {2}",
                propertyName, ex.GetType().ToString(), ex.Message), ex);
        }

        return resultValue;
    }

}
