/*
 * Runs the examination authoring and moderation page over HTTP through a shared Site browser: each
 * test signs in as a user, posts back the page's controls, then checks the returned HTML and the
 * database. Tests that write make their own items through EamItems, which inserts the item, its
 * published row and its field data, each with a code from Db.Unique, so a search for that code
 * finds only that test's rows. EamGrid locates a row by searching for its code and reads the
 * postback target of the row's link, while EamForm and EamView read what the form and view show.
 * Tests that make the surface unpublished or change its grid edit type restore the setting in a
 * finally block, because the surface is shared with the other tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using HtmlAgilityPack;
using Xunit;

/// <summary>
/// The examination authoring and moderation surface (surface 2, canvas
/// examinationauthoringandmoderation): its grid, view and form jobs done over HTTP as a person does
/// them, then the rules they rest on (the level's subjects, required fields, the reviewer's status
/// change, access by user type, paging bounds, the field-data path). Tests that write work on items
/// they create themselves (EamItems), with subject codes no other test uses.
/// </summary>
public class ExaminationAuthoringandModerationTests
{
    /// <summary>
    /// Prefix of the control ids of the subject information fields; the tests add a field name to
    /// it, e.g. P + "Year".
    /// </summary>
    private const string P = "SubjectOverview_SubjectInformation_";
    /// <summary>
    /// Prefix of the control ids of the subject resources fields (examiner, reviewer, assessment
    /// specialist).
    /// </summary>
    private const string R = "SubjectOverview_SubjectResources_";
    /// <summary>
    /// Name suffix of the document pack grid nested in the view and form, combined with prefixes
    /// such as "pnlSurfaceGrid_v0_" or "btnNewChild_3_".
    /// </summary>
    private const string Packs = "ExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks";

    #region grid

    [Fact]
    public void Grid_lists_the_papers_a_page_at_a_time()
    {
        var site = new Site();
        site.SignIn("Ada");
        var grid = site.Get(EamGrid.Canvas);
        Assert.Contains("Mathematics", grid.Text);
        Assert.Contains("NQF Level 2", grid.Text);
        Assert.Contains("Exam documents uploaded", grid.Text);
        // lblCount holds the total number of items, and the later page-count check is worked from
        // it.
        int count = int.Parse(grid.ById("lblCount").InnerText);
        Assert.True(count >= 3);

        // Sets the page size to 2 through ddSurfaceEntries; NoFilters blanks the multi-select
        // column filters so that no filter is sent with the postback.
        var two = site.PostBack(grid.NameOf("ddSurfaceEntries"), EamGrid.NoFilters(grid, grid.NameOf("ddSurfaceEntries"), "2"));
        Assert.Equal(2, EamGrid.Codes(two).Count);
        // Expected page count is count / 2 + 1 in integer division, e.g. 7 items give 7 / 2 + 1 =
        // 4.
        Assert.Equal((count / 2 + 1).ToString(), two.ById("lblPageCount").InnerText);

        var next = site.PostBack(two.TargetOf("btnPageNext"), EamGrid.NoFilters(two));
        Assert.Equal("2", next.ById("txbPageNumber").GetAttributeValue("value", ""));
        // Page 2 must share no code with page 1, so paging moves through the list instead of
        // repeating rows.
        Assert.Empty(EamGrid.Codes(next).Intersect(EamGrid.Codes(two)));

        var back = site.PostBack(next.TargetOf("btnPageBack"), EamGrid.NoFilters(next));
        Assert.Equal("1", back.ById("txbPageNumber").GetAttributeValue("value", ""));
        // Assert.Equal compares the lists in order, so going back must return page 1's rows in the
        // same order.
        Assert.Equal(EamGrid.Codes(two), EamGrid.Codes(back));
    }

    [Fact]
    public void Grid_paging_stays_within_the_first_and_last_page()
    {
        var site = new Site();
        site.SignIn("Ada");
        var grid = site.Get(EamGrid.Canvas);
        var page = site.PostBack(grid.NameOf("ddSurfaceEntries"), EamGrid.NoFilters(grid, grid.NameOf("ddSurfaceEntries"), "2"));
        // Back on page 1 must leave the page number at 1 and not go to 0.
        var back = site.PostBack(page.TargetOf("btnPageBack"), EamGrid.NoFilters(page));
        Assert.Equal("1", back.ById("txbPageNumber").GetAttributeValue("value", ""));

        string last = back.ById("lblPageCount").InnerText;
        page = back;
        // Clicks Next one more time than there are pages, e.g. 4 clicks when lblPageCount is "3",
        // so the last click tries to go past the end.
        for (int i = 0; i < int.Parse(last) + 1; i++)
            page = site.PostBack(page.TargetOf("btnPageNext"), EamGrid.NoFilters(page));
        Assert.Equal(last, page.ById("txbPageNumber").GetAttributeValue("value", ""));

        // a page number past the end is brought back to the last page when the grid is bound
        var typed = site.Click(page.NameOf("btnSearch"), EamGrid.NoFilters(page, page.NameOf("txbPageNumber"), "99"));
        Assert.Equal(last, typed.ById("txbPageNumber").GetAttributeValue("value", ""));
    }

    [Fact]
    public void Grid_search_and_column_filter_narrow_the_list()
    {
        var site = new Site();
        site.SignIn("Ada");
        // Relies on the seeded code BUSS4 matching exactly one row.
        var found = EamGrid.Find(site, "BUSS4");
        Assert.Equal(new[] { "BUSS4" }, EamGrid.Codes(found));

        var grid = site.Get(EamGrid.Canvas);
        // The column filter list of the Level field; option 1002 is expected to keep MLIT3 and
        // drop MATH2.
        string level = grid.NameOf("colFilter_" + P + "Level");
        var filtered = site.PostBack(grid.TargetOf("lnkFilterSurfaceGrid"), EamGrid.NoFilters(grid, level, "1002"));
        Assert.Contains("MLIT3", EamGrid.Codes(filtered));
        Assert.DoesNotContain("MATH2", EamGrid.Codes(filtered));

        var removed = site.PostBack(filtered.TargetOf("lnkRemoveFilterSurfaceGrid"), EamGrid.NoFilters(filtered));
        // After the filter is removed, no option of the Level filter list may be marked selected.
        Assert.Null(removed.Node("//select[contains(@id,'colFilter_" + P + "Level')]").SelectSingleNode("option[@selected]"));
    }

    [Fact]
    public void Grid_new_item_is_saved_from_the_form_and_listed()
    {
        string code = Db.Unique("NEW");
        var site = new Site();
        site.SignIn("Ada");
        var grid = site.Get(EamGrid.Canvas);
        // New from the grid opens the form, shown by the mode=form query.
        var form = site.PostBack(grid.TargetOf("btnNew"), EamGrid.NoFilters(grid));
        Assert.EndsWith("mode=form", form.Url.Query);
        // A new item starts with an empty year and a filled document password.
        Assert.Equal("", EamForm.Value(form, P + "Year"));
        Assert.NotEqual("", EamForm.Value(form, P + "DocumentPassword"));

        // Level and subject are posted one at a time, level first, because the subject list is
        // filled from the chosen level (see
        // Form_level_lists_its_subjects_and_the_subject_fills_its_code).
        form = site.PostBack(form.NameOf(P + "Level"), new Dictionary<string, string> { { form.NameOf(P + "Level"), "1003" } });
        form = site.PostBack(form.NameOf(P + "SubjectName"), new Dictionary<string, string> { { form.NameOf(P + "SubjectName"), "1006" } });
        // Saves the remaining fields in one submit; the code is unique, so the saved row can be
        // found by it.
        var saved = site.Click(form.NameOf("btnSave"), new Dictionary<string, string> {
            { form.NameOf(P + "Year"), "2026" }, { form.NameOf(P + "Type"), "2002" }, { form.NameOf(P + "Paper"), "2005" },
            { form.NameOf(P + "SubjectCode"), code }, { form.NameOf(P + "Status"), "2" }, { form.NameOf(R + "Examiner"), "2" }, { form.NameOf(R + "Reviewer"), "4" } });
        Assert.Contains("created successfully", saved.Text);

        // The new item's id is read from the published table through its unique code.
        int item = Convert.ToInt32(Db.Scalar("SELECT itemID FROM publ_ExaminationAuthoringandModeration WHERE SubjectOverview_SubjectInformation_SubjectCode = @p0", code));
        Assert.Equal("1006", EamItems.Column(item, P + "SubjectName"));
        // Year is stored as a date column, so only its year part is compared.
        Assert.Equal("2026", EamItems.Column(item, "extract(year FROM " + P + "Year)"));
        Assert.Equal("4", EamItems.Column(item, R + "Reviewer"));

        // The saved item must be listed in the grid, with the subject and status names the test
        // expects for the chosen values.
        var listed = EamGrid.Find(site, code);
        Assert.Contains("Information Technology", listed.Text);
        Assert.Contains("Revised documents uploaded", listed.Text);
    }

    [Fact]
    public void Grid_row_links_open_the_form_the_view_and_a_clone()
    {
        string code = Db.Unique("ROW");
        EamItems.Create(code);
        var site = new Site();
        site.SignIn("Ada");

        // Every link is taken from a fresh search, because each postback leaves the grid page.
        var form = site.PostBack(EamGrid.Find(site, code).EamRow(code, "lnkEdit"));
        Assert.EndsWith("mode=form", form.Url.Query);
        Assert.Equal(code, EamForm.Value(form, P + "SubjectCode"));
        // 1001 is the level that EamItems.Create stores.
        Assert.Equal("1001", EamForm.Selected(form, P + "Level"));

        var view = site.PostBack(EamGrid.Find(site, code).EamRow(code, "lnkView"));
        Assert.EndsWith("mode=view", view.Url.Query);
        // The view shows each field in a label with an "lblv" id prefix.
        Assert.Equal(code, view.ById("lblv" + P + "SubjectCode").InnerText);

        var open = site.PostBack(EamGrid.Find(site, code).EamRow(code, "btnViewEdit"));
        Assert.Equal(code, EamForm.Value(open, P + "SubjectCode"));

        // A clone opens the form filled with the source item's values, including its code.
        var clone = site.PostBack(EamGrid.Find(site, code).EamRow(code, "lnkClone"));
        Assert.EndsWith("mode=form", clone.Url.Query);
        Assert.Equal(code, EamForm.Value(clone, P + "SubjectCode"));
    }

    [Fact]
    public void Grid_remove_deletes_the_item_and_its_published_row()
    {
        string code = Db.Unique("DEL");
        int item = EamItems.Create(code);
        var site = new Site();
        site.SignIn("Ada");
        var found = EamGrid.Find(site, code);
        // Removing posts the row's lnkRemove target with the filters blanked, like the other grid
        // postbacks.
        var after = site.PostBack(found.EamRow(code, "lnkRemove"), EamGrid.NoFilters(found));
        Assert.DoesNotContain(code, EamGrid.Codes(after));
        // The item row stays in pal_surfaceItem, flagged as deleted, while its published row is
        // removed.
        Assert.True((bool)Db.Scalar("SELECT isDeleted FROM pal_surfaceItem WHERE recId = @p0", item));
        Assert.Equal(0L, Convert.ToInt64(Db.Scalar("SELECT count(*) FROM publ_ExaminationAuthoringandModeration WHERE itemID = @p0", item)));
    }

    [Fact]
    public void Grid_columns_and_new_follow_the_user_type()
    {
        // Each user gets a fresh browser from EamGrid.As; Has checks whether an element with that
        // id is on the page.
        var una = EamGrid.As("Una");
        Assert.False(una.Has("btnNew"));
        Assert.True(una.Has("thView"));
        Assert.False(una.Has("thEdit"));
        Assert.False(una.Has("thRemove"));

        var sam = EamGrid.As("Sam");
        Assert.True(sam.Has("btnNew"));
        Assert.True(sam.Has("thEdit"));
        Assert.True(sam.Has("thClone"));
        Assert.False(sam.Has("thRemove"));

        // Only the administrator user is expected to see the remove column.
        var ada = EamGrid.As("Ada");
        Assert.True(ada.Has("thRemove"));
    }

    [Fact]
    public void Grid_user_link_links_a_user_to_the_item()
    {
        string code = Db.Unique("LNK");
        int item = EamItems.Create(code);
        var site = new Site();
        site.SignIn("Ada");
        var found = EamGrid.Find(site, code);
        var opened = site.PostBack(found.EamRow(code, "lnkUserLink"), EamGrid.NoFilters(found));
        // Picks user 3 in ddUsers and submits the link; the item's userLink column must then hold
        // 3 and the label must show that user's name.
        var linked = site.Click(opened.NameOf("btnLinkUser"), EamGrid.NoFilters(opened, opened.NameOf("ddUsers"), "3"));
        Assert.Equal(3, Convert.ToInt32(Db.Scalar("SELECT userLink FROM pal_surfaceItem WHERE recId = @p0", item)));
        Assert.Contains("Pat Proxy", linked.ById("lblLinkedUser").InnerText);
    }

    [Fact]
    public void Grid_bulk_update_sets_the_code_of_the_checked_items()
    {
        string code = Db.Unique("BLK");
        // Both codes start with the same unique prefix, so one search finds exactly these two
        // rows.
        int first = EamItems.Create(code + "A");
        int second = EamItems.Create(code + "B");
        string newCode = Db.Unique("BULK");
        // With the surface unpublished the bulk update is checked through the field data
        // (FieldText); the finally block publishes the surface again even when an assertion fails.
        EamItems.Published(false);
        try
        {
            var site = new Site();
            site.SignIn("Ada");
            var found = EamGrid.Find(site, code);
            Assert.Equal(2, EamGrid.Codes(found).Count);
            // The new code goes into the bulk edit box of the SubjectCode field.
            var changes = EamGrid.NoFilters(found, found.NameOf("bulk_" + P + "SubjectCode"), newCode);
            // Ticks every row checkbox except the select-all one, under the name decoded from the
            // HTML as a browser would post it.
            foreach (var box in found.Doc.DocumentNode.SelectNodes("//input[contains(@id,'chkBulkUpdate') and not(contains(@id,'All'))]"))
                changes[WebUtility.HtmlDecode(box.GetAttributeValue("name", ""))] = "on";
            var updated = site.Click(found.NameOf("btnSaveBulkUpdate"), changes);
            Assert.Contains("All selected items have been updated successfully.", updated.Text);
            Assert.Equal(newCode, EamItems.FieldText(first, P + "SubjectCode"));
            Assert.Equal(newCode, EamItems.FieldText(second, P + "SubjectCode"));
            // A search for the new code must find both updated items.
            Assert.Equal(2, EamGrid.Codes(EamGrid.Find(site, newCode)).Count);
        }
        finally
        {
            EamItems.Published(true);
        }
    }

    [Fact]
    public void Grid_note_is_saved_for_the_row_being_edited()
    {
        string code = Db.Unique("GNT");
        int item = EamItems.Create(code);
        string text = Db.Unique("grid note ");
        EamItems.Published(false);
        // Edit type 2 is row editing (see xEnums.oGridEditType), so Edit keeps the user on the
        // grid instead of opening the form; it is set back to 1 in the finally block.
        Db.Scalar("UPDATE pal_surfaceGridOptions SET surfaceGridEditTypeId = 2 WHERE surfaceId = 2");
        try
        {
            var site = new Site();
            site.SignIn("Ada");
            var found = EamGrid.Find(site, code);
            var editing = site.PostBack(found.EamRow(code, "lnkEdit"), EamGrid.NoFilters(found));
            // Row editing stays on the grid canvas, so the path still ends with the grid's canvas.
            Assert.EndsWith(EamGrid.Canvas, editing.Url.AbsolutePath);
            site.Click(editing.NameOf("btnSaveNote"), EamGrid.NoFilters(editing, editing.NameOf("radNewNote"), text));
            // The note must be stored once for this item, with the module, type and caption the
            // other note tests check.
            Assert.Equal(1L, Convert.ToInt64(Db.Scalar("SELECT count(*) FROM pal_note WHERE moduleId = 10 AND typeId = 1 AND entityId = @p0 AND caption = @p1", item, text)));
        }
        finally
        {
            Db.Scalar("UPDATE pal_surfaceGridOptions SET surfaceGridEditTypeId = 1 WHERE surfaceId = 2");
            EamItems.Published(true);
        }
    }

    #endregion

    #region view

    [Fact]
    public void View_shows_the_item_its_people_and_its_document_packs()
    {
        string code = Db.Unique("VEW");
        int item = EamItems.Create(code);
        string pack = Db.Unique("PACK-");
        // Adds a revision 1 document pack under the item, so the nested pack grid has a row to
        // show.
        EamItems.Pack(item, pack, 1);
        var view = EamView.Open(code, "Sam");
        // The expected values are the ones EamItems.Create writes: year 2030, examiner 2 and
        // reviewer 4, shown by name.
        Assert.Equal("2030", view.ById("lblv" + P + "Year").InnerText);
        Assert.Equal("Final examination", view.ById("lblv" + P + "Type").InnerText);
        Assert.Equal("Mathematics", view.ById("lblv" + P + "SubjectName").InnerText);
        // The summary status label comes from None_SubjectSummary_Status of the published row.
        Assert.Equal("Exam documents uploaded", view.ById("lblvNone_SubjectSummary_StatusValue").InnerText);
        Assert.Equal("Sam Staff", view.ById("lblv" + R + "Examiner").InnerText);
        Assert.Equal("Ada Admin", view.ById("lblv" + R + "Reviewer").InnerText);
        // The pack's code must be in the nested pack grid of the view.
        Assert.Contains(pack, view.ById("pnlSurfaceGrid_v0_" + Packs).InnerText);
    }

    [Fact]
    public void View_edit_refresh_and_close_move_between_the_view_form_and_grid()
    {
        string code = Db.Unique("VBT");
        EamItems.Create(code);
        var site = new Site();
        site.SignIn("Ada");
        var view = site.PostBack(EamGrid.Find(site, code).EamRow(code, "lnkView"));

        // Refresh must keep the view mode, and Edit must move on to the form of the same item.
        var refreshed = site.PostBack(view.TargetOf("lnkRefresh"));
        Assert.EndsWith("mode=view", refreshed.Url.Query);
        var form = site.PostBack(refreshed.TargetOf("btnEdit"));
        Assert.EndsWith("mode=form", form.Url.Query);
        Assert.Equal(code, EamForm.Value(form, P + "SubjectCode"));

        view = site.PostBack(EamGrid.Find(site, code).EamRow(code, "lnkView"));
        // Close returns to the grid with no query string.
        var grid = site.Click(view.NameOf("btnClose"));
        Assert.Equal("", grid.Url.Query);
        Assert.True(grid.Has("pnlSurfaceGrid"));
    }

    [Fact]
    public void View_adds_notes_and_files_to_the_item()
    {
        string code = Db.Unique("VNF");
        int item = EamItems.Create(code);
        string text = Db.Unique("Paper sent ");
        var site = new Site();
        site.SignIn("Sam");
        var view = site.PostBack(EamGrid.Find(site, code).EamRow(code, "lnkView"));
        // btnfAddNotes opens the note entry; the note is saved by submitting radNewNote text with
        // btnSaveNote.
        var adding = site.PostBack(view.TargetOf("btnfAddNotes"));
        var noted = site.Click(adding.NameOf("btnSaveNote"), new Dictionary<string, string> { { adding.NameOf("radNewNote"), text } });
        Assert.Contains(text, noted.ById("notes_pnlSurfaceNotes").InnerText);
        // The note must be stored once, as the item's note, with its caption.
        Assert.Equal(1L, Convert.ToInt64(Db.Scalar("SELECT count(*) FROM pal_note WHERE moduleId = 10 AND typeId = 1 AND entityId = @p0 AND caption = @p1", item, text)));

        // Posts the file through the radUpload control; the same name is given for the field and
        // for the file input.
        site.Upload(noted.NameOf("radUpload"), noted.NameOf("radUpload"), "marking-guide.pdf", System.Text.Encoding.ASCII.GetBytes("%PDF-1.4 test"), "application/pdf");
        // Closing the file modal shows the attachment list, which lists the file by its name
        // without its extension.
        var closed = site.Click(site.Page.NameOf("btnCloseFileModal"));
        Assert.Contains("marking-guide", closed.ById("files_pnlAttachments").InnerText);
        Assert.Equal(1L, Convert.ToInt64(Db.Scalar("SELECT count(*) FROM pal_attachment WHERE moduleId = 10 AND entityId = @p0 AND display = 'marking-guide'", item)));
    }

    [Fact]
    public void View_new_document_pack_opens_the_pack_form_under_the_item()
    {
        string code = Db.Unique("VNP");
        EamItems.Create(code);
        var site = new Site();
        site.SignIn("Ada");
        var view = site.PostBack(EamGrid.Find(site, code).EamRow(code, "lnkView"));
        // The new-child button of the nested pack grid opens a pack form; the hidden hostSurface
        // input names the pack surface.
        var pack = site.PostBack(view.TargetOf("btnNewChild_3_" + Packs));
        Assert.EndsWith("mode=form", pack.Url.Query);
        Assert.Equal("ExaminationDocumentPack", pack.Node("//input[@name='hostSurface']").GetAttributeValue("value", ""));
    }

    [Fact]
    public void View_hand_offs_go_where_the_code_sends_them()
    {
        string code = Db.Unique("VHO");
        int item = EamItems.Create(code);
        // A pack is added under the item before the hand-off buttons are tried.
        EamItems.Pack(item, Db.Unique("PACK-"), 1);
        var site = new Site();
        site.SignIn("Ada");
        var view = site.PostBack(EamGrid.Find(site, code).EamRow(code, "lnkView"));
        // Each hand-off leaves the view, so the view is opened again before the next button.
        Assert.EndsWith("/pages/sales", site.PostBack(view.TargetOf("btnSales")).Url.AbsolutePath);

        view = site.PostBack(EamGrid.Find(site, code).EamRow(code, "lnkView"));
        Assert.EndsWith("/pages/enquiry", site.PostBack(view.TargetOf("btnDebtors")).Url.AbsolutePath);
    }

    [Fact]
    public void View_shows_the_resources_group_to_staff_and_up_only()
    {
        string code = Db.Unique("VAC");
        EamItems.Create(code);
        // The resources group must be hidden from one user and shown to the staff user.
        Assert.False(EamView.Open(code, "Una").Has("divvSubjectOverview_SubjectResources"));
        Assert.True(EamView.Open(code, "Sam").Has("divvSubjectOverview_SubjectResources"));
    }

    #endregion

    #region form

    [Fact]
    public void Form_edit_saves_to_the_published_table_and_reads_back()
    {
        string code = Db.Unique("EDT");
        int item = EamItems.Create(code);
        var site = new Site();
        site.SignIn("Ada");
        var form = site.PostBack(EamGrid.Find(site, code).EamRow(code, "lnkEdit"));
        // Before the edit, the form shows year 2030 and examiner 2, as written by EamItems.Create.
        Assert.Equal("2030", EamForm.Value(form, P + "Year"));
        Assert.Equal("2", EamForm.Selected(form, R + "Examiner"));

        // Only the two changed lists are given for the submit.
        var saved = site.Click(form.NameOf("btnSave"), new Dictionary<string, string> { { form.NameOf(R + "Examiner"), "3" }, { form.NameOf(R + "AssessmentSpecialist"), "5" } });
        Assert.Contains("updated successfully", saved.Text);
        // The saved values must reach the published table's columns.
        Assert.Equal("3", EamItems.Column(item, R + "Examiner"));
        Assert.Equal("5", EamItems.Column(item, R + "AssessmentSpecialist"));

        // Opening the form again must read back the saved values.
        var again = site.PostBack(EamGrid.Find(site, code).EamRow(code, "lnkEdit"));
        Assert.Equal("3", EamForm.Selected(again, R + "Examiner"));
        Assert.Equal("5", EamForm.Selected(again, R + "AssessmentSpecialist"));
    }

    [Fact]
    public void Form_populates_and_saves_through_the_field_data_when_unpublished()
    {
        string code = Db.Unique("FDP");
        int item = EamItems.Create(code);
        string newCode = Db.Unique("FDN");
        // With the surface unpublished the form must read and write the field data; the finally
        // block publishes it again.
        EamItems.Published(false);
        try
        {
            var site = new Site();
            site.SignIn("Ada");
            var form = site.PostBack(EamGrid.Find(site, code).EamRow(code, "lnkEdit"));
            // These values can only come from the field data, because the surface is unpublished.
            Assert.Equal(code, EamForm.Value(form, P + "SubjectCode"));
            Assert.Equal("1001", EamForm.Selected(form, P + "SubjectName"));
            Assert.Equal("4", EamForm.Selected(form, R + "Reviewer"));

            var saved = site.Click(form.NameOf("btnSave"), new Dictionary<string, string> { { form.NameOf(P + "SubjectCode"), newCode }, { form.NameOf(R + "Examiner"), "5" } });
            Assert.Contains("updated successfully", saved.Text);
            Assert.Equal(newCode, EamItems.FieldText(item, P + "SubjectCode"));
            Assert.Equal("5", EamItems.FieldText(item, R + "Examiner"));
            // The published row keeps the old code, so the save went to the field data alone.
            Assert.Equal(code, EamItems.Column(item, P + "SubjectCode"));
            // The grid must find the item by its new code, so the grid also reads the field data.
            Assert.Contains(newCode, EamGrid.Codes(EamGrid.Find(site, newCode)));
        }
        finally
        {
            EamItems.Published(true);
        }
    }

    [Fact]
    public void Form_level_lists_its_subjects_and_the_subject_fills_its_code()
    {
        var site = new Site();
        site.SignIn("Ada");
        var grid = site.Get(EamGrid.Canvas);
        var form = site.PostBack(grid.TargetOf("btnNew"), EamGrid.NoFilters(grid));
        // Choosing level 1002 posts back and refills the subject list for that level.
        var level = site.PostBack(form.NameOf(P + "Level"), new Dictionary<string, string> { { form.NameOf(P + "Level"), "1002" } });
        var subjects = level.Doc.DocumentNode.SelectNodes("//select[contains(@id,'" + P + "SubjectName')]/option").Select(o => o.InnerText).ToList();
        // The first option is the "Select" placeholder, followed by the level's subjects only.
        Assert.Equal("Select", subjects[0]);
        Assert.Contains("Life Orientation", subjects);
        Assert.Contains("Mathematical Literacy", subjects);
        Assert.DoesNotContain("Mathematics", subjects);

        // Choosing subject 1004 posts back and fills the code box with that subject's code.
        var subject = site.PostBack(level.NameOf(P + "SubjectName"), new Dictionary<string, string> { { level.NameOf(P + "SubjectName"), "1004" } });
        Assert.Equal("LIFO3", EamForm.Value(subject, P + "SubjectCode"));
    }

    [Fact]
    public void Form_flags_an_empty_required_field()
    {
        var site = new Site();
        site.SignIn("Ada");
        var grid = site.Get(EamGrid.Canvas);
        var form = site.PostBack(grid.TargetOf("btnNew"), EamGrid.NoFilters(grid));
        // No required message is shown before a save.
        Assert.False(form.Has("req" + P + "Year"));

        // The year is posted empty while the code is filled, so only the year must be flagged.
        var posted = site.Click(form.NameOf("btnSave"), new Dictionary<string, string> { { form.NameOf(P + "Year"), "" }, { form.NameOf(P + "SubjectCode"), Db.Unique("REQ") } });
        Assert.Contains("Year is required.", posted.ById("req" + P + "Year").InnerText);
        Assert.False(posted.Has("req" + P + "SubjectCode"));
    }

    [Fact]
    public void Form_status_change_by_the_reviewer_is_logged()
    {
        string code = Db.Unique("STS");
        int item = EamItems.Create(code);
        // Adds a revision 2 pack under the item before its status is changed.
        EamItems.Pack(item, Db.Unique("PACK-"), 2);
        var site = new Site();
        site.SignIn("Ada");
        var form = site.PostBack(EamGrid.Find(site, code).EamRow(code, "lnkEdit"));
        // For the item's reviewer the status list has no class, so it is not disabled.
        Assert.Null(form.ById(P + "Status").Attributes["class"]);
        var saved = site.Click(form.NameOf("btnSave"), new Dictionary<string, string> { { form.NameOf(P + "Status"), "4" } });
        Assert.Contains("updated successfully", saved.Text);
        Assert.Equal("4", EamItems.Column(item, P + "Status"));
        // The status change stamps TimeSinceStatusChange; only the year is compared, so the check
        // does not depend on the time of day.
        Assert.Equal(DateTime.Now.Year.ToString(), EamItems.Column(item, "extract(year FROM " + P + "TimeSinceStatusChange)"));
        // The change must be logged once as a moderation log note on the item.
        Assert.Equal(1L, Convert.ToInt64(Db.Scalar("SELECT count(*) FROM pal_note WHERE entityId = @p0 AND title = 'External Moderation Log' AND fieldName = '1'", item)));

        // only the item's reviewer may change its status
        var mia = new Site();
        mia.SignIn("Mia");
        var other = mia.PostBack(EamGrid.Find(mia, code).EamRow(code, "lnkEdit"));
        // ASP.NET gives a disabled WebControl the aspNetDisabled class, so for a user who is not
        // the item's reviewer the status list must be disabled.
        Assert.Equal("aspNetDisabled", other.ById(P + "Status").GetAttributeValue("class", ""));
    }

    [Fact]
    public void Form_document_pack_links_open_the_pack_view()
    {
        string code = Db.Unique("FDK");
        int item = EamItems.Create(code);
        string pack = Db.Unique("PACK-");
        int packItem = EamItems.Pack(item, pack, 1);
        var site = new Site();
        site.SignIn("Ada");
        // The form is opened again for every link, because each link leaves the form.
        foreach (string link in new[] { "lnkView", "lnkEdit", "lnkClone" })
        {
            var form = site.PostBack(EamGrid.Find(site, code).EamRow(code, "lnkEdit"));
            // In the form the nested pack grid's panel id carries "_2_" instead of the view's
            // "_v0_".
            Assert.Contains(pack, form.ById("pnlSurfaceGrid_2_" + Packs).InnerText);
            // EamRow finds the pack's row by its code in the nested grid; view, edit and clone are
            // all expected to open the pack's view.
            var view = site.PostBack(form.EamRow(pack, link));
            Assert.EndsWith("mode=view", view.Url.Query);
            Assert.Equal("ExaminationDocumentPack", view.Node("//input[@name='hostSurface']").GetAttributeValue("value", ""));
            Assert.Contains(pack, view.Text);
        }
    }

    [Fact]
    public void Form_notes_and_collaboration_log_are_saved_for_the_item()
    {
        string code = Db.Unique("FNT");
        int item = EamItems.Create(code);
        string note = Db.Unique("form note ");
        string log = Db.Unique("log entry ");
        var site = new Site();
        site.SignIn("Ada");
        var form = site.PostBack(EamGrid.Find(site, code).EamRow(code, "lnkEdit"));
        // The note is stored under the item, with its caption.
        var noted = site.Click(form.NameOf("btnSaveNote"), new Dictionary<string, string> { { form.NameOf("radNewNote"), note } });
        Assert.Contains(note, noted.ById("notes_pnlSurfaceNotes").InnerText);
        Assert.Equal(1L, Convert.ToInt64(Db.Scalar("SELECT count(*) FROM pal_note WHERE moduleId = 10 AND entityId = @p0 AND caption = @p1", item, note)));

        // The collaboration log is a notes field of its own; its controls and its stored notes use
        // the field's full name.
        string internalLog = "InternalCollaborationLog_CollaborationLogExaminerandInternalModerator_InternalLogDetails";
        var logged = site.Click(noted.NameOf(internalLog + "_btnAddNote"), new Dictionary<string, string> { { noted.NameOf(internalLog + "_txtNote"), log } });
        Assert.Contains(log, logged.ById(internalLog + "_pnlSurfaceNotes").InnerText);
        // Log entries are told apart from plain notes by the fieldName column.
        Assert.Equal(1L, Convert.ToInt64(Db.Scalar("SELECT count(*) FROM pal_note WHERE entityId = @p0 AND fieldName = @p1 AND caption = @p2", item, internalLog, log)));
    }

    [Fact]
    public void Form_design_mode_is_for_administrators()
    {
        string code = Db.Unique("DSN");
        EamItems.Create(code);
        var sam = new Site();
        sam.SignIn("Sam");
        // A staff user gets no layout toggle on the form.
        Assert.False(sam.PostBack(EamGrid.Find(sam, code).EamRow(code, "lnkEdit")).Has("chkToggleLayout"));

        var ada = new Site();
        ada.SignIn("Ada");
        var form = ada.PostBack(EamGrid.Find(ada, code).EamRow(code, "lnkEdit"));
        Assert.True(form.Has("chkToggleLayout"));
        // The inline field editors exist only while design mode is on.
        Assert.False(form.Has("pnlInline" + P + "Year"));
        // Posting the toggle as "on" turns design mode on.
        var design = ada.PostBack(form.NameOf("chkToggleLayout"), new Dictionary<string, string> { { form.NameOf("chkToggleLayout"), "on" } });
        Assert.True(design.Has("pnlInline" + P + "Year"));
        Assert.True(design.Has("lnkInEd" + P + "Year"));
    }

    [Fact]
    public void Form_design_mode_new_field_is_saved_to_the_surface()
    {
        string code = Db.Unique("NFD");
        EamItems.Create(code);
        // The field name is unique, so the new field can be found on surface 2 by its name.
        string name = Db.Unique("SubjectOverview_SubjectInformation_Remarks");
        var site = new Site();
        site.SignIn("Ada");
        var form = site.PostBack(EamGrid.Find(site, code).EamRow(code, "lnkEdit"));
        // The new-field button is only shown in design mode.
        Assert.False(form.Has("btnNewField"));
        var design = site.PostBack(form.NameOf("chkToggleLayout"), new Dictionary<string, string> { { form.NameOf("chkToggleLayout"), "on" } });
        var editor = site.Click(design.NameOf("btnNewField"));
        site.Click(editor.NameOf("btnSaveField"), new Dictionary<string, string> {
            { editor.NameOf("txtFieldName"), name }, { editor.NameOf("txtFieldDisplay"), "Remarks" },
            { editor.NameOf("ddlFieldType"), "3" }, { editor.NameOf("ddlFieldParent"), "2005" }, { editor.NameOf("chkFieldIsActive"), null } });
        // The saved field must belong to surface 2, with type 3 and parent 2005 as chosen in the
        // editor.
        Assert.Equal(2005, Convert.ToInt32(Db.Scalar("SELECT parentId FROM pal_surfaceField WHERE surfaceId = 2 AND surfaceFieldName = @p0 AND surfaceFieldTypeId = 3", name)));
    }

    [Fact]
    public void Form_new_and_back_clear_and_leave_the_form()
    {
        string code = Db.Unique("NWB");
        EamItems.Create(code);
        var site = new Site();
        site.SignIn("Ada");
        var form = site.PostBack(EamGrid.Find(site, code).EamRow(code, "lnkEdit"));
        Assert.Equal("1001", EamForm.Selected(form, P + "Level"));
        // New from a filled form must clear it, so each list falls back to its first option, "0".
        var fresh = site.PostBack(form.TargetOf("btnNew"));
        Assert.EndsWith("mode=form", fresh.Url.Query);
        Assert.Equal("0", EamForm.Selected(fresh, P + "Level"));
        Assert.Equal("0", EamForm.Selected(fresh, P + "Type"));
        Assert.Equal("0", EamForm.Selected(fresh, R + "Examiner"));

        form = site.PostBack(EamGrid.Find(site, code).EamRow(code, "lnkEdit"));
        // Back leaves the form for the grid with no query string.
        var grid = site.PostBack(form.TargetOf("lnkBack"));
        Assert.Equal("", grid.Url.Query);
        Assert.True(grid.Has("pnlSurfaceGrid"));
    }

    #endregion
}

/// <summary>
/// The authoring and moderation grid as the tests read it: its subject codes, a row's link, the
/// postback values without the column filter selections a browser would not send (the shared browser
/// posts a list box's first option when none is selected).
/// </summary>
public static class EamGrid
{
    /// <summary>
    /// Path of the page; every grid helper starts from it.
    /// </summary>
    public const string Canvas = "/pages/examinationauthoringandmoderation";

    /// <summary>
    /// Signs a user in with a fresh browser and returns the grid page, so the tests can check which
    /// buttons and columns the user gets.
    /// </summary>
    public static SitePage As(string user)
    {
        var site = new Site();
        site.SignIn(user);
        return site.Get(Canvas);
    }

    /// <summary>
    /// the subject codes of the grid's rows (the fourth cell)
    /// </summary>
    public static List<string> Codes(SitePage page)
    {
        // The fourth cell of each body row of the surface grid holds the subject code.
        var cells = page.Doc.DocumentNode.SelectNodes("//table[contains(@class,'surface-grid')]/tbody/tr/td[4]");
        // SelectNodes gives null when the grid has no rows, and that case returns an empty list.
        return cells == null ? new List<string>() : cells.Select(c => WebUtility.HtmlDecode(c.InnerText).Trim()).ToList();
    }

    /// <summary>
    /// Gives every multi-select list a null value, so that no column filter is posted; a name and
    /// value may be added for the control being changed.
    /// </summary>
    public static Dictionary<string, string> NoFilters(SitePage page, string name = null, string value = null)
    {
        var changes = new Dictionary<string, string>();
        // A page with no multi-select lists yields no entries.
        foreach (var list in page.Doc.DocumentNode.SelectNodes("//select[@multiple]") ?? Enumerable.Empty<HtmlNode>())
            changes[WebUtility.HtmlDecode(list.GetAttributeValue("name", ""))] = null;
        if (name != null)
            changes[name] = value;
        return changes;
    }

    /// <summary>
    /// the grid searched for a text (a subject code), so that its row is on the page
    /// </summary>
    public static SitePage Find(Site site, string text)
    {
        // Starts from a fresh grid and submits the search box, so the row with the text is on the
        // first page.
        var grid = site.Get(Canvas);
        return site.Click(grid.NameOf("btnSearch"), NoFilters(grid, grid.NameOf("txbSearchSurface"), text));
    }

    /// <summary>
    /// the postback target of the link of the row that shows the text
    /// </summary>
    public static string EamRow(this SitePage page, string text, string link)
    {
        // Scans every table row, including rows of nested grids, and takes the first one that
        // shows the text and has the link.
        foreach (var row in page.Doc.DocumentNode.SelectNodes("//tr") ?? Enumerable.Empty<HtmlNode>())
        {
            if (!WebUtility.HtmlDecode(row.InnerText).Contains(text)) continue;
            // XPath 1.0 has no ends-with, so the id's tail is compared with substring; the leading
            // "_" keeps "_lnkEdit" from matching an id that ends in "_btnViewEdit".
            var a = row.SelectSingleNode(".//a[substring(@id, string-length(@id) - string-length('_" + link + "') + 1) = '_" + link + "']");
            if (a == null) continue;
            string js = WebUtility.HtmlDecode(a.GetAttributeValue("href", ""));
            // The target lies between "__doPostBack('" and the next quote, e.g.
            // "javascript:__doPostBack('ctl00$grid$ctl02$lnkEdit','')" gives
            // "ctl00$grid$ctl02$lnkEdit".
            int i = js.IndexOf("__doPostBack('", StringComparison.Ordinal) + "__doPostBack('".Length;
            return js.Substring(i, js.IndexOf('\'', i) - i);
        }
        // Fails the test when no row shows both the text and the link.
        throw new Xunit.Sdk.XunitException("no row with " + text + " and " + link);
    }
}

/// <summary>
/// The values the form shows: a text box's text, a list's selected value (its first option when
/// none is marked, as a browser shows it).
/// </summary>
public static class EamForm
{
    /// <summary>
    /// Returns a text box's value attribute, decoded; a control with no value attribute gives "".
    /// </summary>
    public static string Value(SitePage page, string idEnd)
    {
        return WebUtility.HtmlDecode(page.ById(idEnd).GetAttributeValue("value", ""));
    }

    /// <summary>
    /// Returns the marked option, or the first option as a browser shows it; the result is null
    /// only when the list has no options.
    /// </summary>
    public static string Selected(SitePage page, string idEnd)
    {
        var option = page.ById(idEnd).SelectSingleNode("option[@selected]") ?? page.ById(idEnd).SelectSingleNode("option");
        return option == null ? null : option.GetAttributeValue("value", "");
    }
}

/// <summary>
/// The view of an item, opened from the grid as a user.
/// </summary>
public static class EamView
{
    /// <summary>
    /// Signs in with a fresh browser, searches for the code and opens the row's view.
    /// </summary>
    public static SitePage Open(string code, string user)
    {
        var site = new Site();
        site.SignIn(user);
        return site.PostBack(EamGrid.Find(site, code).EamRow(code, "lnkView"));
    }
}

/// <summary>
/// Items a test makes for itself, as the seed makes them: a pal_surfaceItem of surface 2 with its
/// publ_ExaminationAuthoringandModeration row (year 2030, a final examination of Mathematics, level 2,
/// paper 1, status 1, examiner Sam Staff, reviewer Ada Admin) and the same values as field data (and
/// query-table row); its document packs (surface 3) under it.
/// </summary>
public static class EamItems
{
    public static int Create(string code)
    {
        // The item of surface 2, created by user 4; its recId ties together the published row and
        // the field data rows.
        int item = Db.Insert("INSERT INTO pal_surfaceItem (surfaceId, createdBy, dateCreated, isActive, isWizardCompleted) VALUES (2, 4, now(), true, true)");
        // The published row holds the same values as the field data below, plus the summary
        // columns that the view and grid show; the password is "pw" followed by the item id.
        Db.Scalar("INSERT INTO publ_ExaminationAuthoringandModeration (itemID, surfaceId, isActive, SubjectOverview_SubjectInformation_Year, SubjectOverview_SubjectInformation_Type,"
            + " SubjectOverview_SubjectInformation_Level, SubjectOverview_SubjectInformation_Paper, SubjectOverview_SubjectInformation_SubjectName, SubjectOverview_SubjectInformation_SubjectCode,"
            + " SubjectOverview_SubjectInformation_DocumentPassword, SubjectOverview_SubjectInformation_Status, SubjectOverview_SubjectResources_Examiner, SubjectOverview_SubjectResources_Reviewer,"
            + " None_SubjectSummary_SubjectName, None_SubjectSummary_Level, None_SubjectSummary_Status, None_SubjectSummary_DocumentPassword)"
            + " VALUES (@p0, 2, true, '2030-01-01', 2001, 1001, 2004, '1001', @p1, 'pw' || @p0, 1, '2', '4', 'Mathematics', 'NQF Level 2', 'Exam documents uploaded', 'pw' || @p0)", item, code);
        // Year is kept as the number 2030 in the field data but as a date in the published row;
        // lookups go in the lookup column, and text and list values in the text column.
        Field(item, "SubjectOverview_SubjectInformation_Year", "", 2030, 0);
        Field(item, "SubjectOverview_SubjectInformation_Type", "", 0, 2001);
        Field(item, "SubjectOverview_SubjectInformation_Level", "", 0, 1001);
        Field(item, "SubjectOverview_SubjectInformation_Paper", "", 0, 2004);
        Field(item, "SubjectOverview_SubjectInformation_SubjectName", "1001", 0, 0);
        Field(item, "SubjectOverview_SubjectInformation_SubjectCode", code, 0, 0);
        Field(item, "SubjectOverview_SubjectInformation_Status", "", 0, 1);
        Field(item, "SubjectOverview_SubjectInformation_DocumentPassword", "pw" + item, 0, 0);
        Field(item, "SubjectOverview_SubjectResources_Examiner", "2", 0, 0);
        Field(item, "SubjectOverview_SubjectResources_Reviewer", "4", 0, 0);
        // Run once the item's field data rows have been written, with the surface and the item.
        Db.Scalar("SELECT surfaceQuerySaveItem(2, @p0)", item);
        return item;
    }

    public static int Pack(int parent, string code, int revision)
    {
        // A pack is an item of surface 3, tied to its parent item through ParentSurfaceItemId; no
        // field data is written for it.
        int item = Db.Insert("INSERT INTO pal_surfaceItem (surfaceId, createdBy, dateCreated, isActive, isWizardCompleted) VALUES (3, 4, now(), true, true)");
        Db.Scalar("INSERT INTO publ_ExaminationDocumentPack (itemID, surfaceId, isActive, ParentSurfaceItemId, DocumentPackInformation_DocumentPack, DocumentPackInformation_Revision) VALUES (@p0, 3, true, @p1, @p2, @p3)",
            item, parent, code, revision);
        return item;
    }

    private static void Field(int item, string name, string text, int number, int lookup)
    {
        // Looks up the field's recId by its name on surface 2; a name not on that surface inserts
        // no row.
        Db.Scalar("INSERT INTO pal_surfaceFieldData (surfaceId, surfaceItemId, surfaceFieldID, surfaceFieldName, surfaceFieldValueChar, surfaceFieldValueNum, surfaceFieldLookupID)"
            + " SELECT 2, @p0, recId, surfaceFieldName, @p2, @p3, @p4 FROM pal_surfaceField WHERE surfaceId = 2 AND surfaceFieldName = @p1", item, name, text, number, lookup);
    }

    /// <summary>
    /// switches the surface between its published table and its field data
    /// </summary>
    public static void Published(bool published)
    {
        // Both the setting and the published row are shared by all tests, so callers set it back
        // to true when done.
        Db.Scalar("UPDATE pal_surface SET isPublished = @p0 WHERE recId = 2", published);
    }

    /// <summary>
    /// a column (or an expression of the columns) of the item's published row, as text
    /// </summary>
    public static string Column(int item, string column)
    {
        // The column is joined into the SQL text, so it may be an expression; the result is cast
        // to text, and a missing row or null value comes back as "".
        return Convert.ToString(Db.Scalar("SELECT (" + column + ")::text FROM publ_ExaminationAuthoringandModeration WHERE itemID = @p0", item));
    }

    /// <summary>
    /// the latest text value of a field of the item in its field data
    /// </summary>
    public static string FieldText(int item, string field)
    {
        // A field may have several rows; the newest by recId is taken as the current value.
        return Convert.ToString(Db.Scalar("SELECT surfaceFieldValueChar FROM pal_surfaceFieldData WHERE surfaceItemId = @p0 AND surfaceFieldName = @p1 ORDER BY recId DESC LIMIT 1", item, field));
    }
}
