/*
 * Bit flags combined into a user's site permissions, one bit per right.
 */
using System;

[Flags]
public enum SitePermissions : int
{
    NoPermissions = 0,
    FullControl = 1,
    EditPermissions = 2,
    SudsEditValueSets = 4,
    SudsAddValueSets = 8,
    SudsDeleteValueSets = 16,
    SudsViewValueSets = 32,
}
