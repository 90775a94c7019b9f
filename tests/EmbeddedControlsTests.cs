/*
 * Drives the subject management page and a pack's internal moderation form as a signed-in browser
 * would: `Site` posts back, clicks and gets pages, and `SitePage` exposes the returned HTML for
 * XPath checks. `Db` confirms that each save reached its table and deletes or restores those rows
 * in `finally`, so this happens even after a failed assertion. The design-mode tests start from
 * `DesignMode`. `Selected`, `Options` and `Posted` read form values out of the rendered markup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Xunit;

/// <summary>
/// The controls the surfaces embed, each reached as a person reaches it from the site's start: the
/// design-mode editors of the subject form (picklist values and picklists, grid options, fields),
/// and the site's multi-line text box on the internal moderation form of a pack. Tests that change
/// shared data (a picklist, the subjects' grid options, a field of the subjects) put it back.
/// </summary>
public class EmbeddedControlsTests
{
    private const string Canvas = "/pages/subjectmanagement";
    /// <summary>
    /// Matched with XPath `contains()`, so it finds any select whose id includes this text.
    /// </summary>
    private const string Level = "Subjects_SubjectDetails_Level";

    /// <summary>
    /// signs Ada (an administrator) in and opens the form of the subject ENGC2 in design mode
    /// </summary>
    private static SitePage DesignMode(Site site)
    {
        site.SignIn("Ada");
        // The ENGC2 row's edit link target, posted back, opens that subject's form.
        var form = site.PostBack(SmGrid.RowTarget(SmGrid.Find(site, "ENGC2"), "ENGC2", "lnkEdit"));
        // The checkbox's name is both the event target and a field posted as "on", which is what a
        // browser sends for a ticked box, so the toggle's postback switches the form to design
        // mode.
        return site.PostBack(form.NameOf("chkToggleLayout"), new Dictionary<string, string> { { form.NameOf("chkToggleLayout"), "on" } });
    }

    private static string Selected(SitePage page, string list)
    {
        // Returns the value attribute of the first option marked selected, or an empty string when
        // it has none.
        return page.Node("//select[contains(@id,'" + list + "')]/option[@selected]").GetAttributeValue("value", "");
    }

    private static List<string> Options(SitePage page, string list)
    {
        // Selects whose id contains "bulk_" are skipped, so a second copy of the same list cannot
        // append its options to the result.
        return page.Doc.DocumentNode.SelectNodes("//select[contains(@id,'" + list + "') and not(contains(@id,'bulk_'))]/option").Select(o => WebUtility.HtmlDecode(o.InnerText)).ToList();
    }

    [Fact]
    public void A_picklist_value_added_in_the_editor_is_offered_by_the_subject_level_list()
    {
        var site = new Site();
        // Unique appends the first 10 hex digits of a GUID, so the value becomes "NQF Level 5 "
        // plus ten characters, and the cleanup below can delete by display alone.
        string value = Db.Unique("NQF Level 5 ");
        try
        {
            var design = DesignMode(site);
            var picklists = site.Click(design.NameOf("btnManagePicklists"));
            // Choosing category 1001 posts back and loads that picklist's values, the same
            // category queried at 285.
            var levels = site.PostBack(picklists.NameOf("ddlLookupCategory"), new Dictionary<string, string> { { picklists.NameOf("ddlLookupCategory"), "1001" } });
            var saved = site.Click(levels.NameOf("btnSaveLookup"), new Dictionary<string, string> { { levels.NameOf("txtLookupDisplay"), value }, { levels.NameOf("txtLookupCode"), "L5" } });
            Assert.Equal("Value saved.", saved.ById("lblLookupResult").InnerText);
            Assert.Contains(value, saved.ById("pnlLookups").InnerText);
            // The new row's recId is kept so that 292 can check that the level list uses it as the
            // option value.
            int lookup = Convert.ToInt32(Db.Scalar("SELECT recId FROM pal_surfaceLookup WHERE categoryId = 1001 AND display = @p0 AND customCode = 'L5' AND isActive", value));
            site.Click(saved.NameOf("btnClosePicklist"));

            // a new subject's level list offers it, after the seeded levels
            var grid = site.Get(Canvas);
            var form = site.PostBack(grid.TargetOf("btnNew"), SmGrid.NoFilters(grid));
            // The exact order shows the new value is appended after the placeholder and the three
            // seeded levels.
            Assert.Equal(new List<string> { "Select", "NQF Level 2", "NQF Level 3", "NQF Level 4", value }, Options(form, Level));
            Assert.NotNull(form.Doc.DocumentNode.SelectSingleNode("//select[contains(@id,'" + Level + "')]/option[@value='" + lookup + "']"));
        }
        finally
        {
            Db.Scalar("DELETE FROM pal_surfaceLookup WHERE display = @p0", value);
        }
    }

    [Fact]
    public void A_picklist_added_in_the_category_editor_is_offered_by_the_value_and_field_editors()
    {
        var site = new Site();
        string name = Db.Unique("Paper languages ");
        try
        {
            var design = DesignMode(site);
            // Checked before saving, so the later Contains calls prove the save added the
            // picklist.
            Assert.DoesNotContain(name, Options(design, "ddlLookupCategory"));
            var saved = site.Click(design.NameOf("btnSaveCategory"), new Dictionary<string, string> { { design.NameOf("txtCategoryName"), name } });
            Assert.Equal("Picklist saved.", saved.ById("lblCategoryResult").InnerText);
            Assert.Contains(name, saved.ById("pnlLookupCategories").InnerText);
            // Exactly one active row: the save inserted once.
            Assert.Equal(1L, Convert.ToInt64(Db.Scalar("SELECT count(*) FROM pal_surfaceLookupCategory WHERE lookupCategory = @p0 AND isActive", name)));

            // closing the categories reloads the picklists of the value editor and the field editor
            var closed = site.Click(saved.NameOf("btnCloseCategory"));
            // The two lists are both read from the page returned by the close click, the postback
            // that reloads them.
            Assert.Contains(name, Options(closed, "ddlLookupCategory"));
            Assert.Contains(name, Options(closed, "ddlFieldLookupCategory"));
        }
        finally
        {
            Db.Scalar("DELETE FROM pal_surfaceLookupCategory WHERE lookupCategory = @p0", name);
        }
    }

    [Fact]
    public void Grid_options_saved_in_design_mode_set_the_subject_grids_page_size()
    {
        var site = new Site();
        try
        {
            var options = site.Click(DesignMode(site).NameOf("btnGrid"));
            // The seeded page size of 10 is the precondition for seeing the change to 5.
            Assert.Equal("10", options.ById("txtPagingCount").GetAttributeValue("value", ""));
            var saved = site.Click(options.NameOf("btnSaveGridOptions"), new Dictionary<string, string> { { options.NameOf("txtPagingCount"), "5" } });
            Assert.Equal("Grid options saved.", saved.ById("lblGridOptionsResult").InnerText);
            // Row 1001 holds the subjects' grid options.
            Assert.Equal(5, Convert.ToInt32(Db.Scalar("SELECT pagingCount FROM pal_surfaceGridOptions WHERE recId = 1001")));

            var grid = site.Get(Canvas);
            Assert.Equal("5", Selected(grid, "ddSurfaceEntries"));
            // A count of 5 shows paging rather than the full list only if at least five subjects
            // exist.
            Assert.Equal(5, SmGrid.Names(grid).Count);
        }
        finally
        {
            // Every column is reset to its seeded value, not only pagingCount, so whatever the
            // save wrote is undone.
            Db.Scalar("UPDATE pal_surfaceGridOptions SET surfaceId = 1, surfaceGridEditTypeId = 1, pagingCount = 10, defaultSort = 'Subjects_SubjectDetails_SubjectName', isTabbed = false, showAggregate = false, showWizardStatus = false,"
                + " allowFilter = true, allowEdit = true, allowView = true, allowClone = true, allowRemove = true, addAccessType = 2, editAccessType = 2, viewAccessType = 1, cloneAccessType = 2, removeAccessType = 4 WHERE recId = 1001");
        }
    }

    [Fact]
    public void A_field_added_in_the_field_editor_is_saved_to_the_subjects_and_the_form_comes_back_in_design_mode()
    {
        var site = new Site();
        string name = Db.Unique("Subjects_SubjectDetails_Remarks");
        try
        {
            var editor = site.Click(DesignMode(site).NameOf("btnNewField"));
            Assert.Equal("New field of SubjectManagement", editor.ById("lblFieldTitle").InnerText);
            var saved = site.Click(editor.NameOf("btnSaveField"), new Dictionary<string, string> {
                { editor.NameOf("txtFieldName"), name }, { editor.NameOf("txtFieldDisplay"), "Remarks" }, { editor.NameOf("ddlFieldType"), "3" },
                { editor.NameOf("ddlFieldParent"), "1002" }, { editor.NameOf("chkFieldIsGrid"), "on" } });
            Assert.Equal("Field saved.", saved.ById("lblFieldResult").InnerText);
            Assert.Equal(1L, Convert.ToInt64(Db.Scalar("SELECT count(*) FROM pal_surfaceField WHERE surfaceId = 1 AND parentId = 1002 AND surfaceFieldTypeId = 3 AND surfaceFieldName = @p0 AND surfaceFieldDisplay = 'Remarks' AND isGrid AND isActive", name)));

            // save and close saves it once more and shows the subject's form again, still in design mode
            var closed = site.Click(saved.NameOf("btnCloseField"));
            // The close lands back on the form view of the page.
            Assert.EndsWith("?mode=form", closed.Url.PathAndQuery);
            Assert.Equal("English Communication", closed.ById("Subjects_SubjectDetails_SubjectName").GetAttributeValue("value", ""));
            Assert.NotNull(closed.ById("chkToggleLayout").Attributes["checked"]);
            Assert.True(closed.Has("btnNewField"));
            // Counted across all surfaces: the second save leaves one row, so it did not insert a
            // copy.
            Assert.Equal(1L, Convert.ToInt64(Db.Scalar("SELECT count(*) FROM pal_surfaceField WHERE surfaceFieldName = @p0", name)));
        }
        finally
        {
            Db.Scalar("DELETE FROM pal_surfaceField WHERE surfaceFieldName = @p0", name);
        }
    }

    [Fact]
    public void A_multi_line_text_saved_again_unchanged_from_the_form_stays_the_same()
    {
        const string remarks = "InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS";
        const string save = "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ProgressSave";
        // A unique code keeps the pack's row to this test alone.
        string code = Db.Unique("2024-Y-G12-P1-PHYS-T");
        int item = EdpPacks.Create(code, 1, 6050);
        var site = new Site();
        var form = EdpForms.Open(site, "Ada", code, "lnkChildInternalMod");
        // Line breaks are CR LF because that is the form a browser posts.
        string text = "Balanced paper.\r\nSection B is long.";
        site.Click(form.NameOf(save), new Dictionary<string, string> { { form.NameOf(remarks), text } });
        // An exact match shows the save stored the text without altering its line breaks.
        Assert.Equal(text, EdpPacks.Column(item, remarks));

        // the form shown again holds the text as it was saved; saved again as it stands, it stays
        var again = site.PostBack(site.Page.TargetOf("lnkInternalModeration"));
        Assert.Equal(text, Posted(again, remarks));
        // Posts exactly what a browser would send for the text area as rendered.
        site.Click(again.NameOf(save), new Dictionary<string, string> { { again.NameOf(remarks), Posted(again, remarks) } });
        Assert.Equal(text, EdpPacks.Column(item, remarks));
        // A third render still matches, so repeated saves leave no growing change such as an extra
        // leading line break.
        Assert.Equal(text, Posted(site.PostBack(site.Page.TargetOf("lnkInternalModeration")), remarks));
    }

    /// <summary>
    /// what a browser posts for a text area: its text, less the one line break that may follow the
    /// opening tag, with its line breaks as CR LF
    /// </summary>
    private static string Posted(SitePage page, string textArea)
    {
        // Example: an InnerHtml of "\nBalanced paper.\nSection B is long." is decoded, then its
        // one leading "\n" is dropped, then each "\n" becomes "\r\n", giving "Balanced
        // paper.\r\nSection B is long.".
        string text = WebUtility.HtmlDecode(page.Node("//textarea[contains(@id,'" + textArea + "')]").InnerHtml).Replace("\r\n", "\n");
        // Only one leading break is removed, so a second one stays part of the text.
        if (text.StartsWith("\n"))
            text = text.Substring(1);
        return text.Replace("\n", "\r\n");
    }
}
