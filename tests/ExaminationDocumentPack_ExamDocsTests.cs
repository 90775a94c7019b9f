/*
 * Drives the exam documents form of a pack through a simulated browser session (Site) and checks
 * each visible effect against the tables behind it with Db.Scalar. Tests that write create a fresh
 * pack under the authoring item through Open, so the seeded pack keeps the rows that the read-only
 * and permission tests expect. Each test follows the same order: open the form, post back or click
 * a control found by its name on the current page, then read the reply and query the database. Two
 * tests change shared rows (surface 3's published flag, a new field on surface 3) and undo the
 * change in a finally block, so a failed assertion does not leave the surface altered for other
 * tests.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using Xunit;

/// <summary>
/// The exam documents form of a pack (ExaminationDocumentPack_ExamDocs_form: a form of the pack surface
/// 3 over the pack's own item), reached as a person reaches it: the pack grid, the pack's form and its
/// "exam documents" link. The packs are under the authoring and moderation item 4001
/// (db/seed_ExaminationDocumentPack_ExamDocs.sql: examiner Sam Staff, reviewer Pat Proxy); a test that
/// writes works on a pack of its own.
/// </summary>
public class ExaminationDocumentPack_ExamDocsTests
{
    /// <summary>
    /// Parent of every pack created here; the save test asserts ParentSurfaceItemId equals it, and
    /// the upload-completion test resets and reads its status column.
    /// </summary>
    private const int AuthoringItem = 4001;
    /// <summary>
    /// Grid text of the seeded pack, used by tests that only read or check what each login is
    /// offered.
    /// </summary>
    private const string SeededPack = "2024-Y-G12-P2-MATH-Rev1";

    /// <summary>
    /// signs in and opens the exam documents form of a new pack of the authoring item; item is the pack's item
    /// </summary>
    private static SitePage Open(Site site, string user, out int item)
    {
        // A unique code per run lets EdpForms.Open pick out this run's pack by its code, away from
        // packs left by earlier runs.
        string code = Db.Unique("2024-Y-G12-P2-MATH-D");
        // The second argument becomes the pack's revision: the unpublished test creates with 5 and
        // reads "5" back from DocumentPackInformation_Revision.
        item = EdpPacks.Create(code, 1, AuthoringItem);
        // The link name picks which of the pack's forms opens; the external moderation tests pass
        // "lnkChildExternalMod" to the same helper.
        return EdpForms.Open(site, user, code, "lnkChildExamDocs");
    }

    [Fact]
    public void The_form_shows_the_packs_documents_and_notes()
    {
        var form = EdpForms.Open(new Site(), "Sam", SeededPack, "lnkChildExamDocs");

        // Host confirms the link landed on the exam documents form and not on another form of the
        // same pack.
        Assert.Equal("ExaminationDocumentPack_ExamDocs", EdpForms.Host(form));
        var grid = form.ById("pnlSurfaceGrid_3_ExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid").InnerText;
        Assert.Contains("Question paper", grid);
        Assert.Contains("Marking guideline", grid);
        Assert.Contains("Question paper and memo ready for review.", form.ById("ExaminationDocuments_ExaminationDocuments_NotesfNotes").InnerText);
    }

    [Fact]
    public void A_document_added_shows_in_the_documents_grid_is_linked_to_a_user_and_removed()
    {
        var site = new Site();
        int item;
        var form = Open(site, "Sam", out item);
        string name = Db.Unique("Question paper ");

        // The post back opens the details panel for a new document; the next Click reads its
        // control names from site.Page, the page this post back returned.
        site.PostBack(form.TargetOf("btnNewChild_3038_ExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid"));
        var added = site.Click(site.Page.NameOf("btnAddExamDoc"), new Dictionary<string, string> { { site.Page.NameOf("ExaminationDocuments_ExaminationDocumentDetails_DocumentName"), name } });

        Assert.Contains(name, added.Text);
        // The unique name is the only handle on the new document, so its item id is found through
        // the field 42 row whose text equals the name.
        int document = Convert.ToInt32(Db.Scalar("SELECT surfaceItemId FROM pal_surfaceFieldData WHERE surfaceFieldID = 42 AND surfaceFieldValueChar = @p0", name));
        // Field 45 of the document holds a number equal to the new pack's item, so the document
        // was added under this pack and not under the seeded one.
        Assert.Equal(item, Convert.ToInt32(Db.Scalar("SELECT surfaceFieldValueNum FROM pal_surfaceFieldData WHERE surfaceFieldID = 45 AND surfaceItemId = @p0", document)));

        // the document's user link: the user-link control reloads for the row's item and links a user
        var row = added.Node("//tr[contains(., '" + name + "')]");
        // Scoping the XPath to the new row's node ensures the user link of this document is
        // clicked, not one in another row.
        var linking = site.PostBack(added.EventTargetOf(row.XPath + "//a[contains(@id,'lnkUserLinkChild')]"));
        // Posts "2" as the chosen option; the label and the userLink column below both confirm
        // which user was linked.
        var linked = site.Click(linking.NameOf("btnLinkUser"), new Dictionary<string, string> { { linking.NameOf("ddUsers"), "2" } });
        Assert.Contains("Sam Staff", linked.ById("lblLinkedUser").InnerText);
        Assert.Equal(2, Convert.ToInt32(Db.Scalar("SELECT userLink FROM pal_surfaceItem WHERE recId = @p0", document)));

        // The row is found again on the latest page, because nodes from the earlier reply belong
        // to an older response.
        row = linked.Node("//tr[contains(., '" + name + "')]");
        site.PostBack(linked.EventTargetOf(row.XPath + "//a[contains(@id,'lnkRemove')]"));
        Assert.Contains("the selected item was deleted successfully", site.Page.Text);
        // Deletion only flags the row: pal_surfaceItem keeps the document with isDeleted set to
        // true.
        Assert.Equal(true, Db.Scalar("SELECT isDeleted FROM pal_surfaceItem WHERE recId = @p0", document));
        // The refresh link re-reads the grid, so a flagged document must no longer be listed.
        Assert.DoesNotContain(name, site.PostBack(site.Page.TargetOf("lnkRefresh")).Text);
    }

    [Fact]
    public void A_file_uploaded_to_the_pack_is_listed_and_served()
    {
        var site = new Site();
        int item;
        var form = Open(site, "Sam", out item);

        // Posting back the Files field opens the upload dialog; its hidden hfFieldNameFile carries
        // the field the file will be attached to.
        site.PostBack(form.TargetOf("ExaminationDocuments_ExaminationDocuments_Files"));
        Assert.Equal("ExaminationDocuments_ExaminationDocuments_Files", site.Page.ById("hfFieldNameFile").GetAttributeValue("value", ""));
        string radUpload = site.Page.NameOf("radUpload");
        // A GUID in the body makes the served file comparable byte for byte with this upload only.
        byte[] content = Encoding.ASCII.GetBytes("%PDF-1.4 memo " + Guid.NewGuid());
        site.Upload(radUpload, radUpload, "Memo.pdf", content, "application/pdf");
        // Closing the dialog returns the form with the attachment list rebuilt.
        var listed = site.Click(site.Page.NameOf("btnCloseFileModal"));

        // The attachment is keyed to the pack's item and field name, and its display is the file
        // name without its extension ("Memo.pdf" shows as "Memo").
        Assert.Equal(1L, Convert.ToInt64(Db.Scalar("SELECT count(*) FROM pal_attachment WHERE moduleId = 10 AND entityId = @p0 AND fieldName = 'ExaminationDocuments_ExaminationDocuments_Files' AND display = 'Memo'", item)));
        var link = listed.Node("//*[contains(@id,'ExaminationDocuments_ExaminationDocuments_FilesfAttachments')]//a[contains(., 'Memo')]");
        // the link is on the site's configured address; its path serves the file on any address
        Assert.Equal(Encoding.ASCII.GetString(content), site.Get(new Uri(WebUtility.HtmlDecode(link.GetAttributeValue("href", ""))).PathAndQuery).Html);
    }

    [Fact]
    public void Notes_are_kept_with_and_without_a_file()
    {
        var site = new Site();
        int item;
        var form = Open(site, "Sam", out item);
        string text = Db.Unique("Checked against the syllabus ");

        // Posting back the Notes field opens note entry; the note text is posted with the save
        // click.
        site.PostBack(form.TargetOf("ExaminationDocuments_ExaminationDocuments_Notes"));
        var saved = site.Click(site.Page.NameOf("btnSaveNote"), new Dictionary<string, string> { { site.Page.NameOf("radNewNote"), text } });
        Assert.Contains(text, saved.ById("ExaminationDocuments_ExaminationDocuments_NotesfNotes").InnerText);
        // Exactly one pal_note row has this unique caption under the pack's item.
        Assert.Equal(1L, Convert.ToInt64(Db.Scalar("SELECT count(*) FROM pal_note WHERE moduleId = 10 AND typeId = 1 AND entityId = @p0 AND caption = @p1", item, text)));

        // a file chosen with a note saves the note with it, the save button then lists both
        string second = Db.Unique("Scan attached ");
        // Note entry is reopened from the saved page so the second note starts from a fresh
        // dialog.
        site.PostBack(saved.TargetOf("ExaminationDocuments_ExaminationDocuments_Notes"));
        string radUploadNotes = site.Page.NameOf("radUploadNotes");
        site.Upload(radUploadNotes, radUploadNotes, "Scan.txt", Encoding.ASCII.GetBytes("scan"), "text/plain",
            new Dictionary<string, string> { { site.Page.NameOf("radNewNote"), second } });
        var withFile = site.Click(site.Page.NameOf("btnSaveNote"));
        // The note's own recId is needed because a file saved with a note is attached to the note,
        // not to the pack.
        int note = Convert.ToInt32(Db.Scalar("SELECT recId FROM pal_note WHERE entityId = @p0 AND caption = @p1", item, second));
        // Unlike the Memo upload (module 10, pack item), this attachment sits under module 17 and
        // the note's recId.
        Assert.Equal(1L, Convert.ToInt64(Db.Scalar("SELECT count(*) FROM pal_attachment WHERE moduleId = 17 AND entityId = @p0 AND display = 'Scan'", note)));
        var notes = withFile.ById("ExaminationDocuments_ExaminationDocuments_NotesfNotes").InnerText;
        Assert.Contains(second, notes);
        Assert.Contains("Scan", notes);
    }

    [Fact]
    public void Save_writes_the_pack_and_refresh_reads_it_back()
    {
        var site = new Site();
        int item;
        var form = Open(site, "Ada", out item);
        // The code is read before saving so the save can be checked against exactly what the form
        // posted.
        string code = form.ById("DocumentPackInformation_DocumentPack").GetAttributeValue("value", "");

        var saved = site.Click(form.NameOf("btnSave"));
        Assert.Contains("your item was updated successfully.", saved.Text);
        // updatedBy records the login that saved; the test expects 4 for this login.
        Assert.Equal(4, Convert.ToInt32(Db.Scalar("SELECT updatedBy FROM pal_surfaceItem WHERE recId = @p0", item)));
        // The save writes the form's code into the pack's row of the published table, keyed by
        // itemID.
        Assert.Equal(code, Db.Scalar("SELECT DocumentPackInformation_DocumentPack FROM publ_ExaminationDocumentPack WHERE itemID = @p0", item));
        Assert.Equal(AuthoringItem, Convert.ToInt32(Db.Scalar("SELECT ParentSurfaceItemId FROM publ_ExaminationDocumentPack WHERE itemID = @p0", item)));

        // Refresh reloads from storage, so an equal value shows the save round-trips.
        var refreshed = site.PostBack(saved.TargetOf("lnkRefresh"));
        Assert.Equal(code, refreshed.ById("DocumentPackInformation_DocumentPack").GetAttributeValue("value", ""));
    }

    [Fact]
    public void The_links_move_between_the_packs_forms_and_back_to_its_paper()
    {
        // The shared helper walks the pack's form links and checks each keeps the same pack.
        EdpForms.AssertMovesKeepThePack("Sam", SeededPack, "lnkChildExamDocs");
    }

    [Fact]
    public void Only_the_examiner_or_reviewer_adds_documents_and_completes_the_upload()
    {
        // Sam Staff is the exam's examiner: the upload sets "examination documents uploaded" (1)
        int item;
        var site = new Site();
        var examiner = Open(site, "Sam", out item);
        // The examiner sees the new-document button.
        Assert.True(examiner.Has("btnNewChild_3038_ExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid"));
        // Status is reset to 0 first, so reading 1 afterwards proves this click set it and not an
        // earlier run.
        Db.Scalar("UPDATE publ_ExaminationAuthoringandModeration SET SubjectOverview_SubjectInformation_Status = 0 WHERE itemID = @p0", AuthoringItem);
        var done = site.Click(examiner.NameOf("ExaminationDocuments_ExaminationDocuments_DocumentUploadComplete"));
        Assert.Contains("Internal Collaboration Log updated", done.Text);
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("SELECT SubjectOverview_SubjectInformation_Status FROM publ_ExaminationAuthoringandModeration WHERE itemID = @p0", AuthoringItem)));
        // Newest log entry on the authoring item (fieldName '3'); ordering by recId descending
        // skips entries left by earlier runs.
        string log = Convert.ToString(Db.Scalar("SELECT caption FROM pal_note WHERE entityId = @p0 AND fieldName = '3' ORDER BY recId DESC LIMIT 1", AuthoringItem));
        Assert.Contains("Examination documents uploaded", log);
        // The log text names the pack whose upload was completed.
        Assert.Contains(examiner.ById("DocumentPackInformation_DocumentPack").GetAttributeValue("value", ""), log);

        // Pat Proxy is the reviewer: "revised examination documents uploaded" (2)
        site = new Site();
        // A new Site gives the reviewer a separate signed-in session on the seeded pack.
        var reviewer = EdpForms.Open(site, "Pat", SeededPack, "lnkChildExamDocs");
        site.Click(reviewer.NameOf("ExaminationDocuments_ExaminationDocuments_DocumentUploadComplete"));
        // The reviewer's completion sets status 2, distinct from the examiner's 1.
        Assert.Equal(2, Convert.ToInt32(Db.Scalar("SELECT SubjectOverview_SubjectInformation_Status FROM publ_ExaminationAuthoringandModeration WHERE itemID = @p0", AuthoringItem)));

        // Ada Admin is neither: no new document, no upload completion
        var other = EdpForms.Open(new Site(), "Ada", SeededPack, "lnkChildExamDocs");
        // A login that is neither examiner nor reviewer gets neither the add button nor the
        // completion control.
        Assert.False(other.Has("btnNewChild_3038_ExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid"));
        Assert.False(other.Has("ExaminationDocuments_ExaminationDocuments_DocumentUploadComplete"));
    }

    [Fact]
    public void Design_mode_is_offered_to_administrators_and_their_mimics_and_adds_a_field_to_the_pack()
    {
        foreach (var user in new[] { "Sam", "Pat" })
            Assert.False(EdpForms.Open(new Site(), user, SeededPack, "lnkChildExamDocs").Has("chkToggleLayout"));
        // Only this login, of the three tried, is offered the layout toggle.
        Assert.True(EdpForms.Open(new Site(), "Mia", SeededPack, "lnkChildExamDocs").Has("chkToggleLayout"));

        // in design mode a new field of the form is saved to the pack's surface
        string field = Db.Unique("ExaminationDocuments_ExaminationDocuments_Comment");
        try
        {
            var site = new Site();
            var form = EdpForms.Open(site, "Ada", SeededPack, "lnkChildExamDocs");
            // Before design mode is switched on, no new-field button is rendered.
            Assert.False(form.Has("btnNewField"));
            // Posting the checkbox with "on" as its value switches the form into design mode,
            // which adds in-place edit links such as the one asserted next.
            var design = site.PostBack(form.NameOf("chkToggleLayout"), new Dictionary<string, string> { { form.NameOf("chkToggleLayout"), "on" } });
            Assert.True(design.Has("lnkInEdDocumentPackInformation_DocumentPack"));
            var editor = site.Click(design.NameOf("btnNewField"));
            // Type 20 and parent 3009 are posted, and the query below looks for a surface 3 field
            // with those same values.
            site.Click(editor.NameOf("btnSaveField"), new Dictionary<string, string> {
                { editor.NameOf("txtFieldName"), field }, { editor.NameOf("txtFieldDisplay"), "Comment" },
                { editor.NameOf("ddlFieldType"), "20" }, { editor.NameOf("ddlFieldParent"), "3009" } });
            Assert.Equal(1L, Convert.ToInt64(Db.Scalar("SELECT count(*) FROM pal_surfaceField WHERE surfaceId = 3 AND parentId = 3009 AND surfaceFieldTypeId = 20 AND surfaceFieldName = @p0", field)));
        }
        finally
        {
            Db.Scalar("DELETE FROM pal_surfaceField WHERE surfaceFieldName = @p0", field);
        }
    }

    [Fact]
    public void The_field_data_path_reads_and_saves_the_pack_when_the_surface_is_not_published()
    {
        var site = new Site();
        int item;
        string code = Db.Unique("2024-Y-G12-P2-MATH-F");
        // Revision 5, unlike the default 1 used by Open, makes the "5" read below prove the form
        // took it from the pack's data.
        item = EdpPacks.Create(code, 5, AuthoringItem);
        // Unpublishing surface 3 sends the form down its field data path; the finally block
        // publishes it again for the other tests.
        Db.Scalar("UPDATE pal_surface SET isPublished = false WHERE recId = 3");
        try
        {
            var form = EdpForms.Open(site, "Ada", code, "lnkChildExamDocs");
            // read from the pack's field data
            Assert.Equal(code, form.ById("DocumentPackInformation_DocumentPack").GetAttributeValue("value", ""));
            Assert.Equal("5", form.ById("DocumentPackInformation_Revision").GetAttributeValue("value", ""));

            // Overwriting the published column means any read from that row would show 'not read'
            // instead of the code.
            Db.Scalar("UPDATE publ_ExaminationDocumentPack SET DocumentPackInformation_DocumentPack = 'not read' WHERE itemID = @p0", item);
            var saved = site.Click(form.NameOf("btnSave"));
            Assert.Contains("your item was updated successfully.", saved.Text);
            // The save wrote the code into the pack's field data, read back through FieldChar.
            Assert.Equal(code, EdpPacks.FieldChar(item, "DocumentPackInformation_DocumentPack"));
            var again = site.PostBack(saved.TargetOf("lnkExamDocuments"));
            // Reopening through the form's own link still shows the code, so the read came from
            // field data and not from the overwritten row.
            Assert.Equal(code, again.ById("DocumentPackInformation_DocumentPack").GetAttributeValue("value", ""));
        }
        finally
        {
            Db.Scalar("UPDATE pal_surface SET isPublished = true WHERE recId = 3");
        }
    }
}
