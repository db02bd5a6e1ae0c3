-- The site's database: the tables, view and functions that BELDAVIKSiteDataContext maps, for
-- PostgreSQL (reached through the T-SQL translating connection of stubs/TSqlOnNpgsql, so names
-- keep their case). Functions stand for the stored procedures; those without rows return 0.
CREATE SCHEMA beldavik;

-- Value keys, OU masks and user names compare without case, as under SQL Server's default
-- collation; they keep the case they were typed in.
CREATE COLLATION beldavik.nocase (provider = icu, locale = 'und-u-ks-level2', deterministic = false);

CREATE TABLE beldavik."tb_SUDS_ValueSets" (
    "ValueKey" varchar(50) COLLATE beldavik.nocase PRIMARY KEY,
    "ValueName" varchar(100) NOT NULL,
    "ValueDescription" varchar(4000) NOT NULL
);

CREATE TABLE beldavik."tb_SUDS_Values" (
    "ValueID" serial UNIQUE,
    "ValueKey" varchar(50) COLLATE beldavik.nocase NOT NULL REFERENCES beldavik."tb_SUDS_ValueSets",
    "OUMask" varchar(100) COLLATE beldavik.nocase NOT NULL,
    "ValueData" varchar(1000) NOT NULL,
    "OrderKey" int NOT NULL,
    PRIMARY KEY ("ValueKey", "OUMask")
);

CREATE TABLE beldavik."tb_BELDAVIK_SitePermissions" (
    "NTUserID" varchar(50) COLLATE beldavik.nocase PRIMARY KEY,
    "PermissionsMask" int NOT NULL
);

-- One option per SitePermissions flag; PermData is "grant[:revoke[:revokeOnGrant]]".
CREATE VIEW beldavik."vw_BELDAVIK_PermissionOptions" AS
SELECT * FROM (VALUES
    ('FullControl', 'Full Control', '1', 1),
    ('EditPermissions', 'Edit Permissions', '2', 2),
    ('SudsViewValueSets', 'View Value Sets', '32', 3),
    ('SudsAddValueSets', 'Add Value Sets', '8', 4),
    ('SudsEditValueSets', 'Edit Value Sets', '4', 5),
    ('SudsDeleteValueSets', 'Delete Value Sets', '16', 6)
) AS o ("PermKey", "PermName", "PermData", "OrderKey");

CREATE FUNCTION beldavik."sp_SUDS_GetValueSets"()
RETURNS TABLE ("ValueKey" varchar, "ValueName" varchar, "ValueDescription" varchar) LANGUAGE sql AS $$
    SELECT s."ValueKey", s."ValueName", s."ValueDescription" FROM beldavik."tb_SUDS_ValueSets" s ORDER BY s."ValueName";
$$;

CREATE FUNCTION beldavik."sp_SUDS_GetValueSet"("ValueKey" varchar)
RETURNS TABLE ("ValueKey" varchar, "ValueName" varchar, "ValueDescription" varchar) LANGUAGE sql AS $$
    SELECT s."ValueKey", s."ValueName", s."ValueDescription" FROM beldavik."tb_SUDS_ValueSets" s WHERE s."ValueKey" = $1;
$$;

CREATE FUNCTION beldavik."sp_SUDS_AddValueSet"("ValueKey" varchar, "ValueName" varchar, "ValueDescription" varchar)
RETURNS int LANGUAGE sql AS $$
    INSERT INTO beldavik."tb_SUDS_ValueSets" VALUES ($1, $2, $3);
    SELECT 0;
$$;

CREATE FUNCTION beldavik."sp_SUDS_UpdateValueSet"("ValueKey" varchar, "ValueName" varchar, "ValueDescription" varchar)
RETURNS int LANGUAGE sql AS $$
    UPDATE beldavik."tb_SUDS_ValueSets" SET "ValueName" = $2, "ValueDescription" = $3 WHERE "ValueKey" = $1;
    SELECT 0;
$$;

CREATE FUNCTION beldavik."sp_SUDS_DeleteValueSet"("ValueKey" varchar)
RETURNS int LANGUAGE sql AS $$
    DELETE FROM beldavik."tb_SUDS_Values" WHERE "ValueKey" = $1;
    DELETE FROM beldavik."tb_SUDS_ValueSets" WHERE "ValueKey" = $1;
    SELECT 0;
$$;

