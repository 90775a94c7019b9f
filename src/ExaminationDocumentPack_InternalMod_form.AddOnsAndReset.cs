/*
 * Fills in and locks the document pack name and revision on an internal-moderation form for an
 * examination document pack, shows or hides its editing controls by the current user's role, and
 * fills the moderation summary. On load, PerformCustomPopulateAddOn numbers a new pack from the
 * count of active sibling packs under the same parent, builds the pack name from the parent paper
 * record and its lookups, calls SetState, saves a new item so Entity exists, and then writes the
 * summary label. ResetControls walks the surface field table and returns each field's control to
 * an empty or default value by field type. RefreshControls passes each control-type field to
 * SetSurfaceControlState. Each method with a try block logs failures through the shared exception
 * handler and redirects to /error.
 */
using System;
using System.Linq;
using System.Web;
using framework_business;
using framework_library;
using System.Data;
using Telerik.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Reflection;
using exam_business;
using static exam_business.examNums;

public partial class controls_surface_custom_ExaminationDocumentPack_InternalMod_form : ISurfaceBase {

    #region Page_Load

    /// <summary>
    /// Load-time add-on that fills the derived fields, applies role-based visibility, makes sure
    /// the item has a record, and builds the summary; the steps must run in this order, because the
    /// save needs the filled fields and the summary needs Entity.
    /// </summary>
    private void PerformCustomPopulateAddOn() {
        try {
            handler.ReturnSetup(false);
            handler.ReturnUser();

            // Both values are derived below, so the boxes are locked before they are filled.
            DocumentPackInformation_DocumentPack.Enabled = false;
            DocumentPackInformation_Revision.Enabled = false;

            // The revision feeds both the revision box and the "Rev" suffix of the name, so the
            // else branch must also turn the existing text into a number.
            int nextRevision = 0;
            // A revision of "0" (or an empty box, as the field-data path leaves a new pack's) marks
            // a pack that has not been numbered yet. It takes the count of active packs under the
            // same parent plus one, so with two active siblings it becomes 3.
            if (DocumentPackInformation_Revision.Text == "0" || DocumentPackInformation_Revision.Text == string.Empty) {
                DataTable parentItemCount = xData.GetCustomTypedTable("Select Count (*) FROM publ_ExaminationDocumentPack where ParentSurfaceItemId = " + ParentSurfaceItemId + " AND isActive = 1 ", false);

                foreach (DataRow row in parentItemCount.Rows) {
                    // The count query yields a single row, so the loop reads one value; an empty
                    // table or unparsable text leaves 0 here, which becomes revision 1.
                    int.TryParse(row[0].ToString(), out nextRevision);
                }

                nextRevision++;
                DocumentPackInformation_Revision.Text = nextRevision.ToString();
            } else {
                // int.Parse throws on non-numeric text such as "2a", which sends control to the
                // catch block and the error redirect.
                nextRevision = int.Parse(DocumentPackInformation_Revision.Text);
            }

            // A name is built only while the box is empty, so an existing name is kept even when
            // the revision changes.
            if (DocumentPackInformation_DocumentPack.Text == string.Empty) {
                string documentPackName = string.Empty;
                // Parts are appended in this order: year, type, level, paper, subject code,
                // revision; a year-end Grade 12 Paper 2 record with subject code ABC at revision 3
                // gives "<year>-Y-G12-P2-ABC-Rev3".
                foreach (oExaminationAuthoringandModeration PaperMod in xData.GetTypedByCriteriaSpecific("recId", typeof(oExaminationAuthoringandModeration), "itemID", ParentSurfaceItemId.ToString(), "", "publ_", false)) {
                    documentPackName += PaperMod.SubjectOverview_SubjectInformation_Year.Year.ToString() + "-";

                    // A lookup that returns no row adds no segment, so the name can miss a part
                    // instead of getting a fallback letter.
                    foreach (oSurfaceLookup subType in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", PaperMod.SubjectOverview_SubjectInformation_Type.ToString(), "", "pal_", false)) {
                        // Comparisons are made on lower-cased text, so "Year-End" also matches;
                        // every other type gives "S-".
                        if (subType.display.ToLower() == "year-end") {
                            documentPackName += "Y-";
                        } else {
                            documentPackName += "S-";
                        }
                    }

                    foreach (oSurfaceLookup level in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", PaperMod.SubjectOverview_SubjectInformation_Level.ToString(), "", "pal_", false)) {
                        // Only Grade 8 to Grade 12 map to their own codes; any other level text
                        // gives "G0-".
                        if (level.display.ToLower() == "grade 12") {
                            documentPackName += "G12-";
                        } else if (level.display.ToLower() == "grade 11") {
                            documentPackName += "G11-";
                        } else if (level.display.ToLower() == "grade 10") {
                            documentPackName += "G10-";
                        } else if (level.display.ToLower() == "grade 9") {
                            documentPackName += "G9-";
                        } else if (level.display.ToLower() == "grade 8") {
                            documentPackName += "G8-";
                        } else {
                            documentPackName += "G0-";
                        }
                    }

                    foreach (oSurfaceLookup paper in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", PaperMod.SubjectOverview_SubjectInformation_Paper.ToString(), "", "pal_", false)) {
                        // Only Paper 1 to Paper 6 map to their own codes; any other paper text
                        // gives "P0-".
                        if (paper.display.ToLower() == "paper 1") {
                            documentPackName += "P1-";
                        } else if (paper.display.ToLower() == "paper 2") {
                            documentPackName += "P2-";
                        } else if (paper.display.ToLower() == "paper 3") {
                            documentPackName += "P3-";
                        } else if (paper.display.ToLower() == "paper 4") {
                            documentPackName += "P4-";
                        } else if (paper.display.ToLower() == "paper 5") {
                            documentPackName += "P5-";
                        } else if (paper.display.ToLower() == "paper 6") {
                            documentPackName += "P6-";
                        } else {
                            documentPackName += "P0-";
                        }
                    }

                    documentPackName += PaperMod.SubjectOverview_SubjectInformation_SubjectCode + "-";
                    
                    // The revision is the last part, so the name has no trailing dash.
                    documentPackName += "Rev"+ nextRevision;

                    // The name is written inside the loop; if no parent record matches, the box
                    // stays empty.
                    DocumentPackInformation_DocumentPack.Text = documentPackName;
                }
            }



            // Only Examination_Manager turns the editing controls on; the other listed roles turn
            // them off.
            if (CurrentRole > 0) {
                switch ((SubjectResourceRole)CurrentRole) {
                    case examNums.SubjectResourceRole.Quality_Assurer:
                        SetState(false);
                        break;
                    case examNums.SubjectResourceRole.Administrator:
                        SetState(false);
                        break;
                    case examNums.SubjectResourceRole.Examination_Manager:
                        SetState(true);
                        break;
                    case examNums.SubjectResourceRole.Internal_Moderator:
                        SetState(false);
                        break;
                    case examNums.SubjectResourceRole.Contractor:
                        SetState(false);
                        break;
                    // A positive role not listed here leaves the controls in whatever state they
                    // already have.
                    default:
                        break;

                }
            } else {
                // A role of zero or less is treated as no role and hides the editing controls.
                SetState(false);
            }
            // A new item (none yet, as New leaves it, or one without a record id) is saved once so
            // it has a record id before sub surfaces and the summary use Entity.
            if (SurfaceAppItem == null || SurfaceAppItem.recId == 0)
                PerformSave(false, false, false, false, "");
            // sub surfaces

            if (Entity != null) {
                // The summary below is built only once the item exists, which the save above
                // ensures for new items.
                oExaminationDocumentPack documentPack = (oExaminationDocumentPack)Entity;


                //«INTERNAL_MODERATION_SURFACE_PRELOAD_BASICSI»

                #region INTERNAL_MODERATION_SURFACE_PRELOAD_BASICSI

                foreach (oExaminationAuthoringandModeration PaperMod in xData.GetTypedByCriteriaSpecific("recId", typeof(oExaminationAuthoringandModeration), "itemID", ParentSurfaceItemId.ToString(), "", "publ_", false)) {
                    // Every user whose record id matches the parent's internal moderator gets a
                    // summary; if several match, the last one written is what the label shows.
                    foreach (oUser internalModerator in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "recId", PaperMod.SubjectOverview_SubjectResources_InternalModerator, "", "pal_", true)) {
                        lblModerationSummary.Text = examHandler.ReturnComplianceSummary(Entity, internalModerator, false);
                        // Update is called after each text change so the summary area is
                        // re-rendered with the new label.
                        upInternalModeration_IMMODERATIONSUMMARY.Update();
                    }
                }

                #endregion
            }

            // The main save buttons are hidden for every role; editing goes through the controls
            // that SetState shows or hides.
            btnSave.Visible = false;
            btnSaveDropdown.Visible = false;
        }
        catch (Exception err) {
            // Passing false to Redirect lets the request finish instead of ending it at once, so
            // no ThreadAbortException is raised inside the catch.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    #endregion Page_Load

    #region Page_Init

    protected void Page_Init(object sender, EventArgs e) {

    }

    #endregion Page_Init

    #region Save

    /// <summary>
    /// Save add-on hook; nothing assigns _responseValue after its declaration, so it returns false
    /// on success and on failure.
    /// </summary>
    private bool PerformCustomSaveAddOn(oSurfaceItem _surfaceItem) {
        bool _responseValue = false;
        try {
            handler.ReturnSetup(false);
        }
        catch (Exception err) {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
            Response.Redirect("/error", false);
        }
        return _responseValue;

    }

    //Remove fields from page empty.
    private void ResetControls() {
        // Resets controls by looking them up through naming conventions built from each field
        // row's surfaceFieldName; a missing control is skipped, but a control of an unexpected
        // type makes its cast throw and ends in the error redirect.
        try {

            // Each block filters this field table by surfaceFieldTypeId; Field<int> throws if that
            // column is null in any row.
            EnumerableRowCollection<DataRow> surfaceFields = MainFieldTable.AsEnumerable();

            foreach (DataRow labels in surfaceFields.Where(labels => labels.Field<int>("surfaceFieldTypeId") == (int)pNums.FieldType.Label).ToList()) {
                string ctrlName = labels["surfaceFieldName"].ToString();
                // Read-only field values sit in labels named "lbl" + field name + "Value", not in
                // the field-named control.
                Label lbl = (Label)pnlSurfaceForm.FindControl("lbl" + ctrlName + "Value");
                // we try to find the label, if it is found then we remove data from it
                if (lbl != null) {
                    lbl.Text = string.Empty;
                }
            }

            foreach (DataRow textboxes in surfaceFields.Where(textboxes => textboxes.Field<int>("surfaceFieldTypeId") == (int)pNums.FieldType.Textbox).ToList()) {
                string ctrlName = textboxes["surfaceFieldName"].ToString();
                TextBox tb = (TextBox)pnlSurfaceForm.FindControl(ctrlName);
                // we try to find the textbox, if it is found then we remove data from it
                if (tb != null) {
                    tb.Text = "";
                }
            }

            foreach (DataRow numboxes in surfaceFields.Where(numboxes => numboxes.Field<int>("surfaceFieldTypeId") == (int)pNums.FieldType.NumberBox).ToList()) {

                bool isControlled = false;
                bool.TryParse(numboxes["isControlled"].ToString(), out isControlled);

                string ctrlName = numboxes["surfaceFieldName"].ToString();
                TextBox tb = (TextBox)pnlSurfaceForm.FindControl(ctrlName);
                // we try to find the textbox, if it is found then we remove data from it

                if (tb != null) {

                    // A controlled number box is moved to the next number and locked rather than
                    // cleared: "7" becomes "8", and empty or non-numeric text becomes "1".
                    if (isControlled) {
                        int number = 0;
                        int.TryParse(tb.Text, out number);
                        ++number;

                        tb.Enabled = false;
                        tb.Text = number.ToString();
                    }else
                        tb.Text = "";

                }
            }

            foreach (DataRow decboxes in surfaceFields.Where(decboxes => decboxes.Field<int>("surfaceFieldTypeId") == (int)pNums.FieldType.Decimal).ToList()) {
                string ctrlName = decboxes["surfaceFieldName"].ToString();
                TextBox tb = (TextBox)pnlSurfaceForm.FindControl(ctrlName);
                // we try to find the textbox, if it is found then we remove data from it
                if (tb != null) {
                    tb.Text = "";
                }
            }

            foreach (DataRow piclists in surfaceFields.Where(piclists => piclists.Field<int>("surfaceFieldTypeId") == (int)pNums.FieldType.PickList).ToList()) {

                bool isCustomSource = false;
                bool.TryParse(piclists["isCustomSource"].ToString(), out isCustomSource);


                string ctrlName = piclists["surfaceFieldName"].ToString();
                string ctrlTitle = piclists["surfaceFieldDisplay"].ToString();

                DropDownList picker = (DropDownList)pnlSurfaceForm.FindControl(ctrlName);
                // The optional companion reason box uses the prefix "reason" before the field
                // name.
                TextBox reason = (TextBox)pnlSurfaceForm.FindControl("reason" + ctrlName);

                // we try to find the textbox or remove data from it
                if (reason != null) {
                    reason.Text = "";
                }

                if (picker != null) {

                    // The placeholder entry is chosen by value, "0" first and then ""; if neither
                    // exists, the current selection is left as it is.
                    if (picker.Items.FindByValue("0") != null)
                        picker.SelectedValue = "0";
                    else if (picker.Items.FindByValue("") != null)
                        picker.SelectedValue = "";
                }

            }

            foreach (DataRow mpiclists in surfaceFields.Where(mpiclists => mpiclists.Field<int>("surfaceFieldTypeId") == (int)pNums.FieldType.ListBox).ToList()) {
                string ctrlName = mpiclists["surfaceFieldName"].ToString();
                ListBox mPickList = (ListBox)pnlSurfaceForm.FindControl(ctrlName);

                if (mPickList != null) {
                    mPickList.ClearSelection();
                }
            }

            foreach (DataRow dates in surfaceFields.Where(dates => dates.Field<int>("surfaceFieldTypeId") == (int)pNums.FieldType.Date).ToList()) {
                string ctrlName = dates["surfaceFieldName"].ToString();
                // bool.Parse throws on an empty or non-boolean value, so a date field row needs
                // defaultToCurrent set.
                bool defaultToCurrent = bool.Parse(dates["defaultToCurrent"].ToString());
                string defaultValue = dates["defaultValue"].ToString();
                int dateTypeId = 0;
                int.TryParse(dates["surfaceDateTypeId"].ToString(), out dateTypeId);
                TextBox calendar = (TextBox)pnlSurfaceForm.FindControl(ctrlName);

                if (calendar != null) {
                    string dateFormat = "dd/MM/yyyy";

                    // The format follows the date type: day/month/year by default, full month name
                    // and year for MonthYear, year only for Year.
                    if (dateTypeId == pNums.SurfaceDateType.MonthYear)
                        dateFormat = "MMMM yyyy";
                    else if (dateTypeId == pNums.SurfaceDateType.Year)
                        dateFormat = "yyyy";

                    // DateTime.Now is the server's local time, so the default date follows the
                    // server clock.
                    if (defaultToCurrent)
                        calendar.Text = DateTime.Now.ToString(dateFormat);
                    else {
                        // Without the current-date flag, the stored default text is used as it
                        // stands, with no reformatting.
                        if (defaultValue != "")
                            calendar.Text = defaultValue;
                        else
                            calendar.Text = "";
                    }

                }
            }

            foreach (DataRow boxes in surfaceFields.Where(boxes => boxes.Field<int>("surfaceFieldTypeId") == (int)pNums.FieldType.CheckBox).ToList()) {
                if (boxes["surfaceFieldName"] != null) {
                    string ctrlName = boxes["surfaceFieldName"].ToString();
                    CheckBox checkbox = (CheckBox)pnlSurfaceForm.FindControl(ctrlName);
                    if (checkbox != null) {
                        checkbox.Checked = false;
                    }
                }
            }

            foreach (DataRow radios in surfaceFields.Where(radios => radios.Field<int>("surfaceFieldTypeId") == (int)pNums.FieldType.RadioButtonList).ToList()) {
                if (radios["surfaceFieldName"] != null) {
                    string ctrlName = radios["surfaceFieldName"].ToString();

                    RadioButtonList radioButton = (RadioButtonList)pnlSurfaceForm.FindControl(ctrlName);
                    TextBox reason = (TextBox)pnlSurfaceForm.FindControl("reason" + ctrlName);
                    RequiredFieldValidator reasonRequired = (RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + ctrlName);

                    if (radioButton != null) {
                        // An index of -1 clears the selection; the reason box is cleared and
                        // disabled only when the radio list itself was found.
                        radioButton.SelectedIndex = -1;

                        if (reason != null) {
                            reason.Text = "";
                            reason.Enabled = false;
                        }
                    }

                }
            }

            foreach (DataRow caps in surfaceFields.Where(caps => caps.Field<int>("surfaceFieldTypeId") == (int)pNums.FieldType.CapsText).ToList()) {
                string ctrlName = caps["surfaceFieldName"].ToString();
                TextBox tb = (TextBox)pnlSurfaceForm.FindControl(ctrlName);
                // we try to find the textbox, if it is found then we remove data from it
                if (tb != null) {
                    tb.Text = "";
                }
            }

            foreach (DataRow addrFlds in surfaceFields.Where(addrFlds => addrFlds.Field<int>("surfaceFieldTypeId") == (int)pNums.FieldType.AddressLine).ToList()) {
                string ctrlName = addrFlds["surfaceFieldName"].ToString();

                bool isFound = false;
                int line = 0;
                // Address lines are numbered from 1: for "Addr" the loop clears Addr1, Addr2, …
                // and stops at the first missing box or after Addr50.
                do {
                    isFound = false;
                    line = line + 1;
                    TextBox tb = (TextBox)pnlSurfaceForm.FindControl(ctrlName + line);
                    // we try to find the textbox, if it is found then we remove data from it
                    if (tb != null) {
                        tb.Text = "";
                        isFound = true;
                    }
                } while ((isFound == true) && (line < 50));
            }

            foreach (DataRow checkblsts in surfaceFields.Where(checkblsts => checkblsts.Field<int>("surfaceFieldTypeId") == (int)pNums.FieldType.CheckBoxList).ToList()) {
                string ctrlName = checkblsts["surfaceFieldName"].ToString();

                Panel cblPanel = (Panel)pnlSurfaceForm.FindControl(ctrlName);

                if (cblPanel != null) {
                    // Each child of the panel holds a checkbox as its first control, with an
                    // optional text box whose ID is the checkbox ID plus "Text".
                    foreach (Control ctrl in cblPanel.Controls) {
                        if (ctrl != null) {
                            if (ctrl.Controls.Count > 0) {
                                Control c = ctrl.Controls[0];
                                // The exact type is compared, so a subclass of CheckBox in that
                                // position is not reset.
                                if (c.GetType() == typeof(CheckBox)) {
                                    CheckBox cb = (CheckBox)c;
                                    cb.Checked = false;

                                    TextBox tb = (TextBox)ctrl.FindControl(cb.ID + "Text");

                                    if (tb != null) {
                                        tb.Text = "";
                                        tb.Enabled = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            foreach (DataRow imgFlds in surfaceFields.Where(imgFlds => imgFlds.Field<int>("surfaceFieldTypeId") == (int)pNums.FieldType.Image).ToList()) {
                string ctrlName = imgFlds["surfaceFieldName"].ToString();
                HtmlGenericControl ctrl = (HtmlGenericControl)pnlSurfaceForm.FindControl(ctrlName + "Div");

                // we try to find the image container and reset it to the placeholder
                if (ctrl != null) {
                    // Image fields are shown as the background of a div named field name + "Div",
                    // so resetting means putting the placeholder image back.
                    string imageSrc = "/images/placeholder.png";
                    ctrl.Style.Add("background-image", "url(" + imageSrc + ")");
                }
            }
        }
        catch (Exception err) {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    //Set fields to be readonly
    private void RefreshControls(oSurfaceItem _item) {
        // Only rows of the Control field type are passed on, each with the item being refreshed
        // and a null third argument.
        try {
            EnumerableRowCollection<DataRow> surfaceFields = MainFieldTable.AsEnumerable();

            foreach (DataRow ctrlFlds in surfaceFields.Where(ctrlFlds => ctrlFlds.Field<int>("surfaceFieldTypeId") == (int)pNums.FieldType.Control).ToList()) {
                SetSurfaceControlState(_item, ctrlFlds, null);
            }

        }
        catch (Exception err) {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    #endregion Save

    #region Custom_Functions

    /// <summary>
    /// Shows or hides as one set the save group, every new-child button for the criteria feedback
    /// and evidence tables, and every per-criterion progress-save and final save-moderation
    /// control, so a role sees either all of them or none.
    /// </summary>
    private void SetState(bool enable) {

        saveGroup.Visible = enable;

        btnNewChild_3062_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ComplianceFeedback.Visible = enable;
        btnNewChild_3063_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ComplianceFeedback.Visible = enable;
        btnNewChild_3064_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirementsTable.Visible = enable;
        btnNewChild_3065_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ComplianceFeedback.Visible = enable;
        btnNewChild_3066_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ComplianceFeedback.Visible = enable;
        btnNewChild_3067_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ComplianceFeedback.Visible = enable;
        btnNewChild_3068_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ComplianceFeedback.Visible = enable;
        btnNewChild_3069_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ComplianceFeedback.Visible = enable;
        btnNewChild_3070_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ComplianceFeedback.Visible = enable;
        btnNewChild_3071_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ComplianceFeedback.Visible = enable;
        btnNewChild_3072_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ComplianceFeedback.Visible = enable;
        btnNewChild_3073_InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ComplianceFeedback.Visible = enable;
        btnNewChild_3074_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirementsTable.Visible = enable;



        InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ProgressSave.Visible = enable;
        InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ProgressSave.Visible = enable;
        InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ProgressSave.Visible = enable;
        InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ProgressSave.Visible = enable;
        InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ProgressSave.Visible = enable;
        InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ProgressSave.Visible = enable;
        InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ProgressSave.Visible = enable;
        InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ProgressSave.Visible = enable;
        InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ProgressSave.Visible = enable;
        InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ProgressSave.Visible = enable;
        InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ProgressSave.Visible = enable;
        InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION12SaveModeration.Visible = enable;


    }

    #endregion Custom_Functions
}
