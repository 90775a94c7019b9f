-- The site's database (PostgreSQL), running the code's own SQL Server-style SQL.
-- The code joins text with +, as SQL Server does.
CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);

-- The code's own SQL compares flags with numbers (isActive = 1), as SQL Server does with bit
-- columns; the entities keep those flags as bool, so boolean = integer is defined here.
CREATE FUNCTION boolEqualsInteger(boolean, integer) RETURNS boolean
    LANGUAGE sql IMMUTABLE AS $$ SELECT $1 = ($2 <> 0) $$;
CREATE FUNCTION boolNotEqualsInteger(boolean, integer) RETURNS boolean
    LANGUAGE sql IMMUTABLE AS $$ SELECT $1 <> ($2 <> 0) $$;
CREATE OPERATOR = (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = boolEqualsInteger);
CREATE OPERATOR <> (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = boolNotEqualsInteger);

-- ---------------------------------------------------------------------------------------------
-- The framework's tables: one per entity that the code reads or writes through xData, named
-- pal_ + the entity's name without its leading "o", with a column per mapped property (names
-- unquoted, so PostgreSQL folds them to lower case). The published surfaces' publ_ tables are
-- made by their surfaces.
-- ---------------------------------------------------------------------------------------------

-- oAttachment
CREATE TABLE pal_attachment (
    recId serial PRIMARY KEY,
    moduleId integer DEFAULT 0,
    entityId integer DEFAULT 0,
    fieldName text DEFAULT '',
    typeId integer DEFAULT 0,
    display text DEFAULT '',
    fileName text DEFAULT '',
    folderName text DEFAULT '',
    sourcePath text DEFAULT '',
    isActive boolean DEFAULT false,
    userIdSaved integer DEFAULT 0,
    dateSaved timestamp DEFAULT '0001-01-01',
    userIdUpdated integer DEFAULT 0,
    dateUpdated timestamp DEFAULT '0001-01-01'
);

-- oCanvas
CREATE TABLE pal_canvas (
    recId serial PRIMARY KEY,
    name text DEFAULT '',
    display text DEFAULT ''
);

-- oContent
CREATE TABLE pal_content (
    recId serial PRIMARY KEY,
    contentHTML text DEFAULT ''
);

-- oImageMap
CREATE TABLE pal_imageMap (
    recId serial PRIMARY KEY,
    surfaceItemId integer DEFAULT 0,
    isActive boolean DEFAULT false
);

-- oMedicalPatientComplaints
CREATE TABLE pal_medicalPatientComplaints (
    recId serial PRIMARY KEY,
    surfaceItemId integer DEFAULT 0
);

-- oMedicalPatientDiagnosis
CREATE TABLE pal_medicalPatientDiagnosis (
    recId serial PRIMARY KEY,
    surfaceItemId integer DEFAULT 0
);

-- oMedicalPatientProcedureBooking
CREATE TABLE pal_medicalPatientProcedureBooking (
    recId serial PRIMARY KEY,
    surfaceItemId integer DEFAULT 0
);

-- oMedicalPatientVisitLog
CREATE TABLE pal_medicalPatientVisitLog (
    recId serial PRIMARY KEY,
    surfaceItemId integer DEFAULT 0,
    signInDate timestamp DEFAULT '0001-01-01',
    signOutDate timestamp DEFAULT '0001-01-01'
);

-- oModule
CREATE TABLE pal_module (
    recId serial PRIMARY KEY,
    module text DEFAULT '',
    objectName text DEFAULT '',
    control text DEFAULT '',
    displayField text DEFAULT '',
    valueField text DEFAULT ''
);

-- oNote
CREATE TABLE pal_note (
    recId serial PRIMARY KEY,
    moduleId integer DEFAULT 0,
    entityId integer DEFAULT 0,
    typeId integer DEFAULT 0,
    fieldName text DEFAULT '',
    title text DEFAULT '',
    caption text DEFAULT '',
    customValue text DEFAULT '',
    userIdSaved integer DEFAULT 0,
    dateSaved timestamp DEFAULT '0001-01-01',
    isActive boolean DEFAULT false
);

-- oNoteType
CREATE TABLE pal_noteType (
    recId serial PRIMARY KEY,
    customItem text DEFAULT ''
);

-- oSetup
CREATE TABLE pal_setup (
    recId serial PRIMARY KEY,
    code text DEFAULT '',
    vatRegistered boolean DEFAULT false,
    vatRate numeric DEFAULT 0
);

-- oSurface
CREATE TABLE pal_surface (
    recId serial PRIMARY KEY,
    name text DEFAULT '',
    surface text DEFAULT '',
    columnCount integer DEFAULT 0,
    isComparable boolean DEFAULT false,
    isDefaultToForm boolean DEFAULT false,
    isPublished boolean DEFAULT false,
    isWizzard boolean DEFAULT false,
    isModal boolean DEFAULT false,
    isLinkedSurface boolean DEFAULT false,
    isDisableRequired boolean DEFAULT false,
    linkUser boolean DEFAULT false,
    surfaceActionId integer DEFAULT 0
);

