/*
 * Fills in a document pack form under a parent authoring item: derives its revision number and
 * pack name, sets an edit state from the user's role on the parent subject, saves a new record
 * once, shows a compliance summary and hides the save buttons. ResetControls and RefreshControls
 * both read the field rows of MainFieldTable and find each row's control in pnlSurfaceForm by an
 * id built from the row's surfaceFieldName. SortModerationQuestions orders the rows of a criterion
 * child table by its question numbers. Every method catches any exception, logs it through
 * exception.HandleException and redirects to /error without ending the response.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Reflection;

using framework_library;
using framework_business;
using System.Web.UI.HtmlControls;
using exam_business;

public partial class controls_surface_custom_ExaminationDocumentPack_ExternalMod_form : ISurfaceBase
{

    #region Surface Discretionary Code
    /// <summary>
    /// Performs any additional population of the surface outside of the standard setup
    /// </summary>
    private void PerformCustomPopulateAddOn()
    {
        try
        {
            // Setup is reloaded before any handler lookups are made in this method.
            handler.ReturnSetup(false);
            oUser _user = handler.ReturnUser();

            // Both header fields are filled in by the code below, so the user is not allowed to
            // edit them.
            DocumentPackInformation_DocumentPack.Enabled = false;
            DocumentPackInformation_Revision.Enabled = false;

            int revisionNo = 0;
            // A revision text of "0" means no revision has been assigned yet, so the next number
            // is worked out from the database. Any other text is kept as it is.
            if (DocumentPackInformation_Revision.Text == "0")
            {
                //Fetch the number of revisions for this document pack
                foreach (DataRow _row in xData.GetCustomTypedTable("Select Count (*) FROM publ_ExaminationDocumentPack where ParentSurfaceItemId = " + base.ParentSurfaceItemId + " AND isActive = 1 ").Rows)
                {
                    // The count query returns one row with one value. If that value cannot be
                    // parsed, revisionNo falls back to 0, and the increment below then yields
                    // revision 1.
                    int.TryParse(_row[0].ToString(), out revisionNo);
                }

                // The new revision is one more than the number of active packs under the same
                // parent. For example, two active packs give revision 3.
                revisionNo++;
                DocumentPackInformation_Revision.Text = revisionNo.ToString();
            }
            else
            {
                // int.Parse throws on text that is not numeric, such as an empty box. The catch
                // block then logs the error and redirects, so the name and state steps below are
                // skipped.
                revisionNo = int.Parse(DocumentPackInformation_Revision.Text);
            }

            //Populate the Name of the Document Pack from the Selected Paper.  year-type-level-paper-code-revision
            if (DocumentPackInformation_DocumentPack.Text == string.Empty)
            {
                // The name is only built while the pack name box is empty, so a stored name is
                // never rebuilt on a later load. An example result is "2023-Y-G12-P2-ENG-Rev3".
                string documentName = string.Empty;

                // Every authoring record whose itemID equals the parent id adds its own segments
                // to the same documentName, which is not cleared between records. The text box is
                // assigned after each pass.
                foreach (oExaminationAuthoringandModeration _aumd in xData.GetTypedByCriteriaSpecific("recId", typeof(oExaminationAuthoringandModeration), "itemID", base.ParentSurfaceItemId.ToString(), string.Empty, "publ_", false))
                {
                    // The first segment is the four-digit year taken from the subject year date.
                    documentName = documentName + _aumd.SubjectOverview_SubjectInformation_Year.Year.ToString() + "-";

                    // The lookup display text is compared in lower case, so "Year-End" becomes
                    // "Y-". Any other type display becomes "S-". If no lookup row is found, no
                    // type segment is added at all.
                    foreach (oSurfaceLookup _look in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _aumd.SubjectOverview_SubjectInformation_Type.ToString(), string.Empty, "pal_", false))
                        if (_look.display.ToLower() == "year-end")
                            documentName = documentName + "Y-";
                        else
                            documentName = documentName + "S-";


                    // Grades 8 to 12 map to G8 through G12, and any other grade display maps to
                    // "G0-". If the lookup returns no rows, the grade segment is left out.
                    foreach (oSurfaceLookup _look in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _aumd.SubjectOverview_SubjectInformation_Level.ToString(), string.Empty, "pal_", false))
                        if (_look.display.ToLower() == "grade 12")
                            documentName = documentName + "G12-";
                        else if (_look.display.ToLower() == "grade 11")
                            documentName = documentName + "G11-";
                        else if (_look.display.ToLower() == "grade 10")
                            documentName = documentName + "G10-";
                        else if (_look.display.ToLower() == "grade 9")
                            documentName = documentName + "G9-";
                        else if (_look.display.ToLower() == "grade 8")
                            documentName = documentName + "G8-";
                        else
                            documentName = documentName + "G0-";

                    // Papers 1 to 6 map to P1 through P6, and any other paper display maps to
                    // "P0-". If the lookup returns no rows, the paper segment is left out.
                    foreach (oSurfaceLookup _look in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _aumd.SubjectOverview_SubjectInformation_Paper.ToString(), string.Empty, "pal_", false))
                        if (_look.display.ToLower() == "paper 1")
                            documentName = documentName + "P1-";
                        else if (_look.display.ToLower() == "paper 2")
                            documentName = documentName + "P2-";
                        else if (_look.display.ToLower() == "paper 3")
                            documentName = documentName + "P3-";
                        else if (_look.display.ToLower() == "paper 4")
                            documentName = documentName + "P4-";
                        else if (_look.display.ToLower() == "paper 5")
                            documentName = documentName + "P5-";
                        else if (_look.display.ToLower() == "paper 6")
                            documentName = documentName + "P6-";
                        else
                            documentName = documentName + "P0-";

                    // The subject code is added exactly as it is stored, followed by a dash.
                    documentName = documentName + _aumd.SubjectOverview_SubjectInformation_SubjectCode + "-";

                    
                    // The revision segment uses the number found above, so revision 3 adds "Rev3".
                    documentName = documentName + "Rev" + revisionNo;

                    DocumentPackInformation_DocumentPack.Text = documentName;
                }
            }

            //Handle the Authoring - Editor State
            int parentResourceRole = examHandler.GetSubjectResourceRole(base.ParentSurfaceItemId, _user);

            // A role of zero or less calls SetState(false). A positive value is cast to
            // SubjectResourceRole before the switch.
            if (parentResourceRole > 0)
                switch ((examNums.SubjectResourceRole)Enum.ToObject(typeof(examNums.SubjectResourceRole), parentResourceRole))
                {
                    case examNums.SubjectResourceRole.AuthoringEditor:
                        SetState(false);
                        break;
                    case examNums.SubjectResourceRole.AuthoringOwner:
                        SetState(false);
                        break;
                    case examNums.SubjectResourceRole.ExternalModerator:
                        SetState(false);
                        break;
                    // InternalModerator2 is the only role in this switch that calls
                    // SetState(true). Every other listed role passes false.
                    case examNums.SubjectResourceRole.InternalModerator2:
                        SetState(true);
                        break;
                    case examNums.SubjectResourceRole.InternalModerator:
                        SetState(false);
                        break;
                    // A positive role that is not listed here makes no SetState call at all, so
                    // the state is left as it was.
                    default:
                        break;
                }
            else
            {
                SetState(false);
            }


            //If its a new record (none yet, as New leaves it), perform an initial save
            if (base.SurfaceAppItem == null || base.SurfaceAppItem.recId == 0)
            {
                // When there is no stored item yet, the form is saved once so that a record exists
                // before the summary below reads this.Entity.
                PerformSave(false, false, false, false, "");
            }


            #region Populate the moderation summary

            oExaminationDocumentPack _document = new oExaminationDocumentPack();

            // The summary is only shown when an entity is loaded. Otherwise the label keeps its
            // current text.
            if (this.Entity != null)
            {
                _document = (oExaminationDocumentPack)this.Entity;

                foreach (oExaminationAuthoringandModeration _aum in xData.GetTypedByCriteriaSpecific("recId", typeof(oExaminationAuthoringandModeration), "itemID", base.ParentSurfaceItemId.ToString(), string.Empty, "publ_", false))
                {
                    // The authoring record's external moderator value is used as a user recId.
                    // Each matching user overwrites the label, so the last match wins.
                    foreach (oUser _user2 in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "recId", _aum.SubjectOverview_SubjectResources_ExternalModerator, string.Empty, "pal_", true))
                    {
                        // The compliance summary for the loaded pack, as seen by that moderator,
                        // is written to the label. The update panel is then refreshed so the new
                        // text is rendered.
                        this.lblModerationSummary.Text = examHandler.ReturnComplianceSummary(this.Entity, _user2, true);
                        this.upExternalModeration_EMMODERATIONSUMMARY.Update();
                    }
                }
            }
            #endregion


            // The save buttons are hidden only after the steps above have run, which includes the
            // automatic save for a new record.
            this.btnSave.Visible = false;
            this.btnSaveDropdown.Visible = false;

        }
        catch (Exception err)
        {
            // The error is logged against the user in session, using the name of the current
            // method.
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, err, Session["user"], true);
            // Passing false to Redirect does not stop the response, so whatever runs after this
            // method on the page still executes.
            this.Response.Redirect("/error", false);
        }

    }

    /// <summary>
    /// Performs any additional save actions needed to save the surface outside of the standard setup
    /// </summary>
    /// <param name="_surfaceItem"></param>
    private bool PerformCustomSaveAddOn(oSurfaceItem _surfaceItem)
    {
        bool result = false;

        try
        {
            // Setup is reloaded before any save work is done.
            handler.ReturnSetup(false);

            

        }
        catch (Exception err)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, err, Session["user"], true);
            this.Response.Redirect("/error", false);
        }
        return result;
    }

    /// <summary>
    /// This will reset all the control values to preset or empty values
    /// </summary>
    private void ResetControls()
    {
        try
        {
            #region Perform Actions to reset all fields

            // Each group below filters the same field rows by surfaceFieldTypeId. Field<int>
            // throws if that column is null, and the catch block then stops the whole reset.
            EnumerableRowCollection<DataRow> _fields = MainFieldTable.AsEnumerable();

            #region Labels
            //Handle labels
            foreach (DataRow label in _fields.Where<DataRow>(labels => labels.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Label)).ToList<DataRow>())
            {
                string _fieldname = label["surfaceFieldName"].ToString();

                // Label controls use the id "lbl" + field name + "Value". A field with no such
                // label is skipped.
                Label thisLabel = (Label)pnlSurfaceForm.FindControl("lbl" + _fieldname + "Value");
                if (thisLabel != null)
                {
                    thisLabel.Text = string.Empty;
                }
            }

            #endregion

            #region Textboxes
            //Handle textboxes
            foreach (DataRow box in _fields.Where<DataRow>(textboxes => textboxes.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Text)).ToList<DataRow>())
            {
                string _fieldname = box["surfaceFieldName"].ToString();

                // Text, number and decimal fields use the field name itself as the control id. The
                // cast throws if a control with that id is not a TextBox.
                TextBox thisTextBox = (TextBox)pnlSurfaceForm.FindControl(_fieldname);
                if (thisTextBox != null)
                    thisTextBox.Text = "";
            }
            #endregion

            #region Numbox
            //Handle numboxes
            foreach (DataRow box in _fields.Where<DataRow>(numboxes => numboxes.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Number)).ToList<DataRow>())
            {
                bool _iscontrolled = false;
                bool.TryParse(box["isControlled"].ToString(), out _iscontrolled);
                string _fieldname = box["surfaceFieldName"].ToString();

                TextBox thisTextBox = (TextBox)pnlSurfaceForm.FindControl(_fieldname);
                if (thisTextBox != null)
                {
                    // A controlled number field is moved to the next number and locked rather than
                    // cleared. For example, "7" becomes "8", and empty or non-numeric text becomes
                    // "1".
                    if (_iscontrolled)
                    {
                        int number = 0;
                        int.TryParse(thisTextBox.Text, out number);
                        number = number + 1;
                        thisTextBox.Enabled = false;
                        thisTextBox.Text = number.ToString();
                    }
                    else
                        thisTextBox.Text = "";
                }
            }

            #endregion

            #region Deconbox
            //Handle decimal
            foreach (DataRow box in _fields.Where<DataRow>(decboxes => decboxes.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Decimal)).ToList<DataRow>())
            {

                string _fieldname = box["surfaceFieldName"].ToString();

                TextBox thisTextBox = (TextBox)pnlSurfaceForm.FindControl(_fieldname);
                if (thisTextBox != null)
                    thisTextBox.Text = "";
            }
            #endregion

            #region PickList
            //Handle picklists
            foreach (DataRow picklist in _fields.Where<DataRow>(piclists => piclists.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Picklist)).ToList<DataRow>())
            {
                bool _iscustomsource = false;
                bool.TryParse(picklist["isCustomSource"].ToString(), out _iscustomsource);

                string _fieldname = picklist["surfaceFieldName"].ToString();
                string _fielddisplay = picklist["surfaceFieldDisplay"].ToString();

                // A picklist can have a companion reason box with the id "reason" + field name.
                // That box is cleared whether or not the list itself is found.
                DropDownList thisDropDownList = (DropDownList)pnlSurfaceForm.FindControl(_fieldname);
                TextBox thisReasonBox = (TextBox)pnlSurfaceForm.FindControl("reason" + _fieldname);

                if (thisReasonBox != null)
                    thisReasonBox.Text = "";

                // The list selects the "0" item if it exists, and otherwise the empty-value item.
                // If neither item exists, the current selection is left as it is.
                if (thisDropDownList != null)
                    if (thisDropDownList.Items.FindByValue("0") != null)
                        thisDropDownList.SelectedValue = "0";
                    else if (thisDropDownList.Items.FindByValue("") != null)
                        thisDropDownList.SelectedValue = "";
            }
            #endregion

            #region MultiPicklist
            //Handle multipicklist
            foreach (DataRow box in _fields.Where<DataRow>(mpiclists => mpiclists.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.ListBox)).ToList<DataRow>())
            {
                string _fieldname = box["surfaceFieldName"].ToString();

                ListBox thisMPlist = (ListBox)pnlSurfaceForm.FindControl(_fieldname);

                if (thisMPlist != null)
                    thisMPlist.ClearSelection();
            }
            #endregion

            #region Datebox
            //Handle dates
            foreach (DataRow box in _fields.Where<DataRow>(dates => dates.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Date)).ToList<DataRow>())
            {
                string _fieldname = box["surfaceFieldName"].ToString();

                // bool.Parse only accepts "True" or "False", ignoring case. Any other text,
                // including a null value, throws and ends the reset.
                bool _choosedate = bool.Parse(box["defaultToCurrent"].ToString());
                string _defaultdate = box["defaultValue"].ToString();
                int _datetype = 0;
                int.TryParse(box["surfaceDateTypeId"].ToString(), out _datetype);

                TextBox thisTextBox = (TextBox)pnlSurfaceForm.FindControl(_fieldname);

                if (thisTextBox != null)
                {
                    // The default format is day/month/four-digit year. A MonthYear type uses the
                    // full month name followed by the year, and a Year type uses the year alone.
                    string newformat = "dd/MM/yyyy";

                    if (_datetype == pNums.SurfaceDateType.MonthYear)
                        newformat = "MMMM yyyy";
                    else if (_datetype == pNums.SurfaceDateType.Year)
                        newformat = "yyyy";

                    // If defaultToCurrent is set, the box gets the server's current local date and
                    // ignores defaultValue. Otherwise the stored default is used, or the box is
                    // left empty when there is none.
                    if (_choosedate)
                        thisTextBox.Text = DateTime.Now.ToString(newformat);
                    else if (_defaultdate != "")
                        thisTextBox.Text = _defaultdate;
                    else
                        thisTextBox.Text = "";
                }
            }
            #endregion

            #region Checkbox
            //Handle checkbox
            foreach (DataRow box in _fields.Where<DataRow>(boxes => boxes.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Checkbox)).ToList<DataRow>())
            {
                string _fieldname = box["surfaceFieldName"].ToString();

                CheckBox thisCheckBox = (CheckBox)pnlSurfaceForm.FindControl(_fieldname);

                if (thisCheckBox != null)
                    thisCheckBox.Checked = false;
            }
            #endregion

            #region Radiobuttons
            //Handle radio buttons
            foreach (DataRow radio in _fields.Where<DataRow>(radios => radios.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.RadioList)).ToList<DataRow>())
            {
                string _fieldname = radio["surfaceFieldName"].ToString();

                RadioButtonList thisRadioButtonList = (RadioButtonList)pnlSurfaceForm.FindControl(_fieldname);
                TextBox thisReasonBox = (TextBox)pnlSurfaceForm.FindControl("reason" + _fieldname);
                RequiredFieldValidator thisReasonValidator = (RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + _fieldname);

                if (thisRadioButtonList != null)
                {
                    // Setting SelectedIndex to -1 clears the radio list's selection. The reason
                    // box is then cleared and disabled, but the "req" validator found above is not
                    // changed.
                    thisRadioButtonList.SelectedIndex = -1;

                    if (thisReasonBox != null)
                    {
                        thisReasonBox.Text = "";
                        thisReasonBox.Enabled = false;
                    }
                }
            }
            #endregion

            #region Captions
            //Handle captions
            foreach (DataRow cap in _fields.Where<DataRow>(caps => caps.Field<int>("surfaceFieldTypeId").Equals(20)).ToList<DataRow>())
            {
                // Rows with type id 20 are found by a text box that uses the field name, and that
                // text box is cleared.
                string _fieldname = cap["surfaceFieldName"].ToString();

                TextBox thisCaption = (TextBox)pnlSurfaceForm.FindControl(_fieldname);

                if (thisCaption != null)
                    thisCaption.Text = "";
            }
            #endregion

            #region Address
            //Handle address
            foreach (DataRow fld in _fields.Where<DataRow>(addrFlds => addrFlds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Address)).ToList<DataRow>())
            {
                string _fieldname = fld["surfaceFieldName"].ToString();

                // Address lines are text boxes named with the field name plus 1, 2, 3 and so on.
                bool _exists = false;
                int _lineno = 0;
                do
                {
                    _exists = false;
                    _lineno++;

                    TextBox thisAdByLineno = (TextBox)pnlSurfaceForm.FindControl(_fieldname + _lineno.ToString());

                    if (thisAdByLineno != null)
                    {
                        thisAdByLineno.Text = "";
                        _exists = true;
                    }
                } while (_exists && _lineno < 50);
            }
            #endregion

            #region CheckList
            //Handle check lists
            foreach (DataRow fld in _fields.Where<DataRow>(checkblsts => checkblsts.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.CheckBoxList)).ToList<DataRow>())
            {
                string _fieldname = fld["surfaceFieldName"].ToString();

                // A check list is a panel named after the field. Each child of the panel holds the
                // check box as its first control and can also hold a text box.
                Panel parentPanel = (Panel)pnlSurfaceForm.FindControl(_fieldname);

                if (parentPanel != null)
                {
                    foreach (Control ctrl in parentPanel.Controls)
                    {
                        if (ctrl != null && ctrl.Controls.Count > 0)
                        {
                            Control theCheckBoxControl = ctrl.Controls[0];
                            // The type must match CheckBox exactly, so a child whose first control
                            // is a subclass of CheckBox is skipped.
                            if (theCheckBoxControl.GetType() == typeof(CheckBox))
                            {
                                CheckBox theCheckBox = (CheckBox)theCheckBoxControl;
                                theCheckBox.Checked = false;
                                // The companion text box has the check box id plus "Text" and is
                                // looked up inside the same child. It is cleared and disabled.
                                TextBox theCheckListAllTextBox = (TextBox)ctrl.FindControl(theCheckBox.ID + "Text");

                                if (theCheckListAllTextBox != null)
                                {
                                    theCheckListAllTextBox.Text = "";
                                    theCheckListAllTextBox.Enabled = false;
                                }
                            }
                        }
                    }
                }

            }
            #endregion

            #region Custom Images
            //Handle custome images
            foreach (DataRow fld in _fields.Where<DataRow>(imgFlds => imgFlds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Image)).ToList<DataRow>())
            {
                string _fieldname = fld["surfaceFieldName"].ToString();

                //Reset the source of the div
                HtmlGenericControl thisDIV = (HtmlGenericControl)pnlSurfaceForm.FindControl(_fieldname + "Div");

                // An image field is shown as a div with the id field name + "Div". Its background
                // is set back to the placeholder image, and any other styles on the div are kept.
                if (thisDIV != null)
                {
                    string placeholderpath = "/images/placeholder.png";
                    thisDIV.Style.Add("background-image", "url(" + placeholderpath + ")");
                }
            }

            #endregion

            #endregion
        }
        catch (Exception err)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, err, Session["user"], true);
            this.Response.Redirect("/error", false);
        }
    }

    private void RefreshControls(oSurfaceItem _item)
    {
        try
        {


            #region Perform Actions to reset state/enabled/loadedinto focus all fields

            EnumerableRowCollection<DataRow> _fields = MainFieldTable.AsEnumerable();

            // Only rows of the Control field type are processed. The item passed in and each row
            // go to SetSurfaceControlState, with null as the third argument.
            foreach (DataRow _row in _fields.Where<DataRow>(ctrlFlds => ctrlFlds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Control)).ToList<DataRow>())
            {
                SetSurfaceControlState(_item, _row, null);
            }


            #endregion
        }
        catch (Exception err)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, err, Session["user"], true);
            this.Response.Redirect("/error", false);
        }
    }


    #endregion

    #region Helper Methods


    private DataTable SortModerationQuestions(DataTable _childData, oSurface _childsurface)
    {
        // This empty table is what is returned if an exception is thrown before a result is
        // assigned.
        DataTable _returnChildData = new DataTable();

        try
        {
            string _sortField = string.Empty;
            string _columnSortField = string.Empty;

            // The child surface name selects which number column to sort on. A name that is not
            // listed leaves the sort column empty, and the rows are then not reordered.
            switch (_childsurface.name)
            {
                case "EMCRITERION1TECHNICALCRITERIA":
                    _columnSortField = "CRITERION1TECHNICALCRITERIA_CRITERION1TECHNICALCRITERIA_Number";
                    break;
                case "EMCRITERION2INTERNALMODERATION":
                    _columnSortField = "CRITERION2INTERNALMODERATION_CRITERION2INTERNALMODERATION_Number";
                    break;
                case "EMCRITERION3CONTENTCOVERAGE":
                    _columnSortField = "CRITERION3CONTENTCOVERAGE_CRITERION3CONTENTCOVERAGE_Number";
                    break;
                case "EMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS":
                    _columnSortField = "CRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS_CRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS_Number";
                    break;
                case "EMCRITERION5COGNITIVESKILLS":
                    _columnSortField = "CRITERION5COGNITIVESKILLS_CRITERION5COGNITIVESKILLS_Number";
                    break;
                case "EMCRITERION6LANGUAGEANDBIAS":
                    _columnSortField = "CRITERION6LANGUAGEANDBIAS_CRITERION6LANGUAGEANDBIAS_Number";
                    break;
                case "EMCRITERION7PREDICTABILITY":
                    _columnSortField = "CRITERION7PREDICTABILITY_CRITERION7PREDICTABILITY_Number";
                    break;
                case "EMCRITERION8DEVELOPMENT":
                    _columnSortField = "CRITERION8DEVELOPMENT_CRITERION8DEVELOPMENT_Number";
                    break;
                case "EMCRITERION9CONFORMITYWITHQUESTIONPAPER":
                    _columnSortField = "CRITERION9CONFORMITYWITHQUESTIONPAPER_CRITERION9CONFORMITYWITHQUESTIONPAPER_Number";
                    break;
                case "EMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE":
                    _columnSortField = "CRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE_CRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE_Number";
                    break;
                case "EMCRITERION11OVERALLIMPRESSION":
                    _columnSortField = "CRITERION11OVERALLEMPRESSION_CRITERION11OVERALLEMPRESSION_Number";
                    break;
            }

            // The new column has no type given, so it holds strings. It is added to the caller's
            // own table before the name check. If a SortCol column already exists, Add throws and
            // the empty table is returned.
            _childData.Columns.Add("SortCol");

            if (_columnSortField != string.Empty)
            {
                foreach (DataRow _cdata in _childData.Rows)
                {
                    // Each question number is padded so that string order matches question order.
                    // For example, "1.2" becomes "1.02", which then sorts before "1.12".
                    if (_cdata[_columnSortField].ToString().Length == 3)
                    {
                        string _value = _cdata[_columnSortField].ToString();
                        _cdata["SortCol"] = _value.Substring(0, 2) + "0" + _value.Substring(2, 1);
                    }
                    else if (_cdata[_columnSortField].ToString().Length == 4)
                    {
                        string _value = _cdata[_columnSortField].ToString();

                        int sort = 0;
                        // A four-character number with a dot in the third position pads its last
                        // digit, so "10.2" becomes "10.02". If the fourth character is not a
                        // digit, the part after the dot is padded instead, so "1.2a" becomes
                        // "1.02a". Anything else, such as "1.12", is used unchanged.
                        if(_value.Substring(2,1) == ".")
                            _cdata["SortCol"] = _value.Substring(0, 3) + "0" + _value.Substring(3, 1);
                        else if (int.TryParse(_value.Substring(3, 1), out sort) == false)
                            _cdata["SortCol"] = _value.Substring(0, 2) + "0" + _value.Substring(2, 2);
                        else
                            _cdata["SortCol"] = _cdata[_columnSortField].ToString();
                    }
                    else
                        _cdata["SortCol"] = _cdata[_columnSortField].ToString();
                }

                _sortField = "SortCol";
            }

            if (_sortField != string.Empty)
            {
                // Sorting the default view and calling ToTable returns a new table in SortCol
                // order, and the SortCol column is kept in it.
                DataView dv = _childData.DefaultView;
                dv.Sort = _sortField;
                _returnChildData = dv.ToTable();
            }
            else
                _returnChildData = _childData;

        }
        catch (Exception err)
        {
            // Errors here are logged under the "ExternalModeration:" prefix rather than
            // "surface:".
            exception.HandleException("ExternalModeration:", MethodInfo.GetCurrentMethod().Name, err, Session["user"], true);
            this.Response.Redirect("/error", false);
        }
        // On failure the result is an empty table, because the redirect above does not end the
        // method.
        return _returnChildData;
    }

    #endregion




}