CREATE FUNCTION beldavik."sp_SUDS_GetValues"("ValueKey" varchar)
RETURNS TABLE ("ValueID" int, "OUMask" varchar, "ValueData" varchar, "OrderKey" int) LANGUAGE sql AS $$
    SELECT v."ValueID", v."OUMask", v."ValueData", v."OrderKey" FROM beldavik."tb_SUDS_Values" v
    WHERE v."ValueKey" = $1 ORDER BY v."OrderKey";
$$;

-- A new value goes last in its set.
CREATE FUNCTION beldavik."sp_SUDS_AddValue"("ValueKey" varchar, "OUMask" varchar, "ValueData" varchar)
RETURNS int LANGUAGE sql AS $$
    INSERT INTO beldavik."tb_SUDS_Values" ("ValueKey", "OUMask", "ValueData", "OrderKey")
    SELECT $1, $2, $3, COALESCE(MAX("OrderKey"), 0) + 1 FROM beldavik."tb_SUDS_Values" WHERE "ValueKey" = $1;
    SELECT 0;
$$;

CREATE FUNCTION beldavik."sp_SUDS_UpdateValue"("ValueID" int, "OUMask" varchar, "ValueData" varchar)
RETURNS int LANGUAGE sql AS $$
    UPDATE beldavik."tb_SUDS_Values" SET "OUMask" = $2, "ValueData" = $3 WHERE "ValueID" = $1;
    SELECT 0;
$$;

CREATE FUNCTION beldavik."sp_SUDS_DeleteValue"("ValueID" int)
RETURNS int LANGUAGE sql AS $$
    DELETE FROM beldavik."tb_SUDS_Values" WHERE "ValueID" = $1;
    SELECT 0;
$$;

-- Swaps the OrderKey of a value with its neighbour in the same set: the next one down, or up.
CREATE FUNCTION beldavik."SwapValueOrder"("ValueID" int, "Down" boolean)
RETURNS int LANGUAGE sql AS $$
    WITH v AS (SELECT "ValueID", "ValueKey", "OrderKey" FROM beldavik."tb_SUDS_Values" WHERE "ValueID" = $1),
         n AS (SELECT o."ValueID", o."OrderKey" FROM beldavik."tb_SUDS_Values" o, v
               WHERE o."ValueKey" = v."ValueKey" AND CASE WHEN $2 THEN o."OrderKey" > v."OrderKey" ELSE o."OrderKey" < v."OrderKey" END
               ORDER BY CASE WHEN $2 THEN o."OrderKey" ELSE -o."OrderKey" END LIMIT 1)
    UPDATE beldavik."tb_SUDS_Values" t
    SET "OrderKey" = CASE WHEN t."ValueID" = v."ValueID" THEN n."OrderKey" ELSE v."OrderKey" END
    FROM v, n WHERE t."ValueID" IN (v."ValueID", n."ValueID");
    SELECT 0;
$$;

CREATE FUNCTION beldavik."sp_SUDS_ValueMoveDown"("ValueID" int)
RETURNS int LANGUAGE sql AS $$ SELECT beldavik."SwapValueOrder"($1, true); $$;

CREATE FUNCTION beldavik."sp_SUDS_ValueMoveUp"("ValueID" int)
RETURNS int LANGUAGE sql AS $$ SELECT beldavik."SwapValueOrder"($1, false); $$;

CREATE FUNCTION beldavik."sp_BELDAVIK_GetPermissions"()
RETURNS TABLE ("NTUserID" varchar, "PermissionsMask" int) LANGUAGE sql AS $$
    SELECT p."NTUserID", p."PermissionsMask" FROM beldavik."tb_BELDAVIK_SitePermissions" p ORDER BY p."NTUserID";
$$;

CREATE FUNCTION beldavik."sp_BELDAVIK_SetPermissions"("NTUserID" varchar, "PermissionsMask" int)
RETURNS int LANGUAGE sql AS $$
    INSERT INTO beldavik."tb_BELDAVIK_SitePermissions" VALUES ($1, $2)
    ON CONFLICT ("NTUserID") DO UPDATE SET "PermissionsMask" = EXCLUDED."PermissionsMask";
    SELECT 0;
$$;

CREATE FUNCTION beldavik."sp_BELDAVIK_DeleteUser"("NTUserID" varchar)
RETURNS int LANGUAGE sql AS $$
    DELETE FROM beldavik."tb_BELDAVIK_SitePermissions" WHERE "NTUserID" = $1;
    SELECT 0;
$$;
