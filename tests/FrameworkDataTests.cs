/*
 * checks xData and the schema's procedures against a live database, each fact building its own
 * rows through the Db helpers and asserting on what comes back. Typed facts write with SaveTyped,
 * UpdateTyped and DeleteTyped and read back with GetTypedByCriteriaSpecific. Query-table reads
 * only reflect field data as of the last SaveSurfaceItemToQueryTable call, so the builders call it
 * after writing values. People, Children, Marks and Household build fixed data sets whose numbers
 * the assertions are traced from, and Proc wraps the stored-procedure calls. The facts share no
 * state beyond the database and the surfaces NamedSurface reuses by fixed name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using framework_business;
using framework_library;
using Xunit;

/// <summary>
/// The rules of the data layer (xData and the schema's functions) against the real database:
/// criteria lists and ordering, table prefixes, typed writes read back, the query table kept in step
/// with an item's field data, paging, search and filters, published and child data, the
/// aggregations and each procedure. Every test makes its own data under unique names.
/// </summary>
public class FrameworkDataTests
{
    // the field types of the test surfaces (pNums.FieldType values)
    private const int text = 3, number = 4, dec = 5, picklist = 6, date = 7, checkbox = 8;

    /// <summary>
    /// calls GetTypedTableByProc with recId as key, oSurfaceFieldData as the type and the pal_
    /// prefix, turning each (name, value) pair into an oDynamicParam in the order given; callers
    /// read the returned columns by name or by position.
    /// </summary>
    private static DataTable Proc(string name, params (string name, object value)[] parameters)
    {
        return xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), name,
            parameters.Select(p => new oDynamicParam { paramDisplayName = p.name, paramObject = p.value }).ToList(), "pal_", false);
    }

    #region typed tables

    /// <summary>
    /// Gamma and Alpha (text) and Beta (number) are made in that order and Beta is then
    /// deactivated, so isActive 1 leaves Alpha and Gamma sorted by name, while isActive 0 leaves
    /// only Beta.
    /// </summary>
    [Fact]
    public void Criteria_lists_pick_rows_matching_every_pair_in_the_given_order()
    {
        Dictionary<string, int> f;
        // f maps each field name to its new recId; the insertion order Gamma, Alpha, Beta is what
        // the unordered read is checked against.
        int surfaceId = Db.Surface(Db.Unique("crit"), out f, ("Gamma", text), ("Alpha", text), ("Beta", number));
        Db.Scalar("UPDATE pal_surfaceField SET isActive = false WHERE recId = @p0", f["Beta"]);

        // "surfaceId,isActive" with "<id>,1": both must hold; typed objects come back
        ArrayList active = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", surfaceId + ",1", "surfaceFieldName");
        Assert.Equal(new[] { "Alpha", "Gamma" }, active.Cast<oSurfaceField>().Select(x => x.surfaceFieldName));
        Assert.All(active.Cast<oSurfaceField>(), x => Assert.True(x.isActive));

        // no order given: the key field orders; a key field that is not a column ("rcId") orders nothing
        Assert.Equal(new[] { f["Gamma"], f["Alpha"], f["Beta"] }, xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceId.ToString()).Cast<oSurfaceField>().Select(x => x.recId));
        // "rcId" still returns all three rows for the surface, so an unknown key field neither
        // filters nor fails.
        Assert.Equal(3, xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceField), "surfaceId", surfaceId.ToString(), "", "pal_", false).Count);

        // text compares regardless of case; a value that does not fit the column's type matches nothing
        Assert.Single(xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", surfaceId + ",ALPHA"));
        // "none" against the integer surfaceId column gives an empty list rather than an
        // exception.
        Assert.Empty(xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", "none"));

        // the Table form: the same rows, columns spelt as the properties; the typed lists convert
        DataTable table = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive", surfaceId + ",0", "sequence", "pal_", false);
        Assert.Equal("Beta", table.Rows.Cast<DataRow>().Single().Field<string>("surfaceFieldName"));
        Assert.Contains("surfaceFieldTypeId", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        List<oSurfaceField> list = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceId.ToString(), "sequence");
        Assert.Equal(3, list.Count);
        Assert.Equal(3, xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceId.ToString()).ConvertAll(x => (oSurfaceField)x).Count);
    }

    /// <summary>
    /// the first two assertions give prefix plus type name without its o; the third shows an empty
    /// prefix still yields pal_.
    /// </summary>
    [Fact]
    public void The_table_is_the_prefix_and_the_type_name_without_its_o()
    {
        Assert.Equal("pal_SurfaceField", xData.TableName(typeof(oSurfaceField), "pal_"));
        Assert.Equal("publ_ExaminationDocumentPack", xData.TableName(typeof(oExaminationDocumentPack), "publ_"));
        Assert.Equal("pal_SurfaceLookup", xData.TableName(typeof(oSurfaceLookup), ""));

        // another prefix reads and writes another table of the same shape
        Db.Scalar("CREATE TABLE IF NOT EXISTS tst_surfaceLookup (LIKE pal_surfaceLookup INCLUDING ALL)");
        string display = Db.Unique("prefixed");
        oSurfaceLookup lookup = new oSurfaceLookup { display = display, isActive = true };
        xData.SaveTyped("recId", typeof(oSurfaceLookup), lookup, "tst_", false);
        // the saved display is found under tst_ but not under pal_, so the prefix chooses the
        // table for both the write and the read.
        Assert.Single(xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "display", display, "", "tst_"));
        Assert.Empty(xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "display", display, "", "pal_"));
        // the collection and table reads take the prefix the same way.
        Assert.Contains(display, xData.GetTypedCollection("recId", typeof(oSurfaceLookup), "", "tst_").Cast<oSurfaceLookup>().Select(x => x.display));
        Assert.Contains(display, xData.GetTypedTable("recId", typeof(oSurfaceLookup), "", "tst_").Rows.Cast<DataRow>().Select(r => r["display"].ToString()));
    }

    [Fact]
    public void Save_update_and_delete_read_back()
    {
        string name = Db.Unique("note");
        oNote note = new oNote { title = name, caption = "first", entityId = 7, isActive = true, dateSaved = new DateTime(2024, 3, 5, 10, 30, 0) };
        // SaveTyped returns the new key and also writes it back into note.recId, which the next
        // assertion relies on.
        int id = xData.SaveTyped("recId", typeof(oNote), note, "pal_", false);
        Assert.True(id > 0);
        Assert.Equal(id, note.recId);

        oNote read = (oNote)xData.GetTypedByCriteriaSpecific("recId", typeof(oNote), "recId", id.ToString())[0];
        // the tuple compares text, integer, boolean and DateTime columns at once, so each type
        // must round-trip, the date to the second.
        Assert.Equal(("first", 7, true, new DateTime(2024, 3, 5, 10, 30, 0)), (read.caption, read.entityId, read.isActive, read.dateSaved));

        read.caption = "second";
        Assert.True(xData.UpdateTyped("recId", id.ToString(), typeof(oNote), read, "pal_", false));
        Assert.Equal("second", ((oNote)xData.GetTypedByCriteriaSpecific("recId", typeof(oNote), "recId", id.ToString())[0]).caption);
        // key "0" matches no row, so UpdateTyped returns false.
        Assert.False(xData.UpdateTyped("recId", "0", typeof(oNote), read));

        // NULL columns leave the object's defaults
        Db.Scalar("UPDATE pal_note SET caption = NULL, entityId = NULL WHERE recId = @p0", id);
        read = (oNote)xData.GetTypedByCriteriaSpecific("recId", typeof(oNote), "recId", id.ToString())[0];
        // a NULL text column reads as "" and a NULL integer as 0.
        Assert.Equal(("", 0), (read.caption, read.entityId));

        Assert.True(xData.DeleteTyped("recId", id.ToString(), typeof(oNote), "pal_", false));
        Assert.Empty(xData.GetTypedByCriteriaSpecific("recId", typeof(oNote), "recId", id.ToString()));
        // a second delete of the same key finds nothing and returns false.
        Assert.False(xData.DeleteTyped("recId", id.ToString(), typeof(oNote)));

        // collections: saved with their new keys, then updated by them
        List<oNote> notes = new List<oNote> { new oNote { title = name, caption = "a" }, new oNote { title = name, caption = "b" } };
        // SaveTypedCollection fills each note's recId, and UpdateTypedCollection then finds the
        // rows by those keys.
        Assert.True(xData.SaveTypedCollection("recId", typeof(oNote), notes, "pal_", false));
        Assert.All(notes, n => Assert.True(n.recId > 0));
        notes.ForEach(n => n.caption += "2");
        Assert.True(xData.UpdateTypedCollection("recId", typeof(oNote), new ArrayList(notes), "pal_"));
        // reading by the shared title and ordering by caption gives a2 then b2, both updated.
        Assert.Equal(new[] { "a2", "b2" }, xData.GetTypedByCriteriaSpecific("recId", typeof(oNote), "title", name, "caption").Cast<oNote>().Select(n => n.caption));
    }

    [Fact]
    public void Each_typed_table_has_a_column_for_every_mapped_property_of_its_entity()
    {
        Type[] types = { typeof(oAttachment), typeof(oCanvas), typeof(oContent), typeof(oImageMap), typeof(oMedicalPatientComplaints),
            typeof(oMedicalPatientDiagnosis), typeof(oMedicalPatientProcedureBooking), typeof(oMedicalPatientVisitLog), typeof(oModule),
            typeof(oNote), typeof(oNoteType), typeof(oSetup), typeof(oSurface), typeof(oSurfaceAction), typeof(oSurfaceField),
            typeof(oSurfaceFieldData), typeof(oSurfaceGridAggregate), typeof(oSurfaceGridOptions), typeof(oSurfaceItem),
            typeof(oSurfaceItemCode), typeof(oSurfaceLookup), typeof(oSurfaceLookupCategory), typeof(oTemplate), typeof(oUser), typeof(ovUserShared) };
        foreach (Type type in types)
        {
            // recId 0 is used only to get the table's shape; the check reads Columns, not Rows.
            DataTable table = xData.GetTypedByCriteriaSpecificTable("recId", type, "recId", "0");
            // on failure the message names the pal_ table and the property it lacks.
            Assert.All(xData.MappedProperties(type), p => Assert.True(table.Columns.Contains(p.Name), xData.TableName(type, "pal_") + " lacks " + p.Name));
        }
    }

    [Fact]
    public void The_callers_own_sql_runs_with_text_plus_and_flags_compared_with_numbers()
    {
        string name = Db.Unique("sql");
        // both users share the unique customerCode, so the queries below see only these two rows.
        Db.Insert("INSERT INTO pal_user (name, surname, isActive, customerCode) VALUES ('Ann', 'Smith', true, @p0)", name);
        Db.Insert("INSERT INTO pal_user (name, surname, isActive, customerCode) VALUES ('Bob', 'Jones', false, @p0)", name);
        // the SQL is passed as written, with surname + ', ' + name and isActive = 1 against a
        // boolean column; only the active Smith, Ann comes back.
        DataTable users = xData.GetCustomTypedTable("Select recId, surname + ', ' + name As Display FROM pal_User WHERE isActive = 1 AND customerCode = '" + name + "' ORDER By surname ", true);
        Assert.Equal(new[] { "Smith, Ann" }, users.Rows.Cast<DataRow>().Select(r => r["Display"].ToString()));
        // the count arrives as a long, so it is compared with 1L.
        Assert.Equal(1L, xData.GetCustomTypedTable("Select Count (*) FROM pal_User where customerCode = '" + name + "' AND isActive = 1 ").Rows[0][0]);
    }

    #endregion

    #region query table

    [Fact]
    public void The_query_table_follows_the_items_field_data()
    {
        Dictionary<string, int> f;
        // one field of each type, so the query table gets one column of each kind.
        int surfaceId = Db.Surface(Db.Unique("query"), out f, ("FirstName", text), ("Age", number), ("Weight", dec), ("Born", date), ("Active", checkbox), ("Level", picklist));
        // Level must show this lookup row's display text, not its id.
        int lookup = Db.Insert("INSERT INTO pal_surfaceLookup (categoryId, display) VALUES (1, 'Grade 12')");
        int item = Db.Item(surfaceId);
        Db.Value(item, f["FirstName"], text: "Ann");
        int age = Db.Value(item, f["Age"], number: 12);
        Db.Value(item, f["Weight"], dec: 40.5m);
        Db.Value(item, f["Born"], date: new DateTime(2010, 5, 4));
        Db.Value(item, f["Active"], flag: true);
        Db.Value(item, f["Level"], lookupId: lookup);

        // copies the item's field data into the surface's query table; every read below sees only
        // that copy.
        xData.SaveSurfaceItemToQueryTable(surfaceId, item, false, false);
        DataRow row = xData.GetSurfaceQueryItemData(surfaceId, item, false).Rows[0];
        // Born comes back as the text "2010-05-04", Active as 1 and Level as the lookup's "Grade
        // 12".
        Assert.Equal((item, "Ann", 12, 40.5m, "2010-05-04", 1, "Grade 12"),
            ((int)row["itemId"], (string)row["FirstName"], (int)row["Age"], (decimal)row["Weight"], (string)row["Born"], (int)row["Active"], (string)row["Level"]));
        // the column is found by "firstname" but keeps the field's spelling "FirstName".
        Assert.Equal("FirstName", row.Table.Columns[row.Table.Columns.IndexOf("firstname")].ColumnName);

        // a changed value and a field added since: the row follows once saved again
        Db.Scalar("UPDATE pal_surfaceFieldData SET surfaceFieldValueNum = 13 WHERE recId = @p0", age);
        // type 3 is the text constant, so School becomes a text column.
        int school = Db.Insert("INSERT INTO pal_surfaceField (surfaceId, surfaceFieldName, surfaceFieldTypeId) VALUES (@p0, 'School', 3)", surfaceId);
        Db.Value(item, school, text: "North");
        xData.SaveSurfaceItemToQueryTable(surfaceId, item);
        row = xData.GetSurfaceQueryItemData(surfaceId, item).Rows[0];
        // after the second save the row shows the new Age 13 and the new School column "North".
        Assert.Equal((13, "North"), ((int)row["Age"], (string)row["School"]));

        // removed from the table, and a deleted item gets no row
        xData.DeleteSurfaceItemFromQueryTable(surfaceId, item, false);
        Assert.Equal(0, xData.GetSurfaceQueryItemData(surfaceId, item).Rows.Count);
        Db.Scalar("UPDATE pal_surfaceItem SET isDeleted = true WHERE recId = @p0", item);
        // the item is marked deleted before saving, and the save adds no row for it.
        xData.SaveSurfaceItemToQueryTable(surfaceId, item);
        Assert.Equal(0, xData.GetSurfaceQueryItemData(surfaceId, item).Rows.Count);
    }

    /// <summary>
    /// a surface of five people (Name, Age, Town) saved to its query table; the last two are linked to user 77
    /// </summary>
    private static int People(out int[] items)
    {
        Dictionary<string, int> f;
        int surfaceId = Db.Surface(Db.Unique("people"), out f, ("Name", text), ("Age", number), ("Town", text));
        string[] names = { "Ann", "Bob", "Cid", "Dee", "Eve" };
        string[] towns = { "North", "South", "North", "East", "South" };
        items = new int[5];
        for (int i = 0; i < 5; i++)
        {
            // items 3 and 4 (Dee and Eve) are linked to user 77; the others get 0.
            items[i] = Db.Item(surfaceId, i >= 3 ? 77 : 0);
            Db.Value(items[i], f["Name"], text: names[i]);
            // ages run 10 to 14 from Ann to Eve, which the ordering and filter assertions are
            // traced from.
            Db.Value(items[i], f["Age"], number: 10 + i);
            Db.Value(items[i], f["Town"], text: towns[i]);
            xData.SaveSurfaceItemToQueryTable(surfaceId, items[i]);
        }
        return surfaceId;
    }

    /// <summary>
    /// rows are read in the order returned, so comparing arrays checks order as well as content.
    /// </summary>
    private static string[] Names(DataTable table)
    {
        return table.Rows.Cast<DataRow>().Select(r => r["Name"].ToString()).ToArray();
    }

    [Fact]
    public void Grid_data_pages_searches_filters_orders_and_keeps_to_the_linked_user()
    {
        int[] items;
        int surfaceId = People(out items);

        Assert.Equal(5, xData.GetSurfaceQueryDataCount(surfaceId, 0, "", "", false));
        // the two 2s return Cid (item 2) and Dee (item 3), so the first is a zero-based start and
        // the second a page size.
        Assert.Equal(new[] { "Cid", "Dee" }, Names(xData.GetSurfaceQueryDataPaged(surfaceId, 2, 2, "", "", 1, 0, "", false, false)));
        // ordered by Age desc from the start, two rows: Eve (14) then Dee (13).
        Assert.Equal(new[] { "Eve", "Dee" }, Names(xData.GetSurfaceQueryDataPaged(surfaceId, 0, 2, "Age desc", "", 1)));

        // search: any field, ignoring case
        Assert.Equal(new[] { "Bob", "Eve" }, Names(xData.GetSurfaceQueryDataPaged(surfaceId, 0, 10, "", "sOUTh", 1)));
        Assert.Equal(2, xData.GetSurfaceQueryDataCount(surfaceId, 0, "south"));

        // the grids' filter SQL: quoted text values and unquoted numbers
        string filter = "Town IN ('North', 'East') \r\n AND Age IN (10, 13) ";
        Assert.Equal(new[] { "Ann", "Dee" }, Names(xData.GetSurfaceQueryDataPaged(surfaceId, 0, 10, "", "", 1, 0, filter, false, false)));
        Assert.Equal(2, xData.GetSurfaceQueryDataCount(surfaceId, 0, "", filter, false));

        // a linked user sees only the items linked to them
        Assert.Equal(new[] { "Dee", "Eve" }, Names(xData.GetSurfaceQueryDataPaged(surfaceId, 0, 10, "", "", 77, 77)));
        Assert.Equal(2, xData.GetSurfaceQueryDataCount(surfaceId, 77, "", ""));

        // the whole data, one item's data and the pick list
        Assert.Equal(5, xData.GetSurfaceDataAll(surfaceId, true, false).Rows.Count);
        Assert.Equal("Cid", xData.GetSurfaceItemData(surfaceId, items[2], false).Rows[0]["Name"]);
        DataTable picklist = xData.GetSurfaceModulePicklist(surfaceId, false);
        // the first pick-list row pairs Ann's item id as DataValue with her Name as DataText.
        Assert.Equal((items[0], "Ann"), ((int)picklist.Rows[0]["DataValue"], (string)picklist.Rows[0]["DataText"]));
    }

    [Fact]
    public void Published_data_reads_the_surfaces_publ_table()
    {
        string name = Db.Unique("Pub");
        // the surface is published and links users; its data sits in publ_ plus the unique name,
        // the table made by hand on the next line.
        int surfaceId = Db.Insert("INSERT INTO pal_surface (name, isPublished, linkUser) VALUES (@p0, true, true)", name);
        Db.Scalar("CREATE TABLE publ_" + name + " (recId serial PRIMARY KEY, itemID integer, ParentSurfaceItemId integer, isActive boolean, Title text)");
        int portalUser = Db.Insert("INSERT INTO pal_user (name, userType) VALUES ('portal', 1)");
        string[] titles = { "one", "two", "three" };
        int[] items = new int[3];
        for (int i = 0; i < 3; i++)
        {
            // only the third item, "three", is linked to the portal user.
            items[i] = Db.Item(surfaceId, i == 2 ? portalUser : 0);
            // "one" has parent 0, while "two" and "three" sit under parent 500.
            Db.Scalar("INSERT INTO publ_" + name + " (itemID, ParentSurfaceItemId, isActive, Title) VALUES (@p0, @p1, true, @p2)", items[i], i == 0 ? 0 : 500, titles[i]);
        }
        Func<DataTable, string[]> titlesOf = t => t.Rows.Cast<DataRow>().Select(r => r["Title"].ToString()).ToArray();

        Assert.Equal(3, xData.GetPublishedSurfaceDataCount(surfaceId, 0, "", "", false));
        // start 1 and size 1 skip "one" and return "two".
        Assert.Equal(new[] { "two" }, titlesOf(xData.GetPublishedSurfaceDataPaged(surfaceId, 1, 1, "", "", 1, 0, "", false, false)));
        Assert.Equal(new[] { "three" }, titlesOf(xData.GetPublishedSurfaceDataPaged(surfaceId, 0, 10, "", "THR", 1)));
        // the filter keeps one and three, ordered by Title.
        Assert.Equal(new[] { "one", "three" }, titlesOf(xData.GetPublishedSurfaceDataPaged(surfaceId, 0, 10, "Title", "", 1, 0, "Title IN ('one', 'three')")));
        Assert.Equal(1, xData.GetPublishedSurfaceDataCount(surfaceId, portalUser, "", ""));
        // GetSurfaceItemData on a published surface reads the publ_ row.
        Assert.Equal("two", xData.GetSurfaceItemData(surfaceId, items[1]).Rows[0]["Title"]);

        // child rows under a parent (0: those without one); a portal user sees their own linked items
        Assert.Equal(new[] { "three", "two" }, titlesOf(xData.GetChildPublishedSurfaceData(surfaceId, 500, 0, 0, "Title", false)));
        // the fourth argument 1 keeps one of the two rows under 500.
        Assert.Equal(new[] { "two" }, titlesOf(xData.GetChildPublishedSurfaceData(surfaceId, 500, 0, 1)));
        Assert.Equal(new[] { "one" }, titlesOf(xData.GetChildPublishedSurfaceData(surfaceId, 0, 0)));
        // under 500 the portal user sees only the item linked to them, "three".
        Assert.Equal(new[] { "three" }, titlesOf(xData.GetChildPublishedSurfaceData(surfaceId, 500, portalUser)));

        // removing item 1's publ_ row takes the count from 3 to 2.
        xData.DeletePublishedSurfaceItem(surfaceId, items[1]);
        Assert.Equal(2, xData.GetPublishedSurfaceDataCount(surfaceId, 0, "", ""));
    }

    /// <summary>
    /// a parent item with three children (Subject, Mark) on a child surface, and one child without a parent
    /// </summary>
    private static int Children(out int parent, out Dictionary<string, int> f)
    {
        int parentSurface = Db.Insert("INSERT INTO pal_surface (name) VALUES (@p0)", Db.Unique("parent"));
        parent = Db.Item(parentSurface);
        // ParentSurfaceItemId is an ordinary field here; child reads match items on its value.
        int surfaceId = Db.Surface(Db.Unique("child"), out f, ("ParentSurfaceItemId", text), ("Subject", text), ("Mark", number), ("Extra", dec));
        (string subject, int mark, int parentId)[] rows = { ("Maths", 80, parent), ("Art", 45, parent), ("Maths", 60, parent), ("Drama", 70, 0) };
        foreach (var r in rows)
        {
            int item = Db.Item(surfaceId);
            // Drama gets 0 and so has no parent.
            Db.Value(item, f["ParentSurfaceItemId"], number: r.parentId);
            Db.Value(item, f["Subject"], text: r.subject);
            Db.Value(item, f["Mark"], number: r.mark);
            // Extra is 0.5 on every row, so sums show 1.0 for two rows and 1.5 for three.
            Db.Value(item, f["Extra"], dec: 0.5m);
            xData.SaveSurfaceItemToQueryTable(surfaceId, item);
        }
        return surfaceId;
    }

    [Fact]
    public void Child_data_is_the_rows_under_a_parent_and_summarized_adds_up_numbers_per_text()
    {
        int parent;
        Dictionary<string, int> f;
        int surfaceId = Children(out parent, out f);
        Func<DataTable, string[]> subjects = t => t.Rows.Cast<DataRow>().Select(r => r["Subject"] + ":" + r["Mark"]).ToArray();

        // the three rows under the parent, in insertion order.
        Assert.Equal(new[] { "Maths:80", "Art:45", "Maths:60" }, subjects(xData.GetChildSurfaceQueryData(surfaceId, parent, 0, false)));
        // a row limit of 2 keeps the first two, Maths:80 and Art:45.
        Assert.Equal(new[] { "Maths:80", "Art:45" }, subjects(xData.GetChildSurfaceQueryData(surfaceId, parent, 2)));
        // with no parent given only Drama, whose parent is 0, comes back.
        Assert.Equal(new[] { "Drama:70" }, subjects(xData.GetChildSurfaceQueryData(surfaceId)));
        Assert.Equal("itemId", xData.GetChildSurfaceQueryData(surfaceId, parent).Columns[0].ColumnName);

        // the grid's sort orders the child rows
        Db.Insert("INSERT INTO pal_surfaceGridOptions (surfaceId, defaultSort) VALUES (@p0, 'Mark desc')", surfaceId);
        Assert.Equal(new[] { "Maths:80", "Maths:60", "Art:45" }, subjects(xData.GetChildSurfaceQueryData(surfaceId, parent)));

        // the two Maths rows merge to 80 + 60 = 140 and Extra 0.5 + 0.5 = 1.0, Art stays at 45 and
        // sorts first; itemId is dropped.
        DataTable summary = xData.GetChildSurfaceQueryDataSummarized(surfaceId, parent, 0, false);
        Assert.Equal(new[] { "Art:45", "Maths:140" }, subjects(summary));
        Assert.Equal(1.0m, summary.Rows[1]["Extra"]);
        Assert.Null(summary.Columns["itemId"]);

        // the procedures return the same rows
        Assert.Equal(new[] { "Maths:80", "Maths:60", "Art:45" }, subjects(Proc("sp_GetChildSurfaceData", ("SurfaceID", surfaceId), ("ParentSurfaceItemId", parent), ("RowLimit", 0))));
        Assert.Equal(new[] { "Drama:70" }, subjects(Proc("sp_GetChildSurfaceData", ("SurfaceID", surfaceId), ("ParentSurfaceItemId", 0))));
        // RowLimit 2 under Mark desc keeps Maths 80 and 60, summed to Maths:140, leaving Art out.
        Assert.Equal(new[] { "Maths:140" }, subjects(Proc("sp_GetChildSurfaceDataSummarized", ("SurfaceID", surfaceId), ("ParentSurfaceItemId", parent), ("RowLimit", 2))));
    }

    #endregion

    #region aggregations

    [Fact]
    public void The_aggregation_sum_totals_a_field_over_an_items_children_on_a_surface()
    {
        int parent;
        Dictionary<string, int> f;
        int surfaceId = Children(out parent, out f);
        // 80 + 45 + 60 = 185; Drama is not under the parent.
        Assert.Equal(185m, xData.GetSurfaceAggregationSum(surfaceId, f["Mark"], parent, false));
        // three Extra values of 0.5 give 1.5.
        Assert.Equal(1.5m, xData.GetSurfaceAggregationSum(surfaceId, f["Extra"], parent));
        // a surface id with no data gives 0 rather than an error.
        Assert.Equal(0m, xData.GetSurfaceAggregationSum(surfaceId + 100000, f["Mark"], parent));
    }

    /// <summary>
    /// an item with five marks (the field ids in order) and a field with no value
    /// </summary>
    private static int Marks(out string fieldIds, out int empty)
    {
        Dictionary<string, int> f;
        int surfaceId = Db.Surface(Db.Unique("marks"), out f, ("M1", number), ("M2", dec), ("M3", number), ("M4", number), ("M5", dec), ("None", number));
        int item = Db.Item(surfaceId);
        Db.Value(item, f["M1"], number: 90);
        Db.Value(item, f["M2"], dec: 75.5m);
        Db.Value(item, f["M3"], number: 50);
        Db.Value(item, f["M4"], number: 49);
        Db.Value(item, f["M5"], dec: 10);
        // ids keep the order M1 to M5, which the difference depends on, since it subtracts from
        // the first.
        fieldIds = string.Join(",", new[] { f["M1"], f["M2"], f["M3"], f["M4"], f["M5"] });
        // None gets no value, so it tests a field without data.
        empty = f["None"];
        return item;
    }

    [Fact]
    public void Field_sum_adds_the_listed_fields_of_the_item()
    {
        string ids;
        int empty;
        int item = Marks(out ids, out empty);
        // 90 + 75.5 + 50 + 49 + 10 = 274.5.
        Assert.Equal(274.5m, xData.GetSurfaceFieldAggregationSum(item, ids, false));
        // M1;M2; None gives 90 + 75.5 = 165.5: semicolons with a space are accepted and the
        // valueless field adds nothing.
        Assert.Equal(165.5m, xData.GetSurfaceFieldAggregationSum(item, ids.Split(',')[0] + ";" + ids.Split(',')[1] + "; " + empty));
    }

    [Fact]
    public void Field_difference_is_the_first_listed_field_less_the_others()
    {
        string ids;
        int empty;
        int item = Marks(out ids, out empty);
        string[] id = ids.Split(',');
        // 90 − 75.5 = 14.5.
        Assert.Equal(14.5m, xData.GetSurfaceFieldAggregationDiff(item, id[0] + "," + id[1], false));
        // 90 − 75.5 − 50 − 49 − 10 = −94.5.
        Assert.Equal(-94.5m, xData.GetSurfaceFieldAggregationDiff(item, ids));
    }

    [Fact]
    public void Field_counts_find_passes_fails_and_distinctions_among_the_listed_fields()
    {
        string ids;
        int empty;
        int item = Marks(out ids, out empty);
        // the valueless field is added to the list.
        ids += "," + empty;
        // 90, 75.5 and 50 pass and 49 and 10 fail, so the pass line is above 49 and at most 50;
        // the empty field is neither.
        Assert.Equal(3m, xData.GetSurfaceFieldAggregationPassed(item, ids, false));
        Assert.Equal(2m, xData.GetSurfaceFieldAggregationFailed(item, ids, false));
        // only 90 and 75.5 reach distinction.
        Assert.Equal(2m, xData.GetSurfaceFieldAggregationDistinction(item, ids, false));
    }

    #endregion

    #region procedures

    [Fact]
    public void Lookup_field_value_comes_from_the_lookup_surface_item_matching_the_source_value()
    {
        Dictionary<string, int> lookupFields;
        string lookupName = Db.Unique("Rooms");
        int lookupSurface = Db.Surface(lookupName, out lookupFields, ("RoomName", text), ("Capacity", number));
        foreach ((string room, int capacity) in new[] { ("Hall", 200), ("Lab", 30) })
        {
            int item = Db.Item(lookupSurface);
            Db.Value(item, lookupFields["RoomName"], text: room);
            Db.Value(item, lookupFields["Capacity"], number: capacity);
            // each lookup item is also saved to the lookup surface's query table.
            xData.SaveSurfaceItemToQueryTable(lookupSurface, item);
        }
        Dictionary<string, int> f;
        int surfaceId = Db.Surface(Db.Unique("exam"), out f, ("Room", text), ("Seats", text));
        // Seats takes actionSource from the Room field, matches it on RoomName in the lookup
        // surface named lookupName and returns that item's Capacity.
        Db.Scalar("UPDATE pal_surfaceField SET actionType = 1, actionSource = @p0, relationalSurface = @p1, relationalFields = 'RoomName', actionValue = 'Capacity' WHERE recId = @p2",
            f["Room"], lookupName, f["Seats"]);
        int exam = Db.Item(surfaceId);
        // "lab" in lower case must still find "Lab".
        Db.Value(exam, f["Room"], text: "lab");

        // the saved exam's Room "lab" yields Capacity "30", returned as text.
        Assert.Equal("30", Proc("sp_GetSurfaceActionLookupFieldValue", ("surfaceFieldId", f["Seats"]), ("surfaceItemId", exam)).Rows[0][0]);
        // with item 0, the unsaved value "Hall" is matched instead, giving "200".
        Assert.Equal("200", Proc("sp_GetSurfaceActionLookupFieldValue", ("surfaceFieldId", f["Seats"]), ("surfaceItemId", 0), ("unsavedItemValueToMatch", "Hall")).Rows[0][0]);
        // a value matching no room gives no rows.
        Assert.Equal(0, Proc("sp_GetSurfaceActionLookupFieldValue", ("surfaceFieldId", f["Seats"]), ("surfaceItemId", 0), ("unsavedItemValueToMatch", "Attic")).Rows.Count);
    }

    [Fact]
    public void Next_item_code_follows_the_users_active_code()
    {
        int user = Db.Insert("INSERT INTO pal_user (name) VALUES ('coder')");
        Func<DataTable> next = () => xData.GetTypedTableByProc("recId", typeof(oSurfaceItemCode), "sp_GetNextSurfaceItemCodeByUserId",
            new List<oDynamicParam> { new oDynamicParam { paramDisplayName = "userId", paramObject = user } });

        // a user with no code row gets "-1".
        Assert.Equal("-1", next().Rows[0].Field<string>(0));
        int code = Db.Insert("INSERT INTO pal_surfaceItemCode (userId, status, lastUsed) VALUES (@p0, 'Active', 16)", user);
        // an Active code with lastUsed 16 gives "E17".
        Assert.Equal("E17", next().Rows[0].Field<string>(0));
        Db.Scalar("UPDATE pal_surfaceItemCode SET status = 'Closed' WHERE recId = @p0", code);
        // once Closed, the procedure returns no rows at all, not "-1".
        Assert.Equal(0, next().Rows.Count);
    }

    [Fact]
    public void Tertiary_procedures_give_the_share_of_subjects_failed_and_passed_and_the_average_mark()
    {
        int parent;
        Dictionary<string, int> f;
        // the child surface id goes unused; the procedures reach the children through the parent
        // item.
        Children(out parent, out f);
        Func<string, object> value = name => Proc(name, ("surfaceId", 1), ("surfaceItemId", parent)).Rows[0][0];

        // one of three subjects (Art, 45) failed: 33.33.
        Assert.Equal(33.33m, value("sp_STUD1_CalculatePercentageTertiarySubjectsFailed"));
        // two of three passed: 66.67.
        Assert.Equal(66.67m, value("sp_STUD1_CalculatePercentageTertiarySubjectsPassed"));
        // (80 + 45 + 60) / 3 = 61.666…, shown as 61.67.
        Assert.Equal(61.67m, value("sp_STUD1_CalculateTertiaryAggregate"));
        // a parent of -1 gives no rows.
        Assert.Equal(0, Proc("sp_STUD1_CalculateTertiaryAggregate", ("surfaceId", 1), ("surfaceItemId", -1)).Rows.Count);
    }

    /// <summary>
    /// a household with a primary caregiver (Salary 600) and two members (Salary 300, Grant 100)
    /// </summary>
    private static int Household()
    {
        // the household is one item on its own new surface.
        int household = Db.Item(Db.Insert("INSERT INTO pal_surface (name) VALUES (@p0)", Db.Unique("household")));
        foreach ((string surface, string type, decimal amount) in new[] { ("PrimaryCaregivers", "Salary", 600m), ("Members", "Salary", 300m), ("Members", "Grant", 100m) })
        {
            Dictionary<string, int> f;
            // each income row gets its own surface, named from Db.Unique(surface).
            int surfaceId = Db.Surface(Db.Unique(surface), out f, ("ParentSurfaceItemId", number), ("IncomeType", text), ("PostInterview", dec));
            Db.Scalar("UPDATE pal_surfaceField SET surfaceFieldDisplay = 'Type of Income' WHERE recId = @p0", f["IncomeType"]);
            Db.Scalar("UPDATE pal_surfaceField SET surfaceFieldDisplay = 'Monthly Income (Post Interview)' WHERE recId = @p0", f["PostInterview"]);
            int item = Db.Item(surfaceId);
            // every income row points at the household item; nothing is saved to a query table.
            Db.Value(item, f["ParentSurfaceItemId"], number: household);
            Db.Value(item, f["IncomeType"], text: type);
            Db.Value(item, f["PostInterview"], dec: amount);
        }
        return household;
    }

    [Fact]
    public void Income_procedures_total_the_households_income_by_type_and_give_each_groups_share()
    {
        int household = Household();
        DataTable totals = Proc("sp_STUD1_CalculateTotalMonthlyIncomePostInterview", ("surfaceItemId", household));
        // Salary 600 + 300 = 900 and Grant 100, one column per income type.
        Assert.Equal((900m, 100m), ((decimal)totals.Rows[0]["Salary"], (decimal)totals.Rows[0]["Grant"]));

        Func<string, object> portion = option => Proc("sp_STUD1_CalculatePortionOfTotalMonthlyIncome", ("surfaceId", 1), ("surfaceItemId", household), ("option", option)).Rows[0][0];
        // of the total 1000, the caregiver's 600 is 60 and the members' 300 + 100 = 400 is 40.
        Assert.Equal(60m, portion("Primary"));
        Assert.Equal(40m, portion("Member"));
        // an empty option gives the whole, 100.
        Assert.Equal(100m, portion(""));
        // a household of -1 gives no rows.
        Assert.Equal(0, Proc("sp_STUD1_CalculateTotalMonthlyIncomePostInterview", ("surfaceItemId", -1)).Rows.Count);
    }

    /// <summary>
    /// the surface named name (made when missing), with the fields its first maker gave it
    /// </summary>
    private static int NamedSurface(string name, out Dictionary<string, int> f, params (string name, int type)[] fields)
    {
        // min(recId) over no rows is NULL, read back as DBNull.Value.
        object existing = Db.Scalar("SELECT min(recId) FROM pal_surface WHERE name = @p0", name);
        // the first run makes the surface; later runs reuse it, so the field ids are those its
        // first maker gave.
        if (existing == DBNull.Value)
            return Db.Surface(name, out f, fields);
        f = new Dictionary<string, int>();
        foreach ((string fieldName, int type) in fields)
            f[fieldName] = Convert.ToInt32(Db.Scalar("SELECT min(recId) FROM pal_surfaceField WHERE surfaceId = @p0 AND surfaceFieldName = @p1", existing, fieldName));
        return Convert.ToInt32(existing);
    }

    [Fact]
    public void Profile_procedures_list_emails_devices_and_mentorships_of_a_profile()
    {
        Dictionary<string, int> pf, df, mf;
        // Profiles, DeviceManagement and Mentorship are reused across runs and may hold other
        // rows, so assertions pick out this run's rows by unique email or by profile id.
        int profiles = NamedSurface("Profiles", out pf, ("FirstName", text), ("ContactEmail", text));
        int profile = Db.Item(profiles);
        string email = Db.Unique("p") + "@school.test";
        Db.Value(profile, pf["ContactEmail"], text: email);
        DataTable emails = Proc("sp_STUD1_GetProfileEmailAddresses", ("option", "1"));
        // Single finds the row carrying this run's email and checks it belongs to the new profile.
        Assert.Equal(profile, emails.Rows.Cast<DataRow>().Single(r => (string)r["Email"] == email)["itemId"]);

        int devices = NamedSurface("DeviceManagement", out df, ("ParentSurfaceItemId", number), ("Device", text));
        int device = Db.Item(devices);
        Db.Value(device, df["ParentSurfaceItemId"], number: profile);
        Db.Value(device, df["Device"], text: "Tablet");
        xData.SaveSurfaceItemToQueryTable(devices, device);
        // the device linked to the profile is its only child row.
        Assert.Equal(new[] { "Tablet" }, Proc("sp_STUD1_GetDeviceManagerChildData", ("itemId", profile)).Rows.Cast<DataRow>().Select(r => r["Device"]));

        int mentorships = NamedSurface("Mentorship", out mf, ("MentorItemId", number), ("MenteeItemId", number), ("Topic", text));
        int mentorship = Db.Item(mentorships);
        Db.Value(mentorship, mf["MentorItemId"], number: profile);
        // the mentee id is the profile id plus one, used only as a number to match.
        Db.Value(mentorship, mf["MenteeItemId"], number: profile + 1);
        Db.Value(mentorship, mf["Topic"], text: "Reading");
        xData.SaveSurfaceItemToQueryTable(mentorships, mentorship);
        // option 1 finds mentorships by the mentor's item id.
        Assert.Equal(new object[] { "Reading" }, Proc("sp_STUD1_GetMentorshipChildSurfaceData", ("itemId", profile), ("ProfilesItemId", profile), ("option", "1")).Rows.Cast<DataRow>().Select(r => r["Topic"]));
        // option 2 finds them by the mentee, profile + 1.
        Assert.Equal(new object[] { "Reading" }, Proc("sp_STUD1_GetMentorshipChildSurfaceData", ("ProfilesItemId", profile + 1), ("option", "2")).Rows.Cast<DataRow>().Select(r => r["Topic"]));
        // the profile is not a mentee, so option 2 finds nothing.
        Assert.Equal(0, Proc("sp_STUD1_GetMentorshipChildSurfaceData", ("ProfilesItemId", profile), ("option", "2")).Rows.Count);
    }

    #endregion
}
