/*
 * Saves, fills in and resets an examination document pack form that belongs to a parent surface
 * item. On populate, PerformCustomPopulateAddOn locks the pack name and revision fields and works
 * out a revision number. It builds the pack name from the parent exam record and shows or hides
 * the upload controls by the user's role. If no surface item exists yet, it calls PerformSave. On
 * save, SaveSurfaceFormCustom writes the pack record as an update or an insert, then hands each
 * control-type field to its module control or to a client-side script. ResetControls and
 * RefreshControls walk MainFieldTable by field type and act on matching controls in
 * pnlSurfaceForm.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Reflection;

using framework_library;
using framework_business;
using System.Data;

public partial class controls_surface_custom_ExaminationDocumentPack_ExamDocs_form : ISurfaceBase
{
    /// <summary>
    /// Returns true when the pack update succeeds or the insert returns a positive id. The catch
    /// does not reset returnValue, so an exception after a successful save still returns true.
    /// </summary>
    private bool SaveSurfaceFormCustom(ref oSurfaceItem _surfaceItem, ref bool createParentSurfaceItem)
    {
        bool returnValue = false;

        try
        {
            // Its return value is ignored here; the call only runs the handler setup before the
            // pack is written.
            PerformCustomSaveAddOn(_surfaceItem);

            oUser _user = handler.ReturnUser();
            oExaminationDocumentPack _oDocPack = new oExaminationDocumentPack();

            // Reusing the loaded Entity keeps its recId and other loaded values, so an existing
            // pack is updated rather than inserted again.
            if (Entity != null) _oDocPack = (oExaminationDocumentPack)Entity;

            _oDocPack.itemID = _surfaceItem.recId;
            _oDocPack.surfaceId = _surfaceItem.surfaceId;
            _oDocPack.isActive = true;
            _oDocPack.ParentSurfaceItemId = base.ParentSurfaceItemId;
            _oDocPack.DocumentPackInformation_DocumentPack = DocumentPackInformation_DocumentPack.Text;
            // An empty revision leaves the stored value as it is. Non-numeric text makes
            // Int32.Parse throw, which ends the save in the catch block.
            if(DocumentPackInformation_Revision.Text != string.Empty) _oDocPack.DocumentPackInformation_Revision = Int32.Parse(DocumentPackInformation_Revision.Text);
  

            // The pack's recId chooses the path: a positive id updates the row keyed on recId, and
            // anything else inserts.
            if (_oDocPack.recId > 0)
            {
                returnValue = xData.UpdateTyped("recId", _oDocPack.recId.ToString(), typeof(oExaminationDocumentPack), _oDocPack, "publ_", false);
            }
            else
            {
                // The id from the insert is written back onto the pack object. A result of zero or
                // less leaves returnValue false.
                _oDocPack.recId = xData.SaveTyped("recId", typeof(oExaminationDocumentPack), _oDocPack, "publ_", false);
                if (_oDocPack.recId > 0)
                    returnValue = true;
            }

            //need to get control settings from dB and stor custom control data etc
            var controls = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", _surfaceItem.surfaceId + "," + (int)pNums.FieldType.Control + ",1", "sequence", "pal_", false);
            foreach (oSurfaceField dr in controls)
            {
                // These three ids identify the stored data of one field on this item, and the
                // module control reads them when it saves.
                oSurfaceFieldData criteria = new oSurfaceFieldData();
                criteria.surfaceFieldID = dr.recId;
                criteria.surfaceId = _surfaceItem.surfaceId;
                criteria.surfaceItemId = _surfaceItem.recId;

                var moduleValue = string.Empty;
                var controlName = string.Empty;

                
                // controlledValue holds the module recId. If several modules match, the last one
                // wins. If none match, both names stay empty and the FindControl lookup below uses
                // an empty id.
                var customControl = xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", dr.controlledValue, "", "pal_", false);
                foreach (oModule mod in customControl)
                {
                    moduleValue = mod.module;
                    // The control id is the module's objectName joined to the field name. For
                    // example, objectName "uc" and field "Notes" give "ucNotes".
                    controlName = mod.objectName + dr.surfaceFieldName;
                }

                // Body map fields are saved client side. The startup script passes the item id and
                // field id to formSaveClick. The script key includes the field id, so each body map
                // field is registered once per request.
                if (moduleValue == "BodyMap")
                {
                    string bodyMapId = criteria.surfaceItemId.ToString();
                    string bodyMapSurfaceFieldId = criteria.surfaceFieldID.ToString();

                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(),
                        "formSaveClick" + bodyMapSurfaceFieldId, "formSaveClick(" + bodyMapId + "," + bodyMapSurfaceFieldId + ");", true);
                }
                else
                {
                    // The call is bound at runtime through dynamic. A found control without a
                    // matching SaveControlData method throws a binder exception, which goes to the
                    // catch.
                    dynamic foundControl = FindControl(controlName);
                    if (foundControl != null)
                        foundControl.SaveControlData(ref criteria);
                }
            }

            // The user is linked only when the app flag is set and userType is 1. Because
            // _surfaceItem is passed by ref, the caller sees the new userLink.
            if (SurfaceApp.linkUser && _user.userType == 1)
                _surfaceItem.userLink = _user.recId;

        }
        catch (Exception ex)
        {
            // The error is logged and the redirect does not end the response, so the method still
            // runs on to its return.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        return returnValue;
    }

    /// <summary>
    /// Runs when the form is populated. The revision and pack name are computed values, so both
    /// boxes are disabled before they are filled.
    /// </summary>
    private void PerformCustomPopulateAddOn()
    {
        try
        {
            // Setup runs before the user is read, and the user is needed later for the examiner
            // and reviewer check.
            handler.ReturnSetup(false);
            oUser _user = handler.ReturnUser();

            DocumentPackInformation_DocumentPack.Enabled = false;
            DocumentPackInformation_Revision.Enabled = false;
            int revisionCount = 0;
            // A revision of "0" (empty on the field-data path) marks a new pack. It becomes the
            // count of active packs under the same parent plus one. For example, 2 active packs
            // give revision 3, and no packs give revision 1.
            if (DocumentPackInformation_Revision.Text == "0" || DocumentPackInformation_Revision.Text == string.Empty) 
            {
                //get revisionCount
                var docPacks = xData.GetCustomTypedTable("Select Count (*) FROM publ_ExaminationDocumentPack where ParentSurfaceItemId = " + base.ParentSurfaceItemId.ToString()+" AND isActive = 1 ", false).Rows;
                // The count query gives a single row. TryParse leaves revisionCount at 0 if that
                // value can't be parsed, so the result is then revision 1.
                foreach (DataRow row in docPacks)
                    int.TryParse(row[0].ToString(), out revisionCount);
                revisionCount++;
                DocumentPackInformation_Revision.Text = revisionCount.ToString();
            }
            else
                revisionCount = Int32.Parse(DocumentPackInformation_Revision.Text);


            // A pack name is built only when the box is empty, so a saved name is never rebuilt on
            // later loads.
            if(DocumentPackInformation_DocumentPack.Text == string.Empty)
            {
                //build the document pack name
                var prefix = string.Empty;

                // The parent exam is found by its itemID matching this form's parent surface item
                // id. With no match, the name stays empty.
                var exams = xData.GetTypedByCriteriaSpecific("recId", typeof(oExaminationAuthoringandModeration), "itemID", base.ParentSurfaceItemId.ToString(), "", "publ_", false);
                // Parts are appended in the order year, type, grade, paper, subject code,
                // revision. For example, a year-end Grade 12 Paper 2 exam with code MATH at
                // revision 3 gives "YYYY-Y-G12-P2-MATH-Rev3", where YYYY is the exam year.
                foreach (oExaminationAuthoringandModeration exam in exams)
                {
                    //year
                    prefix = prefix + exam.SubjectOverview_SubjectInformation_Year.Year.ToString()+"-";

                    //type
                    var type = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", exam.SubjectOverview_SubjectInformation_Type.ToString(),"", "pal_", false);
                    foreach (oSurfaceLookup t in type)
                    {
                        // Matching ignores case. Any type other than year-end gives "S-", and a
                        // missing lookup row adds no type part at all.
                        if(t.display.ToLower() == "year-end") prefix = prefix + "Y-";
                        else prefix = prefix + "S-";
                    }

                    //grade
                    var grade = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", exam.SubjectOverview_SubjectInformation_Level.ToString(), "", "pal_", false);
                    foreach (oSurfaceLookup g in grade)
                    {
                        // Only grades 8 to 12 get their own code; any other display text becomes
                        // "G0-".
                        if (g.display.ToLower() == "grade 12") prefix = prefix + "G12-";
                        else if (g.display.ToLower() == "grade 11") prefix = prefix + "G11-";
                        else if (g.display.ToLower() == "grade 10") prefix = prefix + "G10-";
                        else if (g.display.ToLower() == "grade 9") prefix = prefix + "G9-";
                        else if (g.display.ToLower() == "grade 8") prefix = prefix + "G8-";
                        else prefix = prefix + "G0-";
                    }

                    //paper
                    var paper = xData.GetTypedByCriteriaSpecific("recId", typeof (oSurfaceLookup),"recId", exam.SubjectOverview_SubjectInformation_Paper.ToString(),"", "pal_", false);
                    foreach (oSurfaceLookup p in paper)
                    {
                        // Papers 1 to 6 map to P1 to P6; any other display text becomes "P0-".
                        if (p.display.ToLower() == "paper 1") prefix = prefix + "P1-";
                        else if (p.display.ToLower() == "paper 2") prefix = prefix + "P2-";
                        else if (p.display.ToLower() == "paper 3") prefix = prefix + "P3-";
                        else if (p.display.ToLower() == "paper 4") prefix = prefix + "P4-";
                        else if (p.display.ToLower() == "paper 5") prefix = prefix + "P5-";
                        else if (p.display.ToLower() == "paper 6") prefix = prefix + "P6-";
                        else prefix = prefix + "P0-";
                    }
                    //subject code
                    prefix = prefix + exam.SubjectOverview_SubjectInformation_SubjectCode + "-";

                    //revision
                    prefix = prefix + "Rev" + revisionCount ;

                    // The field is assigned inside the exam loop, so the name written last is the
                    // one left on the form.
                    DocumentPackInformation_DocumentPack.Text = prefix;
                }
            }
            //hide parts of controls if not appropriate to user
            var workbench = xData.GetTypedByCriteriaSpecific("recId", typeof(oExaminationAuthoringandModeration), "itemID", base.ParentSurfaceItemId.ToString(), "", "publ_", false);
            // Both branches break, so only the first matching exam decides visibility. If there is
            // no exam, both controls keep their current visibility.
            foreach (oExaminationAuthoringandModeration exam in workbench)
            {
                // The user id is compared as text with the examiner and reviewer values, so either
                // role shows the new-document button and the upload-complete control.
                if (_user.recId.ToString() == exam.SubjectOverview_SubjectResources_Examiner || _user.recId.ToString() == exam.SubjectOverview_SubjectResources_Reviewer  )
                {
                    btnNewChild_3038_ExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid.Visible = true;
                    ExaminationDocuments_ExaminationDocuments_DocumentUploadComplete.Visible = true;
                    break;
                }
                else
                {
                    btnNewChild_3038_ExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid.Visible = false;
                    ExaminationDocuments_ExaminationDocuments_DocumentUploadComplete.Visible = false;
                    break;
                }
            }
            //create the document pack id
            if(SurfaceAppItem == null || SurfaceAppItem.recId == 0)
                PerformSave(false, false, false, false, "");
          }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Only runs the handler setup. returnValue is never changed, so the method returns false in
    /// every case.
    /// </summary>
    private bool PerformCustomSaveAddOn(oSurfaceItem _surfaceItem)
    {
        bool returnValue = false;
        try
        {
            handler.ReturnSetup(false);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        return returnValue;
    }

    /// <summary>
    /// Each block filters MainFieldTable rows by surfaceFieldTypeId and finds the matching control
    /// in pnlSurfaceForm by naming convention. A control that isn't found is skipped. A control of
    /// another type fails the cast and throws, which ends all the remaining resets in the catch.
    /// </summary>
    private void ResetControls()
    {
        try
        {
            var set = MainFieldTable.AsEnumerable();

            foreach (var labels in set.Where(labels => labels.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Label)).ToList())
            {
                string labelFieldName = labels["surfaceFieldName"].ToString();
                // Label controls are named "lbl", then the field name, then "Value".
                Label displayLabel = (Label)pnlSurfaceForm.FindControl("lbl" + labelFieldName + "Value");
                if (displayLabel != null)
                    displayLabel.Text = string.Empty;
            }

            foreach (var textboxes in set.Where(textboxes => textboxes.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Text)).ToList())
            {
                string textFieldName = textboxes["surfaceFieldName"].ToString();
                TextBox textBox = (TextBox)pnlSurfaceForm.FindControl(textFieldName);
                if (textBox != null)
                    textBox.Text = "";
            }

            foreach (var numboxes in set.Where(numboxes => numboxes.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Number)).ToList())
            {
                bool controlled = false;
                // A controlled number box is not cleared: it goes up by one and is locked. For
                // example, "7" becomes "8", and empty or non-numeric text becomes "1".
                bool.TryParse(numboxes["isControlled"].ToString(), out controlled);

                string numberFieldName = numboxes["surfaceFieldName"].ToString();
                TextBox numberBox = (TextBox)pnlSurfaceForm.FindControl(numberFieldName);

                if (numberBox != null)
                {
                    if (controlled)
                    {
                        int value = 0;
                        Int32.TryParse(numberBox.Text, out value);
                        value++;
                        numberBox.Enabled = false;
                        numberBox.Text = value.ToString();
                    }
                    else
                    {
                        numberBox.Text = "";
                    }
                }
            }

            foreach (var decboxes in set.Where(decboxes => decboxes.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Decimal)).ToList())
            {
                string decFieldName = decboxes["surfaceFieldName"].ToString();
                TextBox decBox = (TextBox)pnlSurfaceForm.FindControl(decFieldName);
                if (decBox != null)
                    decBox.Text = "";
            }

            foreach (var piclists in set.Where(piclists => piclists.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.DropDownList)).ToList())
            {
                bool customSource = false;
                bool.TryParse(piclists["isCustomSource"].ToString(), out customSource);

                string lookupFieldName = piclists["surfaceFieldName"].ToString();
                string lookupFieldDisplay = piclists["surfaceFieldDisplay"].ToString();
                DropDownList lookupList = (DropDownList)pnlSurfaceForm.FindControl(lookupFieldName);
                // A drop-down may have a companion reason box, found as "reason" plus the field
                // name, and it is cleared as well.
                TextBox lookupListReason = (TextBox)pnlSurfaceForm.FindControl("reason" + lookupFieldName);

                if (lookupListReason != null)
                    lookupListReason.Text = "";

                if (lookupList != null)
                {

                    // The "0" item is selected first, then the "" item. If neither exists, the
                    // selection is left as it is.
                    if (lookupList.Items.FindByValue("0") != null) lookupList.SelectedValue = "0";
                    else if (lookupList.Items.FindByValue("") != null) lookupList.SelectedValue = "";
                }
            }

            foreach (var mpiclists in set.Where(mpiclists => mpiclists.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.MultiSelect)).ToList())
            {
                string multipleLookupFieldName = mpiclists["surfaceFieldName"].ToString();
                ListBox multipleLookupList = (ListBox)pnlSurfaceForm.FindControl(multipleLookupFieldName);
                if (multipleLookupList != null)
                    multipleLookupList.ClearSelection();
            }

            foreach (var dates in set.Where(dates => dates.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Date)).ToList())
            {
                string dateFieldName = dates["surfaceFieldName"].ToString();
                // bool.Parse throws on text that isn't a boolean, including the empty string from
                // DBNull. That would stop the reset at the first such date field.
                bool defToCurr = bool.Parse(dates["defaultToCurrent"].ToString());
                string defaultDate = dates["defaultValue"].ToString();
                int dateType = 0;
                Int32.TryParse(dates["surfaceDateTypeId"].ToString(), out dateType);

                TextBox dateField = (TextBox)pnlSurfaceForm.FindControl(dateFieldName);
                if (dateField != null)
                {
                    string dateFormat = "dd/MM/yyyy";
                    // The format follows the date type: day/month/year by default, full month name
                    // and year for month-year, and the year alone for year fields. It is used only
                    // when the field defaults to the current date.
                    if (dateType == pNums.SurfaceDateType.MonthYear) dateFormat = "MMMM yyyy";
                    else if (dateType == pNums.SurfaceDateType.Year) dateFormat = "yyyy";

                    // The current date comes first, then a stored default value; otherwise the box
                    // is cleared.
                    if (defToCurr)
                        dateField.Text = DateTime.Now.ToString(dateFormat);
                    else if (defaultDate != "")
                        dateField.Text = defaultDate;
                    else
                        dateField.Text = "";
                }
            }

            foreach (var boxes in set.Where(boxes => boxes.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.CheckBox)).ToList())
            {
                string boxFieldName = boxes["surfaceFieldName"].ToString();
                CheckBox checkBox = (CheckBox)pnlSurfaceForm.FindControl(boxFieldName);
                if (checkBox != null)
                    checkBox.Checked = false;
            }

            foreach (var radios in set.Where(radios => radios.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.RadioButtonList)).ToList())
            {
                string radioFieldName = radios["surfaceFieldName"].ToString();
                RadioButtonList radioButtons = (RadioButtonList)pnlSurfaceForm.FindControl(radioFieldName);
                TextBox radioReason = (TextBox)pnlSurfaceForm.FindControl("reason" + radioFieldName);
                RequiredFieldValidator reqVal = (RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + radioFieldName);

                if (radioButtons != null)
                {
                    // An index of -1 clears the selection. The reason box is emptied and disabled
                    // until an option is picked again.
                    radioButtons.SelectedIndex = -1;
                    if (radioReason != null)
                    {
                        radioReason.Text = "";
                        radioReason.Enabled = false;
                    }
                }
            }

            foreach (var caps in set.Where(caps => caps.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Memo)).ToList())
            {
                string captureBoxFieldName = caps["surfaceFieldName"].ToString();
                TextBox capTextBox = (TextBox)pnlSurfaceForm.FindControl(captureBoxFieldName);
                if (capTextBox != null)
                    capTextBox.Text = "";
            }

            foreach (var addrFlds in set.Where(addrFlds => addrFlds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Address)).ToList())
            {
                string rowcontrolName = addrFlds["surfaceFieldName"].ToString();
                bool foundControl = false;
                int rowCounter = 0;
                //loop through controls until 1 is not found
                do
                {
                    foundControl = false;

                    // Address lines are numbered from 1, as name1, name2 and so on. The loop stops
                    // at the first missing line or after 50 lines.
                    rowCounter++;
                    TextBox inputBox = (TextBox)pnlSurfaceForm.FindControl(rowcontrolName + rowCounter);
                    if (inputBox != null)
                    {
                        inputBox.Text = "";
                        foundControl = true;
                    }

                } while (foundControl && rowCounter < 50);

            }

            foreach (var checkblsts in set.Where(checkblsts => checkblsts.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.CheckBoxList)).ToList())
            {
                string checkboxControlName = checkblsts["surfaceFieldName"].ToString();
                Panel chkBxListControl = (Panel)pnlSurfaceForm.FindControl(checkboxControlName);

                if (chkBxListControl != null)
                {
                    // Each child container is expected to hold its checkbox as its first control,
                    // with an optional "Text" box named after the checkbox id.
                    foreach (Control ctrl in chkBxListControl.Controls)
                    {
                        if (ctrl != null && ctrl.Controls.Count > 0)
                        {
                            Control checkBoxItem = ctrl.Controls[0];

                            // The type check is exact, so a control whose type derives from
                            // CheckBox is skipped.
                            if (checkBoxItem.GetType() == typeof(CheckBox))
                            {
                                CheckBox chkBox = (CheckBox)checkBoxItem;
                                chkBox.Checked = false;

                                TextBox otherText = (TextBox)ctrl.FindControl(chkBox.ID + "Text");
                                if (otherText != null)
                                {
                                    otherText.Text = "";
                                    // The other-text box is disabled as well as cleared, to match
                                    // the unchecked state.
                                    otherText.Enabled = false;
                                }
                            }
                        }
                    }
                }
            }

            foreach (var imgFlds in set.Where(imgFlds => imgFlds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Image)).ToList())
            {
                string imageField = imgFlds["surfaceFieldName"].ToString();
                HtmlGenericControl imageDivBox = (HtmlGenericControl)pnlSurfaceForm.FindControl(imageField + "Div");

                if (imageDivBox != null)
                {
                    // Image fields are reset by pointing the div's background at the placeholder
                    // image; no image control is changed.
                    string imageFieldUrl = "/images/placeholder.png";
                    imageDivBox.Style.Add("background-image", "url(" + imageFieldUrl + ")");
                }
            }

        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Reapplies SetSurfaceControlState to every control-type field of the given item, passing null
    /// as the third argument.
    /// </summary>
    private void RefreshControls(oSurfaceItem _item)
    {
        try
        {
            var set = MainFieldTable.AsEnumerable();

            foreach (var ctrlFlds in set.Where(ctrlFlds => ctrlFlds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Control)).ToList())
                SetSurfaceControlState(_item, ctrlFlds, null);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    protected void Page_Init(object sender, EventArgs e)
    {
    }

}
