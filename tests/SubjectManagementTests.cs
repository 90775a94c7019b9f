/*
 * Each test signs in, drives the subject pages through Site and reads back both the returned HTML
 * and the database rows behind it. SmGrid turns a page into what a person would look at. It gives
 * the names of the rows, the postback target of a row's link and the posted name of a row's input,
 * finding a row by the text in its name or code label. SmSubjects writes subjects straight into
 * the tables and flips the surface's published and row-edit flags. Every postback posts
 * Site.Page's inputs, so a target taken from a page only works while that page is still the last
 * one read. Tests share one site and one database, so they run one at a time. Counts such as the
 * grid total therefore include rows other tests left behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using HtmlAgilityPack;
using Xunit;

/// <summary>
/// The subjects (surface 1, canvas subjectmanagement): the grid, form and view jobs done over HTTP as a
/// person does them, then the rules they rest on (a unique subject code, required fields, paging
/// bounds, what each user type sees and may do). Tests that write work on subjects they make
/// themselves (SmSubjects), with names and codes no other test uses; a test that needs the field-data
/// path (the surface unpublished) or the row edit switches the flags and puts them back.
/// </summary>
public class SubjectManagementTests
{
    /// <summary>
    /// These names serve two purposes. ById and NameOf use them as id endings for the form's
    /// controls, and the SQL uses them as publ_SubjectManagement columns. A control whose id ends
    /// in "_" plus the name matches, so "lblv" or "req" must be added in front to reach the view
    /// labels and validators.
    /// </summary>
    private const string Canvas = "/pages/subjectmanagement";
    private const string Name = "Subjects_SubjectDetails_SubjectName";
    private const string Code = "Subjects_SubjectDetails_SubjectCode";
    private const string Level = "Subjects_SubjectDetails_Level";

    /// <summary>
    /// Runs under a staff user, and the surface item's creator is checked against that sign-in.
    /// </summary>
    [Fact]
    public void A_new_subject_is_saved_from_the_grid_and_offered_to_examination_authoring()
    {
        var site = new Site();
        site.SignIn("Sam");
        var grid = site.Get(Canvas);
        // NoFilters leaves every multi-select filter out of the postback, so the New button's
        // round trip carries no stray grid filter.
        var form = site.PostBack(grid.TargetOf("btnNew"), SmGrid.NoFilters(grid));
        Assert.EndsWith("mode=form", form.Url.Query);

        string name = Db.Unique("Tourism ");
        string code = Db.Unique("T");
        // Click posts the three changed inputs plus the Save button's own value. The test expects
        // level value 1002 to show as "NQF Level 3".
        var saved = site.Click(form.NameOf("btnSave"), new Dictionary<string, string>
        {
            { form.NameOf(Name), name }, { form.NameOf(Code), code }, { form.NameOf(Level), "1002" }
        });
        Assert.Contains("your item was created successfully.", saved.ById("lblResult").InnerText);

        // The lookup matches on name, code and level together, so it only finds the row if all
        // three values were written.
        int item = Convert.ToInt32(Db.Scalar("SELECT itemID FROM publ_SubjectManagement WHERE Subjects_SubjectDetails_SubjectName = @p0 AND Subjects_SubjectDetails_SubjectCode = @p1 AND Subjects_SubjectDetails_Level = 1002 AND isActive", name, code));
        Assert.Equal(2L, Convert.ToInt64(Db.Scalar("SELECT createdBy FROM pal_surfaceItem WHERE recId = @p0 AND surfaceId = 1 AND isActive", item)));

        // The code is unique, so searching the grid for it leaves exactly this one row.
        var found = SmGrid.Find(site, code);
        Assert.Equal(new List<string> { name }, SmGrid.Names(found));
        Assert.Equal("NQF Level 3", found.ById("lblSubjects_SubjectDetails_Level").InnerText);

        // the examination authoring surface lists the subjects of a level through its own SQL
        var level3 = framework_business.xData.GetCustomTypedTable("Select itemID,Subjects_SubjectDetails_SubjectName As Display FROM publ_SubjectManagement Where Subjects_SubjectDetails_Level = '1002' ORDER By Subjects_SubjectDetails_SubjectName ", false);
        // The row must come back with the same itemID and with the name under the Display alias.
        Assert.Contains(level3.Rows.Cast<System.Data.DataRow>(), r => Convert.ToInt32(r["itemID"]) == item && (string)r["Display"] == name);
    }

    [Fact]
    public void A_subject_is_edited_in_the_form_and_read_in_the_view()
    {
        var site = new Site();
        site.SignIn("Ada");
        string code = Db.Unique("H");
        int item = SmSubjects.Create(Db.Unique("History "), code, 1001);

        // Each grid link's target comes from the latest search page, and the row is found by the
        // code text in its label.
        var form = site.PostBack(SmGrid.RowTarget(SmGrid.Find(site, code), code, "lnkEdit"));
        Assert.Equal(code, form.ById(Code).GetAttributeValue("value", ""));
        // The level drop-down must come up with the stored lookup value selected, not its first
        // option.
        Assert.Equal("1001", form.Node("//select[contains(@id,'" + Level + "')]/option[@selected]").GetAttributeValue("value", ""));

        string renamed = Db.Unique("World History ");
        // Only the name and level change. The code goes back as the form showed it, because Click
        // starts from every input on the page.
        var saved = site.Click(form.NameOf("btnSave"), new Dictionary<string, string> { { form.NameOf(Name), renamed }, { form.NameOf(Level), "1003" } });
        Assert.Contains("your item was updated successfully.", saved.ById("lblResult").InnerText);
        Assert.Equal(renamed, SmSubjects.Column(item, "Subjects_SubjectDetails_SubjectName"));
        Assert.Equal("1003", SmSubjects.Column(item, "Subjects_SubjectDetails_Level"));
        // Exactly one published row for the item proves the save updated it rather than adding a
        // second row.
        Assert.Equal(1L, Convert.ToInt64(Db.Scalar("SELECT count(*) FROM publ_SubjectManagement WHERE itemID = @p0", item)));

        var view = site.PostBack(SmGrid.RowTarget(SmGrid.Find(site, code), code, "lnkView"));
        Assert.EndsWith("mode=view", view.Url.Query);
        Assert.Equal(renamed, view.ById("lblvSubjects_SubjectDetails_SubjectName").InnerText);
        Assert.Equal(code, view.ById("lblvSubjects_SubjectDetails_SubjectCode").InnerText);
        Assert.Equal("NQF Level 4", view.ById("lblvSubjects_SubjectDetails_Level").InnerText);
        // Refresh reads the item again, and the renamed value must survive that reread.
        Assert.Equal(renamed, site.PostBack(view.TargetOf("lnkRefresh")).ById("lblvSubjects_SubjectDetails_SubjectName").InnerText);

        // the view's Edit opens the item's form, the form's Cancel and the view's Close go back to the grid
        var again = site.PostBack(site.Page.TargetOf("btnEdit"));
        Assert.EndsWith("mode=form", again.Url.Query);
        Assert.Equal(renamed, again.ById(Name).GetAttributeValue("value", ""));
        var back = site.Click(again.NameOf("btnCancel"));
        // Comparing PathAndQuery to the bare canvas path proves the mode query string is gone, so
        // the grid is showing again.
        Assert.Equal(Canvas, back.Url.PathAndQuery);
        Assert.True(back.Has("pnlSurfaceGrid"));
        site.PostBack(SmGrid.RowTarget(SmGrid.Find(site, code), code, "lnkView"));
        // Close is taken from Site.Page, the view just opened by the previous postback.
        Assert.Equal(Canvas, site.Click(site.Page.NameOf("btnClose")).Url.PathAndQuery);
    }

    [Fact]
    public void The_grid_lists_the_subjects_a_page_at_a_time()
    {
        var site = new Site();
        site.SignIn("Ada");
        var grid = site.Get(Canvas);
        long subjects = SmSubjects.Count();
        // The label counts every published row, including subjects other tests made, so it is
        // compared to a live count.
        Assert.Equal(subjects.ToString(), grid.ById("lblCount").InnerText);
        Assert.Equal("10", grid.Node("//select[contains(@id,'ddSurfaceEntries')]/option[@selected]").GetAttributeValue("value", ""));

        // A drop-down that posts back is raised with its own input name as the event target, with
        // the new page size posted in the same call.
        var two = site.PostBack(grid.NameOf("ddSurfaceEntries"), SmGrid.NoFilters(grid, grid.NameOf("ddSurfaceEntries"), "2"));
        Assert.Equal(2, SmGrid.Names(two).Count);
        // With two rows a page the label must reach at least the ceiling of the total divided by
        // two. For example, 7 subjects give (7 + 1) / 2 = 4.
        Assert.True(int.Parse(two.ById("lblPageCount").InnerText) >= (subjects + 1) / 2);

        var next = site.PostBack(two.TargetOf("btnPageNext"), SmGrid.NoFilters(two));
        Assert.Equal("2", next.ById("txbPageNumber").GetAttributeValue("value", ""));
        // The second page must share no names with the first, which shows the page really moved.
        Assert.Empty(SmGrid.Names(next).Intersect(SmGrid.Names(two)));
        var back = site.PostBack(next.TargetOf("btnPageBack"), SmGrid.NoFilters(next));
        // Going back must give the same two names in the same order.
        Assert.Equal(SmGrid.Names(two), SmGrid.Names(back));
    }

    [Fact]
    public void Paging_stays_within_the_first_and_last_page()
    {
        var site = new Site();
        site.SignIn("Ada");
        var grid = site.Get(Canvas);
        // A page size of 5 makes the page count as small as the data allows, so the jumps past the
        // end stay short.
        var page = site.PostBack(grid.NameOf("ddSurfaceEntries"), SmGrid.NoFilters(grid, grid.NameOf("ddSurfaceEntries"), "5"));
        // Going back from page one must stay on page one with the same rows.
        var before = site.PostBack(page.TargetOf("btnPageBack"), SmGrid.NoFilters(page));
        Assert.Equal("1", before.ById("txbPageNumber").GetAttributeValue("value", ""));
        Assert.Equal(SmGrid.Names(page), SmGrid.Names(before));

        // a page number past the end is brought back to the last page when the grid is bound
        string last = before.ById("lblPageCount").InnerText;
        // Search is used only to post the typed page number. The grid is bound again with 99, and
        // the assertion expects 99 to be brought back to the last page.
        var typed = site.PostBack(before.TargetOf("btnSearch"), SmGrid.NoFilters(before, before.NameOf("txbPageNumber"), "99"));
        Assert.Equal(last, typed.ById("txbPageNumber").GetAttributeValue("value", ""));
        // Next from the last page must leave the number on the last page.
        var beyond = site.PostBack(typed.TargetOf("btnPageNext"), SmGrid.NoFilters(typed));
        Assert.Equal(last, beyond.ById("txbPageNumber").GetAttributeValue("value", ""));
    }

    [Fact]
    public void The_grid_is_searched_and_filtered_by_level()
    {
        var site = new Site();
        site.SignIn("Ada");
        var grid = site.Get(Canvas);
        var found = site.PostBack(grid.TargetOf("btnSearch"), SmGrid.NoFilters(grid, grid.NameOf("txbSearchSurface"), "mathemat"));
        // Only the names starting with "Mathemat" are checked, in the order the grid shows them.
        // The search itself is expected to ignore case.
        Assert.Equal(new List<string> { "Mathematical Literacy", "Mathematics" }, SmGrid.Names(found).Where(n => n.StartsWith("Mathemat")).ToList());
        Assert.All(SmGrid.Names(found), n => Assert.Contains("mathemat", n.ToLowerInvariant()));

        // the level filter lists the levels of the rows, and keeps the rows of the chosen level
        string filter = grid.NameOf("colFilter_Subjects_SubjectDetails_Level");
        // The filter list is read from the first grid, before any search, to show that level 1002
        // is offered as a choice.
        Assert.NotNull(grid.Doc.DocumentNode.SelectSingleNode("//select[@name='" + filter + "']/option[@value='1002']"));
        // NoFilters first sets every multi-select to null and then sets the named field, so the
        // level filter chosen here survives while the other lists are left out.
        var changes = SmGrid.NoFilters(found, filter, "1002");
        // The search box would otherwise post "mathemat" again from the found page and narrow the
        // rows further, so it is cleared to let the level filter decide alone.
        changes[found.NameOf("txbSearchSurface")] = "";
        var filtered = site.PostBack(found.TargetOf("lnkFilterSurfaceGrid"), changes);
        // The total for level 1002 is counted straight from the table to compare with the grid's
        // count label.
        long level3 = Convert.ToInt64(Db.Scalar("SELECT count(*) FROM publ_SubjectManagement WHERE Subjects_SubjectDetails_Level = 1002"));
        Assert.Equal(level3.ToString(), filtered.ById("lblCount").InnerText);
        Assert.Contains("Life Orientation", SmGrid.Names(filtered));
        Assert.DoesNotContain("Mathematics", SmGrid.Names(filtered));
        // Every level label in the filtered rows must read "NQF Level 3", the caption the tests
        // expect for 1002.
        Assert.All(filtered.Doc.DocumentNode.SelectNodes("//span[contains(@id,'_lblSubjects_SubjectDetails_Level')]"), n => Assert.Equal("NQF Level 3", n.InnerText));
    }

    [Fact]
    public void A_clone_is_a_new_subject_and_the_original_stays()
    {
        var site = new Site();
        site.SignIn("Ada");
        string code = Db.Unique("G");
        string name = Db.Unique("Geography ");
        int item = SmSubjects.Create(name, code, 1002);

        // Clone opens the form with the original's values already filled in.
        var form = site.PostBack(SmGrid.RowTarget(SmGrid.Find(site, code), code, "lnkClone"));
        Assert.Equal(name, form.ById(Name).GetAttributeValue("value", ""));
        string copy = Db.Unique("G");
        // Only the code changes, to a fresh one, so the clone differs from the original in its
        // code alone.
        var saved = site.Click(form.NameOf("btnSave"), new Dictionary<string, string> { { form.NameOf(Code), copy } });
        Assert.Contains("your item was created successfully.", saved.ById("lblResult").InnerText);

        // The original must keep its code, which shows the clone's save did not overwrite it.
        Assert.Equal(code, SmSubjects.Column(item, "Subjects_SubjectDetails_SubjectCode"));
        // The clone is found by its new code and must have its own itemID.
        int clone = Convert.ToInt32(Db.Scalar("SELECT itemID FROM publ_SubjectManagement WHERE Subjects_SubjectDetails_SubjectCode = @p0", copy));
        Assert.NotEqual(item, clone);
        Assert.Equal(name, SmSubjects.Column(clone, "Subjects_SubjectDetails_SubjectName"));
        Assert.Equal("1002", SmSubjects.Column(clone, "Subjects_SubjectDetails_Level"));
    }

    [Fact]
    public void A_removed_subject_leaves_the_grid()
    {
        var site = new Site();
        site.SignIn("Ada");
        string code = Db.Unique("R");
        int item = SmSubjects.Create(Db.Unique("Religion Studies "), code, 1001);

        var grid = SmGrid.Find(site, code);
        // The removal is posted from the search page, which still holds the code in its search
        // box. The page that comes back therefore searches for the removed subject.
        var after = site.PostBack(SmGrid.RowTarget(grid, code, "lnkRemove"), SmGrid.NoFilters(grid));
        // No row left for that search means the subject is gone from the grid.
        Assert.Empty(SmGrid.Names(after));
        // The surface item stays in the table with isDeleted set, while its published row is taken
        // away.
        Assert.True((bool)Db.Scalar("SELECT isDeleted FROM pal_surfaceItem WHERE recId = @p0", item));
        Assert.Equal(0L, Convert.ToInt64(Db.Scalar("SELECT count(*) FROM publ_SubjectManagement WHERE itemID = @p0", item)));
        // A fresh GET, with no search, must not show the code anywhere on the page.
        Assert.DoesNotContain(code, site.Get(Canvas).Text);
    }

    [Fact]
    public void A_subject_linked_to_a_user_is_the_only_one_that_user_sees()
    {
        // The subject is made before any sign-in, so the end user's first visit can prove it was
        // hidden before the link.
        string code = Db.Unique("L");
        string name = Db.Unique("Life Sciences ");
        int item = SmSubjects.Create(name, code, 1003);
        var una = new Site();
        una.SignIn("Una");
        Assert.DoesNotContain(name, SmGrid.Names(una.Get(Canvas)));

        var site = new Site();
        site.SignIn("Ada");
        var grid = SmGrid.Find(site, code);
        // The user-link column is present for the signed-in user here, and the end user's grid
        // lacks it.
        Assert.True(grid.Has("thUserLink"));
        var linking = site.PostBack(SmGrid.RowTarget(grid, code, "lnkUserLink"), SmGrid.NoFilters(grid));
        Assert.Equal("none", linking.ById("lblLinkedUser").InnerText);
        // The drop-down value "1" picked here must land in pal_surfaceItem.userLink.
        var linked = site.Click(linking.NameOf("btnLinkUser"), new Dictionary<string, string> { { linking.NameOf("ddUsers"), "1" } });
        Assert.Equal("User linked.", linked.ById("lblUserLinkResult").InnerText);
        Assert.Equal(1L, Convert.ToInt64(Db.Scalar("SELECT userLink FROM pal_surfaceItem WHERE recId = @p0", item)));

        // an end user sees the subjects linked to them only (the seed links Mathematics to Una)
        var own = una.Get(Canvas);
        // After the link, the end user's grid holds the linked subject and Mathematics but not
        // English Communication.
        Assert.Contains(name, SmGrid.Names(own));
        Assert.Contains("Mathematics", SmGrid.Names(own));
        Assert.DoesNotContain("English Communication", SmGrid.Names(own));
        Assert.False(own.Has("thUserLink"));
    }

    [Fact]
    public void Each_user_type_sees_the_actions_its_access_allows()
    {
        // grid options: staff and up add, edit and clone; anyone views; administrators remove
        var una = new Site();
        // This is the end-user session. Its grid shows views but no add, edit or remove.
        una.SignIn("Una");
        var userGrid = una.Get(Canvas);
        Assert.False(userGrid.Has("btnNew"));
        Assert.False(userGrid.Has("thEdit"));
        Assert.True(userGrid.Has("thView"));
        Assert.False(userGrid.Has("thRemove"));

        var sam = new Site();
        // This is the staff session. It may add, edit and clone but not remove.
        sam.SignIn("Sam");
        var staffGrid = sam.Get(Canvas);
        Assert.True(staffGrid.Has("btnNew"));
        Assert.True(staffGrid.Has("thEdit"));
        Assert.True(staffGrid.Has("thClone"));
        Assert.False(staffGrid.Has("thRemove"));

        var mia = new Site();
        // This third session's grid must offer Remove.
        mia.SignIn("Mia");
        var mimicGrid = mia.Get(Canvas);
        Assert.True(mimicGrid.Has("thRemove"));

        // an access-row field's column follows its access level: the grid still shows
        int access = Db.Insert("INSERT INTO pal_surfaceField (surfaceId, parentId, surfaceFieldTypeId, surfaceFieldName, accessLevel, isActive) VALUES (1, 1002, 22, 'Subjects_SubjectDetails_Access', 4, true)");
        try
        {
            Assert.True(mia.Get(Canvas).Has("thRemove"));
        }
        finally
        {
            // The delete runs even if the assertion fails, so other tests see the surface's fields
            // as before.
            Db.Scalar("DELETE FROM pal_surfaceField WHERE recId = @p0", access);
        }

        // the view offers Edit to staff and up; design mode is offered to administrators
        var view = sam.PostBack(SmGrid.RowTarget(SmGrid.Find(sam, "MATH2"), "MATH2", "lnkView"));
        Assert.True(view.Has("btnEdit"));
        var userView = una.PostBack(SmGrid.RowTarget(SmGrid.Find(una, "MATH2"), "MATH2", "lnkView"));
        Assert.Equal("Mathematics", userView.ById("lblvSubjects_SubjectDetails_SubjectName").InnerText);
        Assert.False(userView.Has("btnEdit"));
        var staffForm = sam.PostBack(view.TargetOf("btnEdit"));
        // The staff user's form opened from the view must not offer the layout toggle.
        Assert.False(staffForm.Has("chkToggleLayout"));
    }

    [Fact]
    public void The_form_checks_the_required_fields()
    {
        var site = new Site();
        site.SignIn("Ada");
        var grid = site.Get(Canvas);
        var form = site.PostBack(grid.TargetOf("btnNew"), SmGrid.NoFilters(grid));
        // A new form's level list comes up on value "0", so nothing is chosen and the level
        // validator has something to flag.
        Assert.Equal("0", form.Node("//select[contains(@id,'" + Level + "')]/option[@selected]").GetAttributeValue("value", ""));

        // the save validates the subject's group: an empty name and no level are flagged with their
        // messages (a browser refuses the postback itself, through the validators' client script)
        // (the code has no server-side stop: the save itself goes on, so the row it writes is taken out)
        string code = Db.Unique("V");
        // The code is unique, so the cleanup can find whatever the save wrote.
        try
        {
            var flagged = site.Click(form.NameOf("btnSave"), new Dictionary<string, string> { { form.NameOf(Name), "" }, { form.NameOf(Code), code } });
            // Each validator's message is read by the "req" id prefix followed by the field name.
            Assert.Equal("Enter the subject name.", flagged.ById("req" + Name).InnerText);
            Assert.Equal("Choose the level.", flagged.ById("req" + Level).InnerText);
            Assert.False(flagged.Has("req" + Code));
        }
        finally
        {
            // The surface item is marked deleted before the published row is removed, because the
            // subquery finds the item through that row.
            Db.Scalar("UPDATE pal_surfaceItem SET isDeleted = true WHERE recId IN (SELECT itemID FROM publ_SubjectManagement WHERE Subjects_SubjectDetails_SubjectCode = @p0)", code);
            Db.Scalar("DELETE FROM publ_SubjectManagement WHERE Subjects_SubjectDetails_SubjectCode = @p0", code);
        }
    }

    [Fact]
    public void Unpublished_the_form_saves_the_field_data_and_refuses_a_duplicate_code()
    {
        // Unpublished switches the surface to the field-data path and switches it back even when
        // an assertion throws.
        SmSubjects.Unpublished(() =>
        {
            var site = new Site();
            site.SignIn("Ada");
            var grid = site.Get(Canvas);
            var form = site.PostBack(grid.TargetOf("btnNew"), SmGrid.NoFilters(grid));
            string name = Db.Unique("Dramatic Arts ");
            string code = Db.Unique("D");
            var saved = site.Click(form.NameOf("btnSave"), new Dictionary<string, string>
            {
                { form.NameOf(Name), name }, { form.NameOf(Code), code }, { form.NameOf(Level), "1001" }
            });
            Assert.Contains("your item was created successfully.", saved.ById("lblResult").InnerText);
            // The item is found through its code in the field-data row for field 1004, the code
            // field in SmSubjects.Create.
            int item = Convert.ToInt32(Db.Scalar("SELECT surfaceItemId FROM pal_surfaceFieldData WHERE surfaceFieldID = 1004 AND surfaceFieldValueChar = @p0", code));
            // The level is held as a lookup id in field 1005, with no text value.
            Assert.Equal(1001L, Convert.ToInt64(Db.Scalar("SELECT surfaceFieldLookupID FROM pal_surfaceFieldData WHERE surfaceItemId = @p0 AND surfaceFieldID = 1005", item)));
            // With the surface unpublished, the save writes field data but no published row.
            Assert.Equal(0L, Convert.ToInt64(Db.Scalar("SELECT count(*) FROM publ_SubjectManagement WHERE itemID = @p0", item)));

            // the grid reads the query table, the form and view the field data
            var found = SmGrid.Find(site, code);
            Assert.Equal(new List<string> { name }, SmGrid.Names(found));
            // The grid still lists the new subject. The test expects 1001 to show as "NQF Level
            // 2".
            Assert.Equal("NQF Level 2", found.ById("lblSubjects_SubjectDetails_Level").InnerText);
            var edit = site.PostBack(SmGrid.RowTarget(found, code, "lnkEdit"));
            Assert.Equal(name, edit.ById(Name).GetAttributeValue("value", ""));
            Assert.Equal("1001", edit.Node("//select[contains(@id,'" + Level + "')]/option[@selected]").GetAttributeValue("value", ""));

            // a code another subject has is refused, the subject keeps its own
            var refused = site.Click(edit.NameOf("btnSave"), new Dictionary<string, string> { { edit.NameOf(Code), "math2" } });
            Assert.Equal("Subject code is not unique.", refused.ById("lblResult").InnerText);
            // After the refusal the field data must still hold the subject's own code.
            Assert.Equal(code, Db.Scalar("SELECT surfaceFieldValueChar FROM pal_surfaceFieldData WHERE surfaceItemId = @p0 AND surfaceFieldID = 1004", item));
            // Posting from the refused page with the own code restored and a new level must update
            // the subject normally.
            var kept = site.Click(refused.NameOf("btnSave"), new Dictionary<string, string> { { refused.NameOf(Code), code }, { refused.NameOf(Level), "1003" } });
            Assert.Contains("your item was updated successfully.", kept.ById("lblResult").InnerText);

            var view = site.PostBack(SmGrid.RowTarget(SmGrid.Find(site, code), code, "lnkView"));
            Assert.Equal(name, view.ById("lblvSubjects_SubjectDetails_SubjectName").InnerText);
            // The view must show the new level's caption, "NQF Level 4" for 1003.
            Assert.Equal("NQF Level 4", view.ById("lblvSubjects_SubjectDetails_Level").InnerText);
        });
    }

    [Fact]
    public void Bulk_update_sets_the_level_of_the_ticked_subjects()
    {
        SmSubjects.Unpublished(() =>
        {
            // The three codes are this prefix plus 1, 2 and 3, so a search for the prefix finds
            // exactly these three rows.
            string prefix = Db.Unique("B");
            int first = SmSubjects.Create(prefix + " Agriculture", prefix + "1", 1001);
            int second = SmSubjects.Create(prefix + " Agricultural Technology", prefix + "2", 1001);
            int third = SmSubjects.Create(prefix + " Agricultural Management", prefix + "3", 1001);

            var site = new Site();
            site.SignIn("Ada");
            var grid = SmGrid.Find(site, prefix);
            Assert.Equal(3, SmGrid.Names(grid).Count);

            // Setting the bulk level with no row ticked must be refused with a message and change
            // nothing.
            var none = site.PostBack(grid.TargetOf("btnSaveBulkUpdate"), SmGrid.NoFilters(grid, grid.NameOf("bulk_" + Level), "1003"));
            Assert.Equal("No items have been selected.", none.ById("lblBulkUpdateResult").InnerText);

            // Unticked boxes are absent from Fields, so each row to update is ticked by posting
            // "on" under that row's checkbox name.
            var changes = SmGrid.NoFilters(none, none.NameOf("bulk_" + Level), "1003");
            // The row is picked by its code text. Prefix plus "1" does not occur in the names,
            // because they have a space after the prefix.
            changes[SmGrid.RowInput(none, prefix + "1", "chkBulkUpdate")] = "on";
            changes[SmGrid.RowInput(none, prefix + "3", "chkBulkUpdate")] = "on";
            var done = site.PostBack(none.TargetOf("btnSaveBulkUpdate"), changes);
            Assert.Equal("All selected items have been updated successfully.", done.ById("lblBulkUpdateResult").InnerText);

            // Only the first and third subjects take the new level. The untouched second subject
            // keeps 1001.
            Assert.Equal(1003L, SmSubjects.LevelData(first));
            Assert.Equal(1001L, SmSubjects.LevelData(second));
            Assert.Equal(1003L, SmSubjects.LevelData(third));
            // The grid must show the new level for a bulk-updated row too.
            var shown = SmGrid.Find(site, prefix + "3");
            Assert.Equal("NQF Level 4", shown.ById("lblSubjects_SubjectDetails_Level").InnerText);
        });
    }

    [Fact]
    public void A_row_edited_in_the_grid_is_saved_with_a_note()
    {
        SmSubjects.Unpublished(() =>
        {
            string code = Db.Unique("E");
            int item = SmSubjects.Create(Db.Unique("Economics "), code, 1002);
            var site = new Site();
            site.SignIn("Ada");
            var grid = SmGrid.Find(site, code);

            // the row's edit turns it into inputs (grid edit type 2: row), its save writes them back
            var editing = site.PostBack(SmGrid.RowTarget(grid, code, "lnkEdit"), SmGrid.NoFilters(grid));
            // The grid was searched down to one row, so ById reaches that row's controls. Its link
            // is hidden and its name input is shown.
            Assert.Contains("noShow", editing.ById("lnkEdit").GetAttributeValue("class", ""));
            Assert.DoesNotContain("noShow", editing.ById(Name).GetAttributeValue("class", ""));
            string renamed = Db.Unique("Economic Management, Paper ");
            // The new name contains a comma and is posted under the row input's name.
            var saved = site.PostBack(SmGrid.RowTarget(editing, code, "lnkSaveRow"), SmGrid.NoFilters(editing, SmGrid.RowInput(editing, code, Name), renamed));
            // The row save writes the name into field 1003's field data.
            Assert.Equal(renamed, Db.Scalar("SELECT surfaceFieldValueChar FROM pal_surfaceFieldData WHERE surfaceItemId = @p0 AND surfaceFieldID = 1003", item));
            Assert.Contains(renamed, SmGrid.Names(saved));

            // a note written then goes with the edited subject, a file chosen with it too
            string text = Db.Unique("Moderated ");
            // The note box's text is posted with the note save button as the event target.
            site.PostBack(saved.TargetOf("btnSaveNote"), SmGrid.NoFilters(saved, saved.NameOf("radNewNote"), text));
            // The note must exist once for this item with the typed caption.
            Assert.Equal(1L, Convert.ToInt64(Db.Scalar("SELECT count(*) FROM pal_note WHERE moduleId = 10 AND typeId = 1 AND entityId = @p0 AND caption = @p1", item, text)));
            string withFile = Db.Unique("Scanned ");
            // The upload is raised with the file input's own name as the event target.
            string upload = site.Page.NameOf("radUploadNotes");
            // The note text is posted with the file, so the note created with the attachment gets
            // that caption.
            site.Upload(upload, upload, "Scan.txt", Encoding.ASCII.GetBytes("scan"), "text/plain", SmGrid.NoFilters(site.Page, site.Page.NameOf("radNewNote"), withFile));
            // The note is found by its caption and owns the attachment, whose display name is the
            // file name without ".txt".
            int note = Convert.ToInt32(Db.Scalar("SELECT recId FROM pal_note WHERE entityId = @p0 AND caption = @p1", item, withFile));
            Assert.Equal(1L, Convert.ToInt64(Db.Scalar("SELECT count(*) FROM pal_attachment WHERE moduleId = 17 AND entityId = @p0 AND display = 'Scan'", note)));
            // the text saved after the file goes on the note that the file made
            string typed = Db.Unique("Scanned and checked ");
            // A later save must rename the note that the file created rather than add a second
            // note.
            site.PostBack(site.Page.TargetOf("btnSaveNote"), SmGrid.NoFilters(site.Page, site.Page.NameOf("radNewNote"), typed));
            Assert.Equal(typed, Db.Scalar("SELECT caption FROM pal_note WHERE recId = @p0", note));

            // the name with its comma comes back whole into the row's input
            var again = site.PostBack(SmGrid.RowTarget(site.Page, code, "lnkEdit"), SmGrid.NoFilters(site.Page));
            // The value attribute comes back HTML-encoded, so it is decoded before comparing with
            // the name that contains the comma.
            Assert.Equal(renamed, WebUtility.HtmlDecode(again.Node("//input[@name='" + SmGrid.RowInput(again, code, Name) + "']").GetAttributeValue("value", "")));
        }, rowEdit: true);
    }

    [Fact]
    public void Notes_and_files_are_kept_with_a_subject_on_its_form()
    {
        var site = new Site();
        // The staff session is enough to add notes and files on the form.
        site.SignIn("Sam");
        string code = Db.Unique("N");
        int item = SmSubjects.Create(Db.Unique("Nutrition "), code, 1001);
        var form = site.PostBack(SmGrid.RowTarget(SmGrid.Find(site, code), code, "lnkEdit"));

        string text = Db.Unique("Paper set ");
        // The note is added through a submit button, so Click posts the note text together with
        // the button's value.
        var noted = site.Click(form.NameOf("btnAddNote"), new Dictionary<string, string> { { form.NameOf("txtNote"), text } });
        Assert.Equal(1L, Convert.ToInt64(Db.Scalar("SELECT count(*) FROM pal_note WHERE moduleId = 10 AND entityId = @p0 AND caption = @p1", item, text)));
        // The new note must appear in the form's notes panel.
        Assert.Contains(text, noted.ById("pnlSurfaceNotes").InnerText);

        string upload = noted.NameOf("radUploadFiles");
        byte[] content = Encoding.ASCII.GetBytes("syllabus " + Guid.NewGuid());
        var filed = site.Upload(upload, upload, "Syllabus.txt", content, "text/plain");
        // Here the attachment belongs to the subject's item directly, not to a note.
        Assert.Equal(1L, Convert.ToInt64(Db.Scalar("SELECT count(*) FROM pal_attachment WHERE moduleId = 10 AND entityId = @p0 AND display = 'Syllabus'", item)));
        var link = filed.Node("//*[contains(@id,'pnlAttachments')]//a[contains(., 'Syllabus')]");
        // Fetching the attachment link must return exactly the uploaded bytes as text.
        Assert.Equal(Encoding.ASCII.GetString(content), site.Get(WebUtility.HtmlDecode(link.GetAttributeValue("href", ""))).Html);

        // the view lists them without the means to add
        var view = site.PostBack(SmGrid.RowTarget(SmGrid.Find(site, code), code, "lnkView"));
        Assert.Contains(text, view.ById("pnlSurfaceNotes").InnerText);
        Assert.Contains("Syllabus", view.ById("pnlAttachments").InnerText);
        // The view shows the notes and files but has no upload panel.
        Assert.False(view.Has("pnlUploadFiles"));
    }

    [Fact]
    public void Design_mode_changes_a_field_caption()
    {
        var site = new Site();
        site.SignIn("Ada");
        var form = site.PostBack(SmGrid.RowTarget(SmGrid.Find(site, "ENGC2"), "ENGC2", "lnkEdit"));
        // Before design mode is on, the form has neither the new-field button nor the field's edit
        // link.
        Assert.False(form.Has("btnNewField"));
        Assert.False(form.Has("lnkInEd" + Code));

        // The toggle is a checkbox that posts back: its name is the event target, and its checked
        // value "on" is posted with it.
        var design = site.PostBack(form.NameOf("chkToggleLayout"), new Dictionary<string, string> { { form.NameOf("chkToggleLayout"), "on" } });
        Assert.True(design.Has("btnNewField"));
        // This link opens the code field's settings.
        var editing = site.PostBack(design.TargetOf("lnkInEd" + Code));
        // The field editor must show the code field's name.
        Assert.Equal(Code, editing.ById("txtFieldName").GetAttributeValue("value", ""));
        string caption = Db.Unique("Code ");
        try
        {
            var saved = site.Click(editing.NameOf("btnSaveField"), new Dictionary<string, string> { { editing.NameOf("txtFieldDisplay"), caption } });
            Assert.Equal("Field saved.", saved.ById("lblFieldResult").InnerText);
            // recId 1004 is the code field, the same id SmSubjects.Create writes codes under.
            Assert.Equal(caption, Db.Scalar("SELECT surfaceFieldDisplay FROM pal_surfaceField WHERE recId = 1004"));
            // Saving only a new caption must leave the uniqueness flag set.
            Assert.True((bool)Db.Scalar("SELECT isUnique FROM pal_surfaceField WHERE recId = 1004"));

            // the grid options open for the surface being designed
            var options = site.Click(saved.NameOf("btnGrid"));
            // The grid options must show a paging count of 10, the page size the grid starts with.
            Assert.Equal("10", options.ById("txtPagingCount").GetAttributeValue("value", ""));
        }
        finally
        {
            // The whole code field row is written back to fixed values, so other tests see the
            // field unchanged after a failure as well.
            Db.Scalar("UPDATE pal_surfaceField SET surfaceId = 1, parentId = 1002, sequence = 4, surfaceFieldTypeId = 3, surfaceFieldName = @p0, surfaceFieldDisplay = 'Subject code',"
                + " accessLevel = 1, isActive = true, isGrid = true, isFilter = false, required = true, isCloneable = true, isUnique = true, enableBulkUpdate = false, lookupCategory = 0 WHERE recId = 1004", Code);
        }
    }
}

/// <summary>
/// The subject grid read as a person reads it.
/// </summary>
public static class SmGrid
{
    /// <summary>
    /// the subject names of the grid's rows, in order
    /// </summary>
    public static List<string> Names(SitePage page)
    {
        // Name labels are matched by id fragment, so every row on the page counts and header cells
        // are not included.
        var nodes = page.Doc.DocumentNode.SelectNodes("//span[contains(@id,'_lblSubjects_SubjectDetails_SubjectName')]");
        // An empty list comes back when no label is found, so "no rows" can be checked with
        // Assert.Empty.
        return nodes == null ? new List<string>() : nodes.Select(n => WebUtility.HtmlDecode(n.InnerText).Trim()).ToList();
    }

    /// <summary>
    /// a grid postback's changes: a list box with nothing chosen posts nothing (the browser helper
    /// posts a list's first option), and the given field's value
    /// </summary>
    public static Dictionary<string, string> NoFilters(SitePage page, string name = null, string value = null)
    {
        // A value of null makes Site.Apply remove that input from the post.
        var changes = new Dictionary<string, string>();
        // Every multi-select on the page is removed, whether or not an option is selected in it.
        foreach (var list in page.Doc.DocumentNode.SelectNodes("//select[@multiple]") ?? Enumerable.Empty<HtmlNode>())
            changes[WebUtility.HtmlDecode(list.GetAttributeValue("name", ""))] = null;
        // The named field is set after the removals, so it can bring back a list that was just
        // removed.
        if (name != null)
            changes[name] = value;
        return changes;
    }

    /// <summary>
    /// the grid searched for a text (a subject's code), so that its row is on the page
    /// </summary>
    public static SitePage Find(Site site, string text)
    {
        // A fresh GET throws away the earlier grid state, such as the page size, filters and
        // search, before searching.
        var grid = site.Get("/pages/subjectmanagement");
        // The search is raised through the Search button's postback target with the text in the
        // search box.
        return site.PostBack(grid.TargetOf("btnSearch"), NoFilters(grid, grid.NameOf("txbSearchSurface"), text));
    }

    /// <summary>
    /// the postback target of the link of the row that shows the text
    /// </summary>
    public static string RowTarget(SitePage page, string text, string link)
    {
        // The link is matched by id ending within the row. For example, "_lnkEdit" is 8
        // characters, so the test compares the last 8 characters of each id.
        var a = Row(page, text).SelectSingleNode(".//a[" + EndsWith(link) + "]");
        Assert.True(a != null, "no " + link + " in the row of " + text);
        string js = WebUtility.HtmlDecode(a.GetAttributeValue("href", ""));
        // The target is the text between "__doPostBack('" and the next quote. For example,
        // "javascript:__doPostBack('a$b$lnkEdit','')" yields "a$b$lnkEdit".
        int i = js.IndexOf("__doPostBack('", StringComparison.Ordinal) + "__doPostBack('".Length;
        return js.Substring(i, js.IndexOf('\'', i) - i);
    }

    /// <summary>
    /// the posted name of an input of the row that shows the text
    /// </summary>
    public static string RowInput(SitePage page, string text, string input)
    {
        // The same id-ending match used for links finds the row's input.
        var node = Row(page, text).SelectSingleNode(".//input[" + EndsWith(input) + "]");
        Assert.True(node != null, "no " + input + " in the row of " + text);
        // The name is decoded because Site posts decoded names.
        return WebUtility.HtmlDecode(node.GetAttributeValue("name", ""));
    }

    private static HtmlNode Row(SitePage page, string text)
    {
        // Rows are tried in document order, and the first row whose name or code label contains
        // the text wins.
        foreach (var row in page.Doc.DocumentNode.SelectNodes("//tr") ?? Enumerable.Empty<HtmlNode>())
            if (row.SelectSingleNode(".//span[contains(@id,'_lblSubjects_SubjectDetails_Subject')][contains(., '" + text + "')]") != null)
                return row;
        // The test fails here with the missing text named.
        throw new Xunit.Sdk.XunitException("no row with " + text);
    }

    private static string EndsWith(string id)
    {
        // XPath 1.0 has no ends-with function, so the id is cut from its end to the suffix's
        // length and compared with "_" plus the id.
        return "substring(@id, string-length(@id) - string-length('_" + id + "') + 1) = '_" + id + "'";
    }
}

/// <summary>
/// Subjects a test makes for itself: a pal_surfaceItem of surface 1 with its publ_SubjectManagement
/// row, its field data and its query-table row, as the seed makes them; and the switch to the
/// field-data path.
/// </summary>
public static class SmSubjects
{
    public static int Create(string name, string code, int level)
    {
        // The surface item comes first, because its new recId keys every row written after it.
        int item = Db.Insert("INSERT INTO pal_surfaceItem (surfaceId, createdBy, dateCreated, isActive, isWizardCompleted) VALUES (1, 4, now(), true, true)");
        // The published row holds the level as a number, for the published path.
        Db.Scalar("INSERT INTO publ_SubjectManagement (itemID, surfaceId, isActive, Subjects_SubjectDetails_SubjectName, Subjects_SubjectDetails_SubjectCode, Subjects_SubjectDetails_Level) VALUES (@p0, 1, true, @p1, @p2, @p3)",
            item, name, code, level);
        // The field data holds the name and code as text and the level as a lookup id, with empty
        // text, for the unpublished path.
        Db.Scalar("INSERT INTO pal_surfaceFieldData (surfaceId, surfaceItemId, surfaceFieldID, surfaceFieldName, surfaceFieldValueChar, surfaceFieldLookupID) VALUES"
            + " (1, @p0, 1003, 'Subjects_SubjectDetails_SubjectName', @p1, 0), (1, @p0, 1004, 'Subjects_SubjectDetails_SubjectCode', @p2, 0), (1, @p0, 1005, 'Subjects_SubjectDetails_Level', '', @p3)",
            item, name, code, level);
        // This SQL function is called with surface 1 and the new item, after all the rows it may
        // read have been written.
        Db.Scalar("SELECT surfaceQuerySaveItem(1, @p0)", item);
        return item;
    }

    public static long Count()
    {
        // The count covers every published row, including those of other tests.
        return Convert.ToInt64(Db.Scalar("SELECT count(*) FROM publ_SubjectManagement"));
    }

    /// <summary>
    /// a column of the subject's published row, as text
    /// </summary>
    public static string Column(int item, string column)
    {
        // The column is cast to text, so a numeric level compares as a string such as "1003".
        return Convert.ToString(Db.Scalar("SELECT " + column + "::text FROM publ_SubjectManagement WHERE itemID = @p0", item));
    }

    /// <summary>
    /// the level (lookup recId) the subject's field data holds
    /// </summary>
    public static long LevelData(int item)
    {
        // If the item has several level rows, the one with the highest recId is read.
        return Convert.ToInt64(Db.Scalar("SELECT surfaceFieldLookupID FROM pal_surfaceFieldData WHERE surfaceItemId = @p0 AND surfaceFieldID = 1005 ORDER BY recId DESC LIMIT 1", item));
    }

    /// <summary>
    /// runs the test with the surface unpublished (the field-data path), and with its grid editing
    /// rows in place when rowEdit; the flags are put back afterwards
    /// </summary>
    public static void Unpublished(Action test, bool rowEdit = false)
    {
        // Surface 1 is switched to the unpublished, field-data path before the test runs.
        Db.Scalar("UPDATE pal_surface SET isPublished = false WHERE recId = 1");
        if (rowEdit)
            Db.Scalar("UPDATE pal_surfaceGridOptions SET surfaceGridEditTypeId = 2 WHERE recId = 1001");
        try
        {
            test();
        }
        finally
        {
            // Both flags are put back even if the test throws. The edit type is always reset to 1,
            // whether or not rowEdit was set.
            Db.Scalar("UPDATE pal_surface SET isPublished = true WHERE recId = 1");
            Db.Scalar("UPDATE pal_surfaceGridOptions SET surfaceGridEditTypeId = 1 WHERE recId = 1001");
        }
    }
}