-- oSurfaceAction
CREATE TABLE pal_surfaceAction (
    recId serial PRIMARY KEY,
    action text DEFAULT '',
    actionType integer DEFAULT 0,
    isActive boolean DEFAULT false
);

-- oSurfaceField
CREATE TABLE pal_surfaceField (
    recId serial PRIMARY KEY,
    surfaceId integer DEFAULT 0,
    parentId integer DEFAULT 0,
    sequence integer DEFAULT 0,
    surfaceFieldTypeId integer DEFAULT 0,
    surfaceDateTypeId integer DEFAULT 0,
    surfaceFieldName text DEFAULT '',
    surfaceFieldDisplay text DEFAULT '',
    controlText text DEFAULT '',
    accessLevel integer DEFAULT 0,
    isActive boolean DEFAULT false,
    isGrid boolean DEFAULT false,
    isFilter boolean DEFAULT false,
    enableBulkUpdate boolean DEFAULT false,
    isReadOnly boolean DEFAULT false,
    isControlled boolean DEFAULT false,
    controlledValue text DEFAULT '',
    isCloneable boolean DEFAULT false,
    isComparable boolean DEFAULT false,
    isCurrency boolean DEFAULT false,
    isCustomSource boolean DEFAULT false,
    isUnique boolean DEFAULT false,
    required boolean DEFAULT false,
    isHidden boolean DEFAULT false,
    isHiddenFromForm boolean DEFAULT false,
    isHiddenFromView boolean DEFAULT false,
    isHiddenFromWizzard boolean DEFAULT false,
    alternateView boolean DEFAULT false,
    defaultToCurrent boolean DEFAULT false,
    defaultValue text DEFAULT '',
    contentId integer DEFAULT 0,
    lookupCategory integer DEFAULT 0,
    actionType integer DEFAULT 0,
    action integer DEFAULT 0,
    actionSource integer DEFAULT 0,
    actionValue text DEFAULT '',
    relationalObject text DEFAULT '',
    relationalSurface text DEFAULT '',
    relationalFields text DEFAULT '',
    relationalValues text DEFAULT '',
    relationalWhere text DEFAULT '',
    relationalOrderBy text DEFAULT ''
);

-- oSurfaceFieldData
CREATE TABLE pal_surfaceFieldData (
    recId serial PRIMARY KEY,
    surfaceId integer DEFAULT 0,
    surfaceItemId integer DEFAULT 0,
    surfaceFieldID integer DEFAULT 0,
    surfaceFieldName text DEFAULT '',
    surfaceFieldLookupID integer DEFAULT 0,
    surfaceFieldValueChar text DEFAULT '',
    surfaceFieldValueNum integer DEFAULT 0,
    surfaceFieldValueDecimal numeric DEFAULT 0,
    surfaceFieldValueBool boolean DEFAULT false,
    surfaceFieldValueDate timestamp DEFAULT '0001-01-01',
    surfaceFieldValueTime timestamp DEFAULT '0001-01-01'
);

-- oSurfaceGridAggregate
CREATE TABLE pal_surfaceGridAggregate (
    recId serial PRIMARY KEY,
    surfaceId integer DEFAULT 0,
    surfaceFieldId integer DEFAULT 0
);

-- oSurfaceGridOptions
CREATE TABLE pal_surfaceGridOptions (
    recId serial PRIMARY KEY,
    surfaceId integer DEFAULT 0,
    surfaceGridEditTypeId integer DEFAULT 0,
    pagingCount integer DEFAULT 0,
    defaultSort text DEFAULT '',
    isTabbed boolean DEFAULT false,
    showAggregate boolean DEFAULT false,
    showWizardStatus boolean DEFAULT false,
    allowFilter boolean DEFAULT false,
    allowEdit boolean DEFAULT false,
    allowView boolean DEFAULT false,
    allowClone boolean DEFAULT false,
    allowRemove boolean DEFAULT false,
    addAccessType integer DEFAULT 0,
    editAccessType integer DEFAULT 0,
    viewAccessType integer DEFAULT 0,
    cloneAccessType integer DEFAULT 0,
    removeAccessType integer DEFAULT 0
);

-- oSurfaceItem
CREATE TABLE pal_surfaceItem (
    recId serial PRIMARY KEY,
    surfaceId integer DEFAULT 0,
    auxId integer DEFAULT 0,
    userLink integer DEFAULT 0,
    createdBy integer DEFAULT 0,
    dateCreated timestamp DEFAULT '0001-01-01',
    updatedBy integer DEFAULT 0,
    dateUpdated timestamp DEFAULT '0001-01-01',
    isActive boolean DEFAULT false,
    isDeleted boolean DEFAULT false,
    isWizardCompleted boolean DEFAULT false,
    lastTabCompleted integer DEFAULT 0
);

