/*
 * Drives the internal moderation form of an examination document pack through Site, which posts
 * back and clicks as the page would, and checks each result twice: in the returned page and in the
 * database. Every test that needs a form calls Open. Open creates a new pack with its own code
 * under the paper and reaches the form through the pack's link, so writes in one test land on a
 * row no other test reads. Pack reads the published pack columns, Count and Db.Scalar read other
 * tables, and Checked reads the radio state of a returned page. Control ids are built from the
 * part prefixes A, B and C plus a criterion suffix, and NameOf turns such an id into the name the
 * page posts.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using Xunit;

/// <summary>
/// The internal moderation form of a pack (ExaminationDocumentPack_InternalMod_form: a form of the pack
/// surface 3 over the pack's own item), reached as a person reaches it: the pack grid, the pack's form
/// and its "internal moderation" link. The packs are under the paper 6050
/// (db/seed_ExaminationDocumentPack_InternalMod.sql: examiner and internal moderator Ada Admin, reviewer
/// Pat Proxy); each test that writes works on a pack of its own.
/// </summary>
public class ExaminationDocumentPack_InternalModTests
{
    /// <summary>
    /// The parent item of every pack these tests create. The revision test counts the paper's
    /// active packs, and the moderation log is kept on this item rather than on the pack.
    /// </summary>
    private const int Paper = 6050;
    /// <summary>
    /// A, B and C are the id prefixes of the form's three parts. A control's id is one of them, an
    /// underscore and a criterion suffix, for example A + "_IMCRITERION1ProgressSave".
    /// </summary>
    private const string A = "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER";
    private const string B = "InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE";
    private const string C = "InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS";
    /// <summary>
    /// Prefix of the feedback rows' field names. FeedbackRow appends "_Number" and "_Feedback" to
    /// it.
    /// </summary>
    private const string Feedback = "IMComplianceFeedbackCriterion1";

    /// <summary>
    /// signs in and opens the internal moderation form of a new pack of the paper; item is the pack's item
    /// </summary>
    private static SitePage Open(Site site, string user, out int item)
    {
        // Each call makes its own pack code, so each opened form works on a separate pack row.
        string code = Db.Unique("2024-Y-G12-P1-PHYS-I");
        // The second argument is the revision: the unpublished test creates revision 2 and reads 2
        // back from the field data. The returned id is the pack's item and goes back to the caller
        // through the out parameter.
        item = EdpPacks.Create(code, 1, Paper);
        var form = EdpForms.Open(site, user, code, "lnkChildInternalMod");
        // Checks that the link led to the internal moderation control and not to another form of
        // the pack, so later failures point at this form.
        Assert.Equal("ExaminationDocumentPack_InternalMod", EdpForms.Host(form));
        return form;
    }

    /// <summary>
    /// a column of the pack row of the item (publ_ExaminationDocumentPack)
    /// </summary>
    private static object Pack(int item, string column)
    {
        // The column name is spliced into the SQL text, and only the item id is passed as @p0, so
        // callers pass fixed column names. The result is a raw object, and callers convert it
        // themselves.
        return Db.Scalar("SELECT " + column + " FROM publ_ExaminationDocumentPack WHERE itemID = @p0", item);
    }

    private static int Count(string sql, params object[] values)
    {
        // Scalar returns the count as an object, so it is converted to int here for the equality
        // checks.
        return Convert.ToInt32(Db.Scalar(sql, values));
    }

    private static string Checked(SitePage page, string radioList)
    {
        // Matches the checked radio whose id contains "_" + list + "_", the form ASP.NET gives a
        // list's items (list_0, list_1 …). The trailing underscore keeps A_IMCRITERION1Compliance
        // from matching the A_IMCRITERION1ComplianceFeedback controls. Returns null when nothing
        // is checked.
        var node = page.Doc.DocumentNode.SelectSingleNode("//input[@type='radio' and @checked and contains(@id,'_" + radioList + "_')]");
        return node == null ? null : node.GetAttributeValue("value", "");
    }

    private static Dictionary<string, string> Values(params string[] nameValue)
    {
        // Reads the arguments as name, value pairs: Values("a", "1", "b", "2") gives {a: "1", b:
        // "2"}. A repeated name keeps its later value, and an odd count throws on the last name.
        var values = new Dictionary<string, string>();
        for (int i = 0; i < nameValue.Length; i += 2)
            values[nameValue[i]] = nameValue[i + 1];
        return values;
    }

    [Fact]
    public void New_saves_the_papers_next_pack_revision()
    {
        var site = new Site();
        int item;
        var form = Open(site, "Ada", out item);
        // Counted before the click, so the new pack must carry this count plus one as its
        // revision.
        int before = Count("SELECT count(*) FROM publ_ExaminationDocumentPack WHERE ParentSurfaceItemId = @p0 AND isActive = 1", Paper);

        var next = site.PostBack(form.TargetOf("btnNew"));
        // The newest item of surface 3 is taken as the one New created. The next assert checks
        // that it is newer than the opened pack.
        int newItem = Convert.ToInt32(Db.Scalar("SELECT max(recId) FROM pal_surfaceItem WHERE surfaceId = 3"));
        Assert.True(newItem > item);
        Assert.Equal(before + 1, Convert.ToInt32(Pack(newItem, "DocumentPackInformation_Revision")));
        Assert.Equal(Paper, Convert.ToInt32(Pack(newItem, "ParentSurfaceItemId")));
        // The form that opens after New already shows the new revision in its field.
        Assert.Equal((before + 1).ToString(), next.ById("DocumentPackInformation_Revision").GetAttributeValue("value", ""));
        Assert.Contains("Part A", next.Text);
    }

    [Fact]
    public void A_progress_save_keeps_the_criteria_on_the_pack_and_the_form_shows_them_again()
    {
        var site = new Site();
        int item;
        var form = Open(site, "Ada", out item);
        string remarks = Db.Unique("Balanced paper ");

        // One progress save posts fields of all three parts, and the asserts show that all of them
        // are stored, not only criterion 1's.
        site.Click(form.NameOf(A + "_IMCRITERION1ProgressSave"), Values(
            form.NameOf(A + "_IMCRITERION1Compliance_0"), "3003",
            form.NameOf(B + "_IMCRITERION8Compliance_0"), "3001",
            form.NameOf(C + "_IM12GENERALREMARKS"), remarks));

        Assert.Equal(3003, Convert.ToInt32(Pack(item, "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IM_0a388929")));
        Assert.Equal(remarks, Pack(item, "InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALR_85493a48"));
        // A column of part A receives the text of the save that was pressed.
        Assert.Equal("IM - CRITERION 1: Progress Save", Pack(item, "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IM_b4a225cc"));

        // the internal moderation link opens the same pack again, read from its row
        var again = site.PostBack(site.Page.TargetOf("lnkInternalModeration"));
        // The reopened form is filled from the saved row, so matching radios prove the values went
        // through the database and back.
        Assert.Equal("3003", Checked(again, A + "_IMCRITERION1Compliance"));
        Assert.Equal("3001", Checked(again, B + "_IMCRITERION8Compliance"));
        Assert.Contains(remarks, again.ById(C + "_IM12GENERALREMARKS").InnerText);
    }

    [Fact]
    public void Saving_the_moderation_sets_the_status_and_date_and_logs_it_once_per_result()
    {
        var site = new Site();
        int item;
        var form = Open(site, "Ada", out item);
        // Counts moderation log notes kept on the paper (entityId is Paper), not on the pack item.
        string logs = "SELECT count(*) FROM pal_note WHERE entityId = @p0 AND moduleId = 1 AND fieldName = '2' AND title = 'Internal Moderation Log'";
        int logsBefore = Count(logs, Paper);

        var saved = site.Click(form.NameOf(C + "_IMCRITERION12SaveModeration"), Values(
            form.NameOf(C + "_IM12ComplianceSummary_0"), "3006",
            form.NameOf(C + "_IM12ComplianceSummaryReason"), "Section B is too long."));

        // Result 3006 gives the status "Not approved", shown both in the pack row and in the
        // summary label.
        Assert.Equal("Not approved", Pack(item, "DocumentPackInformation_InternalModerationStatus"));
        Assert.Equal(3006, Convert.ToInt32(Pack(item, "InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALR_7db72b1d")));
        DateTime completed = Convert.ToDateTime(Pack(item, "InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALR_93ec6768"));
        // Only proves that a real completion date was written, not its value.
        Assert.True(completed.Year > 1901);
        Assert.Equal(logsBefore + 1, Count(logs, Paper));
        Assert.Contains("Moderation completed:", saved.ById("lblModerationSummary").InnerText);
        Assert.DoesNotContain("Not completed", saved.ById("lblModerationSummary").InnerText);
        Assert.Contains("Overall compliance: Not approved", saved.ById("lblModerationSummary").InnerText);

        // the same result again: no new log, the date stays
        site.Click(saved.NameOf(C + "_IMCRITERION12SaveModeration"));
        Assert.Equal(logsBefore + 1, Count(logs, Paper));
        Assert.Equal(completed, Convert.ToDateTime(Pack(item, "InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALR_93ec6768")));

        // another result: the status follows it and it is logged again
        var approved = site.Click(site.Page.NameOf(C + "_IMCRITERION12SaveModeration"), Values(site.Page.NameOf(C + "_IM12ComplianceSummary_0"), "3004"));
        Assert.Equal("Approved", Pack(item, "DocumentPackInformation_InternalModerationStatus"));
        Assert.Contains("Overall compliance: Approved", approved.ById("lblModerationSummary").InnerText);
        Assert.Equal(logsBefore + 2, Count(logs, Paper));
    }

    [Fact]
    public void Only_the_papers_examiner_may_save()
    {
        int item;
        // The examiner sees the progress save, the save group and the button that adds a criterion
        // 1 feedback row.
        var examiner = Open(new Site(), "Ada", out item);
        Assert.True(examiner.Has(A + "_IMCRITERION1ProgressSave"));
        Assert.True(examiner.Has("saveGroup"));
        Assert.True(examiner.Has("btnNewChild_3062_" + A + "_IMCRITERION1ComplianceFeedback"));

        // Each other user opens a new pack of their own and must see none of the save controls,
        // the feedback add button or the layout toggle.
        foreach (string user in new[] { "Pat", "Sam" })
        {
            var form = Open(new Site(), user, out item);
            Assert.False(form.Has(A + "_IMCRITERION1ProgressSave"), user);
            Assert.False(form.Has(C + "_IMCRITERION12SaveModeration"), user);
            Assert.False(form.Has("saveGroup"), user);
            Assert.False(form.Has("btnNewChild_3062_" + A + "_IMCRITERION1ComplianceFeedback"), user);
            Assert.False(form.Has("chkToggleLayout"), user);
        }
    }

    [Fact]
    public void A_criterion_rated_no_asks_for_a_reason()
    {
        int item;
        var site = new Site();
        var form = Open(site, "Ada", out item);
        // The reason box's id is "reason" followed by the list's id. It starts disabled because no
        // answer is chosen.
        string list = form.NameOf(A + "_IMCRITERION2Compliance_0");
        string reason = "reason" + A + "_IMCRITERION2Compliance";
        Assert.NotNull(form.ById(reason).Attributes["disabled"]);

        // Choosing 3002 posts back and enables the reason box.
        var no = site.PostBack(list, Values(list, "3002"));
        Assert.Null(no.ById(reason).Attributes["disabled"]);

        // Choosing 3001 disables the box again and clears the text typed into it.
        var yes = site.PostBack(list, Values(list, "3001", no.NameOf(reason), "typed"));
        Assert.NotNull(yes.ById(reason).Attributes["disabled"]);
        Assert.Equal("", yes.ById(reason).GetAttributeValue("value", ""));
    }

    /// <summary>
    /// a criterion 1 feedback row of the pack item, as the criterion modal saves one
    /// </summary>
    private static int FeedbackRow(int packItem, string text)
    {
        // Writes a feedback row straight into the tables. First comes an item of surface 6001,
        // then three field data rows: the parent id that ties the row to the pack, the number
        // field with value '1.1' and lookup 6001, and the feedback text. The save function runs
        // last, after all fields exist.
        int row = Db.Insert("INSERT INTO pal_surfaceItem (surfaceId, createdBy, dateCreated, isActive, isDeleted) VALUES (6001, 4, now(), true, false)");
        Db.Insert("INSERT INTO pal_surfaceFieldData (surfaceId, surfaceItemId, surfaceFieldID, surfaceFieldName, surfaceFieldValueNum) VALUES (6001, @p0, 6101, 'ParentSurfaceItemId', @p1)", row, packItem);
        Db.Insert("INSERT INTO pal_surfaceFieldData (surfaceId, surfaceItemId, surfaceFieldID, surfaceFieldName, surfaceFieldValueChar, surfaceFieldLookupID) VALUES (6001, @p0, 6102, @p1, '1.1', 6001)", row, Feedback + "_Number");
        Db.Insert("INSERT INTO pal_surfaceFieldData (surfaceId, surfaceItemId, surfaceFieldID, surfaceFieldName, surfaceFieldValueChar) VALUES (6001, @p0, 6103, @p1, @p2)", row, Feedback + "_Feedback", text);
        Db.Scalar("SELECT surfaceQuerySaveItem(6001, @p0)", row);
        return row;
    }

    [Fact]
    public void A_feedback_row_opens_in_the_criterion_modal_and_saves_there_unless_its_feedback_is_empty()
    {
        var site = new Site();
        int item;
        var form = Open(site, "Ada", out item);
        int row = FeedbackRow(item, Db.Unique("Question 1.1 is unclear "));

        // Refresh binds the form again, and the criterion modal comes up for the new row; the
        // hidden id must equal that row.
        var shown = site.PostBack(form.TargetOf("lnkRefresh"));
        Assert.Contains("Edit Criterion 1 compliance feedback", shown.ById("lblCriterionTitle").InnerText);
        Assert.Equal(row.ToString(), shown.ById("hfCriterionItemId").GetAttributeValue("value", ""));

        // Repeater rows are taken by position: ctl00 is the question list and ctl01 the feedback
        // text.
        string text = shown.NameOf("rptCriterionFields_ctl01_txtValue");
        string question = shown.NameOf("rptCriterionFields_ctl00_ddlValue");
        string changed = Db.Unique("Question 1.2 now reads well ");
        var saved = site.Click(shown.NameOf("btnCiterionSave"), Values(text, changed, question, "6002"));

        // The text lands in field 6103 and the chosen question in field 6102's lookup.
        Assert.Equal(changed, Db.Scalar("SELECT surfaceFieldValueChar FROM pal_surfaceFieldData WHERE surfaceItemId = @p0 AND surfaceFieldID = 6103", row));
        Assert.Equal(6002, Convert.ToInt32(Db.Scalar("SELECT surfaceFieldLookupID FROM pal_surfaceFieldData WHERE surfaceItemId = @p0 AND surfaceFieldID = 6102", row)));
        // the criterion grid is bound again with the saved row
        Assert.Contains(changed, saved.ById("pnlSurfaceGrid_3_" + A + "_IMCRITERION1ComplianceFeedback").InnerText);

        // an empty feedback is refused
        var refused = site.Click(saved.NameOf("btnCiterionSave"), Values(saved.NameOf("rptCriterionFields_ctl01_txtValue"), ""));
        Assert.Contains("Feedback is required.", refused.ById("lblCriterionResult").InnerText);
        Assert.Equal(changed, Db.Scalar("SELECT surfaceFieldValueChar FROM pal_surfaceFieldData WHERE surfaceItemId = @p0 AND surfaceFieldID = 6103", row));
    }

    [Fact]
    public void A_feedback_row_is_linked_to_a_user_and_removed()
    {
        var site = new Site();
        int item;
        var form = Open(site, "Ada", out item);
        string text = Db.Unique("Remove me ");
        int row = FeedbackRow(item, text);
        var shown = site.PostBack(form.TargetOf("lnkRefresh"));
        // Finds the grid row by its unique feedback text, then the user or remove link inside that
        // row.
        string rowXPath = "//tr[contains(., '" + text + "')]";

        // the user link of the row
        var linking = site.PostBack(shown.EventTargetOf(rowXPath + "//a[contains(@id,'lnkUserLink')]"));
        // Choosing user 2 in the link dialog stores 2 in the item's userLink.
        var linked = site.Click(linking.NameOf("btnLinkUser"), Values(linking.NameOf("ddUsers"), "2"));
        Assert.Equal(2, Convert.ToInt32(Db.Scalar("SELECT userLink FROM pal_surfaceItem WHERE recId = @p0", row)));

        var removed = site.PostBack(linked.EventTargetOf(rowXPath + "//a[contains(@id,'lnkRemove')]"));
        Assert.Contains("the selected item was deleted successfully.", removed.Text);
        // Removal marks the item as deleted rather than dropping it. The refreshed grid then no
        // longer lists it.
        Assert.True((bool)Db.Scalar("SELECT isDeleted FROM pal_surfaceItem WHERE recId = @p0", row));
        var refreshed = site.PostBack(removed.TargetOf("lnkRefresh"));
        Assert.DoesNotContain(text, refreshed.ById("pnlSurfaceGrid_3_" + A + "_IMCRITERION1ComplianceFeedback").InnerText);
    }

    [Fact]
    public void A_note_is_saved_with_a_file_and_listed_on_the_form()
    {
        var site = new Site();
        int item;
        var form = Open(site, "Ada", out item);
        string caption = Db.Unique("Paper checked ");

        // The file is uploaded first. Saving the note then stores it under module 10 for the pack
        // item, with the file as an attachment under module 17 that points to the note.
        site.Upload(form.NameOf("radUploadNotes"), form.NameOf("radUploadNotes"), "checklist.txt", Encoding.UTF8.GetBytes("checked"), "text/plain",
            Values(form.NameOf("radNewNote"), caption));
        var listed = site.Click(site.Page.NameOf("btnSaveNote"), Values(site.Page.NameOf("radNewNote"), caption));

        Assert.Equal(1, Count("SELECT count(*) FROM pal_note WHERE moduleId = 10 AND entityId = @p0 AND caption = @p1", item, caption));
        int note = Convert.ToInt32(Db.Scalar("SELECT recId FROM pal_note WHERE entityId = @p0 AND caption = @p1", item, caption));
        Assert.Equal(1, Count("SELECT count(*) FROM pal_attachment WHERE moduleId = 17 AND entityId = @p0", note));
        Assert.Contains(caption, listed.ById("fNotes").InnerText);
        Assert.Contains("checklist", listed.ById("fNotes").InnerText);
    }

    [Fact]
    public void Unpublished_the_form_keeps_its_values_as_field_data()
    {
        var site = new Site();
        int item;
        string code = Db.Unique("2024-Y-G12-P1-PHYS-F");
        item = EdpPacks.Create(code, 2, Paper);
        // With surface 3 unpublished, the form stores its values as field data rows. Publishing is
        // restored in finally because the flag is shared by every test.
        Db.Scalar("UPDATE pal_surface SET isPublished = false WHERE recId = 3");
        try
        {
            var form = EdpForms.Open(site, "Ada", code, "lnkChildInternalMod");
            Assert.Equal(code, form.ById("DocumentPackInformation_DocumentPack").GetAttributeValue("value", ""));
            string remarks = Db.Unique("Field data remarks ");

            site.Click(form.NameOf(A + "_IMCRITERION2ProgressSave"), Values(
                form.NameOf(A + "_IMCRITERION2Compliance_0"), "3003",
                form.NameOf(C + "_IM12GENERALREMARKS"), remarks));

            // Takes the newest field data row of a field by recId, so the latest save wins.
            string value = "SELECT {0} FROM pal_surfaceFieldData WHERE surfaceItemId = @p0 AND surfaceFieldName = @p1 ORDER BY recId DESC LIMIT 1";
            Assert.Equal(3003, Convert.ToInt32(Db.Scalar(string.Format(value, "surfaceFieldLookupID"), item, A + "_IMCRITERION2Compliance")));
            Assert.Equal(remarks, Db.Scalar(string.Format(value, "surfaceFieldValueChar"), item, C + "_IM12GENERALREMARKS"));
            Assert.Equal(2, Convert.ToInt32(Db.Scalar(string.Format(value, "surfaceFieldValueNum"), item, "DocumentPackInformation_Revision")));
            // not the published row
            Assert.Equal(0, Convert.ToInt32(Pack(item, "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IM_d71c3402")));

            var again = site.PostBack(site.Page.TargetOf("lnkInternalModeration"));
            Assert.Equal("3003", Checked(again, A + "_IMCRITERION2Compliance"));
            Assert.Contains(remarks, again.ById(C + "_IM12GENERALREMARKS").InnerText);
        }
        finally
        {
            Db.Scalar("UPDATE pal_surface SET isPublished = true WHERE recId = 3");
        }
    }

    [Fact]
    public void Design_mode_is_offered_to_administrators_and_adds_a_field()
    {
        var site = new Site();
        int item;
        var form = Open(site, "Ada", out item);
        // The inline editor link for a field appears only after the layout toggle is switched on.
        Assert.False(form.Has("lnkInEdDocumentPackInformation_Revision"));

        var design = site.PostBack(form.NameOf("chkToggleLayout"), Values(form.NameOf("chkToggleLayout"), "on"));
        Assert.True(design.Has("lnkInEdDocumentPackInformation_Revision"));
        Assert.True(design.Has("btnNewField"));

        string name = Db.Unique("IMTestField");
        var editor = site.Click(design.NameOf("btnNewField"));
        // Saves a new field of type 3 under the typed name.
        site.Click(editor.NameOf("btnSaveField"), Values(editor.NameOf("txtFieldName"), name, editor.NameOf("ddlFieldType"), "3", editor.NameOf("chkFieldIsActive"), null));
        try
        {
            Assert.Equal(1, Count("SELECT count(*) FROM pal_surfaceField WHERE surfaceId = 3 AND surfaceFieldName = @p0", name));
        }
        finally
        {
            // The new field is removed even if the count fails, since surface 3's field list is
            // shared.
            Db.Scalar("DELETE FROM pal_surfaceField WHERE surfaceId = 3 AND surfaceFieldName = @p0", name);
        }
    }

    [Fact]
    public void Close_returns_to_the_grid_of_the_packs()
    {
        var site = new Site();
        int item;
        var form = Open(site, "Ada", out item);

        var grid = site.Click(form.NameOf("btnClose"));
        // Close leaves the form and lands on the packs' grid page.
        Assert.EndsWith("/pages/examinationdocumentpack", grid.Url.AbsolutePath);
        Assert.Equal("ExaminationDocumentPack", EdpForms.Host(grid));
        Assert.True(grid.Has("pnlSurfaceGrid"));
    }

    [Fact]
    public void The_links_move_between_the_packs_forms_and_back_to_its_paper()
    {
        // The link walk is shared with the other pack form tests and runs here on this form's
        // link.
        EdpForms.AssertMovesKeepThePack("Ada", "2024-Y-G12-P1-PHYS-Rev2", "lnkChildInternalMod");
    }

    [Fact]
    public void Bulk_update_says_what_it_did()
    {
        var site = new Site();
        int item;
        var form = Open(site, "Ada", out item);
        // Opens bulk update and saves with nothing chosen, which reports "No fields to update."
        site.PostBack(form.TargetOf("btnBulkUpdate"));
        var result = site.Click(site.Page.NameOf("btnSaveBulkUpdate"));
        Assert.Contains("No fields to update.", result.ById("lblBulkUpdateResult").InnerText);
    }
}
