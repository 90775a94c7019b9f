/*
 * Tests that drive the examination document pack canvas over HTTP the way a browser would, then
 * check both the returned HTML and the database rows behind it. Each test signs in on a fresh
 * Site, reads postback targets and field names from the page it got, and posts them back, so every
 * step depends on the page the step before returned. EdpGrid reads pack codes and row links off
 * the grid and builds postback values with the multiple-select lists cleared. EdpPacks writes
 * packs straight into the tables, so write tests have rows of their own. EdpForms reaches the
 * pack's child forms through grid search, the row's Edit and a form link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using HtmlAgilityPack;
using Xunit;

/// <summary>
/// The examination document packs (surface 3, canvas examinationdocumentpack): the grid, view and form
/// jobs done over HTTP as a person does them, then the rules they rest on (the revision numbering, the
/// reason a "No" compliance asks for, design mode and grid columns by user type, paging bounds).
/// Tests that write work on packs they create themselves (EdpPacks), with codes no other test uses.
/// </summary>
public class ExaminationDocumentPackTests
{
    /// <summary>
    /// Relative path of the canvas every grid test starts from; EdpGrid.Find requests the same path
    /// as a literal.
    /// </summary>
    private const string Canvas = "/pages/examinationdocumentpack";
    /// <summary>
    /// One field name used four ways: after "surface$" it is the posted name of the compliance
    /// radio list, through Column it is the published column, and with the "reason" and "req"
    /// prefixes it is the id of the reason box and of its required message.
    /// </summary>
    private const string IM4 = "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance";
    /// <summary>
    /// The general remarks field, read back both as the form element with this id and as the
    /// published column of the same name.
    /// </summary>
    private const string IMRemarks = "InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS";

    [Fact]
    public void Grid_lists_the_packs_a_page_at_a_time()
    {
        var site = new Site();
        site.SignIn("Ada");
        var grid = site.Get(Canvas);
        // At least six packs must exist, so that with the default page size of 5 there are at
        // least two pages (6 packs make 2 pages).
        Assert.True(int.Parse(grid.ById("lblCount").InnerText) >= 6);
        // The selected option of the page-size list gives the page size the grid starts with, and
        // the first page must then hold exactly that many rows.
        Assert.Equal("5", grid.Node("//select[contains(@id,'ddSurfaceEntries')]/option[@selected]").GetAttributeValue("value", ""));
        Assert.Equal(5, EdpGrid.Codes(grid).Count);
        int pages = int.Parse(grid.ById("lblPageCount").InnerText);
        Assert.True(pages >= 2);

        // Next with every filter list cleared must land on page 2, and none of its codes may
        // repeat a code from page 1.
        var next = site.PostBack(grid.TargetOf("btnPageNext"), EdpGrid.NoFilters(grid));
        Assert.Equal("2", next.ById("txbPageNumber").GetAttributeValue("value", ""));
        Assert.Empty(EdpGrid.Codes(next).Intersect(EdpGrid.Codes(grid)));

        // The page-size list itself is the event target, and choosing 100 puts every pack on one
        // page as long as there are at most 100, so the row count then equals lblCount.
        var all = site.PostBack(next.NameOf("ddSurfaceEntries"), EdpGrid.NoFilters(next, next.NameOf("ddSurfaceEntries"), "100"));
        Assert.Equal("1", all.ById("lblPageCount").InnerText);
        Assert.Equal(int.Parse(all.ById("lblCount").InnerText), EdpGrid.Codes(all).Count);
    }

    [Fact]
    public void Grid_paging_stays_within_the_first_and_last_page()
    {
        var site = new Site();
        site.SignIn("Ada");
        var grid = site.Get(Canvas);
        // Back on the first page must leave the page number at 1.
        var back = site.PostBack(grid.TargetOf("btnPageBack"), EdpGrid.NoFilters(grid));
        Assert.Equal("1", back.ById("txbPageNumber").GetAttributeValue("value", ""));

        string last = back.ById("lblPageCount").InnerText;
        var page = back;
        // Clicks Next one time fewer than the page count; with 3 pages that is two clicks, landing
        // on pages 2 and then 3.
        for (int i = 1; i < int.Parse(last); i++)
            page = site.PostBack(page.TargetOf("btnPageNext"), EdpGrid.NoFilters(page));
        Assert.Equal(last, page.ById("txbPageNumber").GetAttributeValue("value", ""));
        // Next on the last page must keep both the page number and the rows it shows.
        var beyond = site.PostBack(page.TargetOf("btnPageNext"), EdpGrid.NoFilters(page));
        Assert.Equal(last, beyond.ById("txbPageNumber").GetAttributeValue("value", ""));
        Assert.Equal(EdpGrid.Codes(page), EdpGrid.Codes(beyond));

        // a page number past the end is brought back to the last page when the grid is bound
        var typed = site.PostBack(beyond.TargetOf("btnSearch"), EdpGrid.NoFilters(beyond, beyond.NameOf("txbPageNumber"), "99"));
        Assert.Equal(last, typed.ById("txbPageNumber").GetAttributeValue("value", ""));
    }

    [Fact]
    public void Grid_search_and_column_filter_narrow_the_list()
    {
        var site = new Site();
        site.SignIn("Ada");
        var grid = site.Get(Canvas);
        // The search text narrows the grid to codes that contain it, and every code shown must
        // contain it.
        var found = site.PostBack(grid.TargetOf("btnSearch"), EdpGrid.NoFilters(grid, grid.NameOf("txbSearchSurface"), "ENGC"));
        Assert.NotEmpty(EdpGrid.Codes(found));
        Assert.All(EdpGrid.Codes(found), code => Assert.Contains("ENGC", code));

        // A fresh Get starts without the search text, so only the column filter narrows this list.
        grid = site.Get(Canvas);
        string filter = grid.NameOf("colFilter_DocumentPackInformation_InternalModerationStatus");
        // The moderation-status filter set to Completed must keep the seeded Rev1 mathematics pack
        // and drop its Rev2.
        var filtered = site.PostBack(grid.TargetOf("lnkFilterSurfaceGrid"), EdpGrid.NoFilters(grid, filter, "Completed"));
        Assert.Contains("2024-Y-G12-P1-MATH-Rev1", EdpGrid.Codes(filtered));
        Assert.DoesNotContain("2024-Y-G12-P1-MATH-Rev2", EdpGrid.Codes(filtered));
    }

    [Fact]
    public void New_pack_from_the_grid_opens_the_form_and_is_saved_with_its_first_revision()
    {
        var site = new Site();
        site.SignIn("Ada");
        // Counted before New, because New saves the pack at once, before any Save is clicked.
        long before = EdpPacks.Count();
        var grid = site.Get(Canvas);
        var form = site.PostBack(grid.TargetOf("btnNew"), EdpGrid.NoFilters(grid));
        Assert.EndsWith("?mode=form", form.Url.PathAndQuery);
        Assert.True(form.Has("DocumentPackInformation_DocumentPack"));
        Assert.Equal(before + 1, EdpPacks.Count());
        // The new pack's revision is filled in as soon as the form opens.
        Assert.NotEqual("", form.ById("DocumentPackInformation_Revision").GetAttributeValue("value", ""));

        // New on the form starts (and saves) another one
        var another = site.PostBack(form.TargetOf("btnNew"));
        Assert.EndsWith("?mode=form", another.Url.PathAndQuery);
        // A second New opens a blank pack code and raises the count by one more.
        Assert.Equal("", another.ById("DocumentPackInformation_DocumentPack").GetAttributeValue("value", ""));
        Assert.Equal(before + 2, EdpPacks.Count());
    }

    [Fact]
    public void A_pack_under_an_authoring_item_is_numbered_after_that_items_packs()
    {
        // A parent authoring item with subject MATH and two packs under it, at revisions 1 and 2.
        int parent = EdpPacks.AuthoringItem("MATH");
        EdpPacks.Create(Db.Unique("EDP-A-"), 1, parent);
        EdpPacks.Create(Db.Unique("EDP-B-"), 2, parent);

        var site = new Site();
        site.SignIn("Ada");
        // the grid's own way to a new item of a surface under a parent item (i: parent, s: surface)
        var form = site.Get(Canvas + "?i=" + parent + "&c=0&v=0&s=3");
        Assert.EndsWith("?mode=form", form.Url.PathAndQuery);
        // With the packs at revisions 1 and 2 already under the parent, the new pack is expected
        // at revision 3, and its code ends with the parent's subject code and that revision.
        Assert.Equal("3", form.ById("DocumentPackInformation_Revision").GetAttributeValue("value", ""));
        Assert.EndsWith("-MATH-Rev3", form.ById("DocumentPackInformation_DocumentPack").GetAttributeValue("value", ""));
        // Three packs and a highest revision of 3 under the parent show that the new pack was
        // saved there and not just shown.
        Assert.Equal(3L, Convert.ToInt64(Db.Scalar("SELECT count(*) FROM publ_ExaminationDocumentPack WHERE ParentSurfaceItemId = @p0", parent)));
        Assert.Equal(3, Convert.ToInt32(Db.Scalar("SELECT max(DocumentPackInformation_Revision) FROM publ_ExaminationDocumentPack WHERE ParentSurfaceItemId = @p0", parent)));
    }

    [Fact]
    public void Edit_from_the_grid_saves_the_moderation_into_the_published_pack()
    {
        // Db.Unique gives a code of this test alone, so searching for it finds only this pack's
        // row.
        string code = Db.Unique("EDP-E-");
        int item = EdpPacks.Create(code, 1, 0);
        var site = new Site();
        site.SignIn("Ada");
        // Find must come first: RowTarget only looks through the rows of the searched page it is
        // given.
        var form = site.PostBack(EdpGrid.Find(site, code).RowTarget(code, "lnkEdit"));
        Assert.Equal(code, form.ById("DocumentPackInformation_DocumentPack").GetAttributeValue("value", ""));

        // The remarks box is posted under the name the form gives it, while the radio list is
        // posted under its literal "surface$" name.
        var saved = site.Click(form.NameOf("btnSave"), new Dictionary<string, string>
        {
            { form.NameOf(IMRemarks), "Sound paper" },
            { "surface$" + IM4, "3001" }
        });
        Assert.Contains("your item was updated successfully", saved.Text);
        // Column reads the published row, so the save has reached publ_ExaminationDocumentPack and
        // not only the page.
        Assert.Equal("Sound paper", EdpPacks.Column(item, IMRemarks));
        Assert.Equal("3001", EdpPacks.Column(item, IM4));

        // read back on the form and shown in the view
        var again = site.PostBack(EdpGrid.Find(site, code).RowTarget(code, "lnkEdit"));
        Assert.Contains("Sound paper", again.ById(IMRemarks).InnerText);
        // The radio with value 3001 must come back checked when the form is opened again.
        Assert.NotNull(again.Node("//input[@name='surface$" + IM4 + "' and @value='3001' and @checked]"));
        var view = site.PostBack(EdpGrid.Find(site, code).RowTarget(code, "lnkView"));
        Assert.EndsWith("?mode=view", view.Url.PathAndQuery);
        Assert.Equal(code, view.ById("lblvDocumentPackInformation_DocumentPack").InnerText);
        // The view shows the saved 3001 choice as "Yes".
        Assert.Equal("Yes", view.ById("lblvInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance").InnerText);
    }

    [Fact]
    public void Populate_and_save_also_run_on_the_field_data_when_the_surface_is_not_published()
    {
        string code = Db.Unique("EDP-F-");
        int item = EdpPacks.Create(code, 4, 0);
        // Marks the pack surface unpublished for this test only; the finally block puts it back
        // even when an assert fails, so later tests see the published surface again.
        Db.Scalar("UPDATE pal_surface SET isPublished = false WHERE recId = 3");
        try
        {
            var site = new Site();
            site.SignIn("Ada");
            var form = site.PostBack(EdpGrid.Find(site, code).RowTarget(code, "lnkEdit"));
            Assert.Equal(code, form.ById("DocumentPackInformation_DocumentPack").GetAttributeValue("value", ""));
            // The revision 4 given to Create comes back on the form from the field data.
            Assert.Equal("4", form.ById("DocumentPackInformation_Revision").GetAttributeValue("value", ""));

            site.Click(form.NameOf("btnSave"), new Dictionary<string, string>
            {
                { form.NameOf(IMRemarks), "Kept in the field data" },
                { "surface$" + IM4, "3003" }
            });
            // The saved values are read from pal_surfaceFieldData; the readers take the newest row
            // by recId, so the row the save writes wins over the one Create wrote.
            Assert.Equal("Kept in the field data", EdpPacks.FieldChar(item, IMRemarks));
            Assert.Equal(3003, EdpPacks.FieldLookup(item, IM4));
        }
        finally
        {
            Db.Scalar("UPDATE pal_surface SET isPublished = true WHERE recId = 3");
        }
    }

    [Fact]
    public void Clone_saves_a_new_pack_and_leaves_the_original()
    {
        string code = Db.Unique("EDP-C-");
        int item = EdpPacks.Create(code, 1, 0);
        var site = new Site();
        site.SignIn("Ada");
        // Clone opens the form with the original's code; Save then writes a second published row
        // with that code.
        var form = site.PostBack(EdpGrid.Find(site, code).RowTarget(code, "lnkClone"));
        Assert.Equal(code, form.ById("DocumentPackInformation_DocumentPack").GetAttributeValue("value", ""));
        site.Click(form.NameOf("btnSave"));

        Assert.Equal(2L, Convert.ToInt64(Db.Scalar("SELECT count(*) FROM publ_ExaminationDocumentPack WHERE DocumentPackInformation_DocumentPack = @p0", code)));
        // The original item still has exactly one published row, so the clone is a separate item.
        Assert.Equal(1L, Convert.ToInt64(Db.Scalar("SELECT count(*) FROM publ_ExaminationDocumentPack WHERE itemID = @p0", item)));
    }

    [Fact]
    public void Remove_from_the_grid_deletes_the_pack()
    {
        string code = Db.Unique("EDP-R-");
        int item = EdpPacks.Create(code, 1, 0);
        var site = new Site();
        site.SignIn("Ada");
        // Remove marks the pal_surfaceItem row deleted but drops its published row entirely, as
        // the two checks below expect.
        var after = site.PostBack(EdpGrid.Find(site, code).RowTarget(code, "lnkRemove"));
        Assert.DoesNotContain(code, after.Text);
        Assert.True((bool)Db.Scalar("SELECT isDeleted FROM pal_surfaceItem WHERE recId = @p0", item));
        Assert.Equal(0L, Convert.ToInt64(Db.Scalar("SELECT count(*) FROM publ_ExaminationDocumentPack WHERE itemID = @p0", item)));
    }

    [Fact]
    public void Bulk_update_sets_the_revision_of_the_ticked_packs()
    {
        // The tag is the shared prefix of both codes, so one search for it shows both packs.
        string tag = Db.Unique("EDP-U-");
        int first = EdpPacks.Create(tag + "-1", 1, 0);
        int second = EdpPacks.Create(tag + "-2", 1, 0);
        var site = new Site();
        site.SignIn("Ada");
        var grid = EdpGrid.Find(site, tag);
        // btnBulkUpdate brings up the bulk controls, and the revision box is then set to 7.
        grid = site.PostBack(grid.TargetOf("btnBulkUpdate"), EdpGrid.NoFilters(grid));
        var changes = EdpGrid.NoFilters(grid, grid.NameOf("bulk_DocumentPackInformation_Revision"), "7");
        // Ticks each row box on the searched page but leaves out the select-all box.
        foreach (var box in grid.Doc.DocumentNode.SelectNodes("//input[contains(@name,'chkBulkUpdate') and not(contains(@name,'All'))]"))
            changes[box.GetAttributeValue("name", "")] = "on";
        var done = site.PostBack(grid.TargetOf("btnSaveBulkUpdate"), changes);
        Assert.Contains("updated successfully", done.ById("lblBulkUpdateResult").InnerText);
        // FieldNum reads the field data, so bulk update must write the new revision there for both
        // ticked packs.
        Assert.Equal(7, EdpPacks.FieldNum(first, "DocumentPackInformation_Revision"));
        Assert.Equal(7, EdpPacks.FieldNum(second, "DocumentPackInformation_Revision"));
    }

    [Fact]
    public void Grid_note_is_saved()
    {
        // A caption no other test uses, so exactly one note row may carry it.
        string caption = Db.Unique("Pack note ");
        var site = new Site();
        site.SignIn("Ada");
        var grid = site.Get(Canvas);
        site.PostBack(grid.TargetOf("btnSaveNote"), EdpGrid.NoFilters(grid, grid.NameOf("radNewNote"), caption));
        Assert.Equal(1L, Convert.ToInt64(Db.Scalar("SELECT count(*) FROM pal_note WHERE caption = @p0 AND moduleId = 10 AND typeId = 1", caption)));
    }

    [Fact]
    public void User_link_shows_the_pack_to_the_linked_portal_user_only()
    {
        string code = Db.Unique("EDP-L-");
        int item = EdpPacks.Create(code, 1, 0);
        var una = new Site();
        una.SignIn("Una");
        // Before the link, the second user sees neither the pack nor the New button.
        Assert.DoesNotContain(code, una.Get(Canvas).Text);
        Assert.False(una.Page.Has("btnNew"));

        var site = new Site();
        site.SignIn("Ada");
        var grid = site.PostBack(EdpGrid.Find(site, code).RowTarget(code, "lnkUserLink"));
        // Links the pack to the user with value 1 in ddUsers, which the test expects to be the
        // user signed in above.
        var linked = site.Click(grid.NameOf("btnLinkUser"), EdpGrid.NoFilters(grid, grid.NameOf("ddUsers"), "1"));
        Assert.Contains("User linked", linked.Text);
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("SELECT userLink FROM pal_surfaceItem WHERE recId = @p0", item)));

        // The same Site fetches the grid again after the link, and now the pack is on it.
        Assert.Contains(code, una.Get(Canvas).Text);
    }

    [Fact]
    public void Grid_columns_follow_the_grid_options_by_user_type()
    {
        var ada = new Site();
        ada.SignIn("Ada");
        var grid = ada.Get(Canvas);
        // The first user's grid has the Remove and Clone columns; the user below gets Edit and New
        // but neither of them.
        Assert.True(grid.Has("thRemove") && grid.Has("thClone"));

        var sam = new Site();
        sam.SignIn("Sam");
        grid = sam.Get(Canvas);
        Assert.True(grid.Has("thEdit") && grid.Has("btnNew"));
        Assert.False(grid.Has("thRemove"));
        Assert.False(grid.Has("thClone"));
    }

    [Fact]
    public void Report_button_sends_the_pack_as_a_pdf()
    {
        var site = new Site();
        site.SignIn("Ada");
        var grid = EdpGrid.Find(site, "2024-Y-G12-P1-MATH-Rev1");
        // The report link is found in the pack's row like any other row link, and the response
        // must begin with the PDF file signature "%PDF".
        var report = site.PostBack(grid.RowTarget("2024-Y-G12-P1-MATH-Rev1", "ProfileHeader_SBFCandidateReport"), EdpGrid.NoFilters(grid));
        Assert.StartsWith("%PDF", report.Html);
    }

    [Fact]
    public void View_shows_the_pack_its_documents_and_compares_packs()
    {
        var site = new Site();
        site.SignIn("Ada");
        var view = site.PostBack(EdpGrid.Find(site, "2024-Y-G12-P1-MATH-Rev1").RowTarget("2024-Y-G12-P1-MATH-Rev1", "lnkView"));
        Assert.Equal("2024-Y-G12-P1-MATH-Rev1", view.ById("lblvDocumentPackInformation_DocumentPack").InnerText);
        Assert.Equal("Approved", view.ById("lblvDocumentPackInformation_InternalModerationStatusValue").InnerText);
        Assert.Equal("Yes", view.ById("lblvInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance").InnerText);

        var compare = site.PostBack(view.TargetOf("lnkCompareView"));
        // The compare view opens with a first compare column; the second column's list is then
        // posted as its own event target.
        Assert.True(compare.Has("ddlCompare_1__3"));
        string column = compare.NameOf("ddlCompare_2__3");
        // Choosing 3003 in the second column's list puts the ENGC Rev1 pack in that column.
        compare = site.PostBack(column, new Dictionary<string, string> { { column, "3003" } });
        Assert.Equal("2024-S-G11-P2-ENGC-Rev1", compare.ById("lblC_2DocumentPackInformation_DocumentPack").InnerText);

        // The edit link of the second column opens that column's pack on the form, not the pack
        // the view started from.
        var form = site.PostBack(compare.TargetOf("lnkEdit_2__3"));
        Assert.EndsWith("?mode=form", form.Url.PathAndQuery);
        Assert.Equal("2024-S-G11-P2-ENGC-Rev1", form.ById("DocumentPackInformation_DocumentPack").GetAttributeValue("value", ""));

        var back = site.PostBack(form.TargetOf("lnkCompareView"));
        Assert.EndsWith("?mode=view", back.Url.PathAndQuery);
        var edit = site.PostBack(back.TargetOf("btnEdit"));
        Assert.EndsWith("?mode=form", edit.Url.PathAndQuery);
        // Cancel returns to the grid, which may be shown either as the repeater or as the panel.
        var grid = site.Click(edit.NameOf("btnCancel"));
        Assert.True(grid.Has("rptSurfaceGrid") || grid.Has("pnlSurfaceGrid"));
    }

    [Fact]
    public void No_compliance_asks_for_a_reason_and_a_missing_reason_is_flagged()
    {
        string code = Db.Unique("EDP-N-");
        EdpPacks.Create(code, 1, 0);
        var site = new Site();
        site.SignIn("Ada");
        var form = site.PostBack(EdpGrid.Find(site, code).RowTarget(code, "lnkEdit"));
        // The reason box starts disabled, as no "No" has been chosen yet.
        Assert.NotNull(form.ById("reason" + IM4).Attributes["disabled"]);

        string list = "surface$" + IM4;
        // Posting the radio list with 3002 enables the reason box; saving with it still empty
        // shows the required message, with no display:none in its style.
        var no = site.PostBack(list, new Dictionary<string, string> { { list, "3002" } });
        Assert.Null(no.ById("reason" + IM4).Attributes["disabled"]);
        var saved = site.Click(no.NameOf("btnSave"));
        Assert.Contains("A reason is required.", saved.ById("req" + IM4).InnerText);
        Assert.DoesNotContain("display:none", saved.ById("req" + IM4).GetAttributeValue("style", ""));

        // Going back to 3001 disables the reason box again.
        var yes = site.PostBack(list, new Dictionary<string, string> { { list, "3001" } });
        Assert.NotNull(yes.ById("reason" + IM4).Attributes["disabled"]);
    }

    [Fact]
    public void Criterion_progress_save_stores_that_criterion()
    {
        string code = Db.Unique("EDP-P-");
        int item = EdpPacks.Create(code, 1, 0);
        var site = new Site();
        site.SignIn("Ada");
        var form = site.PostBack(EdpGrid.Find(site, code).RowTarget(code, "lnkEdit"));
        // The criterion's own progress save button stores the posted choice of that criterion in
        // the published row.
        site.Click(form.NameOf("InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ProgressSave"),
            new Dictionary<string, string> { { "surface$" + IM4, "3003" } });
        Assert.Equal("3003", EdpPacks.Column(item, IM4));
    }

    [Fact]
    public void Design_mode_is_offered_to_proxies_and_administrators_only()
    {
        var ada = new Site();
        ada.SignIn("Ada");
        var form = ada.PostBack(EdpGrid.Find(ada, "2024-S-G11-P2-ENGC-Rev2").RowTarget("2024-S-G11-P2-ENGC-Rev2", "lnkEdit"));
        // The first user is offered the layout toggle but no designer button until it is ticked.
        Assert.True(form.Has("chkToggleLayout"));
        Assert.False(form.Has("btnNewField"));
        // Ticking the toggle posts back and brings up the new-field button and the in-place edit
        // link of each field.
        var design = ada.PostBack(form.NameOf("chkToggleLayout"), new Dictionary<string, string> { { form.NameOf("chkToggleLayout"), "on" } });
        Assert.True(design.Has("btnNewField"));
        Assert.True(design.Has("lnkInEdDocumentPackInformation_Revision"));

        var sam = new Site();
        sam.SignIn("Sam");
        form = sam.PostBack(EdpGrid.Find(sam, "2024-S-G11-P2-ENGC-Rev2").RowTarget("2024-S-G11-P2-ENGC-Rev2", "lnkEdit"));
        Assert.True(form.Has("DocumentPackInformation_DocumentPack"));
        // The second user gets the form but no layout toggle.
        Assert.False(form.Has("chkToggleLayout"));
    }

    [Fact]
    public void The_pack_forms_links_open_its_documents_and_moderation_forms_on_the_same_pack()
    {
        // Surface-3 items counted before opening the forms; opening them must not add any.
        long packs = Convert.ToInt64(Db.Scalar("SELECT count(*) FROM pal_surfaceItem WHERE surfaceId = 3"));
        foreach (var link in new[] { "ExamDocs", "InternalMod", "ExternalMod" })
        {
            // A fresh Site for each link, since EdpForms.Open signs in itself.
            var form = EdpForms.Open(new Site(), "Ada", "2024-Y-G12-P1-MATH-Rev1", "lnkChild" + link);
            Assert.EndsWith("?mode=form", form.Url.PathAndQuery);
            // The hidden hostSurface value names the form that was opened: the link suffix after
            // "ExaminationDocumentPack_".
            Assert.Equal("ExaminationDocumentPack_" + link, EdpForms.Host(form));
            Assert.Equal("2024-Y-G12-P1-MATH-Rev1", form.ById("DocumentPackInformation_DocumentPack").GetAttributeValue("value", ""));
            Assert.Equal("1", form.ById("DocumentPackInformation_Revision").GetAttributeValue("value", ""));
        }
        // the same pack: no new item under it
        Assert.Equal(packs, Convert.ToInt64(Db.Scalar("SELECT count(*) FROM pal_surfaceItem WHERE surfaceId = 3")));
    }
}

/// <summary>
/// The pack grid as the tests read it: its pack codes, a row's link, the postback values without the
/// column filter selections a browser would not send (the shared browser posts a list box's first
/// option when none is selected).
/// </summary>
public static class EdpGrid
{
    public static List<string> Codes(SitePage page)
    {
        // Pack codes are the spans whose id holds this suffix, HTML-decoded; a page with no such
        // span gives an empty list, because SelectNodes returns null when nothing matches.
        var nodes = page.Doc.DocumentNode.SelectNodes("//span[contains(@id,'_lblDocumentPackInformation_DocumentPack')]");
        return nodes == null ? new List<string>() : nodes.Select(n => WebUtility.HtmlDecode(n.InnerText)).ToList();
    }

    public static Dictionary<string, string> NoFilters(SitePage page, string name = null, string value = null)
    {
        // Each multiple-select list's decoded name is mapped to null, then the optional name and
        // value are set last, so they win even when they name one of those lists, such as the
        // status filter set to "Completed".
        var changes = new Dictionary<string, string>();
        foreach (var list in page.Doc.DocumentNode.SelectNodes("//select[@multiple]") ?? Enumerable.Empty<HtmlNode>())
            changes[WebUtility.HtmlDecode(list.GetAttributeValue("name", ""))] = null;
        if (name != null)
            changes[name] = value;
        return changes;
    }

    /// <summary>
    /// the grid searched for a text (a pack code), so that its row is on the page
    /// </summary>
    public static SitePage Find(Site site, string text)
    {
        // Gets the grid, then posts its search with the given text, so the page returned holds the
        // rows that match.
        var grid = site.Get("/pages/examinationdocumentpack");
        return site.PostBack(grid.TargetOf("btnSearch"), NoFilters(grid, grid.NameOf("txbSearchSurface"), text));
    }

    /// <summary>
    /// the postback target of the link of the row that shows the text
    /// </summary>
    public static string RowTarget(this SitePage page, string text, string link)
    {
        // Scans each table row and takes the first whose decoded text contains the text and that
        // has a link whose id ends with "_" plus the link name; rows that match the text but lack
        // the link are skipped.
        foreach (var row in page.Doc.DocumentNode.SelectNodes("//tr") ?? Enumerable.Empty<HtmlNode>())
        {
            if (!WebUtility.HtmlDecode(row.InnerText).Contains(text)) continue;
            // XPath 1.0 has no ends-with, so the id's tail is cut with substring: for "lnkEdit"
            // and the id "rpt_ctl03_lnkEdit", the last 8 characters are "_lnkEdit".
            var a = row.SelectSingleNode(".//a[substring(@id, string-length(@id) - string-length('_" + link + "') + 1) = '_" + link + "']");
            if (a == null) continue;
            string js = WebUtility.HtmlDecode(a.GetAttributeValue("href", ""));
            int i = js.IndexOf("__doPostBack('", StringComparison.Ordinal) + "__doPostBack('".Length;
            // Takes the first argument of __doPostBack in the href:
            // "javascript:__doPostBack('rpt$ctl03$lnkEdit','')" gives "rpt$ctl03$lnkEdit".
            return js.Substring(i, js.IndexOf('\'', i) - i);
        }
        // No row with both the text and the link fails the test with this message.
        throw new Xunit.Sdk.XunitException("no row with " + text + " and " + link);
    }

}

/// <summary>
/// Packs a test makes for itself: a pal_surfaceItem of surface 3 with its publ_ExaminationDocumentPack
/// row and its field data (and query-table row), as the seed makes them.
/// </summary>
public static class EdpPacks
{
    public static long Count()
    {
        // Counts every published pack, seeded ones included, so callers compare counts before and
        // after.
        return Convert.ToInt64(Db.Scalar("SELECT count(*) FROM publ_ExaminationDocumentPack"));
    }

    /// <summary>
    /// an authoring and moderation item (surface 2) with its published row (subject code, year 2024)
    /// </summary>
    public static int AuthoringItem(string subjectCode)
    {
        // The id Db.Insert returns is used as the itemID of the published row, with subject code
        // and year 2024.
        int item = Db.Insert("INSERT INTO pal_surfaceItem (surfaceId, createdBy, dateCreated, isActive) VALUES (2, 4, now(), true)");
        Db.Scalar("INSERT INTO publ_ExaminationAuthoringandModeration (itemID, surfaceId, isActive, SubjectOverview_SubjectInformation_SubjectCode, SubjectOverview_SubjectInformation_Year) VALUES (@p0, 2, true, @p1, '2024-01-01')", item, subjectCode);
        return item;
    }

    public static int Create(string code, int revision, int parent)
    {
        // The item is marked wizard-completed, and the published row starts with both moderation
        // statuses at 'Not started'.
        int item = Db.Insert("INSERT INTO pal_surfaceItem (surfaceId, createdBy, dateCreated, isActive, isWizardCompleted) VALUES (3, 4, now(), true, true)");
        Db.Scalar("INSERT INTO publ_ExaminationDocumentPack (itemID, surfaceId, isActive, ParentSurfaceItemId, DocumentPackInformation_DocumentPack, DocumentPackInformation_Revision, DocumentPackInformation_InternalModerationStatus, DocumentPackInformation_ExternalModerationStatus) VALUES (@p0, 3, true, @p1, @p2, @p3, 'Not started', 'Not started')",
            item, parent, code, revision);
        // Each field row carries either text or a number: text fields pass 0, numeric ones an
        // empty string.
        Field(item, "ParentSurfaceItemId", "", parent);
        Field(item, "DocumentPackInformation_DocumentPack", code, 0);
        Field(item, "DocumentPackInformation_Revision", "", revision);
        Field(item, "DocumentPackInformation_InternalModerationStatus", "Not started", 0);
        Field(item, "DocumentPackInformation_ExternalModerationStatus", "Not started", 0);
        // After the field rows, surfaceQuerySaveItem is called for this surface and item, giving
        // the pack its query-table row.
        Db.Scalar("SELECT surfaceQuerySaveItem(3, @p0)", item);
        return item;
    }

    private static void Field(int item, string name, string text, int number)
    {
        // INSERT ... SELECT writes one row for each surface-3 field with that name, so a name
        // matching no field inserts nothing; the parameters run item, name, text, number as @p0 to
        // @p3.
        Db.Scalar("INSERT INTO pal_surfaceFieldData (surfaceId, surfaceItemId, surfaceFieldID, surfaceFieldName, surfaceFieldValueChar, surfaceFieldValueNum) SELECT 3, @p0, recId, surfaceFieldName, @p2, @p3 FROM pal_surfaceField WHERE surfaceId = 3 AND surfaceFieldName = @p1",
            item, name, text, number);
    }

    /// <summary>
    /// a column of the pack's published row, as text (a long name has the column xData.ColumnName gives it)
    /// </summary>
    public static string Column(int item, string property)
    {
        // The column name comes from xData.ColumnName and is pasted into the SQL; ::text makes
        // numbers come back as text, such as "3001".
        return Convert.ToString(Db.Scalar("SELECT " + framework_business.xData.ColumnName(property) + "::text FROM publ_ExaminationDocumentPack WHERE itemID = @p0", item));
    }

    public static string FieldChar(int item, string name)
    {
        // Of all field rows for the item and field, the newest by recId is read.
        return Convert.ToString(Db.Scalar("SELECT surfaceFieldValueChar FROM pal_surfaceFieldData WHERE surfaceItemId = @p0 AND surfaceFieldID = (SELECT recId FROM pal_surfaceField WHERE surfaceId = 3 AND surfaceFieldName = @p1) ORDER BY recId DESC LIMIT 1", item, name));
    }

    public static int FieldNum(int item, string name)
    {
        // Reads the numeric value of the newest field row, as FieldChar does for text.
        return Convert.ToInt32(Db.Scalar("SELECT surfaceFieldValueNum FROM pal_surfaceFieldData WHERE surfaceItemId = @p0 AND surfaceFieldID = (SELECT recId FROM pal_surfaceField WHERE surfaceId = 3 AND surfaceFieldName = @p1) ORDER BY recId DESC LIMIT 1", item, name));
    }

    public static int FieldLookup(int item, string name)
    {
        // Reads the lookup id of the newest field row.
        return Convert.ToInt32(Db.Scalar("SELECT surfaceFieldLookupID FROM pal_surfaceFieldData WHERE surfaceItemId = @p0 AND surfaceFieldID = (SELECT recId FROM pal_surfaceField WHERE surfaceId = 3 AND surfaceFieldName = @p1) ORDER BY recId DESC LIMIT 1", item, name));
    }
}

/// <summary>
/// The pack's documents and moderation forms (ExaminationDocumentPack_ExamDocs_form, _InternalMod_form,
/// _ExternalMod_form: forms of the pack surface 3 over the pack's own item) as a person reaches them:
/// the pack grid searched for the pack, its Edit, and the pack form's link to the form.
/// </summary>
public static class EdpForms
{
    /// <summary>
    /// signs in as user and opens the form of the pack whose grid row shows the text (its code) through
    /// the pack form's link (lnkChildExamDocs, lnkChildInternalMod, lnkChildExternalMod)
    /// </summary>
    public static SitePage Open(Site site, string user, string pack, string link)
    {
        // Signs in, searches for the pack, opens its Edit, then follows the given link on the pack
        // form.
        site.SignIn(user);
        var packForm = site.PostBack(EdpGrid.Find(site, pack).RowTarget(pack, "lnkEdit"));
        return site.PostBack(packForm.TargetOf(link));
    }

    /// <summary>
    /// the surface control the page shows (the host page's hostSurface)
    /// </summary>
    public static string Host(SitePage page)
    {
        // Reads the value of the hidden input named hostSurface.
        return page.Node("//input[@name='hostSurface']").GetAttributeValue("value", "");
    }

    /// <summary>
    /// each of the form's moves (lnkExamDocuments, lnkInternalModeration, lnkExternalModeration) opens
    /// that form on the same pack, and Back returns to the pack's paper
    /// </summary>
    public static void AssertMovesKeepThePack(string user, string pack, string link)
    {
        // Each pair is a link id and the host it must open; every move starts again from a fresh
        // Site and a fresh form, so no move depends on the one before.
        foreach (var move in new[] { new[] { "lnkExamDocuments", "ExaminationDocumentPack_ExamDocs" }, new[] { "lnkInternalModeration", "ExaminationDocumentPack_InternalMod" }, new[] { "lnkExternalModeration", "ExaminationDocumentPack_ExternalMod" } })
        {
            var site = new Site();
            var moved = site.PostBack(Open(site, user, pack, link).TargetOf(move[0]));
            Assert.Equal(move[1], Host(moved));
            Assert.Equal(pack, WebUtility.HtmlDecode(moved.ById("DocumentPackInformation_DocumentPack").GetAttributeValue("value", "")));
        }
        var back = new Site();
        // Back from the opened form must land on the ExaminationAuthoringandModeration host.
        Assert.Equal("ExaminationAuthoringandModeration", Host(back.PostBack(Open(back, user, pack, link).TargetOf("lnkBack"))));
    }
}