-- oSurfaceItemCode
CREATE TABLE pal_surfaceItemCode (
    recId serial PRIMARY KEY,
    userId integer DEFAULT 0,
    status text DEFAULT '',
    lastUsed integer DEFAULT 0
);

-- oSurfaceLookup
CREATE TABLE pal_surfaceLookup (
    recId serial PRIMARY KEY,
    categoryId integer DEFAULT 0,
    display text DEFAULT '',
    customCode text DEFAULT '',
    wantsReason boolean DEFAULT false,
    isActive boolean DEFAULT false
);

-- oSurfaceLookupCategory
CREATE TABLE pal_surfaceLookupCategory (
    recId serial PRIMARY KEY,
    lookupCategory text DEFAULT '',
    isActive boolean DEFAULT false
);

-- oTemplate
CREATE TABLE pal_template (
    recId serial PRIMARY KEY,
    templateTypeId integer DEFAULT 0,
    templateName text DEFAULT '',
    templateContent text DEFAULT ''
);

-- oUser
CREATE TABLE pal_user (
    recId serial PRIMARY KEY,
    name text DEFAULT '',
    surname text DEFAULT '',
    email text DEFAULT '',
    userDisplay text DEFAULT '',
    userType integer DEFAULT 0,
    mimicUserType integer DEFAULT 0,
    customerCode text DEFAULT '',
    isActive boolean DEFAULT false
);

-- The failures exception.HandleException records.
CREATE TABLE pal_errorLog (
    recId serial PRIMARY KEY,
    area text DEFAULT '',
    method text DEFAULT '',
    message text DEFAULT '',
    stackTrace text DEFAULT '',
    userId integer DEFAULT 0,
    dateCreated timestamp DEFAULT '0001-01-01'
);

-- The shared, read-only view of the users (ovUserShared).
CREATE VIEW pal_vUserShared AS
    SELECT recId, name, email, userDisplay FROM pal_user;

