/*
 * Handles the clicks raised by this form's buttons and links. One link builds a candidate report
 * as a PDF and sends it to the browser as a download. The upload-complete button updates the
 * status of every authoring and moderation record tied to the parent item, emails each status
 * change and writes one collaboration log entry per record. The moderation buttons pick the tab to
 * reopen and hand off to PerformSave. The image-edit handler saves identifiers in Session for an
 * upload modal, and the action handler copies values into a field from the parent item's stored
 * data or from other controls on the form.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_library;
using framework_business;
using exam_business;

public partial class controls_surface_custom_ExaminationDocumentPack_ExamDocs_form : ISurfaceBase
{
    /// <summary>
    /// Handles clicks in two steps: first by the sender's type (LinkButton or Button), then by its
    /// ID. A sender with an ID that no case matches does nothing.
    /// </summary>
    protected void surfaceButton_Click(object sender, EventArgs e)
    {
        if (sender is LinkButton)
        {
            switch (((LinkButton)(sender)).ID)
            {
                case "ApplicantInformation_ApplicantInformation_SBFCandidateReport":
                    // surfaceId and itemId start as the current surface and item. Outside the
                    // "Profiles" surface, both are replaced with the parent item and the surface
                    // it belongs to, so the report is built for the parent record.
                    int surfaceId = SurfaceApp.recId;
                    int itemId = SurfaceAppItemId;
                    if (SurfaceApp.name != "Profiles")
                    {
                        // Reads row 0 of the query data without checking it, so an empty result
                        // throws here instead of falling back to the current item.
                        itemId = Convert.ToInt32(xData.GetSurfaceQueryItemData(surfaceId, itemId, false).Rows[0]["ParentSurfaceItemId"].ToString());
                        // If the lookup returns several items, the last one sets surfaceId. If it
                        // returns none, surfaceId stays as the current surface while itemId
                        // already points at the parent.
                        foreach (oSurfaceItem mySurf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_"))
                            surfaceId = mySurf.surfaceId;
                    }
                    string outHTML = xSurfaceCustomMethod.GenerateSBFProfileReport(surfaceId, itemId);
                    // The name is built from SurfaceAppItemId, the item the user is on, and not
                    // from the parent itemId resolved above. For item 42 it has the form "SBF_42_"
                    // plus the formatted timestamp and ".pdf".
                    string theFileName = "SBF_" + SurfaceAppItemId + "_" + DateTime.Now.ToString("yyyy-MM-dd-hh-mm") + ".pdf";
                    string physicalPath = HttpContext.Current.Server.MapPath("~/upload/documents/");

                    // The folder is passed through validateFolder before the converter writes the
                    // file into it.
                    utils.validateFolder(physicalPath);

                    // Nothing is sent unless the conversion reports success. On failure the
                    // postback simply finishes and renders the page as usual.
                    if (utils.ConvertHTMLToPDFFile(outHTML, (physicalPath + theFileName), true, "", "", false, ""))
                    {
                        // Clear drops the page markup already buffered, so the response holds only
                        // the PDF that TransmitFile streams from disk.
                        this.Response.Clear();
                        this.Response.ContentType = "Application/pdf";
                        this.Response.AppendHeader("Content-Disposition", "attachment; filename=" + theFileName);
                        this.Response.TransmitFile(physicalPath + theFileName);
                        this.Response.Flush();
                        // SuppressContent and CompleteRequest stop the rest of the page from
                        // rendering into the download. They end the request without the thread
                        // abort that Response.End would raise.
                        this.Response.SuppressContent = true;
                        ApplicationInstance.CompleteRequest();
                    }
                    break;
            }
        }
        else if (sender is Button)
        {
            switch (((Button)(sender)).ID)
            {
                //*********************************Exam Documents*************************************\\
                case "ExaminationDocuments_ExaminationDocuments_DocumentUploadComplete":
                    // The note is set up once, before the loop, against the parent item, with its
                    // log field, type, module and title. Only its caption changes per record.
                    oUser myUser = handler.ReturnUser(); oNote mynote = new oNote();
                    mynote.entityId = base.ParentSurfaceItemId;
                    // The field name stored on the note is the enum's underlying integer as
                    // text.
                    mynote.fieldName = ((int)examNums.CollaborationLogField.ExamDocs).ToString(); mynote.isActive = true;
                    mynote.dateSaved = DateTime.Now; mynote.typeId = (int)pNums.NoteType.Collaboration; mynote.moduleId = (int)pNums.Module.Content;
                    mynote.title = "Internal Moderation Log";

                    // One note is shared by every record in the loop below, and the parcel is
                    // renewed for each record so its log entry holds only that record's content.
                    oCollabDetailParcel myCollab = new oCollabDetailParcel();

                    // Visits every authoring and moderation record whose itemID equals the parent
                    // item. With no matches, no status changes, no email and no log entry are
                    // produced.
                    foreach (oExaminationAuthoringandModeration myExamAut in xData.GetTypedByCriteriaSpecific("recId", typeof(oExaminationAuthoringandModeration), "itemID", base.ParentSurfaceItemId.ToString(), "", "publ_")){
                        myCollab = new oCollabDetailParcel();
                        // The status-change timestamp is refreshed and saved even when the user is
                        // neither the examiner nor the reviewer. In that case the status is not
                        // changed and the message is left unset.
                        myExamAut.SubjectOverview_SubjectInformation_TimeSinceStatusChange = DateTime.Now;
                        // Both checks compare the stored user id as text against the current
                        // user's recId. The examiner check runs first, so a user who is both
                        // examiner and reviewer gets the examiner status and message.
                        if (myExamAut.SubjectOverview_SubjectResources_Examiner == myUser.recId.ToString())
                        { myExamAut.SubjectOverview_SubjectInformation_Status = (int)examNums.SubjectStatus.ExamDocsUploaded; myCollab.collabMsg = "Examination documents uploaded"; }
                        else if (myExamAut.SubjectOverview_SubjectResources_Reviewer == myUser.recId.ToString())
                        { myExamAut.SubjectOverview_SubjectInformation_Status = (int)examNums.SubjectStatus.RevDocsUploaded; myCollab.collabMsg = "Revised examination documents uploaded"; }
                        // The status email is sent only when the update succeeds. The
                        // collaboration log below is written whether or not the update succeeded.
                        if (xData.UpdateTyped("recId", myExamAut.recId.ToString(), typeof(oExaminationAuthoringandModeration), myExamAut, "publ_"))
                            examHandler.EmailExamStatus(myExamAut, myUser);
                        // Each parcel gets three label/value lines: the uploader's full name and
                        // the pack and revision values currently on the form.
                        myCollab.collabLines.Add("Uploaded By:", myUser.name + " " + myUser.surname);
                        myCollab.collabLines.Add("Document Pack:", DocumentPackInformation_DocumentPack.Text); myCollab.collabLines.Add("Revision:", DocumentPackInformation_Revision.Text);
                        // The caption on the shared note is overwritten on each pass, so each
                        // SaveCollaborationLog call stores the detail built for that one record.
                        mynote.caption = examHandler.ReturnCollaborationDetail(myCollab);
                        // The result message and the update-panel refresh run for each successful
                        // log save, so several records repeat the same message without harm.
                        if (examHandler.SaveCollaborationLog(myExamAut, mynote))
                        { lblResult.Text = "Internal Collaboration Log updated"; pnlResult.Visible = true; upSurface.Update(); }
                    }
                    break;
                //*********************************Exam Documents End*************************************//
                //****************************Internal Moderation Start************************************\\
                case "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ProgressSave":
                    // Every moderation button sets the tab to reopen before saving. Each
                    // progress-save button passes the name of the part its criterion belongs to as
                    // the last argument: part A for criteria 1 to 7, part B for 8 and 9 (shown
                    // below), and part C for 11.
                    this.ActiveTabPanel = "InternalModeration";
                    PerformSave(false, false, false, true, "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER"); break;
                case "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ProgressSave":
                    this.ActiveTabPanel = "InternalModeration";
                    PerformSave(false, false, false, true, "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER"); break;
                case "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ProgressSave":
                    this.ActiveTabPanel = "InternalModeration";
                    PerformSave(false, false, false, true, "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER"); break;
                case "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ProgressSave":
                    this.ActiveTabPanel = "InternalModeration";
                    PerformSave(false, false, false, true, "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER"); break;
                case "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ProgressSave":
                    this.ActiveTabPanel = "InternalModeration";
                    PerformSave(false, false, false, true, "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER"); break;
                case "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ProgressSave":
                    this.ActiveTabPanel = "InternalModeration";
                    PerformSave(false, false, false, true, "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER"); break;
                case "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ProgressSave":
                    this.ActiveTabPanel = "InternalModeration";
                    PerformSave(false, false, false, true, "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER"); break;
                case "InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ProgressSave":
                    this.ActiveTabPanel = "InternalModeration";
                    PerformSave(false, false, false, true, "InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE"); break;
                case "InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ProgressSave":
                    this.ActiveTabPanel = "InternalModeration";
                    PerformSave(false, false, false, true, "InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE"); break;
                // Criterion 10 belongs to part B, like 8 and 9, so it passes the same part name.
                case "InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ProgressSave":
                    this.ActiveTabPanel = "InternalModeration";
                    PerformSave(false, false, false, true, "InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE"); break;
                case "InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ProgressSave":
                    this.ActiveTabPanel = "InternalModeration";
                    PerformSave(false, false, false, true, "InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS"); break;
                // The final criterion's save button is the only Internal Moderation case that
                // passes an empty string as the last argument instead of a part name.
                case "InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION12SaveModeration":
                    this.ActiveTabPanel = "InternalModeration";
                    PerformSave(false, false, false, true, ""); break;
                //****************************Internal Moderation End************************************//
                //****************************External Moderation Start************************************\\
                case "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave":
                    // These cases mirror the internal ones exactly, using the ExternalModeration
                    // tab and the external part names.
                    this.ActiveTabPanel = "ExternalModeration";
                    PerformSave(false, false, false, true, "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER"); break;
                case "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave":
                    this.ActiveTabPanel = "ExternalModeration";
                    PerformSave(false, false, false, true, "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER"); break;
                case "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave":
                    this.ActiveTabPanel = "ExternalModeration";
                    PerformSave(false, false, false, true, "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER"); break;
                case "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave":
                    this.ActiveTabPanel = "ExternalModeration";
                    PerformSave(false, false, false, true, "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER"); break;
                case "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave":
                    this.ActiveTabPanel = "ExternalModeration";
                    PerformSave(false, false, false, true, "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER"); break;
                case "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave":
                    this.ActiveTabPanel = "ExternalModeration";
                    PerformSave(false, false, false, true, "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER"); break;
                case "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave":
                    this.ActiveTabPanel = "ExternalModeration";
                    PerformSave(false, false, false, true, "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER"); break;
                case "ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave":
                    this.ActiveTabPanel = "ExternalModeration";
                    PerformSave(false, false, false, true, "ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE"); break;
                case "ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave":
                    this.ActiveTabPanel = "ExternalModeration";
                    PerformSave(false, false, false, true, "ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE"); break;
                case "ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave":
                    this.ActiveTabPanel = "ExternalModeration";
                    PerformSave(false, false, false, true, "ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE"); break;
                case "ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave":
                    this.ActiveTabPanel = "ExternalModeration";
                    PerformSave(false, false, false, true, "ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS"); break;
                // Like the internal final save, this passes an empty string instead of a part
                // name.
                case "ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration":
                    this.ActiveTabPanel = "ExternalModeration";
                    PerformSave(false, false, false, true, ""); break;
                    //****************************External Moderation End************************************//
            }
        }
    }
    /// <summary>
    /// Opens the image-upload modal through a startup script that runs after the partial or full
    /// postback. The script is registered even when the sender is not a LinkButton, in which case
    /// the Session values from an earlier click stay in place.
    /// </summary>
    protected void surfaceImageEdit_Click(object sender, EventArgs e)
    {
        //We need to ensure that the correct identifiers are stored
        if (sender is LinkButton)
        {
            LinkButton myButton = (LinkButton)sender;
            // The item and field ids come from the link's data attributes and are kept in Session
            // so a later request from the modal can find them. A missing attribute stores null.
            this.Session["surfaceImageItemId"] = myButton.Attributes["data-id"];
            this.Session["surfaceImageFieldId"] = myButton.Attributes["data-fieldId"];
        }
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "modImageUpload", "$('#modImageUpload').modal();", true);
    }
    protected void surfaceActionButton_Click(object sender, EventArgs e)
    {
        // The field name is the button ID minus its first three characters. For example,
        // "btnAddress" gives "Address". An ID shorter than three characters throws.
        string fieldName = ((Button)sender).ID.Substring(3);

        // Every field with that name is processed, and each field's action record is fetched by
        // id. Index 0 is read without a check, so a field with no matching action throws.
        foreach (oSurfaceField myField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", fieldName, "", "pal_"))
        {
            // Only fields whose action is "Copy" do anything. Other actions are skipped.
            if (((oSurfaceAction)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", myField.action.ToString(), "", "pal_")[0]).action == "Copy")
            {
                string fieldToFill = myField.surfaceFieldName;
                // The field's stored type id is turned into the FieldType enum, which picks how
                // the value is written into the target control.
                pNums.FieldType myCurrentFieldType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), myField.surfaceFieldTypeId);
                oSurfaceField mySourceField = (oSurfaceField)xData.GetTypedByCriteriaSpecific("recId",typeof(oSurfaceField),"recId",myField.actionSource.ToString(),"","pal_")[0];
                // If the source field lives on another surface and this form is a child surface,
                // the value is read from the data saved for the parent item. In every other case,
                // including a source on another surface when this is not a child, the value is
                // read from a control on this form named after the source field.
                if (mySourceField.surfaceId != myField.surfaceId && this.IsChildSurface)
                {
                    // The criteria pair two columns with two comma-joined values, for example
                    // "17,305" for parent item 17 and source field 305. Only row 0 is used.
                    System.Collections.ArrayList mySourceFieldDataList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldId",
                        base.ParentSurfaceItemId + "," + mySourceField.recId.ToString(), "", "pal_");
                    // If the parent has no saved value for the source field, this field is skipped
                    // and the loop moves on to the next one.
                    if (mySourceFieldDataList == null || mySourceFieldDataList.Count == 0)
                        continue;
                    oSurfaceFieldData mySourceFieldData = (oSurfaceFieldData)mySourceFieldDataList[0];
                    switch (myCurrentFieldType)
                    {
                        // File uploads are never copied.
                        case pNums.FieldType.FileUpload:
                            break;
                        // Text and permission fields take the stored text value, and number fields
                        // take the numeric value as text. Each write only happens when the target
                        // control exists, and it is cast to TextBox.
                        case pNums.FieldType.Text:
                            if (base.pnlSurfaceForm.FindControl(fieldToFill) != null && base.pnlSurfaceForm.FindControl(fieldToFill) != null)
                                ((TextBox)base.pnlSurfaceForm.FindControl(fieldToFill)).Text = mySourceFieldData.surfaceFieldValueChar;
                            break;
                        case pNums.FieldType.Number:
                            if (base.pnlSurfaceForm.FindControl(fieldToFill) != null && base.pnlSurfaceForm.FindControl(fieldToFill) != null)
                                ((TextBox)base.pnlSurfaceForm.FindControl(fieldToFill)).Text = mySourceFieldData.surfaceFieldValueNum.ToString();
                            break;
                        case pNums.FieldType.Decimal:
                            if (base.pnlSurfaceForm.FindControl(fieldToFill) != null && base.pnlSurfaceForm.FindControl(fieldToFill) != null)
                                ((TextBox)base.pnlSurfaceForm.FindControl(fieldToFill)).Text = utils.returnFormattedDecimal(Convert.ToString(mySourceFieldData.surfaceFieldValueDecimal), false);
                            break;
                        case pNums.FieldType.Date:
                            if (base.pnlSurfaceForm.FindControl(fieldToFill) != null && base.pnlSurfaceForm.FindControl(fieldToFill) != null)
                                ((TextBox)base.pnlSurfaceForm.FindControl(fieldToFill)).Text = mySourceFieldData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                            break;
                        case pNums.FieldType.Permission:
                            if (base.pnlSurfaceForm.FindControl(fieldToFill) != null && base.pnlSurfaceForm.FindControl(fieldToFill) != null)
                                ((TextBox)base.pnlSurfaceForm.FindControl(fieldToFill)).Text = mySourceFieldData.surfaceFieldValueChar;
                            break;
                        case pNums.FieldType.QualificationSelection:
                            // The counter counts every part, including skipped short ones, so it
                            // always equals the part's position in the split. For example, a part
                            // "[2]Maths" read second has position character "2" and the value
                            // "Maths".
                            int myControlCounter = 0;
                            // A stored qualification value holds several parts joined by "~|~". In
                            // each part the second character is the part's position and the value
                            // starts at the fourth character. Any part shorter than that is
                            // skipped.
                            foreach (string qualSelection in mySourceFieldData.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None))
                            {
                                myControlCounter++;
                                if (qualSelection.Length < 3)
                                    continue;
                                // When the setup code is "STUD-1", the second part goes into a
                                // dropdown named field + "2dd". It is selected only if the list
                                // already has that value, and its position character is not
                                // checked.
                                if (myControlCounter == 2 && handler.ReturnSetup(false).code == "STUD-1")
                                {
                                    DropDownList myDDList = ((DropDownList)base.pnlSurfaceForm.FindControl(fieldToFill + myControlCounter.ToString() + "dd"));
                                    if (myDDList != null && myDDList.Items.FindByValue(qualSelection.Substring(3)) != null)
                                        myDDList.SelectedValue = qualSelection.Substring(3);
                                }
                                else
                                {
                                    // Other parts go into the text box named field + position.
                                    // They are written only when the text box exists and the
                                    // part's position character matches the counter, so a
                                    // misplaced part is ignored.
                                    TextBox myTextBox = ((TextBox)base.pnlSurfaceForm.FindControl(fieldToFill + myControlCounter));
                                    if  (myTextBox != null && qualSelection.Substring(1,1) == myControlCounter.ToString())
                                        myTextBox.Text = qualSelection.Substring(3);
                                }
                            }
                            break;
                    }
                }
                else
                {
                    // Only the source field's name is needed here, because the value is read from
                    // the control with that name on this form.
                    string sourceFieldName = ((oSurfaceField)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", myField.actionSource.ToString(), "", "pal_")[0]).surfaceFieldName;
                    switch (myCurrentFieldType)
                    {
                        case pNums.FieldType.FileUpload:
                            break;
                        //Single textboxes
                        case pNums.FieldType.Text:
                        case pNums.FieldType.Number:
                        case pNums.FieldType.Decimal:
                        case pNums.FieldType.Date:
                        case pNums.FieldType.Permission:
                            // All five single-box types are copied as raw Text, with no
                            // reformatting, and only when both the target and source controls
                            // exist.
                            if (base.pnlSurfaceForm.FindControl(fieldToFill) != null && base.pnlSurfaceForm.FindControl(sourceFieldName) != null)
                                ((TextBox)base.pnlSurfaceForm.FindControl(fieldToFill)).Text = ((TextBox)base.pnlSurfaceForm.FindControl(sourceFieldName)).Text;
                            break;
                        case pNums.FieldType.QualificationSelection:
                            // A qualification selection has six sub-controls, suffixed 1 to 6
                            // after the field name. Each one is copied from source to target only
                            // when both are found.
                            TextBox myTextBox1 = ((TextBox)base.pnlSurfaceForm.FindControl(sourceFieldName + "1"));
                            TextBox myTextBox2 = ((TextBox)base.pnlSurfaceForm.FindControl(fieldToFill + "1"));
                            if (myTextBox2 != null && myTextBox1 != null)
                                myTextBox2.Text = myTextBox1.Text;
                            // When the setup code is "STUD-1", position 2 is a dropdown.
                            // SelectedIndex is copied rather than the value, so both lists must
                            // hold the same items in the same order for the copy to show the same
                            // choice.
                            if (handler.ReturnSetup(false).code == "STUD-1")
                            {
                                DropDownList myDDList1 = ((DropDownList)base.pnlSurfaceForm.FindControl(sourceFieldName + "2dd"));
                                DropDownList myDDList2 = ((DropDownList)base.pnlSurfaceForm.FindControl(fieldToFill + "2dd"));
                                if (myDDList2 != null && myDDList1 != null)
                                    myDDList2.SelectedIndex = myDDList1.SelectedIndex;
                            }
                            else
                            {
                                // For other setup codes, position 2 is a plain text box and is
                                // copied the same way as the others.
                                TextBox myTextBox3 = ((TextBox)base.pnlSurfaceForm.FindControl(sourceFieldName + "2"));
                                TextBox myTextBox4 = ((TextBox)base.pnlSurfaceForm.FindControl(fieldToFill + "2"));
                                if (myTextBox4 != null && myTextBox3 != null)
                                    myTextBox4.Text = myTextBox3.Text;
                            }
                            TextBox myTextBox5 = ((TextBox)base.pnlSurfaceForm.FindControl(sourceFieldName + "3"));
                            TextBox myTextBox6 = ((TextBox)base.pnlSurfaceForm.FindControl(fieldToFill + "3"));
                            if (myTextBox6 != null && myTextBox5 != null)
                                myTextBox6.Text = myTextBox5.Text;
                            TextBox myTextBox7 = ((TextBox)base.pnlSurfaceForm.FindControl(sourceFieldName + "4"));
                            TextBox myTextBox8 = ((TextBox)base.pnlSurfaceForm.FindControl(fieldToFill + "4"));
                            if (myTextBox8 != null && myTextBox7 != null)
                                myTextBox8.Text = myTextBox7.Text;
                            TextBox myTextBox9 = ((TextBox)base.pnlSurfaceForm.FindControl(sourceFieldName + "5"));
                            TextBox myTextBox10 = ((TextBox)base.pnlSurfaceForm.FindControl(fieldToFill + "5"));
                            if (myTextBox10 != null && myTextBox9 != null)
                                myTextBox10.Text = myTextBox9.Text;
                            TextBox myTextBox11 = ((TextBox)base.pnlSurfaceForm.FindControl(sourceFieldName + "6"));
                            TextBox myTextBox12 = ((TextBox)base.pnlSurfaceForm.FindControl(fieldToFill + "6"));
                            if (myTextBox12 != null && myTextBox11 != null)
                                myTextBox12.Text = myTextBox11.Text;
                            break;
                    }
                }
            }
        }
    }
}
