/*
 * Drives the external moderation form of a pack in a simulated browser and checks its ratings,
 * feedback rows, saves and permissions against the pack's published row (loaded as
 * oExaminationDocumentPack through xData) or direct queries. Open asserts the link reached the
 * external moderation host before returning the page, and NewPackOfTheSubject gives each writing
 * test a fresh pack under subject 5001. Ratings are posted as lookup values to control names built
 * from the Part prefixes plus a criterion name, and the pack row stores the same numbers under
 * properties named by that same string. The unpublished test switches surface 3 off and restores
 * it in a finally block so the remaining tests see it published.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using framework_business;
using Xunit;

/// <summary>
/// The external moderation form of a pack (ExaminationDocumentPack_ExternalMod_form: a form of the pack
/// surface 3 over the pack's own item), reached as a person reaches it: the pack grid, the pack's form
/// and its "external moderation" link. The form records the moderation on the pack's row of
/// publ_ExaminationDocumentPack under the pack's subject (db/seed_ExaminationDocumentPack_ExternalMod.sql:
/// subject 5001, whose assessment specialist and external moderator is Ada Admin, examiner Sam Staff;
/// its pack 2024-Y-G12-P1-EMOD-Rev1 (5002) with feedback rows and a pack awaiting its code (5003)). A
/// test that writes works on a pack of its own.
/// </summary>
public class ExaminationDocumentPack_ExternalModTests
{
    /// <summary>
    /// Subject is the parent of every pack created here; NewPack is the seeded pack still awaiting
    /// its code, opened by its grid text and read back by this item id.
    /// </summary>
    private const int Subject = 5001, NewPack = 5003;
    private const string SeededPack = "2024-Y-G12-P1-EMOD-Rev1";
    /// <summary>
    /// Control ids and row properties share these prefixes: PartA + "EMCRITERION3Compliance" is the
    /// property ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance.
    /// </summary>
    private const string PartA = "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_";
    private const string PartB = "ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_";
    private const string PartC = "ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_";
    /// <summary>
    /// Posted as strings; the row stores the same numbers, so after posting Partially the row holds
    /// 3003.
    /// </summary>
    private const string Yes = "3001", No = "3002", Partially = "3003", NotApproved = "3006";

    /// <summary>
    /// signs in as user and opens the external moderation form of the pack whose grid row shows the text
    /// </summary>
    private static SitePage Open(Site site, string user, string pack)
    {
        // Failing here shows a wrong link target before any later assertion misreads the page.
        var form = EdpForms.Open(site, user, pack, "lnkChildExternalMod");
        Assert.Equal("ExaminationDocumentPack_ExternalMod", EdpForms.Host(form));
        return form;
    }

    /// <summary>
    /// a new pack of the subject (its code, to open it by); item is the pack's item
    /// </summary>
    private static string NewPackOfTheSubject(out int item)
    {
        string code = Db.Unique("2024-Y-G12-P1-EMOD-E");
        // Revision 3 is given to every pack made by this helper.
        item = EdpPacks.Create(code, 3, Subject);
        return code;
    }

    /// <summary>
    /// the pack's published row
    /// </summary>
    private static oExaminationDocumentPack PackRow(int pack)
    {
        // Single fails the test when the pack has no published row or more than one.
        return xData.GetTypedByCriteriaSpecific("recId", typeof(oExaminationDocumentPack), "itemID", pack.ToString(), "", "publ_").OfType<oExaminationDocumentPack>().Single();
    }

    private static string Value(SitePage page, string idEnd)
    {
        // Value attributes come back HTML-encoded, so decoding lets codes compare as plain text.
        return WebUtility.HtmlDecode(page.ById(idEnd).GetAttributeValue("value", ""));
    }

    private static bool HasButton(SitePage page, string idEnd)
    {
        return page.Has(idEnd);
    }

    [Fact]
    public void The_form_shows_the_packs_ratings_criteria_and_feedback_rows()
    {
        var form = Open(new Site(), "Ada", SeededPack);

        Assert.Equal("2024-Y-G12-P1-EMOD-Rev1", Value(form, "DocumentPackInformation_DocumentPack"));
        Assert.Equal("1", Value(form, "DocumentPackInformation_Revision"));
        // Fields maps posted names to current values; the "_0" suffix names the rating control
        // itself.
        Assert.Equal(Yes, form.Fields()[form.NameOf(PartA + "EMCRITERION1Compliance_0")]);
        // criterion 1's technical criteria, in question order, and its feedback rows
        string text = form.Text;
        var criteria = new[] { "The paper has a cover page.", "Each question shows its mark allocation.", "The instructions are clear.", "The paper ends with an end-of-paper line." };
        // Sorting by position on the page leaves the array unchanged only when the page shows the
        // criteria in this order; a swapped pair, or a criterion absent from the page (IndexOf -1
        // sorts first), makes the sorted array differ.
        Assert.Equal(criteria, criteria.OrderBy(c => text.IndexOf(c)).ToArray());
        Assert.Contains("Question 1.2 gives no mark allocation.", text);
        // the moderation summary of the subject's external moderator
        Assert.Contains("External moderator: Ada Admin", text);
    }

    [Fact]
    public void A_criterion_progress_save_stores_its_rating_on_the_pack()
    {
        var site = new Site();
        int pack;
        string code = NewPackOfTheSubject(out pack);
        var form = Open(site, "Ada", code);
        // The rating's posted name comes from the opened form, since the save posts back to that
        // same form.
        string rating = form.NameOf(PartA + "EMCRITERION3Compliance_0");

        var saved = site.Click(form.NameOf(PartA + "EMCRITERION3ProgressSave"), new Dictionary<string, string> { { rating, Partially } });

        Assert.Contains("your item was updated successfully.", saved.Text);
        var row = PackRow(pack);
        Assert.Equal(3003, row.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance);
        // The progress-save column stores the button's caption text, not a flag.
        Assert.Equal("EM - CRITERION 3: Progress Save", row.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave);
        // A new session reopens the pack, so the rating shown comes from storage and not from the
        // previous reply.
        Assert.Equal(Partially, Open(new Site(), "Ada", code).Fields()[rating]);
    }

    [Fact]
    public void Saving_the_moderation_needs_the_overall_compliance_then_completes_it_on_the_pack()
    {
        var site = new Site();
        int pack;
        var form = Open(site, "Ada", NewPackOfTheSubject(out pack));
        string saveModeration = form.NameOf(PartC + "EMCRITERION12SaveModeration");
        // Counting logs first lets the later check require exactly one new entry, whatever earlier
        // runs left.
        int logs = Convert.ToInt32(Db.Scalar("SELECT count(*) FROM pal_note WHERE entityId = @p0 AND title = 'External Moderation Log'", Subject));

        // The first save posts no overall compliance and must be refused.
        var refused = site.Click(saveModeration);
        Assert.Contains("Overall compliance is required.", refused.Text);
        Assert.Contains("Please complete the required fields before saving.", refused.Text);
        // The refused save leaves the summary at 0 on the row.
        Assert.Equal(0, PackRow(pack).ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary);

        // The summary control's name is read from the refused page, the page the next click posts
        // from.
        string summary = refused.NameOf(PartC + "EM12ComplianceSummary_0");
        var saved = site.Click(saveModeration, new Dictionary<string, string> { { summary, NotApproved } });

        Assert.Contains("your item was updated successfully.", saved.Text);
        var row = PackRow(pack);
        Assert.Equal(3006, row.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary);
        Assert.Equal("Not approved", row.DocumentPackInformation_ExternalModerationStatus);
        // A year after 1901 shows the completion date was set by the save.
        Assert.True(row.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMDateModerationComplete.Year > 1901);
        // the external moderator's save is logged on the subject
        Assert.Equal(logs + 1, Convert.ToInt32(Db.Scalar("SELECT count(*) FROM pal_note WHERE entityId = @p0 AND title = 'External Moderation Log'", Subject)));
        Assert.DoesNotContain("Moderation completed: Not completed", saved.Text);
        // the summary shown with the reply already has the result just saved
        Assert.Contains("Overall compliance: Not approved", saved.ById("lblModerationSummary").InnerText);
    }

    [Fact]
    public void A_rating_that_wants_a_reason_refuses_the_progress_save_without_one()
    {
        var site = new Site();
        int pack;
        var form = Open(site, "Ada", NewPackOfTheSubject(out pack));
        string rating = form.NameOf(PartA + "EMCRITERION2Compliance_0");
        string save = form.NameOf(PartA + "EMCRITERION2ProgressSave");
        int before = PackRow(pack).ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance;

        // Posting back the rating "No" re-renders the reason box enabled, which the absent
        // disabled attribute confirms.
        var picked = site.PostBack(rating, new Dictionary<string, string> { { rating, No } });
        string reason = picked.NameOf("reason" + PartA + "EMCRITERION2Compliance");
        Assert.Null(picked.ById("reason" + PartA + "EMCRITERION2Compliance").Attributes["disabled"]);

        // A blank reason with "No" is refused, and the row keeps the rating it had before.
        var refused = site.Click(save, new Dictionary<string, string> { { rating, No }, { reason, "" } });
        Assert.Contains("A reason is required for this rating.", refused.Text);
        Assert.Equal(before, PackRow(pack).ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance);

        var saved = site.Click(save, new Dictionary<string, string> { { rating, No }, { reason, "The internal moderation report is missing." } });
        Assert.Contains("your item was updated successfully.", saved.Text);
        Assert.Equal(3002, PackRow(pack).ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance);
    }

    [Fact]
    public void Compliance_feedback_rows_are_added_and_edited_in_the_criterion_modal()
    {
        var site = new Site();
        int pack;
        var form = Open(site, "Ada", NewPackOfTheSubject(out pack));
        string feedback = Db.Unique("Marking guideline omits ");

        // The criterion 9 feedback button opens the modal for a new child row of this pack.
        var modal = site.PostBack(form.TargetOf("btnNewChild_3097_" + PartB + "EMCRITERION9ComplianceFeedback"));
        Assert.Contains("New Compliance feedback: criterion 9", modal.Text);
        // The modal repeats one control per child field: row ctl00 is the number dropdown, ctl01
        // the feedback text.
        string number = modal.NameOf("rptCriterionFields_ctl00_ddlValue"), text = modal.NameOf("rptCriterionFields_ctl01_txtValue");
        string save = modal.NameOf("btnCiterionSave");

        // An empty feedback text is refused with a message.
        var refused = site.Click(save, new Dictionary<string, string> { { number, "5003" }, { text, "" } });
        Assert.Contains("Feedback is required.", refused.Text);

        var added = site.Click(save, new Dictionary<string, string> { { number, "5003" }, { text, feedback } });
        Assert.Contains(feedback, added.Text);
        // New feedback rows land in pal_surfacequery_5009 under the pack as parent, found by the
        // unique text.
        int row = Convert.ToInt32(Db.Scalar("SELECT itemId FROM pal_surfacequery_5009 WHERE parentsurfaceitemid = @p0 AND emcompliancefeedbackcriterion9_feedback_feedback = @p1", pack, feedback));
        // The option value 5003 is stored as the number "2.1"; the edit below posts 5004 and reads
        // "2.2".
        Assert.Equal("2.1", Db.Scalar("SELECT emcompliancefeedbackcriterion9_feedback_number FROM pal_surfacequery_5009 WHERE itemId = @p0", row));

        // The edit link is taken from the row that holds this test's feedback.
        var edit = added.Doc.DocumentNode.SelectSingleNode("//tr[contains(., '" + feedback + "')]//a[contains(@id, 'lnkEditChild')]");
        var editing = site.PostBack(added.EventTargetOf(edit.XPath));
        Assert.Contains("Edit Compliance feedback: criterion 9", editing.Text);
        Assert.Equal(feedback, editing.Fields()[text].Trim());

        // The save button keeps the same name in edit mode, so the name read from the new-row
        // modal is reused.
        var edited = site.Click(save, new Dictionary<string, string> { { number, "5004" }, { text, feedback + " the totals." } });
        Assert.Contains(feedback + " the totals.", edited.Text);
        Assert.Equal("2.2", Db.Scalar("SELECT emcompliancefeedbackcriterion9_feedback_number FROM pal_surfacequery_5009 WHERE itemId = @p0", row));
    }

    [Fact]
    public void The_criterion_modal_takes_each_child_surfaces_fields()
    {
        var site = new Site();
        int pack;
        var form = Open(site, "Ada", NewPackOfTheSubject(out pack));

        // criterion 1's feedback offers the numbers of its technical criteria, in question order
        var feedback = site.PostBack(form.TargetOf("btnNewChild_3088_" + PartA + "EMCRITERION1ComplianceFeedback"));
        var numbers = feedback.ById("rptCriterionFields_ctl00_ddlValue").SelectNodes(".//option").Select(o => o.InnerText.Trim()).ToList();
        // "1.10" follows "1.3", so the options are in question order rather than text order.
        Assert.Equal(new[] { "Select", "1.1", "1.2", "1.3", "1.10" }, numbers);

        // criterion 6's Flesch readability row keeps a decimal score
        string comment = Db.Unique("Readable ");
        // The Flesch table's add button is posted from the feedback modal's page.
        var flesch = site.PostBack(feedback.TargetOf("btnNewChild_0_" + PartA + "EMCRITERION6FleschReadabilityTable"));
        var saved = site.Click(flesch.NameOf("btnCiterionSave"), new Dictionary<string, string>
        {
            { flesch.NameOf("rptCriterionFields_ctl00_ddlValue"), "5001" },
            { flesch.NameOf("rptCriterionFields_ctl01_txtValue"), "62.5" },
            { flesch.NameOf("rptCriterionFields_ctl02_txtValue"), comment }
        });
        Assert.Contains(comment, saved.Text);
        // The reading-ease score keeps its decimal: "62.5" is read back as 62.5.
        Assert.Equal(62.5m, Convert.ToDecimal(Db.Scalar("SELECT emfleschreadabilitycriterion6_readability_readingease FROM pal_surfacequery_5014 WHERE emfleschreadabilitycriterion6_readability_comment = @p0", comment)));
        // The readability row is stored under the pack as its parent.
        Assert.Equal(pack, Convert.ToInt32(Db.Scalar("SELECT parentsurfaceitemid FROM pal_surfacequery_5014 WHERE emfleschreadabilitycriterion6_readability_comment = @p0", comment)));
    }

    [Fact]
    public void Only_the_subjects_assessment_specialist_gets_the_saves_and_only_administrators_the_design_mode()
    {
        // The subject's assessment specialist sees the progress save, the moderation save, the
        // feedback add button and the layout toggle.
        var ada = Open(new Site(), "Ada", SeededPack);
        Assert.True(HasButton(ada, PartA + "EMCRITERION1ProgressSave"));
        Assert.True(HasButton(ada, PartC + "EMCRITERION12SaveModeration"));
        Assert.True(HasButton(ada, "btnNewChild_3088_" + PartA + "EMCRITERION1ComplianceFeedback"));
        Assert.True(ada.Has("chkToggleLayout"));

        // The other two logins see none of these controls on the same pack.
        foreach (string user in new[] { "Sam", "Pat" })
        {
            var form = Open(new Site(), user, SeededPack);
            Assert.False(HasButton(form, PartA + "EMCRITERION1ProgressSave"), user);
            Assert.False(HasButton(form, PartC + "EMCRITERION12SaveModeration"), user);
            Assert.False(HasButton(form, "btnNewChild_3088_" + PartA + "EMCRITERION1ComplianceFeedback"), user);
            Assert.False(form.Has("chkToggleLayout"), user);
        }
    }

    [Fact]
    public void A_new_pack_is_numbered_and_named_after_its_subject()
    {
        var site = new Site();
        // The pack awaiting its code is opened by that grid text.
        var form = Open(site, "Ada", "Awaiting code");
        // Expected revision is the subject's active pack count plus one; with two active packs the
        // form must show 3 and code ...Rev3.
        int revision = Convert.ToInt32(Db.Scalar("SELECT count(*) FROM publ_ExaminationDocumentPack WHERE ParentSurfaceItemId = @p0 AND isActive", Subject)) + 1;

        Assert.Equal(revision.ToString(), Value(form, "DocumentPackInformation_Revision"));
        Assert.Equal("2024-Y-G12-P1-EMOD-Rev" + revision, Value(form, "DocumentPackInformation_DocumentPack"));

        // A progress save with no posted ratings still writes the shown revision and code to the
        // pack's row.
        site.Click(form.NameOf(PartA + "EMCRITERION1ProgressSave"));
        var row = PackRow(NewPack);
        Assert.Equal(revision, row.DocumentPackInformation_Revision);
        Assert.Equal("2024-Y-G12-P1-EMOD-Rev" + revision, row.DocumentPackInformation_DocumentPack);
    }

    [Fact]
    public void Unpublished_the_moderation_is_kept_as_the_packs_field_data()
    {
        int pack;
        string code = NewPackOfTheSubject(out pack);
        // With surface 3 unpublished the form reads and writes field data; the finally block
        // publishes it again.
        Db.Scalar("UPDATE pal_surface SET isPublished = false WHERE recId = 3");
        try
        {
            var site = new Site();
            var form = Open(site, "Ada", code);
            Assert.Equal(code, Value(form, "DocumentPackInformation_DocumentPack"));
            string rating = form.NameOf(PartA + "EMCRITERION4Compliance_0");

            var saved = site.Click(form.NameOf(PartA + "EMCRITERION4ProgressSave"), new Dictionary<string, string> { { rating, Partially } });
            Assert.Contains("your item was updated successfully.", saved.Text);
            // The rating is found in field data by joining to the surface 3 field of that name and
            // reading its lookup id.
            Assert.Equal(3003, Convert.ToInt32(Db.Scalar("SELECT d.surfaceFieldLookupID FROM pal_surfaceFieldData d JOIN pal_surfaceField f ON f.recId = d.surfaceFieldID WHERE d.surfaceItemId = @p0 AND f.surfaceId = 3 AND f.surfaceFieldName = @p1",
                pack, PartA + "EMCRITERION4Compliance")));
            // The published row keeps 0, showing the save did not go there.
            Assert.Equal(0, PackRow(pack).ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance);

            // the form's own link opens the pack again, from its field data
            var reopened = site.PostBack(saved.TargetOf("lnkExternalModeration"));
            // The reopened form shows the rating read back from field data.
            Assert.Equal(Partially, reopened.Fields()[rating]);
        }
        finally
        {
            Db.Scalar("UPDATE pal_surface SET isPublished = true WHERE recId = 3");
        }
    }

    [Fact]
    public void The_links_move_between_the_packs_forms_and_back_to_its_paper()
    {
        EdpForms.AssertMovesKeepThePack("Ada", SeededPack, "lnkChildExternalMod");
    }

    [Fact]
    public void A_note_saved_on_the_form_is_listed_with_the_pack()
    {
        var site = new Site();
        int pack;
        var form = Open(site, "Ada", NewPackOfTheSubject(out pack));
        string note = Db.Unique("Moderator visit booked ");

        // The note is saved straight from the form without opening a separate dialog.
        var saved = site.Click(form.NameOf("btnSaveNote"), new Dictionary<string, string> { { form.NameOf("radNewNote"), note } });

        Assert.Contains(note, saved.ById("ExternalModeration_EMMODERATIONSUMMARY_ModerationNotesfNotes").InnerText);
        // The note is stored against the pack's item, found by its unique caption.
        Assert.Equal(pack, Convert.ToInt32(Db.Scalar("SELECT entityId FROM pal_note WHERE caption = @p0 AND moduleId = 10 AND typeId = 1", note)));
    }

    [Fact]
    public void Design_mode_shows_the_field_tools_and_opens_a_fields_editor()
    {
        var site = new Site();
        var form = Open(site, "Ada", SeededPack);
        string field = PartA + "EMCRITERION1Compliance";
        // Outside design mode no in-place edit link is rendered for the field.
        Assert.False(form.Has("lnkInEd" + field));

        var design = site.PostBack(form.NameOf("chkToggleLayout"), new Dictionary<string, string> { { form.NameOf("chkToggleLayout"), "on" } });
        Assert.True(design.Has("lnkInEd" + field));
        Assert.True(design.Has("btnNewField"));

        // The in-place link opens the editor loaded with that field's name.
        var editor = site.PostBack(design.TargetOf("lnkInEd" + field));
        Assert.Equal(field, Value(editor, "txtFieldName"));
    }
}