-- ---------------------------------------------------------------------------------------------
-- Surface data.
--
-- An item (pal_surfaceItem) of a surface (pal_surface) keeps its values in pal_surfaceFieldData,
-- one row per field (surfaceFieldID = pal_surfaceField.recId, surfaceItemId = the item), in the
-- value column its field type uses (surfaceFieldValueChar/Num/Decimal/Bool/Date/Time, or
-- surfaceFieldLookupID for a chosen pal_surfaceLookup entry).
--
-- A child item belongs to a parent item through its field named ParentSurfaceItemId (any case,
-- any field type), whose surfaceFieldValueNum holds the parent's recId.
--
-- The query table of a surface, pal_surfacequery_<surface recId>, holds one row per item that is
-- not deleted: itemId (the item's recId, primary key) and one column per field of the surface,
-- named as the field (unquoted, so lower case, cut to 63 characters as PostgreSQL does):
--   number fields (type 4), checkboxes (8, as 0/1) and ParentSurfaceItemId: integer;
--   decimal fields (5): numeric;
--   every other field: text; dates (7) as yyyy-MM-dd; other types the value their row holds (the
--   chosen lookup entry's display, else the text, else a decimal, number or date).
-- surfaceQueryTable(surface) creates it (and adds the columns of fields added since);
-- surfaceQuerySaveItem(surface, item) rewrites an item's row from its field data,
-- surfaceQueryDeleteItem(surface, item) removes it, surfaceQueryRebuild(surface) rewrites all rows
-- (for data inserted without xData, e.g. seeds: SELECT surfaceQueryRebuild(recId) FROM pal_surface).
-- surfaceQuerySelect(surface) is the select list that gives the columns the fields' own spelling.
-- ---------------------------------------------------------------------------------------------

-- the query-table column of a field name
CREATE FUNCTION surfaceQueryColumn(p_fieldName text) RETURNS text
    LANGUAGE sql IMMUTABLE AS $$ SELECT left(lower(p_fieldName), 63) $$;

-- the query-table column type of a field
CREATE FUNCTION surfaceQueryColumnType(p_fieldName text, p_fieldTypeId integer) RETURNS text
    LANGUAGE sql IMMUTABLE AS $$
    SELECT CASE
        WHEN lower(p_fieldName) = 'parentsurfaceitemid' THEN 'integer'
        WHEN p_fieldTypeId IN (4, 8) THEN 'integer'
        WHEN p_fieldTypeId = 5 THEN 'numeric'
        ELSE 'text' END $$;

-- the numeric value of a field value row (number and decimal fields keep theirs in one of the two)
CREATE FUNCTION surfaceFieldDataNumber(d pal_surfaceFieldData) RETURNS numeric
    LANGUAGE sql IMMUTABLE AS $$
    SELECT coalesce(d.surfaceFieldValueNum, 0) + coalesce(d.surfaceFieldValueDecimal, 0) $$;

-- the query-table value (as text) of a field value row of a field; a field of another type shows
-- the value its row holds: the lookup entry's display, else the text, else a decimal, number or date
CREATE FUNCTION surfaceQueryValue(d pal_surfaceFieldData, p_fieldName text, p_fieldTypeId integer) RETURNS text
    LANGUAGE sql STABLE AS $$
    SELECT CASE
        WHEN d.recId IS NULL THEN NULL
        WHEN lower(p_fieldName) = 'parentsurfaceitemid' OR p_fieldTypeId = 4 THEN coalesce(d.surfaceFieldValueNum, 0)::text
        WHEN p_fieldTypeId = 5 THEN coalesce(d.surfaceFieldValueDecimal, 0)::text
        WHEN p_fieldTypeId = 8 THEN CASE WHEN d.surfaceFieldValueBool THEN '1' ELSE '0' END
        WHEN p_fieldTypeId = 7 THEN CASE WHEN d.surfaceFieldValueDate > '1901-01-01' THEN to_char(d.surfaceFieldValueDate, 'YYYY-MM-DD') END
        ELSE coalesce(
            CASE WHEN coalesce(d.surfaceFieldLookupID, 0) > 0 THEN (SELECT l.display FROM pal_surfaceLookup l WHERE l.recId = d.surfaceFieldLookupID) END,
            nullif(d.surfaceFieldValueChar, ''),
            CASE WHEN coalesce(d.surfaceFieldValueDecimal, 0) <> 0 THEN d.surfaceFieldValueDecimal::text END,
            CASE WHEN coalesce(d.surfaceFieldValueNum, 0) <> 0 THEN d.surfaceFieldValueNum::text END,
            CASE WHEN d.surfaceFieldValueDate > '1901-01-01' THEN to_char(d.surfaceFieldValueDate, 'YYYY-MM-DD') END,
            d.surfaceFieldValueChar) END $$;

-- the fields that have a query-table column: one per column, the first field of a name
CREATE FUNCTION surfaceQueryFields(p_surfaceId integer)
    RETURNS TABLE (fieldId integer, fieldName text, fieldTypeId integer, col text, colType text)
    LANGUAGE sql STABLE AS $$
    SELECT DISTINCT ON (surfaceQueryColumn(f.surfaceFieldName))
           f.recId, f.surfaceFieldName, f.surfaceFieldTypeId, surfaceQueryColumn(f.surfaceFieldName),
           surfaceQueryColumnType(f.surfaceFieldName, f.surfaceFieldTypeId)
      FROM pal_surfaceField f
     WHERE f.surfaceId = p_surfaceId AND trim(coalesce(f.surfaceFieldName, '')) <> ''
       AND lower(f.surfaceFieldName) <> 'itemid'
     ORDER BY surfaceQueryColumn(f.surfaceFieldName), f.recId $$;

-- creates the query table of a surface (and the columns of fields added since); returns its name
CREATE FUNCTION surfaceQueryTable(p_surfaceId integer) RETURNS text
    LANGUAGE plpgsql AS $$
DECLARE
    t text := 'pal_surfacequery_' || p_surfaceId;
    f record;
BEGIN
    IF to_regclass(t) IS NULL THEN
        EXECUTE format('CREATE TABLE %I (itemId integer PRIMARY KEY)', t);
    END IF;
    FOR f IN SELECT q.col, q.colType FROM surfaceQueryFields(p_surfaceId) q
              WHERE NOT EXISTS (SELECT 1 FROM pg_attribute a
                                 WHERE a.attrelid = t::regclass AND a.attname = q.col AND NOT a.attisdropped)
    LOOP
        EXECUTE format('ALTER TABLE %I ADD COLUMN %I %s', t, f.col, f.colType);
    END LOOP;
    RETURN t;
END $$;

-- the select list of a surface's query table, columns spelt as the fields: itemId AS "itemId", ...
CREATE FUNCTION surfaceQuerySelect(p_surfaceId integer) RETURNS text
    LANGUAGE sql STABLE AS $$
    SELECT 'itemid AS "itemId"' || coalesce(string_agg(format(', %I AS %I', q.col, q.fieldName), '' ORDER BY q.col), '')
      FROM surfaceQueryFields(p_surfaceId) q $$;

-- rewrites the query-table row of an item from its field data (removes it for a deleted item)
CREATE FUNCTION surfaceQuerySaveItem(p_surfaceId integer, p_itemId integer) RETURNS void
    LANGUAGE plpgsql AS $$
DECLARE
    t text := surfaceQueryTable(p_surfaceId);
    cols text := '';
    vals text := '';
    f record;
BEGIN
    EXECUTE format('DELETE FROM %I WHERE itemId = $1', t) USING p_itemId;
    IF NOT EXISTS (SELECT 1 FROM pal_surfaceItem WHERE recId = p_itemId AND NOT coalesce(isDeleted, false)) THEN
        RETURN;
    END IF;
    FOR f IN SELECT q.col, q.colType,
                    (SELECT surfaceQueryValue(d, q.fieldName, q.fieldTypeId)
                       FROM pal_surfaceFieldData d
                      WHERE d.surfaceItemId = p_itemId AND d.surfaceFieldID = q.fieldId
                      ORDER BY d.recId DESC LIMIT 1) AS value
               FROM surfaceQueryFields(p_surfaceId) q
    LOOP
        cols := cols || format(', %I', f.col);
        vals := vals || format(', %L::%s', f.value, f.colType);
    END LOOP;
    EXECUTE format('INSERT INTO %I (itemId%s) VALUES (%s%s)', t, cols, p_itemId, vals);
END $$;

-- removes an item's query-table row
CREATE FUNCTION surfaceQueryDeleteItem(p_surfaceId integer, p_itemId integer) RETURNS void
    LANGUAGE plpgsql AS $$
BEGIN
    EXECUTE format('DELETE FROM %I WHERE itemId = $1', surfaceQueryTable(p_surfaceId)) USING p_itemId;
END $$;

-- rewrites the query table of a surface from the field data of all its items; returns the row count
CREATE FUNCTION surfaceQueryRebuild(p_surfaceId integer) RETURNS integer
    LANGUAGE plpgsql AS $$
DECLARE
    t text := surfaceQueryTable(p_surfaceId);
    i record;
    n integer := 0;
BEGIN
    EXECUTE format('DELETE FROM %I', t);
    FOR i IN SELECT recId FROM pal_surfaceItem WHERE surfaceId = p_surfaceId AND NOT coalesce(isDeleted, false) LOOP
        PERFORM surfaceQuerySaveItem(p_surfaceId, i.recId);
        n := n + 1;
    END LOOP;
    RETURN n;
END $$;

-- the child items of a parent item (of one surface, or of any when p_surfaceId is 0)
CREATE FUNCTION surfaceItemChildren(p_parentItemId integer, p_surfaceId integer) RETURNS SETOF integer
    LANGUAGE sql STABLE AS $$
    SELECT DISTINCT d.surfaceItemId
      FROM pal_surfaceFieldData d
      JOIN pal_surfaceField f ON f.recId = d.surfaceFieldID AND lower(f.surfaceFieldName) = 'parentsurfaceitemid'
      JOIN pal_surfaceItem i ON i.recId = d.surfaceItemId AND NOT coalesce(i.isDeleted, false)
     WHERE d.surfaceFieldValueNum = p_parentItemId
       AND (p_surfaceId = 0 OR i.surfaceId = p_surfaceId) $$;

-- the latest value row of a field of an item
CREATE FUNCTION surfaceItemFieldData(p_itemId integer, p_fieldId integer) RETURNS pal_surfaceFieldData
    LANGUAGE sql STABLE AS $$
    SELECT d FROM pal_surfaceFieldData d
     WHERE d.surfaceItemId = p_itemId AND d.surfaceFieldID = p_fieldId
     ORDER BY d.recId DESC LIMIT 1 $$;

-- the ORDER BY of a surface's data: its grid options' default sort, else itemId
CREATE FUNCTION surfaceQueryOrder(p_surfaceId integer) RETURNS text
    LANGUAGE sql STABLE AS $$
    SELECT coalesce((SELECT nullif(trim(o.defaultSort), '') FROM pal_surfaceGridOptions o
                      WHERE o.surfaceId = p_surfaceId ORDER BY o.recId DESC LIMIT 1), 'itemId') $$;

-- the WHERE of a child surface's query rows under a parent item (0: the rows without a parent)
CREATE FUNCTION surfaceQueryParentWhere(p_surfaceId integer) RETURNS text
    LANGUAGE sql STABLE AS $$
    SELECT CASE WHEN EXISTS (SELECT 1 FROM surfaceQueryFields(p_surfaceId) q WHERE q.col = 'parentsurfaceitemid')
                THEN 'coalesce(parentsurfaceitemid, 0) = $1' ELSE '$1 = 0' END $$;

-- ---------------------------------------------------------------------------------------------
-- The procedures src/ names (called through xData.GetTypedTableByProc with named parameters).
-- Those whose columns depend on the data return a cursor, which GetTypedTableByProc reads.
-- ---------------------------------------------------------------------------------------------

-- The query rows of a child surface under a parent item (ParentSurfaceItemId 0: the rows without
-- a parent), in the child surface's grid sort, at most RowLimit rows (0: all).
CREATE FUNCTION sp_GetChildSurfaceData(SurfaceID integer, ParentSurfaceItemId integer DEFAULT 0, RowLimit integer DEFAULT 0)
    RETURNS refcursor LANGUAGE plpgsql AS $$
DECLARE
    c refcursor;
BEGIN
    OPEN c FOR EXECUTE format('SELECT %s FROM %I WHERE %s ORDER BY %s%s',
        surfaceQuerySelect(SurfaceID), surfaceQueryTable(SurfaceID), surfaceQueryParentWhere(SurfaceID),
        surfaceQueryOrder(SurfaceID), CASE WHEN RowLimit > 0 THEN ' LIMIT ' || RowLimit ELSE '' END)
        USING ParentSurfaceItemId;
    RETURN c;
END $$;

-- The same child rows summarized: one row per distinct combination of the text columns, with the
-- number columns (itemId and ParentSurfaceItemId left out) added up.
CREATE FUNCTION sp_GetChildSurfaceDataSummarized(SurfaceID integer, ParentSurfaceItemId integer DEFAULT 0, RowLimit integer DEFAULT 0)
    RETURNS refcursor LANGUAGE plpgsql AS $$
DECLARE
    c refcursor;
    keys text;
    sums text;
BEGIN
    SELECT string_agg(format('%I AS %I', q.col, q.fieldName), ', ' ORDER BY q.col) FILTER (WHERE q.colType = 'text'),
           string_agg(format('sum(%I) AS %I', q.col, q.fieldName), ', ' ORDER BY q.col) FILTER (WHERE q.colType <> 'text' AND q.col <> 'parentsurfaceitemid')
      INTO keys, sums
      FROM surfaceQueryFields(SurfaceID) q;
    OPEN c FOR EXECUTE format('SELECT %s FROM (SELECT * FROM %I WHERE %s ORDER BY %s%s) s %s HAVING count(*) > 0%s',
        concat_ws(', ', keys, sums, CASE WHEN keys IS NULL AND sums IS NULL THEN 'count(*) AS "count"' END),
        surfaceQueryTable(SurfaceID), surfaceQueryParentWhere(SurfaceID), surfaceQueryOrder(SurfaceID),
        CASE WHEN RowLimit > 0 THEN ' LIMIT ' || RowLimit ELSE '' END,
        CASE WHEN keys IS NULL THEN '' ELSE ' GROUP BY ' || (SELECT string_agg(format('%I', q.col), ', ' ORDER BY q.col) FROM surfaceQueryFields(SurfaceID) q WHERE q.colType = 'text') END,
        CASE WHEN keys IS NULL THEN '' ELSE ' ORDER BY ' || (SELECT string_agg(format('%I', q.col), ', ' ORDER BY q.col) FROM surfaceQueryFields(SurfaceID) q WHERE q.colType = 'text') END)
        USING ParentSurfaceItemId;
    RETURN c;
END $$;

-- The value a Lookup Field (surfaceFieldId) takes: the field's actionSource is the field of this
-- surface whose value is matched (unsavedItemValueToMatch when given, else the item's saved value);
-- relationalSurface names the lookup surface (else the source field's relationalSurface),
-- relationalFields the lookup surface's field matched (case-insensitive) and actionValue the one
-- returned, from the first matching lookup item. No match: no row.
CREATE FUNCTION sp_GetSurfaceActionLookupFieldValue(surfaceFieldId integer, surfaceItemId integer DEFAULT 0, unsavedItemValueToMatch text DEFAULT '')
    RETURNS TABLE (value text) LANGUAGE plpgsql AS $$
DECLARE
    lf pal_surfaceField;
    sf pal_surfaceField;
    lookupSurface integer;
    match text := coalesce(unsavedItemValueToMatch, '');
BEGIN
    SELECT * INTO lf FROM pal_surfaceField WHERE recId = surfaceFieldId;
    SELECT * INTO sf FROM pal_surfaceField WHERE recId = lf.actionSource;
    SELECT s.recId INTO lookupSurface FROM pal_surface s
     WHERE lower(s.name) = lower(coalesce(nullif(lf.relationalSurface, ''), sf.relationalSurface)) ORDER BY s.recId LIMIT 1;
    IF lookupSurface IS NULL OR coalesce(lf.relationalFields, '') = '' OR coalesce(lf.actionValue, '') = '' THEN
        RETURN;
    END IF;
    IF match = '' AND surfaceItemId > 0 THEN
        match := coalesce(surfaceQueryValue(surfaceItemFieldData(surfaceItemId, sf.recId), sf.surfaceFieldName, sf.surfaceFieldTypeId), '');
    END IF;
    IF NOT EXISTS (SELECT 1 FROM surfaceQueryFields(lookupSurface) q WHERE q.col = surfaceQueryColumn(lf.relationalFields))
       OR NOT EXISTS (SELECT 1 FROM surfaceQueryFields(lookupSurface) q WHERE q.col = surfaceQueryColumn(lf.actionValue)) THEN
        RETURN;
    END IF;
    RETURN QUERY EXECUTE format('SELECT %I::text FROM %I WHERE lower(%I::text) = lower($1) ORDER BY itemId LIMIT 1',
        surfaceQueryColumn(lf.actionValue), surfaceQueryTable(lookupSurface), surfaceQueryColumn(lf.relationalFields))
        USING match;
END $$;

-- The user's next item code: 'E' and the number after lastUsed of the user's Active code
-- (consumers drop the first character and keep the number as lastUsed once it is used).
-- '-1' when the user has no code at all; no row when the user has codes but none Active.
CREATE FUNCTION sp_GetNextSurfaceItemCodeByUserId(userId integer)
    RETURNS TABLE (code text) LANGUAGE sql STABLE AS $$
    SELECT 'E' || (c.lastUsed + 1)
      FROM pal_surfaceItemCode c
     WHERE c.userId = sp_GetNextSurfaceItemCodeByUserId.userId AND c.status = 'Active'
    UNION ALL
    SELECT '-1'
     WHERE NOT EXISTS (SELECT 1 FROM pal_surfaceItemCode c WHERE c.userId = sp_GetNextSurfaceItemCodeByUserId.userId)
    LIMIT 1 $$;

-- STUD-1: the marks of a scholar's tertiary subjects are the values of the fields named ...Mark
-- of the scholar item's child items (surfaceId is the scholar's surface); 50 passes.
CREATE FUNCTION stud1TertiaryMarks(p_itemId integer) RETURNS SETOF numeric
    LANGUAGE sql STABLE AS $$
    SELECT surfaceFieldDataNumber(surfaceItemFieldData(c.item, f.recId))
      FROM surfaceItemChildren(p_itemId, 0) AS c(item)
      JOIN pal_surfaceItem i ON i.recId = c.item
      JOIN pal_surfaceField f ON f.surfaceId = i.surfaceId AND lower(f.surfaceFieldName) LIKE '%mark'
     WHERE (surfaceItemFieldData(c.item, f.recId)).recId IS NOT NULL $$;

-- STUD-1: the percentage of the scholar's tertiary subjects failed (mark under 50)
CREATE FUNCTION sp_STUD1_CalculatePercentageTertiarySubjectsFailed(surfaceId integer, surfaceItemId integer)
    RETURNS TABLE (value numeric) LANGUAGE sql STABLE AS $$
    SELECT round(100.0 * count(*) FILTER (WHERE m < 50) / count(*), 2)
      FROM stud1TertiaryMarks(surfaceItemId) AS m HAVING count(*) > 0 $$;

-- STUD-1: the percentage of the scholar's tertiary subjects passed (mark 50 or more)
CREATE FUNCTION sp_STUD1_CalculatePercentageTertiarySubjectsPassed(surfaceId integer, surfaceItemId integer)
    RETURNS TABLE (value numeric) LANGUAGE sql STABLE AS $$
    SELECT round(100.0 * count(*) FILTER (WHERE m >= 50) / count(*), 2)
      FROM stud1TertiaryMarks(surfaceItemId) AS m HAVING count(*) > 0 $$;

-- STUD-1: the scholar's tertiary aggregate (the average mark)
CREATE FUNCTION sp_STUD1_CalculateTertiaryAggregate(surfaceId integer, surfaceItemId integer)
    RETURNS TABLE (value numeric) LANGUAGE sql STABLE AS $$
    SELECT round(avg(m), 2) FROM stud1TertiaryMarks(surfaceItemId) AS m HAVING count(*) > 0 $$;

-- STUD-1: the incomes of a household item's child items (caregivers, members): each child's
-- "Type of Income" value, its "Post Interview" amount and the name of its surface
CREATE FUNCTION stud1Incomes(p_itemId integer)
    RETURNS TABLE (surfaceName text, incomeType text, amount numeric) LANGUAGE sql STABLE AS $$
    SELECT s.name,
           (SELECT surfaceQueryValue(surfaceItemFieldData(c.item, f.recId), f.surfaceFieldName, f.surfaceFieldTypeId)
              FROM pal_surfaceField f WHERE f.surfaceId = i.surfaceId AND f.surfaceFieldDisplay = 'Type of Income'
             ORDER BY f.recId LIMIT 1),
           (SELECT coalesce(sum(surfaceFieldDataNumber(surfaceItemFieldData(c.item, f.recId))), 0)
              FROM pal_surfaceField f WHERE f.surfaceId = i.surfaceId AND f.surfaceFieldDisplay LIKE '%Post Interview%')
      FROM surfaceItemChildren(p_itemId, 0) AS c(item)
      JOIN pal_surfaceItem i ON i.recId = c.item
      JOIN pal_surface s ON s.recId = i.surfaceId $$;

-- STUD-1: a household's total monthly income after the interview, one column per income type
-- (named as the type) holding the total of that type over the household's children.
CREATE FUNCTION sp_STUD1_CalculateTotalMonthlyIncomePostInterview(surfaceItemId integer)
    RETURNS refcursor LANGUAGE plpgsql AS $$
DECLARE
    c refcursor;
    cols text;
BEGIN
    SELECT string_agg(format('%L::numeric AS %I', t.total, t.incomeType), ', ' ORDER BY t.incomeType)
      INTO cols
      FROM (SELECT incomeType, sum(amount) AS total FROM stud1Incomes(surfaceItemId)
             WHERE coalesce(incomeType, '') <> '' GROUP BY incomeType) t;
    IF cols IS NULL THEN
        OPEN c FOR SELECT WHERE false;
    ELSE
        OPEN c FOR EXECUTE 'SELECT ' || cols;
    END IF;
    RETURN c;
END $$;

-- STUD-1: the share (percent) of a household's post-interview income that its primary caregivers
-- (option 'Primary': children on a surface named ...PrimaryCaregivers...) or its members ('Member':
-- ...Member...) bring in; any other option: all of it. No income: no row.
CREATE FUNCTION sp_STUD1_CalculatePortionOfTotalMonthlyIncome(surfaceId integer, surfaceItemId integer, option text DEFAULT '')
    RETURNS TABLE (value numeric) LANGUAGE sql STABLE AS $$
    SELECT round(100 * sum(amount) FILTER (WHERE CASE coalesce(option, '')
                                                  WHEN 'Primary' THEN surfaceName ILIKE '%PrimaryCaregivers%'
                                                  WHEN 'Member' THEN surfaceName ILIKE '%Member%'
                                                  ELSE true END) / sum(amount), 2)
      FROM stud1Incomes(surfaceItemId) HAVING sum(amount) <> 0 $$;

-- STUD-1: the profiles (items of the surface named Profiles) with an email: itemId and Email (the
-- value of the profile's field named ...Email). option says who asks ('1' DeviceManagement,
-- '2' Mentorship); both get the same list.
CREATE FUNCTION sp_STUD1_GetProfileEmailAddresses(option text DEFAULT '')
    RETURNS TABLE ("itemId" integer, "Email" text) LANGUAGE sql STABLE AS $$
    SELECT i.recId, r.email
      FROM pal_surface s
      JOIN pal_surfaceItem i ON i.surfaceId = s.recId AND NOT coalesce(i.isDeleted, false)
      JOIN LATERAL (SELECT (surfaceItemFieldData(i.recId, f.recId)).surfaceFieldValueChar AS email
                      FROM pal_surfaceField f
                     WHERE f.surfaceId = s.recId AND lower(f.surfaceFieldName) LIKE '%email'
                     ORDER BY f.sequence, f.recId LIMIT 1) r ON true
     WHERE s.name = 'Profiles' AND coalesce(r.email, '') <> ''
     ORDER BY r.email $$;

-- STUD-1: the devices of a profile: the query rows of the surfaces named ...DeviceManagement under
-- the profile item.
CREATE FUNCTION sp_STUD1_GetDeviceManagerChildData(itemId integer)
    RETURNS refcursor LANGUAGE plpgsql AS $$
DECLARE
    s integer;
BEGIN
    SELECT recId INTO s FROM pal_surface WHERE name ILIKE '%DeviceManagement' ORDER BY recId LIMIT 1;
    IF s IS NULL THEN
        RETURN NULL;
    END IF;
    RETURN sp_GetChildSurfaceData(s, itemId, 0);
END $$;

-- STUD-1: the mentorships of a profile: the query rows of the surface named Mentorship... whose
-- field named ...Mentor... (option '1') or ...Mentee... (option '2') holds the profile's item id
-- (ProfilesItemId, else itemId).
CREATE FUNCTION sp_STUD1_GetMentorshipChildSurfaceData(itemId integer DEFAULT 0, ProfilesItemId integer DEFAULT 0, option text DEFAULT '1')
    RETURNS refcursor LANGUAGE plpgsql AS $$
DECLARE
    c refcursor;
    s integer;
    col text;
BEGIN
    SELECT recId INTO s FROM pal_surface WHERE name ILIKE 'Mentorship%' ORDER BY recId LIMIT 1;
    IF s IS NULL THEN
        RETURN NULL;
    END IF;
    SELECT q.col INTO col FROM surfaceQueryFields(s) q
     WHERE CASE WHEN option = '2' THEN q.col LIKE '%mentee%' ELSE q.col LIKE '%mentor%' AND q.col NOT LIKE '%mentee%' END
     ORDER BY q.col LIMIT 1;
    IF col IS NULL THEN
        OPEN c FOR EXECUTE format('SELECT %s FROM %I WHERE false', surfaceQuerySelect(s), surfaceQueryTable(s));
    ELSE
        OPEN c FOR EXECUTE format('SELECT %s FROM %I WHERE %I::text = $1::text ORDER BY %s',
            surfaceQuerySelect(s), surfaceQueryTable(s), col, surfaceQueryOrder(s))
            USING coalesce(nullif(ProfilesItemId, 0), itemId);
    END IF;
    RETURN c;
END $$;
