/*
 * Builds and stores an examination document pack from the form's controls, and prepares the form
 * when it is shown. SaveSurfaceFormCustom copies each compliance choice, remark and revision into
 * an oExaminationDocumentPack and writes fixed progress-save labels. It then updates the row or
 * inserts a new one through xData under the "publ_" prefix. After that it lets each active control
 * field on the surface save its own data, or queues client script for a BodyMap.
 * PerformCustomPopulateAddOn locks the pack code and revision, derives both from the parent
 * surface item's records, and saves a brand-new item at once. Both methods share Entity, IsClone,
 * SurfaceAppItem and base.ParentSurfaceItemId, and both log any exception and redirect to /error.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Configuration;
using Telerik.Web.UI;

using framework_business;
using framework_library;
using userType = framework_business.pNums.userType;

public partial class controls_surface_custom_ExaminationDocumentPack_form : ISurfaceBase
{
    /// <summary>
    /// Returns true when xData reports that the pack row was updated, or when an insert hands back
    /// a positive recId. createParentSurfaceItem is not read here. _surfaceItem is passed by ref,
    /// so the userLink set at the end reaches the caller. success reflects only the pack row: if
    /// the field loop throws afterwards, the error is logged but success keeps the value it already
    /// had.
    /// </summary>
    private bool SaveSurfaceFormCustom(ref oSurfaceItem _surfaceItem, ref bool createParentSurfaceItem)
    {
        bool success = false;
        try
        {
            // Runs the add-on hook before anything else is read; its returned flag is ignored
            // here.
            PerformCustomSaveAddOn(_surfaceItem);
            // The current user is fetched now but used only at the end, to decide on userLink.
            oUser _user = handler.ReturnUser();

            oExaminationDocumentPack _form = new oExaminationDocumentPack();
            // An existing Entity is updated in place, which keeps its recId and any fields this
            // form does not set. Without an Entity, or for a clone (whose Entity is the original's
            // row), a new pack is created and gets its recId on insert.
            if (Entity != null && !IsClone)
                _form = (oExaminationDocumentPack)Entity;
            

            // These links tie the pack to its surface item and to the parent item.
            // PerformCustomPopulateAddOn uses the same parent id to count active packs and to find
            // the authoring record. Setting isActive to true is what makes this pack count toward
            // the next revision number.
            _form.itemID = _surfaceItem.recId;
            _form.surfaceId = _surfaceItem.surfaceId;
            _form.isActive = true;
            _form.ParentSurfaceItemId = base.ParentSurfaceItemId;
            // The pack code is read from the disabled text box that PerformCustomPopulateAddOn
            // filled, so the code computed there is what gets stored.
            _form.DocumentPackInformation_DocumentPack = DocumentPackInformation_DocumentPack.Text;

            // Each compliance dropdown is copied only when something is selected. With no
            // selection, an updated Entity keeps its earlier value and a new pack keeps the
            // field's default. A selection of "2" stores the integer 2, so the list values must be
            // numeric text for int.Parse.
            if (ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance.SelectedValue != string.Empty)
                _form.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance = int.Parse(ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance.SelectedValue);

            if (ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance.SelectedValue != string.Empty)
                _form.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance = int.Parse(ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance.SelectedValue);

            if (ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance.SelectedValue != string.Empty)
                _form.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance = int.Parse(ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance.SelectedValue);

            if (InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance.SelectedValue != string.Empty)
                _form.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance = int.Parse(InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance.SelectedValue);

            if (InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance.SelectedValue != string.Empty)
                _form.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance = int.Parse(InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance.SelectedValue);

            if (InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance.SelectedValue != string.Empty)
                _form.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance = int.Parse(InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance.SelectedValue);

            // The revision is set by PerformCustomPopulateAddOn; an empty box leaves the stored
            // revision unchanged.
            if (DocumentPackInformation_Revision.Text != string.Empty)
                _form.DocumentPackInformation_Revision = int.Parse(DocumentPackInformation_Revision.Text);

            // The progress-save and save-moderation fields are fixed labels, written the same way
            // on every save and never taken from user input.
            _form.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ProgressSave = "IM - CRITERION 1: Progress Save";
            _form.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ProgressSave = "IM - CRITERION 8: Progress Save";
            _form.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ProgressSave = "IM - CRITERION 11: Progress Save";
            _form.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION12SaveModeration = "Save Moderation";
            _form.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave = "EM - CRITERION 1: Progress Save";
            _form.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave = "EM - CRITERION 8: Progress Save";
            _form.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave = "EM - CRITERION 11: Progress Save";
            _form.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration = "Save Moderation";



            if (InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance.SelectedValue != string.Empty)
                _form.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance = int.Parse(InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance.SelectedValue);

            if (InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance.SelectedValue != string.Empty)
                _form.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance = int.Parse(InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance.SelectedValue);

            // Remark text boxes are copied without a check, unlike the dropdowns, so clearing a
            // box stores an empty string over the earlier remark.
            _form.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS = InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS.Text;

            if (ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance.SelectedValue != string.Empty)
                _form.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance = int.Parse(ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance.SelectedValue);

            if (ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance.SelectedValue != string.Empty)
                _form.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance = int.Parse(ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance.SelectedValue);

            _form.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS = ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS.Text;

            if (ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary.SelectedValue != string.Empty)
                _form.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary = int.Parse(ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary.SelectedValue);

            if (InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary.SelectedValue != string.Empty)
                _form.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary = int.Parse(InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary.SelectedValue);

            // The reason texts for both compliance summaries are also copied as they stand, empty
            // or not.
            _form.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason = InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason.Text;
            _form.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason = ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason.Text;
            _form.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave = "EM - CRITERION 9: Progress Save";
            _form.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave = "EM - CRITERION 2: Progress Save";
            _form.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ProgressSave = "IM - CRITERION 9: Progress Save";
            _form.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ProgressSave = "IM - CRITERION 2: Progress Save";



            if (ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance.SelectedValue != string.Empty)
                _form.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance = int.Parse(ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance.SelectedValue);

            if (ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance.SelectedValue != string.Empty)
                _form.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance = int.Parse(ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance.SelectedValue);

            if (InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance.SelectedValue != string.Empty)
                _form.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance = int.Parse(InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance.SelectedValue);

            if (InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance.SelectedValue != string.Empty)
                _form.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance = int.Parse(InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance.SelectedValue);

            _form.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ProgressSave = "IM - CRITERION 10: Progress Save";
            _form.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave = "EM - CRITERION 10: Progress Save";
            _form.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ProgressSave = "IM - CRITERION 3: Progress Save";
            _form.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave = "EM - CRITERION 3: Progress Save";



            if (InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance.SelectedValue != string.Empty)
                _form.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance = int.Parse(InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance.SelectedValue);

            if (ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance.SelectedValue != string.Empty)
                _form.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance = int.Parse(ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance.SelectedValue);

            _form.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave = "EM - CRITERION 4: Progress Save";
            _form.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ProgressSave = "IM - CRITERION 4: Progress Save";



            if (ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance.SelectedValue != string.Empty)
                _form.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance = int.Parse(ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance.SelectedValue);

            if (InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance.SelectedValue != string.Empty)
                _form.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance = int.Parse(InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance.SelectedValue);

            _form.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ProgressSave = "IM - CRITERION 5: Progress Save";
            _form.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave = "EM - CRITERION 5: Progress Save";



            if (InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance.SelectedValue != string.Empty)
                _form.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance = int.Parse(InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance.SelectedValue);

            if (ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance.SelectedValue != string.Empty)
                _form.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance = int.Parse(ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance.SelectedValue);

            _form.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave = "EM - CRITERION 6: Progress Save";
            _form.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ProgressSave = "IM - CRITERION 6: Progress Save";



            if (ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance.SelectedValue != string.Empty)
                _form.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance = int.Parse(ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance.SelectedValue);

            if (InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance.SelectedValue != string.Empty)
                _form.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance = int.Parse(InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance.SelectedValue);

            _form.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ProgressSave = "IM - CRITERION 7: Progress Save";
            _form.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave = "EM - CRITERION 7: Progress Save";
            // A positive recId means the row exists, so it is updated by recId. Otherwise
            // SaveTyped inserts the row and returns the new recId, which is written back onto
            // _form. The insert counts as a success only when that id is above zero.
            if (_form.recId > 0)
                success = xData.UpdateTyped("recId", _form.recId.ToString(), typeof(oExaminationDocumentPack), _form, "publ_", false);
            else
            {
                _form.recId = xData.SaveTyped("recId", typeof(oExaminationDocumentPack), _form, "publ_", false);
                if (_form.recId > 0)
                    success = true;
            }
            // Loads the surface's active fields of the control type, in sequence order, from the
            // "pal_" tables. The criteria names and values are comma-joined and matched by
            // position: for surfaceId 5 the values read "5,", then the control type number, then
            // ",1".
            foreach(oSurfaceField _item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", _surfaceItem.surfaceId + "," + surfaceFieldType.control + ",1", "sequence", "pal_", false))
            {
                // _controlData carries the field, surface and item ids; each control adds its own
                // values in SaveControlData.
                oSurfaceFieldData _controlData = new oSurfaceFieldData();
                _controlData.surfaceFieldID = _item.recId;
                _controlData.surfaceId = _surfaceItem.surfaceId;
                _controlData.surfaceItemId = _surfaceItem.recId;
                string module = string.Empty;
                string controlName = string.Empty;
                // controlledValue holds the recId of the field's module. If several modules match,
                // the last one sets module and controlName. If none match, both stay empty, and
                // the field is not treated as a BodyMap.
                foreach (oModule _module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", _item.controlledValue, "", "pal_", false))
                {
                    module = _module.module;
                    // The control's ID on this form must equal the module's objectName followed by
                    // the field name, or FindControl will not find it.
                    controlName = _module.objectName + _item.surfaceFieldName;
                }
                // A BodyMap saves through client script: a startup script calls formSaveClick with
                // the item and field ids. Each BodyMap field registers under its own key built
                // from "formSaveClick" and the field id, so every one is emitted.
                if (module == "BodyMap")
                {
                    // These ids are put straight into the script text, giving a call such as
                    // formSaveClick(12,34); for item 12 and field 34.
                    string ParentSurfaceItemId = _controlData.surfaceItemId.ToString();
                    string SurfaceFieldID = _controlData.surfaceFieldID.ToString();
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "formSaveClick" + SurfaceFieldID, "formSaveClick(" + ParentSurfaceItemId + "," + SurfaceFieldID + ");", true);
                }
                else
                {
                    // The control is typed dynamic, so any control that has a SaveControlData
                    // method taking a ref oSurfaceFieldData works. The call is bound at run time,
                    // and a control without that method throws, which lands in the catch below. A
                    // control that is not found is skipped.
                    dynamic control = FindControl(controlName);
                    if (control != null)
                        control.SaveControlData(ref _controlData);
                }
            }
            
            // The item is linked to the user only when SurfaceApp.linkUser is on and the current
            // user is of the client type.
            if (SurfaceApp.linkUser && _user.userType == (int)userType.client)
                _surfaceItem.userLink = _user.recId;
        }
        catch (Exception ex)
        {
            // The error is logged with this method's name. The redirect passes false, so the
            // response is not ended and the method still returns success.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }

        return success;
    }

    /// <summary>
    /// Prepares the pack fields before the user sees them. It fills in a revision number and a pack
    /// code when they are missing, then saves a new item straight away.
    /// </summary>
    private void PerformCustomPopulateAddOn()
    {

        try
        {
            // ReturnSetup is called only for its side effects; its result is not kept.
            handler.ReturnSetup();
            // Both fields are derived here, so users cannot edit them.
            DocumentPackInformation_DocumentPack.Enabled = false;
            DocumentPackInformation_Revision.Enabled = false;
            int count = 0;
            // A revision of "0" means none has been given yet. It becomes the count of active
            // packs under the same parent plus one: with 2 such packs, the revision is 3. Any
            // other revision text is parsed so the pack code below can use it.
            if (DocumentPackInformation_Revision.Text == "0")
            {
                // The count query returns one row. If its value fails TryParse, count stays 0, and
                // the revision becomes 1.
                foreach (DataRow dr in xData.GetCustomTypedTable("Select Count (*) FROM publ_ExaminationDocumentPack where ParentSurfaceItemId = " + base.ParentSurfaceItemId + " AND isActive = 1 ", false).Rows)
                {
                    int.TryParse((dr[0].ToString()), out count);
                }
                count++;
                DocumentPackInformation_Revision.Text = count.ToString();
            }
            else
            {
                count = int.Parse(DocumentPackInformation_Revision.Text);
            }

            // A code is built only while the box is empty, so a pack that already has one keeps
            // it.
            if (DocumentPackInformation_DocumentPack.Text == string.Empty)
            {
                string aCode = string.Empty;
                // The authoring record is found through the parent item id. With several matches,
                // the parts of each record are appended to the same string, and the last pass sets
                // the box. With none, the box stays empty.
                foreach (oExaminationAuthoringandModeration _authorAndMod in xData.GetTypedByCriteriaSpecific("recId", typeof(oExaminationAuthoringandModeration), "itemID", base.ParentSurfaceItemId.ToString(), "", "publ_", false))
                {
                    // The year part of the code comes from the Year of the subject information
                    // date.
                    aCode = aCode + _authorAndMod.SubjectOverview_SubjectInformation_Year.Year.ToString() + "-";
                    foreach (oSurfaceLookup _subTerm in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _authorAndMod.SubjectOverview_SubjectInformation_Type.ToString(), "", "pal_", false))
                    {
                        // The term lookup is compared in lower case: "Year-End" gives Y, and any
                        // other term gives S.
                        if (_subTerm.display.ToLower() == "year-end")
                            aCode = aCode + "Y-";
                        else
                            aCode = aCode + "S-";
                    }
                    foreach (oSurfaceLookup _subGrade in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _authorAndMod.SubjectOverview_SubjectInformation_Level.ToString(), "", "pal_", false))
                    {
                        // Grades 8 to 12 map to G8 up to G12; any other grade text gives G0.
                        if (_subGrade.display.ToLower() == "grade 12")
                            aCode = aCode + "G12-";
                        else if (_subGrade.display.ToLower() == "grade 11")
                            aCode = aCode + "G11-";
                        else if (_subGrade.display.ToLower() == "grade 10")
                            aCode = aCode + "G10-";
                        else if (_subGrade.display.ToLower() == "grade 9")
                            aCode = aCode + "G9-";
                        else if (_subGrade.display.ToLower() == "grade 8")
                            aCode = aCode + "G8-";
                        else
                            aCode = aCode + "G0-";
                    }
                    foreach (oSurfaceLookup _subPaper in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _authorAndMod.SubjectOverview_SubjectInformation_Paper.ToString(), "", "pal_", false))
                    {
                        // Papers 1 to 6 map to P1 up to P6; any other paper text gives P0.
                        if (_subPaper.display.ToLower() == "paper 1")
                            aCode = aCode + "P1-";
                        else if (_subPaper.display.ToLower() == "paper 2")
                            aCode = aCode + "P2-";
                        else if (_subPaper.display.ToLower() == "paper 3")
                            aCode = aCode + "P3-";
                        else if (_subPaper.display.ToLower() == "paper 4")
                            aCode = aCode + "P4-";
                        else if (_subPaper.display.ToLower() == "paper 5")
                            aCode = aCode + "P5-";
                        else if (_subPaper.display.ToLower() == "paper 6")
                            aCode = aCode + "P6-";
                        else
                            aCode = aCode + "P0-";
                    }
                        
                    // The subject code and the revision finish the pack code. A year-end, grade
                    // 12, paper 1 record with subject code MATH and count 3 gives the year
                    // followed by -Y-G12-P1-MATH-Rev3.
                    aCode = aCode + _authorAndMod.SubjectOverview_SubjectInformation_SubjectCode + "-";
                    aCode = aCode + "Rev" + count;
                    DocumentPackInformation_DocumentPack.Text = aCode;
                }
            }

            // A new surface item (none yet, as after New, or one without a recId) is saved straight
            // away so that it gets a recId before the user edits it. The revision and pack code
            // worked out above are stored by that save.
            if(SurfaceAppItem == null || SurfaceAppItem.recId == 0)
            {
                // PerformSave stores the item together with the revision and pack code now held in
                // the controls.
                PerformSave();
            }

        }
        catch (Exception ex)
        {
            // Logged and redirected the same way as a save error; the form keeps whatever values
            // were set before the failure.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// A hook that runs before the pack is built in SaveSurfaceFormCustom. It only calls
    /// ReturnSetup, and SaveSurfaceFormCustom does not read the flag it returns.
    /// </summary>
    private bool PerformCustomSaveAddOn(oSurfaceItem _surfaceItem)
    {
        bool success = false;
        try
        {
            handler.ReturnSetup();
            
        }
        catch (Exception ex)
        {
            // Any error in the hook is logged and redirected without ending the response, so the
            // save that called it goes on.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        return success;
    }
    
}
