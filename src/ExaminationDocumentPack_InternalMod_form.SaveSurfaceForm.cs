/*
 * Collects the values entered on a dynamically built surface form for one surface item and appends
 * one field-data object per active field to the caller's surfaceData list. It first loads the
 * surface's field definitions, the item's stored field-data rows and the calculate and aggregate
 * actions. For each field it reuses the stored row if there is one, looks up the control named
 * after the field inside pnlSurfaceForm, and converts the control's state according to the field
 * type, applying lookups, divisions, sums, uniqueness checks, controlled counters, file storage or
 * custom control saves along the way. During the loop it may create a parent surface item and
 * report that through createParentSurfaceItem, and it gathers patient details and the e-mail-sent
 * checkbox. After the loop it may send a registration e-mail, write the send result back into the
 * form and the data, and link the item to the current student user; it returns true on success and
 * false on a duplicate value or any exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data ;
using System.Data.SqlClient;
using System.Linq;
using System.Web ;
using System.Web.Security ;
using System.Web.UI ;
using System.Web.UI.WebControls ;
using System.Web.UI.WebControls.WebParts ;
using System.Web.UI.HtmlControls ;
using System.Reflection;
using System.Reflection.Emit;
using System.Data.OleDb;
using framework_business;
using framework_library;

public partial class controls_surface_custom_ExaminationDocumentPack_InternalMod_form : framework_business.ISurfaceBase
{
    /// <summary>
    /// All three arguments are passed by reference. _surfaceItem supplies surfaceId and recId (0
    /// for an unsaved item) and can receive userLink. surfaceData only grows; entries are appended
    /// in field order and are never removed. createParentSurfaceItem is only ever set to true, and
    /// only when this call creates a parent item, so the caller should initialise it. A false
    /// result means either a duplicate unique value or a handled exception.
    /// </summary>
    private bool SaveSurfaceForm(ref oSurfaceItem _surfaceItem, ref ArrayList surfaceData, ref bool createParentSurfaceItem)
    {
        // Every step runs inside this try, including the exception thrown on purpose for a child
        // surface without a parent surface id. The catch passes the error and the session user to
        // the exception handler, redirects to /error without ending the response, and returns
        // false, so the caller must check the result rather than expect an exception.
        try
        {
            // The custom add-on hook runs before any field or control is read, so anything it
            // changes on the item or the page is already in place when the values below are
            // collected.
            PerformCustomSaveAddOn(_surfaceItem);
            // The user is only consulted after the field loop, for the registration e-mail
            // condition and for linking the item to a student.
            oUser _user = handler.ReturnUser();
            // These strings are filled only when fields with the matching PatientInformation names
            // appear on the form; on any other form they stay empty, and an empty e-mail address
            // prevents the registration e-mail from being sent.
            string patientName = "", patientSurname = "", patientEmailAddress = "", patientNumber = "", patientCellPhoneNumber = "", registrationDate = "";
            // Both stay null unless the form has an active
            // PatientInformation_PatientDetails_EmailSent checkbox field whose control is found;
            // the update after the loop checks emailSentData before touching either of them.
            CheckBox emailSentBox = null;
            oSurfaceFieldData emailSentData = null;

            // Field definitions for this item's surface; each one becomes at most one entry in
            // surfaceData.
            ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", _surfaceItem.surfaceId.ToString(), "sequence", "pal_", false);

            // Stored field-data rows for this surface and this item, matched on both the surfaceId
            // and surfaceItemId columns. For a new item the recId is 0.
            DataTable sfdTable = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId, "recId", "pal_", false);
            DataTable sfdTableFiltered = new DataTable();
            // Clone copies the column schema only, not the rows, so the filtered table starts
            // empty and can receive copied rows of the same shape. It is reused as a buffer for
            // every field.
            sfdTableFiltered = sfdTable.Clone();

            // The four action holders start as new objects so that the recId comparisons in the
            // field loop always have an object to read, even when no action of that name exists.
            oSurfaceAction actionDivide = new oSurfaceAction();
            oSurfaceAction actionLookup = new oSurfaceAction();
            oSurfaceAction actionLookupField = new oSurfaceAction();
            oSurfaceAction actionSum = new oSurfaceAction();

            // Every surface action is scanned. When several actions share a name, the last one
            // returned wins, because each match overwrites the holder.
            foreach (oSurfaceAction action in xData.GetTypedCollection("recId", typeof(oSurfaceAction), "", "pal_", false))
            {
                // Only Divide, Lookup and Lookup Field are taken from the Calculate actions, and
                // only Sum from the Aggregate actions; other names are ignored.
                if (action.actionType == (int)pNums.SurfaceActionType.Calculate)
                {
                    if (action.action == "Divide") actionDivide = action;
                    else if (action.action == "Lookup") actionLookup = action;
                    else if (action.action == "Lookup Field") actionLookupField = action;
                }
                else if (action.actionType == (int)pNums.SurfaceActionType.Aggregate)
                {
                    if (action.action == "Sum") actionSum = action;
                }
            }

            // Main collection loop: each surviving field yields exactly one object added to
            // surfaceData at the end of the iteration, unless a duplicate check or an exception
            // leaves the method early.
            foreach (oSurfaceField field in surfaceFields)
            {
                // Tabs and sections are layout only, and inactive fields are skipped, so none of
                // them contribute an entry to surfaceData.
                if (field.surfaceFieldTypeId != (int)pNums.FieldType.Tabs && field.surfaceFieldTypeId != (int)pNums.FieldType.Section && field.isActive)
                {
                    // If no stored row exists for this field, this new object is what gets filled
                    // and added, so the field is saved as new data.
                    oSurfaceFieldData sfd = new oSurfaceFieldData();
                    // The buffer must be emptied for each field, otherwise rows copied for the
                    // previous field would still be present and could be picked up as this field's
                    // data.
                    sfdTableFiltered.Clear();
                    // Copies only the stored rows whose surfaceFieldID equals this field's recId
                    // into the buffer, overwriting any values in matching rows.
                    sfdTable.AsEnumerable().Where(row=>row.Field<int>("surfaceFieldID").Equals(field.recId)).CopyToDataTable(sfdTableFiltered, LoadOption.OverwriteChanges);

                    // Only the first matching stored row is used; the break stops after it, so any
                    // further rows for the same field are ignored.
                    foreach (oSurfaceFieldData sfdItem in utils.ConvertDataTableToList(sfdTableFiltered, typeof(oSurfaceFieldData)))
                    {
                        sfd = sfdItem;
                        break;
                    }
                    // These keys (and the field's name, which the populate code matches values by)
                    // are set even on an existing row so that a newly built object is tied to this
                    // field and item. On a new item the recId is 0, so the data
                    // carries surfaceItemId 0 until it is linked.
                    sfd.surfaceFieldID = field.recId;
                    sfd.surfaceFieldName = field.surfaceFieldName;
                    sfd.surfaceId = _surfaceItem.surfaceId;
                    sfd.surfaceItemId = _surfaceItem.recId;

                    // The stored integer type is turned into the FieldType enum. A type with no
                    // case below sets no value, but the object still carries its keys and is added
                    // to surfaceData.
                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                    {
                        case pNums.FieldType.FreeTextField:
                            // Controls are found by the field's name under pnlSurfaceForm. When no
                            // control is found the value fields of sfd are left as loaded or
                            // default, and the object is still added.
                            TextBox txtControlField = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (txtControlField != null)
                            {
                                // Lookup Field: the value is not taken from what the user typed
                                // but from the stored procedure, keyed by this field, this item
                                // and, for new items, the current value of the source field.
                                if (field.actionType == (int)pNums.SurfaceActionType.Calculate && field.action == actionLookupField.recId)
                                {
                                    // fieldValueEdited represents the Value of the field that was entered prior to this action being performed
                                    string fieldValueEdited = "";

                                    // if we are saving a new itemm (ie the record id = 0), get the original record's value
                                    if (_surfaceItem.recId == 0)
                                    {
                                        // The source field is read by its recId from actionSource,
                                        // and its current on-page value is taken; for an existing
                                        // item this block is skipped and the match value stays
                                        // empty.
                                        foreach (oSurfaceField sField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", field.actionSource.ToString(), "", "pal_", false))
                                        {
                                            if (sField.surfaceFieldTypeId == (int)pNums.FieldType.FreeTextField)
                                            {
                                                TextBox txtChk = (TextBox)pnlSurfaceForm.FindControl(sField.surfaceFieldName);
                                                if (txtChk != null) fieldValueEdited = txtChk.Text;
                                            }
                                            else if (sField.surfaceFieldTypeId == (int)pNums.FieldType.DropDown)
                                            {
                                                DropDownList ddlChk = (DropDownList)pnlSurfaceForm.FindControl(sField.surfaceFieldName);
                                                // A drop-down whose selected value is "0" counts as
                                                // no selection, so the match value stays empty;
                                                // otherwise the visible text, not the value, is
                                                // used.
                                                if (ddlChk != null && ddlChk.SelectedItem != null && ddlChk.SelectedItem.Value != "0")
                                                    fieldValueEdited = ddlChk.SelectedItem.Text;
                                            }
                                        }
                                    }

                                    // param 1 is surfaceField.recId
                                    // param 2 is surfaceItemId
                                    // param 3 is the Value entered prior to the current performed action (used to match the record to return the corresponding Value for the current action)
                                    List<oDynamicParam> procParams = new List<oDynamicParam>();
                                    oDynamicParam param1 = new oDynamicParam();
                                    param1.paramDisplayName = "surfaceFieldId";
                                    param1.paramObject = field.recId;
                                    procParams.Add(param1);
                                    oDynamicParam param2 = new oDynamicParam();
                                    param2.paramDisplayName = "surfaceItemId";
                                    param2.paramObject = _surfaceItem.recId;
                                    procParams.Add(param2);
                                    oDynamicParam param3 = new oDynamicParam();
                                    param3.paramDisplayName = "unsavedItemValueToMatch";
                                    param3.paramObject = fieldValueEdited;
                                    procParams.Add(param3);

                                    // The three parameters are passed to
                                    // sp_GetSurfaceActionLookupFieldValue by display name, in the
                                    // order built above.
                                    DataTable dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", procParams, "pal_", false);
                                    // Only the first column of the first row is used; the result
                                    // is shown in the text box as well as saved, so the user sees
                                    // the looked-up value after the postback.
                                    if (dt != null && dt.Rows.Count > 0)
                                    {
                                        txtControlField.Text = dt.Rows[0][0].ToString();
                                        sfd.surfaceFieldValueChar = txtControlField.Text;
                                    }
                                    else
                                    {
                                      
                                        // With no matching row, both the control and the saved
                                        // value are cleared, so any earlier text in this field is
                                        // discarded.
                                        txtControlField.Text = "";
                                        sfd.surfaceFieldValueChar = "";
                                    }
                                }
                                else
                                {
                                    // Uniqueness for free text is only checked while the item is
                                    // active; an inactive item can be saved with a value that
                                    // another item already has.
                                    if (field.isUnique)
                                    {
                                        string txtValue = txtControlField.Text;
                                        if (_surfaceItem.isActive)
                                        {
                                            // Returning false here abandons the rest of the form;
                                            // entries already appended to surfaceData stay in the
                                            // caller's list, and any controlled counter
                                            // incremented earlier in this call has already been
                                            // written.
                                            if (IsDuplicate(sfd.surfaceItemId, field, txtValue, false))
                                                return false;
                                        }
                                    }

                                    // Plain free text is saved exactly as typed, with no trimming.
                                    sfd.surfaceFieldValueChar = txtControlField.Text;
                                    // The four patient fields are recognised by exact name; their
                                    // text feeds the registration e-mail after the loop.
                                    if (field.surfaceFieldName == "PatientInformation_PatientDetails_FirstNames") patientName = txtControlField.Text;
                                    if (field.surfaceFieldName == "PatientInformation_PatientDetails_Surname") patientSurname = txtControlField.Text;
                                    if (field.surfaceFieldName == "PatientInformation_PatientDetails_EmailAddress") patientEmailAddress = txtControlField.Text;
                                    if (field.surfaceFieldName == "PatientInformation_PatientDetails_MobileNumber") patientCellPhoneNumber = txtControlField.Text;
                                }
                            }
                            break;
                        case pNums.FieldType.NumericField:
                            // Numeric fields are stored as integers in surfaceFieldValueNum.
                            TextBox txtControlNumberField = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (txtControlNumberField != null)
                            {
                                // A field named ParentSurfaceItemId is not read from its text box;
                                // it carries the parent item's id handled in the else branch.
                                if (field.surfaceFieldName != "ParentSurfaceItemId")
                                {
                                    // Sum aggregate: actionValue holds the id of the surface to
                                    // aggregate and actionSource the field to sum for this item.
                                    if (field.actionType == (int)pNums.SurfaceActionType.Aggregate && field.action == actionSum.recId)
                                    {
                                        int aggregationSurfaceId = 0;
                                        // If actionValue is not an integer, no sum is taken and
                                        // the value stays as loaded or default.
                                        if (int.TryParse(field.actionValue, out aggregationSurfaceId))
                                        {
                                            // The aggregated sum is a decimal, but this field
                                            // stores an integer.
                                            decimal retSum = xData.GetSurfaceAggregationSum(aggregationSurfaceId, field.actionSource, _surfaceItem.recId);

                                            int valInt = 0;
                                            // The sum is truncated toward zero before conversion:
                                            // a sum of 12.75 is stored as 12, and -3.9 as -3.
                                            decimal valDec = Math.Truncate(retSum);
                                            // A truncated sum outside the int range cannot be
                                            // parsed and is stored as 0.
                                            if (!int.TryParse(valDec.ToString(), out valInt)) valInt = 0;

                                            sfd.surfaceFieldValueNum = valInt;
                                        }
                                    }
                                    else
                                    {
                                        if (field.isUnique)
                                        {
                                            string txtValue = txtControlNumberField.Text;
                                            // Numeric uniqueness is checked whether or not the
                                            // item is active, unlike free text.
                                            if (IsDuplicate(sfd.surfaceItemId, field, txtValue, true))
                                                return false;
                                        }

                                        // Text that is empty or not a whole number is treated as
                                        // 0.
                                        int txtInt = 0;
                                        int.TryParse(txtControlNumberField.Text, out txtInt);
                                        // A controlled field takes the next value from a counter
                                        // held on the field definition whenever the typed number
                                        // differs from the stored one. Example: counter "41",
                                        // stored 7, typed 9, so the counter becomes 42, the field
                                        // saves 42 and the text box shows 42. If the typed number
                                        // equals the stored one, the stored number is kept.
                                        if (field.isControlled && sfd.surfaceFieldValueNum != txtInt)
                                        {
                                            int controlledValue = 0;
                                            // A missing or non-numeric counter starts from 0, so
                                            // the first value issued is 1.
                                            int.TryParse(field.controlledValue, out controlledValue);
                                            controlledValue++;
                                            field.controlledValue = controlledValue.ToString();
                                            // The incremented counter is written to the field
                                            // definition at once, before the item itself is saved
                                            // by the caller.
                                            xData.UpdateTyped("recId", field.recId.ToString(), typeof(oSurfaceField), field);

                                            sfd.surfaceFieldValueNum = controlledValue;
                                            txtControlNumberField.Text = controlledValue.ToString();
                                        }
                                        else sfd.surfaceFieldValueNum = txtInt;
                                        // The patient number is taken from the value actually
                                        // saved, so a controlled number is the one issued by the
                                        // counter, not the typed text.
                                        if (field.surfaceFieldName == "PatientInformation_PatientDetails_PatientNumber") patientNumber = sfd.surfaceFieldValueNum.ToString();
                                    }
                                }
                                else
                                {
                                    // The parent id is only assigned on a new item; for an
                                    // existing item this object keeps its loaded value.
                                    if (field.surfaceFieldName == "ParentSurfaceItemId" && _surfaceItem.recId <= 0)
                                    {
                                        int parentSurfaceItemId = 0;
                                        // A parent item is created only for a child surface that
                                        // has no parent item id yet; otherwise the existing
                                        // ParentSurfaceItemId (possibly 0 for a non-child surface)
                                        // is used.
                                        if (ParentSurfaceItemId == 0 && IsChildSurface)
                                        {
                                            // The thrown exception is caught by this method's
                                            // catch, which handles it, redirects to /error and
                                            // returns false.
                                            if (IsChildSurface && ParentSurfaceId == 0) throw new Exception("The parent surface Id for the child surface " + SurfaceApp.name + " is 0.");

                                            int userId = 0;
                                            // Without a user in session the new parent item is
                                            // recorded with createdBy 0.
                                            if (utils.verifySession("user"))
                                                userId = ((oUser)Session["user"]).recId;

                                            oSurfaceItem newSurfaceItem = new oSurfaceItem();
                                            newSurfaceItem.createdBy = userId;
                                            newSurfaceItem.dateCreated = DateTime.Now;
                                            newSurfaceItem.isActive = false;
                                            newSurfaceItem.isDeleted = false;
                                            newSurfaceItem.surfaceId = this.ParentSurfaceId;
                                            // The parent item is saved immediately as inactive and
                                            // not deleted, and the recId returned by the save
                                            // becomes its id.
                                            newSurfaceItem.recId = xData.SaveTyped("recId", typeof(oSurfaceItem) , newSurfaceItem);

                                            parentSurfaceItemId = newSurfaceItem.recId;
                                            // The new id is kept on the ParentSurfaceItemId
                                            // property, so a further ParentSurfaceItemId field in
                                            // the same form reuses it instead of creating another
                                            // parent, and the flag tells the caller a parent was
                                            // created.
                                            ParentSurfaceItemId = parentSurfaceItemId;
                                            createParentSurfaceItem = true;
                                        }
                                        else parentSurfaceItemId = ParentSurfaceItemId;

                                        sfd.surfaceFieldValueNum = parentSurfaceItemId;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.DecimalField:
                            TextBox txtControlDecimalField = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (txtControlDecimalField != null)
                            {
                                // For the STUD-1 setup, a decimal field whose display text starts
                                // with "Portion of Total Monthly Income" is calculated by a stored
                                // procedure instead of being read from the text box.
                                if (handler.ReturnSetup(false).code == "STUD-1" && field.surfaceFieldDisplay.StartsWith("Portion of Total Monthly Income"))
                                {
                                    // With no surface app item id, nothing is calculated and the
                                    // decimal value stays as loaded or default.
                                    if (SurfaceAppItemId != 0)
                                    {
                                        List<oDynamicParam> procParams = new List<oDynamicParam>();
                                        oDynamicParam param1 = new oDynamicParam();
                                        param1.paramDisplayName = "surfaceId";
                                        param1.paramObject = _surfaceItem.surfaceId;
                                        procParams.Add(param1);
                                        oDynamicParam param2 = new oDynamicParam();
                                        param2.paramDisplayName = "surfaceItemId";
                                        param2.paramObject = SurfaceAppItemId;
                                        procParams.Add(param2);
                                        oDynamicParam param3 = new oDynamicParam();
                                        param3.paramDisplayName = "option";
                                        // The option is "Primary" if the display text contains
                                        // "Primary", otherwise "Member" if it contains "Member",
                                        // otherwise empty.
                                        param3.paramObject = field.surfaceFieldDisplay.Contains("Primary") ? "Primary" : field.surfaceFieldDisplay.Contains("Member") ? "Member" : "";
                                        procParams.Add(param3);

                                        // The procedure receives the surface id, the surface app
                                        // item id and the option, and its first cell is taken as
                                        // the result.
                                        DataTable dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_CalculatePortionOfTotalMonthlyIncome", procParams, "pal_", false);

                                        decimal value = 0;
                                        if (dt != null && dt.Rows.Count > 0)
                                        {
                                            // The result is formatted for display, written to the
                                            // text box, and then parsed back from that text, so
                                            // the saved decimal is the displayed value.
                                            txtControlDecimalField.Text = utils.returnFormattedDecimal(dt.Rows[0][0].ToString(), false);
                                            decimal.TryParse(txtControlDecimalField.Text, out value);
                                        }
                                        // When the procedure returns no rows, 0 is saved while the
                                        // text box keeps whatever it showed.
                                        sfd.surfaceFieldValueDecimal = value;
                                    }
                                }
                                else if (field.actionType == (int)pNums.SurfaceActionType.Aggregate && field.action == actionSum.recId)
                                {
                                    int aggregationSurfaceId = 0;
                                    // A decimal sum is stored as returned, without truncation; a
                                    // non-integer actionValue leaves the value unchanged.
                                    if (int.TryParse(field.actionValue, out aggregationSurfaceId))
                                        sfd.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(aggregationSurfaceId, field.actionSource, _surfaceItem.recId);
                                }
                                else if (field.actionType == (int)pNums.SurfaceActionType.Calculate && field.action == actionDivide.recId)
                                {
                                    decimal? firstNum = new decimal?();
                                    decimal? secondNum = new decimal?();

                                    // Divide: the numerator comes from the field whose recId
                                    // equals actionSource, the denominator from the field whose
                                    // recId equals actionValue parsed as an integer. Values are
                                    // read from the current controls, not from stored data.
                                    foreach (oSurfaceField nField in surfaceFields)
                                    {
                                        int fltId = 0;
                                        // actionValue is parsed on each pass; a value that does
                                        // not parse gives 0, so no denominator is found.
                                        int.TryParse(field.actionValue, out fltId);

                                        decimal fltVal = new decimal();
                                        // Free text, numeric and decimal source fields are
                                        // accepted when their text parses as a decimal; other
                                        // types are ignored.
                                        if (nField.recId == field.actionSource)
                                        {
                                            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), nField.surfaceFieldTypeId))
                                            {
                                                case pNums.FieldType.FreeTextField:
                                                    TextBox nFreeField = (TextBox)pnlSurfaceForm.FindControl(nField.surfaceFieldName);
                                                    if (nFreeField != null && decimal.TryParse(nFreeField.Text, out fltVal))
                                                        firstNum = fltVal;
                                                    break;
                                                case pNums.FieldType.NumericField:
                                                case pNums.FieldType.DecimalField:
                                                    TextBox nDecimalField = (TextBox)pnlSurfaceForm.FindControl(nField.surfaceFieldName);
                                                    if (nDecimalField != null && decimal.TryParse(nDecimalField.Text, out fltVal))
                                                        firstNum = fltVal;
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        else if (fltId > 0 && nField.recId == fltId)
                                        {
                                            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), nField.surfaceFieldTypeId))
                                            {
                                                case pNums.FieldType.FreeTextField:
                                                    TextBox nnFreeField = (TextBox)pnlSurfaceForm.FindControl(nField.surfaceFieldName);
                                                    if (nnFreeField != null && decimal.TryParse(nnFreeField.Text, out fltVal))
                                                        secondNum = fltVal;
                                                    break;
                                                case pNums.FieldType.NumericField:
                                                case pNums.FieldType.DecimalField:
                                                    TextBox nnDecimalField = (TextBox)pnlSurfaceForm.FindControl(nField.surfaceFieldName);
                                                    if (nnDecimalField != null && decimal.TryParse(nnDecimalField.Text, out fltVal))
                                                        secondNum = fltVal;
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                    }

                                    // Example: 150 divided by 4 saves 37.5. A missing or
                                    // unparseable operand, or a denominator of 0, saves 0 instead
                                    // of raising an error.
                                    if (firstNum.HasValue && secondNum.HasValue && secondNum != 0)
                                    {
                                        sfd.surfaceFieldValueDecimal = firstNum.Value/secondNum.Value;
                                    }
                                    else
                                    {
                                        sfd.surfaceFieldValueDecimal = 0;
                                    }
                                }
                                else
                                {
                                    // Ordinary decimal fields take the typed text; empty or
                                    // invalid text is saved as 0.
                                    decimal txtDecimal = 0;
                                    decimal.TryParse(txtControlDecimalField.Text, out txtDecimal);
                                    sfd.surfaceFieldValueDecimal = txtDecimal;
                                }
                            }
                            break;
                        case pNums.FieldType.DropDown:
                            DropDownList ddlControlField = (DropDownList)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (ddlControlField != null)
                            {
                                // In STUD-1, e-mail drop-downs in DeviceManagement and Mentorship
                                // apps store the selected item's visible text rather than a lookup
                                // id.
                                if (handler.ReturnSetup(false).code == "STUD-1")
                                {
                                    if (SurfaceApp.name == "DeviceManagement" || SurfaceApp.name.StartsWith("Mentorship"))
                                    {
                                        if (field.surfaceFieldName.EndsWith("Email"))
                                        {
                                            if (ddlControlField.SelectedItem != null && ddlControlField.SelectedValue != "0")
                                            {
                                                sfd.surfaceFieldValueChar = ddlControlField.SelectedItem.Text;
                                                // This break leaves only the switch, so the object
                                                // is still appended to surfaceData; the lookup id
                                                // and reason handling below are skipped.
                                                break;
                                            }

                                            sfd.surfaceFieldValueChar = "";
                                            break;
                                        }
                                    }
                                }

                                // Drop-downs bound to a relational object store text in
                                // surfaceFieldValueChar and skip the lookup id handling below.
                                if (field.relationalObject.Length > 0 && field.relationalObject != "0")
                                {
                                    // For "oSurface" the visible text is saved, with value "0"
                                    // meaning no selection and saving an empty string; other
                                    // relational objects save the selected value.
                                    if (field.relationalObject == "oSurface" && ddlControlField.SelectedItem != null)
                                    {
                                        if (ddlControlField.SelectedItem.Value == "0")
                                            sfd.surfaceFieldValueChar = "";
                                        else sfd.surfaceFieldValueChar = ddlControlField.SelectedItem.Text;
                                    }
                                    else sfd.surfaceFieldValueChar = ddlControlField.SelectedValue.ToString();
                                    break;
                                }

                                // A drop-down not bound to a relational object saves its selected
                                // value as an integer lookup id; no selection or a non-numeric
                                // value gives 0.
                                int txtInt = 0;
                                int.TryParse(ddlControlField.SelectedValue, out txtInt);
                                sfd.surfaceFieldLookupID = txtInt;

                                // On the Profiles app, a _Status field left at 0 falls back to the
                                // value of the item whose text is "Applicant", if the list has one
                                // and its value is numeric.
                                if (SurfaceApp.name == "Profiles" && field.surfaceFieldName.EndsWith("_Status"))
                                    if (txtInt == 0 && ddlControlField.Items.FindByText("Applicant") != null && int.TryParse(ddlControlField.Items.FindByText("Applicant").Value, out txtInt))
                                        sfd.surfaceFieldLookupID = txtInt;
                                if (SurfaceApp.name == "Profiles" && field.surfaceFieldName.EndsWith("_Status"))
                                    if (txtInt == 0 && ddlControlField.Items.FindByText("Applicant") != null && int.TryParse(ddlControlField.Items.FindByText("Applicant").Value, out txtInt))
                                        sfd.surfaceFieldLookupID = txtInt;
                                if (SurfaceApp.name == "Profiles" && field.surfaceFieldName.EndsWith("_Status"))
                                    if (txtInt == 0 && ddlControlField.Items.FindByText("Applicant") != null && int.TryParse(ddlControlField.Items.FindByText("Applicant").Value, out txtInt))
                                        sfd.surfaceFieldLookupID = txtInt;
                                if (SurfaceApp.name == "Profiles" && field.surfaceFieldName.EndsWith("_Status"))
                                    if (txtInt == 0 && ddlControlField.Items.FindByText("Applicant") != null && int.TryParse(ddlControlField.Items.FindByText("Applicant").Value, out txtInt))
                                        sfd.surfaceFieldLookupID = txtInt;
                                if (SurfaceApp.name == "Profiles" && field.surfaceFieldName.EndsWith("_Status"))
                                    if (txtInt == 0 && ddlControlField.Items.FindByText("Applicant") != null && int.TryParse(ddlControlField.Items.FindByText("Applicant").Value, out txtInt))
                                        sfd.surfaceFieldLookupID = txtInt;
                                if (SurfaceApp.name == "Profiles" && field.surfaceFieldName.EndsWith("_Status"))
                                    if (txtInt == 0 && ddlControlField.Items.FindByText("Applicant") != null && int.TryParse(ddlControlField.Items.FindByText("Applicant").Value, out txtInt))
                                        sfd.surfaceFieldLookupID = txtInt;

                                // A text box named "reason" plus the field name, when present,
                                // supplies the text saved alongside the lookup id.
                                TextBox txtReason = (TextBox)pnlSurfaceForm.FindControl("reason" + field.surfaceFieldName);
                                if (txtReason != null) sfd.surfaceFieldValueChar = txtReason.Text;
                            }
                            break;
                        case pNums.FieldType.MultiSelectDropDown:
                            ListBox lbControlFieldMulti = (ListBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (lbControlFieldMulti != null)
                            {
                                // Selected values are joined with commas in list order, for
                                // example "3,7"; with nothing selected an empty string is saved.
                                string multipleSelectedValues = string.Empty;
                                foreach (ListItem item in lbControlFieldMulti.Items)
                                {
                                    if (item.Selected)
                                    {
                                        if (multipleSelectedValues == string.Empty)
                                            multipleSelectedValues = item.Value.ToString();
                                        else multipleSelectedValues += "," + item.Value;
                                    }
                                }

                                sfd.surfaceFieldValueChar = multipleSelectedValues;
                            }
                            break;
                        case pNums.FieldType.DatePicker:
                            TextBox txtDateField = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (txtDateField != null)
                            {
                                // Empty text leaves the date as loaded or default. A year-only
                                // field gets "/01/01" appended, so "2019" is parsed as
                                // "2019/01/01".
                                if (txtDateField.Text != string.Empty)
                                    if (field.surfaceDateTypeId == pNums.SurfaceDateType.Year) sfd.surfaceFieldValueDate = utils.formatStringToDate((txtDateField.Text + "/01/01"));
                                    else sfd.surfaceFieldValueDate = utils.formatStringToDate(txtDateField.Text);
                                // The registration date is kept as the raw text from the control,
                                // not the parsed date.
                                if (field.surfaceFieldName == "PatientInformation_PatientDetails_RegistrationDate") registrationDate = txtDateField.Text;
                            }
                            break;
                        case pNums.FieldType.BooleanField:
                            CheckBox txtBoolField = (CheckBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (txtBoolField != null)
                            {
                                // The previous checkbox state decides whether the registration
                                // e-mail has already gone out. The box and its saved value are set
                                // from the send result after the loop.
                                if (field.surfaceFieldName == "PatientInformation_PatientDetails_EmailSent")
                                {
                                    // The checkbox state at postback is taken as the current send
                                    // status; the e-mail below is only attempted when it is false.
                                    this.mailSent = txtBoolField.Checked;
                                    emailSentBox = txtBoolField;
                                    emailSentData = sfd;
                                }
                                // The checkbox value is saved as is, but for the e-mail-sent field
                                // it is overwritten after the loop with the send result.
                                sfd.surfaceFieldValueBool = txtBoolField.Checked;
                            }
                            break;
                        case pNums.FieldType.RadioButtonList:
                            RadioButtonList rbControlField = (RadioButtonList)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (rbControlField != null)
                            {
                                // A custom-source radio list saves its selected value as text;
                                // otherwise the value is an integer lookup id with an optional
                                // reason text.
                                if (field.isCustomSource) sfd.surfaceFieldValueChar = rbControlField.SelectedValue;
                                else
                                {
                                    int txtInt = 0;
                                    int.TryParse(rbControlField.SelectedValue, out txtInt);
                                    sfd.surfaceFieldLookupID = txtInt;

                                    TextBox txtReason = (TextBox)pnlSurfaceForm.FindControl("reason" + field.surfaceFieldName);
                                    if (txtReason != null) sfd.surfaceFieldValueChar = txtReason.Text;
                                }
                            }
                            break;
                        case pNums.FieldType.EmailBox:
                            TextBox txtEmailField = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (txtEmailField != null)
                            {
                                // E-mail boxes save the raw text with no format check here.
                                sfd.surfaceFieldValueChar = txtEmailField.Text;
                            }
                            break;
                        case pNums.FieldType.AutoComplete:
                            // The text value is cleared first, so a stored text from the loaded
                            // row never survives when the branches below set nothing or only set
                            // the decimal value.
                            sfd.surfaceFieldValueChar = ""; 
                            TextBox ddlControlFieldAutoComplete = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (ddlControlFieldAutoComplete != null)
                            {
                                // Divide for an autocomplete field follows the same operand rules
                                // as for decimal fields, but saves text, and the result format
                                // depends on the numerator field's type.
                                if (field.actionType == (int)pNums.SurfaceActionType.Calculate && field.action == actionDivide.recId)
                                {
                                    decimal? firstNum = new decimal?();
                                    decimal? secondNum = new decimal?();

                                    bool isDecimal = false;

                                    foreach (oSurfaceField autoField in surfaceFields)
                                    {
                                        int fltId = 0;
                                        int.TryParse(field.actionValue, out fltId);

                                        decimal fltVal = new decimal();
                                        if (autoField.recId == field.actionSource)
                                        {
                                            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), autoField.surfaceFieldTypeId))
                                            {
                                                case pNums.FieldType.FreeTextField:
                                                    TextBox aFreeField = (TextBox)pnlSurfaceForm.FindControl(autoField.surfaceFieldName);
                                                    if (aFreeField != null && decimal.TryParse(aFreeField.Text, out fltVal))
                                                        firstNum = fltVal;
                                                    break;
                                                case pNums.FieldType.NumericField:
                                                case pNums.FieldType.DecimalField:
                                                    TextBox aDecimalField = (TextBox)pnlSurfaceForm.FindControl(autoField.surfaceFieldName);
                                                    if (aDecimalField != null && decimal.TryParse(aDecimalField.Text, out fltVal))
                                                        firstNum = fltVal;
                                                    break;
                                                default:
                                                    break;
                                            }

                                            // The result keeps decimals only when the numerator
                                            // field is a decimal field; otherwise it is rounded to
                                            // a whole number.
                                            if (autoField.surfaceFieldTypeId == (int)pNums.FieldType.DecimalField)
                                                isDecimal = true;
                                        }
                                        else if (fltId > 0 && autoField.recId == fltId)
                                        {
                                            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), autoField.surfaceFieldTypeId))
                                            {
                                                case pNums.FieldType.FreeTextField:
                                                    TextBox naFreeField = (TextBox)pnlSurfaceForm.FindControl(autoField.surfaceFieldName);
                                                    if (naFreeField != null && decimal.TryParse(naFreeField.Text, out fltVal))
                                                        secondNum = fltVal;
                                                    break;
                                                case pNums.FieldType.NumericField:
                                                case pNums.FieldType.DecimalField:
                                                    TextBox naDecimalField = (TextBox)pnlSurfaceForm.FindControl(autoField.surfaceFieldName);
                                                    if (naDecimalField != null && decimal.TryParse(naDecimalField.Text, out fltVal))
                                                        secondNum = fltVal;
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                    }

                                    // Example: 10 divided by 4 gives 2.5; from a decimal numerator
                                    // it is saved formatted, otherwise Math.Round rounds halves to
                                    // even, so 2.5 becomes 2 while 3.5 becomes 4.
                                    if (firstNum.HasValue && secondNum.HasValue && secondNum != 0)
                                    {
                                        if (isDecimal)
                                            sfd.surfaceFieldValueChar = utils.returnFormattedDecimal((firstNum / secondNum).ToString(), false);
                                        else sfd.surfaceFieldValueChar = Math.Round(firstNum.Value / secondNum.Value, 0).ToString();
                                        // The computed text is written back so the user sees the
                                        // result after the postback.
                                        ddlControlFieldAutoComplete.Text = sfd.surfaceFieldValueChar;
                                    }
                                    else
                                    {
                                        // On a missing operand or a zero denominator the saved
                                        // text is empty, but the control keeps its previous text.
                                        sfd.surfaceFieldValueChar = "";
                                    }
                                }
                                else if (field.actionType == (int)pNums.SurfaceActionType.Calculate && field.action == actionLookup.recId)
                                {
                                    // Lookup: the value of the field named by actionSource, read
                                    // from its text box, is passed to CalculateLookup, and the
                                    // returned text is saved and displayed.
                                    decimal lookupSourceValue = 0;
                                    bool hasLookupSourceValue = false;
                                    foreach (oSurfaceField otherField in surfaceFields)
                                    {
                                        if (otherField.recId == field.actionSource)
                                        {
                                            TextBox txtOtherField = (TextBox)pnlSurfaceForm.FindControl(otherField.surfaceFieldName);
                                            // Both break statements end the search at the first
                                            // field matching actionSource. A missing source
                                            // control leaves hasLookupSourceValue false, so the lookup is
                                            // skipped and the control is not changed.
                                            if(txtOtherField == null) break;
                                            hasLookupSourceValue = decimal.TryParse(txtOtherField.Text, out lookupSourceValue);
                                            break;
                                        }
                                    }

                                    // If the source text is not a decimal, nothing is saved beyond
                                    // the cleared text and the control keeps its text.
                                    if (hasLookupSourceValue)
                                    {
                                        sfd.surfaceFieldValueChar = CalculateLookup(field, lookupSourceValue);
                                        ddlControlFieldAutoComplete.Text = sfd.surfaceFieldValueChar;
                                    }
                                }
                                else if (field.actionType == (int)pNums.SurfaceActionType.Aggregate && field.action == actionSum.recId)
                                {
                                    // The sum goes into the decimal value, while the text value
                                    // stays empty from the clearing above.
                                    int aggregationSurfaceId = 0;
                                    if (int.TryParse(field.actionValue, out aggregationSurfaceId))
                                        sfd.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(aggregationSurfaceId, field.actionSource, _surfaceItem.recId);
                               
                                }
                                else
                                {
                                    // Typed text that parses as a decimal is saved as a decimal,
                                    // anything else as text; the two value fields are never both
                                    // set here.
                                    decimal num;
                                    if (decimal.TryParse(ddlControlFieldAutoComplete.Text, out num)) sfd.surfaceFieldValueDecimal = num;
                                    else sfd.surfaceFieldValueChar = ddlControlFieldAutoComplete.Text;

                                    // For a search-display field the typed text is also kept in
                                    // the session under surfaceCodeUsed.
                                    if (field.actionType == (int)pNums.SurfaceActionType.SearchDisplay)
                                        Session["surfaceCodeUsed"] = ddlControlFieldAutoComplete.Text;
                                }
                            }
                            break;
                        case pNums.FieldType.Address:
                            // An address is held by up to six controls named after the field with
                            // suffixes 1 to 6: street, city, suburb, province, country and postal
                            // code.
                            TextBox txtAddressStreet = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "1");
                            TextBox txtAddressCity = null;
                            DropDownList txtAddressCityDd = null;
                            // In STUD-1 the city comes from a drop-down with suffix "2dd" and its
                            // selected value is saved; elsewhere from a text box with suffix "2".
                            if (handler.ReturnSetup(false).code == "STUD-1") txtAddressCityDd = (DropDownList)pnlSurfaceForm.FindControl(field.surfaceFieldName + "2dd");
                            else txtAddressCity = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "2");
                            TextBox txtAddressSuburb = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "3");
                            TextBox txtAddressProvince = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "4");
                            TextBox txtAddressCountry = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "5");
                            TextBox txtAddressPostal = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "6");

                            // Each part is written as "~n~value" followed by "~|~"; a missing
                            // control adds only "~|~", without a tag, so later parts keep their
                            // position.
                            string addressString = string.Empty;

                            // Example with all controls present and an empty country: "~1~1
                            // Main~|~~2~Cape Town~|~~3~Gardens~|~~4~WC~|~~5~South
                            // Africa~|~~6~8001".
                            if (txtAddressStreet != null) addressString += "~1~" + txtAddressStreet.Text + "~|~";
                            else addressString += "~|~";

                            if (handler.ReturnSetup(false).code == "STUD-1")
                            {
                                if (txtAddressCityDd != null) addressString += "~2~" + txtAddressCityDd.SelectedValue + "~|~";
                                else addressString += "~|~";
                            }
                            else
                            {
                                if (txtAddressCity != null) addressString += "~2~" + txtAddressCity.Text + "~|~";
                                else addressString += "~|~";
                            }

                            if (txtAddressSuburb != null) addressString += "~3~" + txtAddressSuburb.Text + "~|~";
                            else addressString += "~|~";

                            if (txtAddressProvince != null) addressString += "~4~" + txtAddressProvince.Text + "~|~";
                            else addressString += "~|~";

                            // An empty country text is saved as South Africa.
                            if (txtAddressCountry != null)
                                if (txtAddressCountry.Text == string.Empty) addressString += "~5~South Africa~|~";
                                else addressString += "~5~" + txtAddressCountry.Text + "~|~";
                            else addressString += "~|~";

                            // The postal code is the last part and gets no trailing separator; a
                            // missing postal control adds nothing.
                            if (txtAddressPostal != null) addressString += "~6~" + txtAddressPostal.Text;

                            if (addressString.Substring(addressString.Length - 4).Equals("~|~") && addressString.Length > 4)
                                addressString = addressString.Substring(0, addressString.Length - 4);

                            sfd.surfaceFieldValueChar = addressString;
                            break;
                        case pNums.FieldType.CheckBoxList:
                            // In the alternate view the field is a CheckBoxList, and each selected
                            // item is saved as "value~R~~|~" with no answer text.
                            if (field.alternateView)
                            {
                                CheckBoxList cbControlField = (CheckBoxList)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                                if (cbControlField != null)
                                {
                                    string txtCheckBoxList = "";
                                    foreach (ListItem li in cbControlField.Items)
                                    {
                                        if (li.Selected)
                                            txtCheckBoxList += li.Value.ToString() + "~R~~|~";
                                    }
                                    sfd.surfaceFieldValueChar = txtCheckBoxList;
                                }
                            }
                            else
                            {
                                Panel pnlControlField = (Panel)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                                if (pnlControlField != null)
                                {
                                    string txtCheckBoxList = "";
                                    // Otherwise the field is a panel of individual checkboxes;
                                    // every CheckBox child adds one segment, and other controls in
                                    // the panel are skipped.
                                    foreach (Control control in pnlControlField.Controls)
                                    {
                                        if (control.GetType() == typeof(CheckBox))
                                        {
                                            CheckBox chk = (CheckBox)control;
                                            if (chk.Checked)
                                            {
                                                string txtCheckBoxListValue = "";
                                                string txtCheckBoxListAnswer = "";
                                                // The value is the part of the checkbox ID after its
                                                // last underscore, so "Allergy_7" gives "7"; an ID
                                                // with no underscore after position 0 gives an empty
                                                // value and no answer.
                                                if (chk.ID.LastIndexOf("_") > 0)
                                                {
                                                    txtCheckBoxListValue = chk.ID.Substring(chk.ID.LastIndexOf("_") + 1);
                                                    // The answer text comes from a text box with the
                                                    // checkbox's ID plus "Text", looked up in the
                                                    // checkbox's parent, giving for example
                                                    // "7~R~peanuts~|~".
                                                    TextBox txtDescField = (TextBox)chk.Parent.FindControl(chk.ID + "Text");
                                                    if (txtDescField != null) txtCheckBoxListAnswer += txtDescField.Text;
                                                }
                                                // Unchecked boxes add "~R~~|~", so the number of
                                                // segments always equals the number of checkboxes.
                                                txtCheckBoxList += txtCheckBoxListValue + "~R~" + txtCheckBoxListAnswer + "~|~";
                                            }
                                            else txtCheckBoxList += "~R~~|~";
                                        }
                                    }
                                    sfd.surfaceFieldValueChar = txtCheckBoxList;
                                }
                            }
                            break;
                        case pNums.FieldType.FileUpload:
                            Telerik.Web.UI.RadAsyncUpload txtFileUpload = (Telerik.Web.UI.RadAsyncUpload)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (txtFileUpload != null)
                            {
                                // The item id at this point decides the folder; for a new item it
                                // is 0, so files go under /upload/surface/0/.
                                int surfaceItemIdSession = sfd.surfaceItemId;
                                if (txtFileUpload.UploadedFiles.Count > 0)
                                {
                                    // Each uploaded file is stored, but the saved value is
                                    // overwritten per file, so with several files only the last
                                    // one is kept in the field data.
                                    foreach (Telerik.Web.UI.UploadedFile file in txtFileUpload.UploadedFiles)
                                    {
                                        string fileNameExtension = file.GetExtension();
                                        // A new GUID name with the original extension keeps stored
                                        // file names from colliding.
                                        Guid fileNameGuid = Guid.NewGuid();
                                        string savedFileName = fileNameGuid.ToString() + fileNameExtension;
                                        string tempSavedPath = Server.MapPath(tempPath) + savedFileName;

                                        string permExistPath = Server.MapPath("~/upload/surface/" + (surfaceItemIdSession).ToString() + "/");
                                        string permSavedPath = Server.MapPath("~/upload/surface/" + (surfaceItemIdSession).ToString() + "/");

                                        utils.validateFolder(Server.MapPath(tempPath));
                                        utils.validateFolder(permExistPath);

                                        // The saved value is the path relative to
                                        // /upload/surface/, such as "0/<guid>.jpg".
                                        sfd.surfaceFieldValueChar = surfaceItemIdSession + "/" + savedFileName;

                                        // The file is first written to the temporary folder and
                                        // then passed to the resize helper, which writes it into
                                        // the item folder with 800 as the maximum-width argument.
                                        file.SaveAs(tempSavedPath);

                                        utils.ResizeImageMaxWidth(tempSavedPath, permSavedPath, savedFileName, true, true, 800);

                                        // For a new item each file is appended to the
                                        // SurfaceItemImagesNotLinked session entry as
                                        // "folder|file|fieldId", entries separated by semicolons.
                                        if (surfaceItemIdSession == 0)
                                            if (utils.verifySession("SurfaceItemImagesNotLinked")) Session["SurfaceItemImagesNotLinked"] += ";" + permSavedPath.TrimEnd(new char[] { '/' }) + "|" + savedFileName + "|" + sfd.surfaceFieldID;
                                            else Session["SurfaceItemImagesNotLinked"] = permSavedPath.TrimEnd(new char[] { '/' }) + "|" + savedFileName + "|" + sfd.surfaceFieldID;
                                        else
                                        {
                                            // For an existing item the preview element named after
                                            // the field plus "Div" shows the new image as its
                                            // background.
                                            HtmlGenericControl litfileName = (HtmlGenericControl)pnlSurfaceForm.FindControl(field.surfaceFieldName + "Div");
                                            if (litfileName != null)
                                            {
                                                string filePath = "/upload/surface/" + (surfaceItemIdSession).ToString() + "/" + savedFileName;
                                                litfileName.Style.Add("background-image", "url(" + filePath + ")");
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.Custom:
                            // Custom fields name their module by recId in controlledValue; if
                            // several modules are returned, the last one sets both names.
                            string moduleName = string.Empty;
                            string btnName = string.Empty;
                            foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", field.controlledValue, "", "pal_", false))
                            {
                                moduleName = module.module;
                                btnName = module.objectName + field.surfaceFieldName;
                            }

                            // BodyMap data is not collected on the server here; a startup script
                            // calls formSaveClick on the client with the item and field ids.
                            if (moduleName == "BodyMap")
                            {
                                string surfItemId = sfd.surfaceItemId.ToString();
                                string surfFieldId = sfd.surfaceFieldID.ToString();
                                // The script key includes the field id, so each BodyMap field on
                                // the page registers its own call.
                                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "formSaveClick" + surfFieldId, "formSaveClick(" + surfItemId + "," + surfFieldId + ");", true);
                            }
                            else
                            {
                                // Any other module must provide a control named objectName plus
                                // the field name; SaveControlData is bound at run time and fills
                                // sfd by reference, and a missing method throws into this method's
                                // catch.
                                object control = this.FindControl(btnName);
                                if (control != null)
                                {
                                   ((dynamic)control).SaveControlData(ref sfd);
                                }
                            }
                            break;
                    }
                    // The object is appended whatever happened in the switch, including controls
                    // that were not found.
                    surfaceData.Add(sfd);
                }
            }

            // The registration e-mail is attempted only for a student user under the SHOU-1 setup,
            // when the e-mail-sent checkbox was not ticked and an e-mail address was entered; the
            // result replaces the send status.
            if (_user.userType == (int)pNums.UserType.Student && handler.ReturnSetup(false).code == "SHOU-1" && !mailSent && patientEmailAddress != string.Empty)
                mailSent = SendRegistrationEmail(patientName, patientSurname, patientEmailAddress, patientNumber, patientCellPhoneNumber, registrationDate);
            // When the form has the e-mail-sent checkbox, both the saved value and the checkbox
            // show the send result, so a sent e-mail is not sent again on the next save.
            if (emailSentData != null)
            {
                emailSentData.surfaceFieldValueBool = mailSent;
                emailSentBox.Checked = mailSent;
            }
            // Items of a surface app with linkUser set are tied to the current user, but only when
            // that user is a student.
            if (SurfaceApp.linkUser && _user.userType == (int)pNums.UserType.Student) _surfaceItem.userLink = _user.recId;
            // True means every active field was processed and surfaceData holds one entry per
            // field.
            return true;
        }
        catch (Exception ex) { exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true); Response.Redirect("/error", false); return false; }
    }
}
