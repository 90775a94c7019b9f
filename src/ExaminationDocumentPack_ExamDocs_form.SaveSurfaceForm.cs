/*
 * Turns what a user entered on a dynamically built form into one data record per active field,
 * ready to be saved. SaveSurfaceForm loads the surface's field definitions in sequence order, the
 * item's stored field rows and the configured setup and computed actions. For each field it finds
 * the control named after the field in pnlSurfaceForm and fills an oSurfaceFieldData according to
 * the field type, appending it to surfaceData. On the way it can run lookups, divisions and sums,
 * raise controlled counters, create a parent item and stage uploaded images. Afterwards it may
 * send a registration email and links the user to the item.
 */
using System;
using System.Web.UI;
using System.Data;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using framework_library;
using framework_business;

using Telerik.Web.UI;

public partial class controls_surface_custom_ExaminationDocumentPack_ExamDocs_form : ISurfaceBase
{
    #region database
    /// <summary>
    /// Returns true when every field was processed. It returns false when a unique value is a
    /// duplicate, and it also returns false after any exception has been handled. surfaceData gets
    /// one record per processed field, in field sequence order. The records are only collected here
    /// and are not written by this method. createParentSurfaceItem is set to true only when a new
    /// parent item was inserted for a child surface. Some writes happen during the loop:
    /// controlled-counter updates, the parent item insert and image files. These stay in place even
    /// when a later field makes the method return false.
    /// </summary>
    private bool SaveSurfaceForm(ref oSurfaceItem _surfaceItem, ref ArrayList surfaceData, ref bool createParentSurfaceItem)
    {
        // Every failure below, including the explicit throw for a missing parent surface id, ends
        // in the catch block. The catch logs the error, redirects to the error page and returns
        // false.
        try
        {
            // The custom add-on runs before any control is read. Anything it changes on the item
            // or on the form controls is therefore what the field loop sees.
            PerformCustomSaveAddOn(_surfaceItem);

            // The user is used only after the loop: for the student registration-email rule and
            // for linking the user to the item.
            oUser _user = handler.ReturnUser();

            // Fields come back ordered by sequence. The order of surfaceData follows from it, and
            // so does the order in which the Divide and Lookup Field setups scan for their source
            // fields.
            ArrayList fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", _surfaceItem.surfaceId.ToString(), "sequence", "pal_");

            // Loads the rows already stored for this surface and this item. This lets each field
            // reuse its own stored row instead of starting from a blank record.
            DataTable savedFields = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId + ","
                + _surfaceItem.recId, "recId", "pal_");

            // The Clone on the next line copies only the schema. filteredData is reused as a
            // scratch table that holds the stored rows of one field at a time.
            DataTable filteredData = new DataTable();
            filteredData = savedFields.Clone();

            // These default action objects are placeholders so that the recId comparisons in the
            // loop never touch null. They are used when no matching action is configured.
            oSurfaceAction divideAction = new oSurfaceAction();
            oSurfaceAction lookupAction = new oSurfaceAction();
            oSurfaceAction lookupFieldAction = new oSurfaceAction();
            oSurfaceAction sumAction = new oSurfaceAction();
            // All actions are scanned. If several actions share a name and type, the last one read
            // replaces the earlier ones.
            foreach (oSurfaceAction _action in xData.GetTypedCollection("recId", typeof(oSurfaceAction), "", "pal_"))
            {
                if (_action.actionType == (int)pNums.ActionField.Setup)
                {
                    // The action names are matched exactly, including case. Any other Setup action
                    // name leaves the placeholder in place.
                    if (_action.action == "Divide")
                        divideAction = _action;
                    else if (_action.action == "Lookup")
                        lookupAction = _action;
                    else if (_action.action == "Lookup Field")
                        lookupFieldAction = _action;
                }
                else if (_action.actionType == (int)pNums.ActionField.Computed && _action.action == "Sum")
                {
                    // Only a Computed action named Sum is kept. Fields pointing at it get an
                    // aggregate over child items instead of the typed value.
                    sumAction = _action;
                }
            }

            // These strings collect patient details from specific named fields, for the
            // registration email sent after the loop. They stay empty when those fields are
            // absent.
            string firstName = "";
            string lastName = "";
            string emailAddress = "";
            string regNr = "";
            string mobileNr = "";
            string regDate = "";
            // These remember the record and the checkbox of the email-sent field. After the loop
            // both can be overwritten with the result of the email send.
            oSurfaceFieldData emailSentData = null;
            CheckBox emailSentChk = null;
            foreach (oSurfaceField _field in fields)
            {
                // Data grid fields, relation fields and inactive fields produce no record at all.
                // Every other field adds exactly one record, even when its control is not found.
                if (_field.surfaceFieldTypeId != (int)pNums.FieldType.DataGrid && _field.surfaceFieldTypeId != (int)pNums.FieldType.Relation && _field.isActive)
                {
                    // A blank record is used when the field has no stored row for this item, for
                    // example on a new item.
                    oSurfaceFieldData fieldData = new oSurfaceFieldData();
                    // The scratch table is cleared first so that rows copied for the previous
                    // field do not leak into this one.
                    filteredData.Clear();
                    savedFields.AsEnumerable().Where(dr => Convert.ToInt32(dr["surfaceFieldId"]) == _field.recId).CopyToDataTable(filteredData, LoadOption.OverwriteChanges);
                    // Only the first stored row of the field is taken. The loop breaks at once, so
                    // any further rows for the same field are ignored.
                    foreach (oSurfaceFieldData savedField in utils.ConvertDataTableToList(filteredData, typeof(oSurfaceFieldData)))
                    {
                        fieldData = savedField;
                        break;
                    }

                    // The keys are always set from the current field and item. A brand-new record
                    // is then bound correctly, and a reused row keeps pointing at this item.
                    fieldData.surfaceFieldID = _field.recId;
                    fieldData.surfaceId = _surfaceItem.surfaceId;
                    fieldData.surfaceItemId = _surfaceItem.recId;

                    // The stored integer type id is turned into the enum to choose the handling. A
                    // type with no case below still gets its record added, carrying only the keys
                    // and any stored values.
                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), _field.surfaceFieldTypeId))
                    {
                        case pNums.FieldType.TextBox:
                            {
                                // Controls are looked up by the field's name. When none is found
                                // the record keeps its stored values and is still added.
                                TextBox txt = (TextBox)pnlSurfaceForm.FindControl(_field.surfaceFieldName);
                                if (txt != null)
                                {
                                    // A Lookup Field text box ignores what the user typed. Its
                                    // value comes from a stored procedure call, and the result is
                                    // written back into the text box.
                                    if (_field.actionType == (int)pNums.ActionField.Setup && _field.action == lookupFieldAction.recId)
                                    {
                                        string matchValue = "";
                                        // Only an unsaved item (recId 0) reads a match value from
                                        // the source field's control. For a saved item matchValue
                                        // stays empty, and only the field and item ids go to the
                                        // procedure.
                                        if (_surfaceItem.recId == 0)
                                        {
                                            // actionSource holds the recId of the source field. A
                                            // text box source gives its text; a drop-down source
                                            // gives its selected item's text.
                                            foreach (oSurfaceField lookupField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", _field.actionSource.ToString(), "", "pal_"))
                                            {
                                                if (lookupField.surfaceFieldTypeId == (int)pNums.FieldType.TextBox)
                                                {
                                                    TextBox txtLook = (TextBox)pnlSurfaceForm.FindControl(lookupField.surfaceFieldName);
                                                    if (txtLook != null)
                                                        matchValue = txtLook.Text;
                                                }
                                                else if (lookupField.surfaceFieldTypeId == (int)pNums.FieldType.DropDownList)
                                                {
                                                    DropDownList ddlLook = (DropDownList)pnlSurfaceForm.FindControl(lookupField.surfaceFieldName);
                                                    if (ddlLook != null)
                                                    {
                                                        // A selected value of "0" counts as no selection and
                                                        // leaves matchValue empty.
                                                        if (ddlLook.SelectedItem != null && ddlLook.SelectedItem.Value != "0")
                                                            matchValue = ddlLook.SelectedItem.Text;
                                                    }
                                                }
                                            }
                                        }

                                        // The parameter names given here must match the parameter
                                        // names of the stored procedure.
                                        List<oDynamicParam> queryParams = new List<oDynamicParam>();

                                        oDynamicParam param1 = new oDynamicParam();
                                        param1.paramDisplayName = "surfaceFieldId";
                                        param1.paramObject = _field.recId;
                                        queryParams.Add(param1);

                                        oDynamicParam param2 = new oDynamicParam();
                                        param2.paramDisplayName = "surfaceItemId";
                                        param2.paramObject = _surfaceItem.recId;
                                        queryParams.Add(param2);

                                        oDynamicParam param3 = new oDynamicParam();
                                        param3.paramDisplayName = "unsavedItemValueToMatch";
                                        param3.paramObject = matchValue;
                                        queryParams.Add(param3);

                                        // The first column of the first row becomes both the text
                                        // box text and the stored text. When no row comes back,
                                        // both are cleared.
                                        DataTable lookupResults = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", queryParams, "pal_");
                                        if (lookupResults != null && lookupResults.Rows.Count > 0)
                                        {
                                            txt.Text = lookupResults.Rows[0][0].ToString();
                                            fieldData.surfaceFieldValueChar = txt.Text;
                                        }
                                        else
                                        {
                                            txt.Text = "";
                                            fieldData.surfaceFieldValueChar = "";
                                        }
                                    }
                                    else
                                    {
                                        // The uniqueness check runs only when the item is active.
                                        // A duplicate stops the whole save at once, so later
                                        // fields are never processed.
                                        if (_field.isUnique)
                                        {
                                            string value = txt.Text;
                                            if (_surfaceItem.isActive && IsDuplicate(fieldData.surfaceItemId, _field, value, false))
                                                return false;
                                        }

                                        // The typed text is stored as is. The surname, first
                                        // names, email and mobile fields are also captured for the
                                        // registration email.
                                        fieldData.surfaceFieldValueChar = txt.Text;
                                        if (_field.surfaceFieldName == "PatientInformation_PatientDetails_FirstNames")
                                            firstName = txt.Text;
                                        if (_field.surfaceFieldName == "PatientInformation_PatientDetails_Surname")
                                            lastName = txt.Text;
                                        if (_field.surfaceFieldName == "PatientInformation_PatientDetails_EmailAddress")
                                            emailAddress = txt.Text;
                                        if (_field.surfaceFieldName == "PatientInformation_PatientDetails_MobileNumber")
                                            mobileNr = txt.Text;
                                    }
                                }

                                break;
                            }

                        // A whole-number text box covers three cases: a computed sum, ordinary or
                        // controlled input, and the hidden parent item id.
                        case pNums.FieldType.TextBoxNumericWhole:
                            {
                                TextBox txt = (TextBox)pnlSurfaceForm.FindControl(_field.surfaceFieldName);
                                if (txt != null)
                                {
                                    // The field named ParentSurfaceItemId never takes user input.
                                    // It is handled in the else branch below.
                                    if (_field.surfaceFieldName != "ParentSurfaceItemId")
                                    {
                                        // For a Sum field, actionValue holds the child surface id
                                        // and actionSource the child field to add up for this
                                        // item. If actionValue is not an integer, the stored
                                        // number is kept unchanged.
                                        if (_field.actionType == (int)pNums.ActionField.Computed && _field.action == sumAction.recId)
                                        {
                                            int childSurfaceId;
                                            if (int.TryParse(_field.actionValue, out childSurfaceId))
                                            {
                                                decimal sum = xData.GetSurfaceAggregationSum(childSurfaceId, _field.actionSource, _surfaceItem.recId, false);

                                                int wholeNumberResult = 0;
                                                // The decimal sum is truncated toward zero, so 12.9
                                                // becomes 12 and -3.7 becomes -3. A result outside
                                                // the int range fails the parse and is stored as 0.
                                                decimal truncatedResult = Math.Truncate(sum);
                                                if (!int.TryParse(truncatedResult.ToString(), out wholeNumberResult))
                                                    wholeNumberResult = 0;

                                                fieldData.surfaceFieldValueNum = wholeNumberResult;
                                            }
                                        }
                                        else
                                        {
                                            // Unlike the text case, this numeric uniqueness check
                                            // does not depend on the item being active. It passes
                                            // true to IsDuplicate.
                                            if (_field.isUnique)
                                            {
                                                string value = txt.Text;
                                                if (IsDuplicate(fieldData.surfaceItemId, _field, value, true))
                                                    return false;
                                            }

                                            // Text that does not parse as an int is stored as 0.
                                            int numericValue = 0;
                                            int.TryParse(txt.Text, out numericValue);

                                            // A controlled field is compared against its stored
                                            // number. When the posted number differs, the field's
                                            // counter is raised by one and replaces it. Example:
                                            // the counter is "41", the posted value is 0 and the
                                            // stored value is 5. The counter becomes 42, is
                                            // written to the field definition, and 42 is both
                                            // stored and shown. A missing or unparsable counter
                                            // starts from 0, so the first value handed out is 1.
                                            if (_field.isControlled && fieldData.surfaceFieldValueNum != numericValue)
                                            {
                                                int controlledValue = 0;
                                                int.TryParse(_field.controlledValue, out controlledValue);
                                                controlledValue++;
                                                _field.controlledValue = controlledValue.ToString();

                                                // The raised counter is saved to the field
                                                // definition straight away. It stays raised even if
                                                // a later field makes this method return false.
                                                xData.UpdateTyped("recId", _field.recId.ToString(), typeof(oSurfaceField), _field, "pal_"); //update controlled value
                                                fieldData.surfaceFieldValueNum = controlledValue;
                                                txt.Text = controlledValue.ToString();
                                            }
                                            else
                                            {
                                                fieldData.surfaceFieldValueNum = numericValue;
                                            }

                                            // The patient number is taken from the final stored
                                            // number, so for a controlled field it is the newly
                                            // issued counter, not the posted text.
                                            if (_field.surfaceFieldName == "PatientInformation_PatientDetails_PatientNumber")
                                                regNr = fieldData.surfaceFieldValueNum.ToString();
                                        }
                                    }
                                    else
                                    {
                                        if (_field.surfaceFieldName == "ParentSurfaceItemId")
                                        {
                                            // Only a new item gets a parent id assigned. An
                                            // existing item keeps the parent id already stored in
                                            // its row.
                                            if (_surfaceItem.recId <= 0)
                                            {
                                                int parentSurfaceItemId = 0;
                                                // A parent item is created only when no parent item
                                                // id is known yet and this control is showing a
                                                // child surface. Otherwise the known id is reused.
                                                if (this.ParentSurfaceItemId == 0 && base.IsChildSurface)
                                                {
                                                    // A child surface without a parent surface id cannot
                                                    // get a parent. The exception is caught below, which
                                                    // aborts the save.
                                                    if (base.IsChildSurface && base.ParentSurfaceId == 0)
                                                        throw new Exception("The parent surface Id for the child surface " + this.SurfaceApp.name + " is 0.");

                                                    int userId = 0;
                                                    // The creator id is taken from the session user when
                                                    // one is present, and is 0 otherwise.
                                                    if (utils.verifySession("user"))
                                                        userId = ((oUser)base.Session["user"]).recId;

                                                    //create parent surface item and assign to control and hidden fields
                                                    oSurfaceItem parentSurfaceItem = new oSurfaceItem();

                                                    parentSurfaceItem.createdBy = userId;
                                                    parentSurfaceItem.dateCreated = DateTime.Now;
                                                    // The parent starts out inactive and not deleted, as
                                                    // an empty placeholder for the child's data.
                                                    parentSurfaceItem.isActive = false;
                                                    parentSurfaceItem.isDeleted = false;
                                                    parentSurfaceItem.surfaceId = base.ParentSurfaceId;

                                                    // SaveTyped returns the new recId. It is stored on
                                                    // the base control so that any later use of
                                                    // ParentSurfaceItemId sees the same parent rather
                                                    // than a second new one.
                                                    parentSurfaceItem.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), parentSurfaceItem, "pal_");
                                                    parentSurfaceItemId = parentSurfaceItem.recId;
                                                    base.ParentSurfaceItemId = parentSurfaceItemId;

                                                    //flag the fact that the parent surface item was created for redirection after save
                                                    createParentSurfaceItem = true;
                                                }
                                                else
                                                {
                                                    parentSurfaceItemId = ParentSurfaceItemId;
                                                }

                                                // The record stores either the new parent's id or
                                                // the id already known.
                                                fieldData.surfaceFieldValueNum = parentSurfaceItemId;
                                            }
                                        }
                                    }
                                }

                                break;
                            }

                        case pNums.FieldType.TextBoxNumericDecimal:
                            {
                                TextBox txt = (TextBox)pnlSurfaceForm.FindControl(_field.surfaceFieldName);
                                if (txt != null)
                                {
                                    // Under the STUD-1 setup code, fields whose display text
                                    // starts with this phrase are calculated by a stored procedure
                                    // instead of being typed. When SurfaceAppItemId is 0, nothing
                                    // is set and the stored value is kept.
                                    if (handler.ReturnSetup(false).code == "STUD-1" && _field.surfaceFieldDisplay.StartsWith("Portion of Total Monthly Income"))
                                    {
                                        if(SurfaceAppItemId != 0)
                                        {
                                            List<oDynamicParam> queryParams = new List<oDynamicParam>();

                                            oDynamicParam param1 = new oDynamicParam();
                                            param1.paramDisplayName = "surfaceId";
                                            param1.paramObject = _surfaceItem.surfaceId;
                                            queryParams.Add(param1);

                                            oDynamicParam param2 = new oDynamicParam();
                                            param2.paramDisplayName = "surfaceItemId";
                                            param2.paramObject = SurfaceAppItemId;
                                            queryParams.Add(param2);

                                            oDynamicParam param3 = new oDynamicParam();
                                            param3.paramDisplayName = "option";
                                            // The option follows the display text, and "Primary"
                                            // is checked first. A text with both words gives
                                            // "Primary"; a text with neither gives an empty
                                            // option.
                                            param3.paramObject = _field.surfaceFieldDisplay.Contains("Primary") ? "Primary" : _field.surfaceFieldDisplay.Contains("Member") ? "Member" : "";
                                            queryParams.Add(param3);

                                            DataTable portionCalcValue = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_CalculatePortionOfTotalMonthlyIncome", queryParams, "pal_");

                                            decimal numericValue = 0;
                                            if (portionCalcValue != null && portionCalcValue.Rows.Count > 0)
                                            {
                                                // The procedure's first value is formatted into the
                                                // text box, then parsed back for storage. If there
                                                // is no row or the formatted text does not parse, 0
                                                // is stored.
                                                txt.Text = utils.returnFormattedDecimal(portionCalcValue.Rows[0][0].ToString(), false);
                                                decimal.TryParse(txt.Text, out numericValue);
                                            }

                                            fieldData.surfaceFieldValueDecimal = numericValue;
                                        }
                                    }
                                    else if (_field.actionType == (int)pNums.ActionField.Computed && _field.action == sumAction.recId)
                                    {
                                        // The decimal sum is stored without truncation. A
                                        // non-integer actionValue leaves the stored value
                                        // unchanged.
                                        int childSurfaceId;
                                        if (int.TryParse(_field.actionValue, out childSurfaceId))
                                            fieldData.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(childSurfaceId, _field.actionSource, _surfaceItem.recId, false);
                                    }
                                    else if (_field.actionType == (int)pNums.ActionField.Setup && _field.action == divideAction.recId)
                                    {
                                        decimal? value1 = null;
                                        decimal? value2 = null;

                                        foreach (oSurfaceField setupField in fields)
                                        {
                                            int sourceRecId;
                                            decimal numericValue = 0;
                                            int.TryParse(_field.actionValue, out sourceRecId);
                                            // The numerator test comes first. A field that is both
                                            // source and divisor therefore only supplies the
                                            // numerator, and the denominator stays null.
                                            if (setupField.recId == _field.actionSource)
                                            {
                                                switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), setupField.surfaceFieldTypeId))
                                                {
                                                    case pNums.FieldType.TextBox:
                                                        {
                                                            TextBox txtSetup = (TextBox)pnlSurfaceForm.FindControl(setupField.surfaceFieldName);
                                                            if (txtSetup != null && decimal.TryParse(txtSetup.Text, out numericValue))
                                                                value1 = numericValue;
                                                            break;
                                                        }
                                                    case pNums.FieldType.TextBoxNumericWhole:
                                                    case pNums.FieldType.TextBoxNumericDecimal:
                                                        {
                                                            TextBox txtSetup = (TextBox)pnlSurfaceForm.FindControl(setupField.surfaceFieldName);
                                                            if (txtSetup != null && decimal.TryParse(txtSetup.Text, out numericValue))
                                                                value1 = numericValue;
                                                            break;
                                                        }
                                                }
                                            }
                                            else if (sourceRecId > 0)
                                            {
                                                if (setupField.recId == sourceRecId)
                                                {
                                                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), setupField.surfaceFieldTypeId))
                                                    {
                                                        case pNums.FieldType.TextBox:
                                                            {
                                                                TextBox txtSetup = (TextBox)pnlSurfaceForm.FindControl(setupField.surfaceFieldName);
                                                                if (txtSetup != null && decimal.TryParse(txtSetup.Text, out numericValue))
                                                                    value2 = numericValue;
                                                                break;
                                                            }
                                                        case pNums.FieldType.TextBoxNumericWhole:
                                                        case pNums.FieldType.TextBoxNumericDecimal:
                                                            {
                                                                TextBox txtSetup = (TextBox)pnlSurfaceForm.FindControl(setupField.surfaceFieldName);
                                                                if (txtSetup != null && decimal.TryParse(txtSetup.Text, out numericValue))
                                                                    value2 = numericValue;
                                                                break;
                                                            }
                                                    }
                                                }
                                            }
                                        }

                                        if (value1 != null && value2 != null && value2 != 0 && value2 != null)
                                            fieldData.surfaceFieldValueDecimal = value1.Value / value2.Value;
                                        else
                                            fieldData.surfaceFieldValueDecimal = decimal.Zero;
                                    }
                                    else
                                    {
                                        // Plain decimal input. Unparsable or empty text is stored
                                        // as 0.
                                        decimal value;
                                        value = 0;
                                        decimal.TryParse(txt.Text, out value);
                                        fieldData.surfaceFieldValueDecimal = value;
                                    }
                                }

                                break;
                            }

                        case pNums.FieldType.DropDownList:
                            {
                                DropDownList ddl = (DropDownList)pnlSurfaceForm.FindControl(_field.surfaceFieldName);
                                if (ddl != null)
                                {
                                    // Under STUD-1, email drop-downs on the DeviceManagement and
                                    // Mentorship surfaces store the selected item's text rather
                                    // than an id. A "0" selection or no selection stores an empty
                                    // string.
                                    if (handler.ReturnSetup(false).code == "STUD-1" && (SurfaceApp.name == "DeviceManagement" || SurfaceApp.name.StartsWith("Mentorship")) && _field.surfaceFieldName.EndsWith("Email"))
                                    {
                                        if (ddl.SelectedItem != null && ddl.SelectedValue != "0")
                                        {
                                            fieldData.surfaceFieldValueChar = ddl.SelectedItem.Text;
                                        }
                                        else
                                        {
                                            fieldData.surfaceFieldValueChar = "";
                                        }
                                    }
                                    else
                                    {
                                        // A drop-down with a relational object stores text. For
                                        // oSurface it stores the selected item's text, or an empty
                                        // string for "0". For any other object it stores the
                                        // selected value string.
                                        if (_field.relationalObject.Length > 0 && _field.relationalObject != "0")
                                        {
                                            if (_field.relationalObject == "oSurface" && ddl.SelectedItem != null)
                                            {
                                                if (ddl.SelectedItem.Value == "0")
                                                    fieldData.surfaceFieldValueChar = "";
                                                else
                                                    fieldData.surfaceFieldValueChar = ddl.SelectedItem.Text;
                                            }
                                            else
                                            {
                                                fieldData.surfaceFieldValueChar = ddl.SelectedValue;
                                            }
                                        }
                                        else
                                        {
                                            // A drop-down without a relational object stores the
                                            // selected value as an int lookup id. A value that
                                            // does not parse becomes 0.
                                            int value;
                                            value = 0;
                                            int.TryParse(ddl.SelectedValue, out value);
                                            fieldData.surfaceFieldLookupID = value;

                                            // On the Profiles surface, a status field left at 0
                                            // defaults to the item whose text is "Applicant",
                                            // provided that item exists and its value parses.
                                            if (SurfaceApp.name == "Profiles" && _field.surfaceFieldName.EndsWith("_Status") && value == 0 && ddl.Items.FindByText("Applicant") != null)
                                            {
                                                if (int.TryParse(ddl.Items.FindByText("Applicant").Value, out value))
                                                    fieldData.surfaceFieldLookupID = value;
                                            }

                                            //any additional free text fields
                                            TextBox txtReason = (TextBox)pnlSurfaceForm.FindControl("reason" + _field.surfaceFieldName);
                                            // A companion text box named "reason" plus the field
                                            // name supplies free text. It is stored next to the
                                            // lookup id in the text slot.
                                            if (txtReason != null)
                                                fieldData.surfaceFieldValueChar = txtReason.Text;
                                        }
                                    }
                                }
                                break;
                            }

                        case pNums.FieldType.ListBox:
                            {
                                ListBox lstBox = (ListBox)pnlSurfaceForm.FindControl(_field.surfaceFieldName);
                                if (lstBox != null)
                                {
                                    // The values of all selected items are joined with commas in
                                    // list order. For example, selecting items 3 and 7 stores
                                    // "3,7", and no selection stores an empty string.
                                    string val = string.Empty;
                                    foreach (ListItem item in lstBox.Items)
                                    {
                                        if (item.Selected)
                                            if (val == string.Empty)
                                                val = item.Value;
                                            else
                                                val += "," + item.Value;
                                    }

                                    fieldData.surfaceFieldValueChar = val;
                                }
                                break;
                            }

                        case pNums.FieldType.TextBoxDate:
                            {
                                TextBox txt = (TextBox)pnlSurfaceForm.FindControl(_field.surfaceFieldName);
                                if (txt != null)
                                {
                                    // Empty text leaves the stored date untouched. A year-only
                                    // field gets "/01/01" appended so that it parses as the first
                                    // day of that year.
                                    if (txt.Text != string.Empty)
                                        if (_field.surfaceDateTypeId == (int)pNums.DateSelectionType.Year)
                                            fieldData.surfaceFieldValueDate = utils.formatStringToDate(txt.Text + "/01/01");
                                        else
                                            fieldData.surfaceFieldValueDate = utils.formatStringToDate(txt.Text);

                                    // The registration date is passed to the email as the raw
                                    // typed text, not the parsed date.
                                    if (_field.surfaceFieldName == "PatientInformation_PatientDetails_RegistrationDate")
                                        regDate = txt.Text;
                                }

                                break;
                            }

                        case pNums.FieldType.CheckBox:
                            {
                                // Each checkbox stores its checked state. The email-sent checkbox
                                // is also remembered so that it can be reconciled after the loop.
                                CheckBox chk = (CheckBox)pnlSurfaceForm.FindControl(_field.surfaceFieldName);
                                if (chk != null)
                                {
                                    // The box's state before saving goes into mailSent. The box and
                                    // the stored flag are set from the send result after the loop.
                                    if (_field.surfaceFieldName == "PatientInformation_PatientDetails_EmailSent")
                                    {
                                        mailSent = chk.Checked;
                                        emailSentData = fieldData;
                                        emailSentChk = chk;
                                    }
                                    fieldData.surfaceFieldValueBool = chk.Checked;
                                }
                                break;
                            }

                        case pNums.FieldType.RadioButtonList:
                            {
                                RadioButtonList radBox = (RadioButtonList)pnlSurfaceForm.FindControl(_field.surfaceFieldName);
                                if (radBox != null)
                                {
                                    // A custom-source radio list stores the selected value as
                                    // text. Otherwise the selected value becomes an int lookup id,
                                    // with 0 when it does not parse, plus optional reason text.
                                    if (_field.isCustomSource)
                                        fieldData.surfaceFieldValueChar = radBox.SelectedValue;
                                    else
                                    {
                                        int val = 0;
                                        int.TryParse(radBox.SelectedValue, out val);
                                        fieldData.surfaceFieldLookupID = val;
                                        //any additional free text fields
                                        TextBox txtReason = (TextBox)pnlSurfaceForm.FindControl("reason" + _field.surfaceFieldName);
                                        if (txtReason != null)
                                            fieldData.surfaceFieldValueChar = txtReason.Text;
                                    }
                                }
                                break;
                            }

                        case pNums.FieldType.TextBoxWithCaption:
                            {
                                TextBox txt = (TextBox)pnlSurfaceForm.FindControl(_field.surfaceFieldName);
                                if (txt != null)
                                {
                                    // A captioned text box stores its text unchanged.
                                    fieldData.surfaceFieldValueChar = txt.Text;
                                }
                                break;
                            }

                        case pNums.FieldType.Code:
                            {
                                // A code field starts with empty text. If its control is missing,
                                // or a calculation yields nothing, the stored text is empty.
                                fieldData.surfaceFieldValueChar = "";
                                TextBox txt = (TextBox)pnlSurfaceForm.FindControl(_field.surfaceFieldName);
                                if (txt != null)
                                {
                                    // A code field with Divide reads its operands the same way as
                                    // the decimal case. The formatting of the result, however,
                                    // depends on the numerator's field type.
                                    if (_field.actionType == (int)pNums.ActionField.Setup && _field.action == divideAction.recId)
                                    {
                                        decimal? value1 = null;
                                        decimal? value2 = null;
                                        bool isPercent = false;

                                        foreach (oSurfaceField setupField in fields)
                                        {
                                            int sourceRecId;
                                            decimal numericValue = 0;
                                            int.TryParse(_field.actionValue, out sourceRecId);
                                            if (setupField.recId == _field.actionSource)
                                            {
                                                switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), setupField.surfaceFieldTypeId))
                                                {
                                                    case pNums.FieldType.TextBox:
                                                        {
                                                            TextBox txtSetup = (TextBox)pnlSurfaceForm.FindControl(setupField.surfaceFieldName);
                                                            if (txtSetup != null && decimal.TryParse(txtSetup.Text, out numericValue))
                                                                value1 = numericValue;
                                                            break;
                                                        }
                                                    case pNums.FieldType.TextBoxNumericWhole:
                                                    case pNums.FieldType.TextBoxNumericDecimal:
                                                        {
                                                            TextBox txtSetup = (TextBox)pnlSurfaceForm.FindControl(setupField.surfaceFieldName);
                                                            if (txtSetup != null && decimal.TryParse(txtSetup.Text, out numericValue))
                                                                value1 = numericValue;
                                                            break;
                                                        }
                                                    default:
                                                        break;
                                                }

                                                // isPercent depends only on the numerator field
                                                // being a decimal text box. It is set even when that
                                                // box's text fails to parse.
                                                if (setupField.surfaceFieldTypeId == (int)pNums.FieldType.TextBoxNumericDecimal)
                                                    isPercent = true;
                                            }
                                            else if (sourceRecId > 0)
                                            {
                                                if (setupField.recId == sourceRecId)
                                                {
                                                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), setupField.surfaceFieldTypeId))
                                                    {
                                                        case pNums.FieldType.TextBox:
                                                            {
                                                                TextBox txtSetup = (TextBox)pnlSurfaceForm.FindControl(setupField.surfaceFieldName);
                                                                if (txtSetup != null && decimal.TryParse(txtSetup.Text, out numericValue))
                                                                    value2 = numericValue;
                                                                break;
                                                            }
                                                        case pNums.FieldType.TextBoxNumericWhole:
                                                        case pNums.FieldType.TextBoxNumericDecimal:
                                                            {
                                                                TextBox txtSetup = (TextBox)pnlSurfaceForm.FindControl(setupField.surfaceFieldName);
                                                                if (txtSetup != null && decimal.TryParse(txtSetup.Text, out numericValue))
                                                                    value2 = numericValue;
                                                                break;
                                                            }
                                                        default:
                                                            break;
                                                    }
                                                }
                                            }
                                        }

                                        // A decimal numerator gives formatted decimal text. Any
                                        // other numerator gives the quotient rounded to a whole
                                        // number with the default banker's rounding: 7/2 = 3.5
                                        // becomes 4, and 5/2 = 2.5 becomes 2. The text box is
                                        // updated so the posted form shows the result.
                                        if (value1 != null && value2 != null && value2 != 0 && value2 != null)
                                        {
                                            if (isPercent)
                                            {
                                                fieldData.surfaceFieldValueChar = utils.returnFormattedDecimal(((value1.Value / value2.Value)).ToString(), false);
                                            }
                                            else
                                            {
                                                fieldData.surfaceFieldValueChar = Math.Round(value1.Value / value2.Value, 0).ToString();
                                            }

                                            txt.Text = fieldData.surfaceFieldValueChar;
                                        }
                                        else
                                        {
                                            fieldData.surfaceFieldValueChar = "";
                                        }
                                    }
                                    else if (_field.actionType == (int)pNums.ActionField.Setup && _field.action == lookupFieldAction.recId)
                                    {
                                        // For Lookup Field on a code field, only the first field
                                        // matching actionSource is read. Its text must parse as a
                                        // decimal before CalculateLookup maps it to the stored
                                        // text. Otherwise the text stays empty.
                                        decimal value = 0;
                                        bool hasValue = false;

                                        foreach (oSurfaceField setupField in fields)
                                        {
                                            if (setupField.recId == _field.actionSource)
                                            {
                                                TextBox txtSetup = (TextBox)pnlSurfaceForm.FindControl(setupField.surfaceFieldName);
                                                if (txtSetup != null)
                                                    hasValue = decimal.TryParse(txtSetup.Text, out value);

                                                break;
                                            }
                                        }

                                        if (hasValue)
                                        {
                                            fieldData.surfaceFieldValueChar = CalculateLookup(_field, value);
                                            txt.Text = fieldData.surfaceFieldValueChar;
                                        }
                                    }
                                    else if (_field.actionType == (int)pNums.ActionField.Computed && _field.action == sumAction.recId)
                                    {
                                        // The sum goes into the decimal slot, and the text slot
                                        // stays empty.
                                        int childSurfaceId;
                                        if (int.TryParse(_field.actionValue, out childSurfaceId))
                                            fieldData.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(childSurfaceId, _field.actionSource, _surfaceItem.recId, false);
                                    }
                                    else
                                    {
                                        // Text that parses as a decimal is stored as a number. Any
                                        // other text is stored as text, so each record fills only
                                        // one of the two slots.
                                        decimal decAns = 0;
                                        if (decimal.TryParse(txt.Text, out decAns))
                                            fieldData.surfaceFieldValueDecimal = decAns;
                                        else
                                            fieldData.surfaceFieldValueChar = txt.Text;

                                        // A manually entered code is also placed in the session
                                        // under surfaceCodeUsed.
                                        if (_field.actionType == (int)pNums.ActionField.Surface_Manual_Code)
                                            Session["surfaceCodeUsed"] = txt.Text;
                                    }
                                }
                                break;
                            }

                        case pNums.FieldType.CellPhone:
                            {
                                // A cell phone field is split across controls named after the
                                // field with the suffixes 1 to 6. Under STUD-1 the prefix comes
                                // from a drop-down with suffix "2dd" instead of text box "2".
                                TextBox txtCell = (TextBox)pnlSurfaceForm.FindControl(_field.surfaceFieldName + "1");

                                TextBox txtCallPrefix = null;
                                DropDownList ddlCodePrefix = null;


                                if(handler.ReturnSetup(false).code == "STUD-1")
                                    ddlCodePrefix = (DropDownList)pnlSurfaceForm.FindControl(_field.surfaceFieldName + "2dd");
                                else
                                    txtCallPrefix = (TextBox)pnlSurfaceForm.FindControl(_field.surfaceFieldName + "2");

                                TextBox txtCallNumber = (TextBox)pnlSurfaceForm.FindControl(_field.surfaceFieldName + "3");
                                TextBox txtCallExtension = (TextBox)pnlSurfaceForm.FindControl(_field.surfaceFieldName + "4");
                                TextBox txtCallCountry = (TextBox)pnlSurfaceForm.FindControl(_field.surfaceFieldName + "5");
                                TextBox txtCallCode = (TextBox)pnlSurfaceForm.FindControl(_field.surfaceFieldName + "6");

                                // The parts are joined as "~n~value~|~" segments in a fixed order.
                                // A missing control adds a bare "~|~", so later parts keep their
                                // position. For example, only the number "A" and extension "B"
                                // give "~|~~|~~3~A~|~~4~B~|~~|~".
                                string cell = string.Empty;

                                if (txtCell != null)
                                    cell += "~1~" + txtCell.Text + "~|~";
                                else
                                    cell += "~|~";

                                if (handler.ReturnSetup(false).code == "STUD-1")
                                {
                                    if (ddlCodePrefix != null)
                                        cell += "~2~" + ddlCodePrefix.SelectedValue + "~|~";
                                    else
                                        cell += "~|~";
                                }
                                else
                                { 
                                    if (txtCallPrefix != null)
                                        cell += "~2~" + txtCallPrefix.Text + "~|~";
                                    else
                                        cell += "~|~";
                                }
                                
                                if (txtCallNumber != null)
                                    cell += "~3~" + txtCallNumber.Text + "~|~";
                                else
                                    cell += "~|~";

                                if (txtCallExtension != null)
                                    cell += "~4~" + txtCallExtension.Text + "~|~";
                                else
                                    cell += "~|~";

                                // An empty country box stores the fixed default country shown
                                // here. Only a missing country control leaves an empty slot.
                                if (txtCallCountry != null)
                                    if (txtCallCountry.Text == string.Empty)
                                        cell += "~5~South Africa~|~";
                                    else
                                        cell += "~5~" + txtCallCountry.Text + "~|~";
                                else
                                    cell += "~|~";

                                // The code part is written last and has no trailing separator.
                                // When its control is missing, the string ends after the country
                                // segment.
                                if (txtCallCode != null)
                                    cell += "~6~" + txtCallCode.Text;

                                if (cell.Substring(cell.Length - 4).Equals("~|~") && cell.Length > 4)
                                    cell = cell.Substring(0, cell.Length - 4);

                                fieldData.surfaceFieldValueChar = cell;
                                break;
                            }

                        case pNums.FieldType.CheckBoxList:
                            {
                                // In the alternate view, each selected item adds its value
                                // followed by "~R~~|~", and unselected items add nothing. For
                                // example, selecting 2 and 5 stores "2~R~~|~5~R~~|~".
                                if (_field.alternateView)
                                {
                                    CheckBoxList chkBoxList = (CheckBoxList)pnlSurfaceForm.FindControl(_field.surfaceFieldName);

                                    if (chkBoxList != null)
                                    {
                                        string result = "";

                                        foreach (ListItem chk in chkBoxList.Items)
                                        {
                                            if (chk.Selected)
                                                result += chk.Value + "~R~~|~";
                                        }

                                        fieldData.surfaceFieldValueChar = result;
                                    }
                                }
                                else
                                {
                                    // In the panel view, every direct CheckBox child adds one
                                    // segment in control order, so positions stay aligned. An
                                    // unchecked box adds "~R~~|~".
                                    Panel lstCheckBoxList = (Panel)pnlSurfaceForm.FindControl(_field.surfaceFieldName);

                                    if (lstCheckBoxList != null)
                                    {
                                        string result = "";

                                        foreach (Control chkControl in lstCheckBoxList.Controls)
                                        {
                                            // The exact type test skips types derived from
                                            // CheckBox, such as RadioButton.
                                            if (chkControl.GetType() == typeof(CheckBox))
                                            {
                                                CheckBox chk = (CheckBox)chkControl;
                                                if (chk.Checked)
                                                {
                                                    string id = "";
                                                    string textValue = "";
                                                    // A checked box contributes the part of its ID after
                                                    // the last underscore, plus any text from a sibling
                                                    // text box whose ID is the checkbox ID plus "Text".
                                                    // For example, "opt_12" with text "x" gives
                                                    // "12~R~x~|~". An ID with no underscore past the
                                                    // first character gives an empty id and empty text.
                                                    if (chk.ID.LastIndexOf("_") > 0)
                                                    {
                                                        id = chk.ID.Substring(chk.ID.LastIndexOf("_") + 1);
                                                        TextBox txtBox = (TextBox)chk.Parent.FindControl(chk.ID + "Text");
                                                        if (txtBox != null)
                                                            textValue = txtBox.Text;
                                                    }
                                                    result += id + "~R~" + textValue + "~|~";
                                                }
                                                else
                                                    result += "~R~~|~";
                                            }
                                        }

                                        fieldData.surfaceFieldValueChar = result;
                                    }
                                }

                                break;
                            }

                        case pNums.FieldType.UploadAPicture:
                            {
                                // The picture upload is a Telerik async upload control. The record
                                // keeps its stored text when no file was posted.
                                RadAsyncUpload upImage = (RadAsyncUpload)pnlSurfaceForm.FindControl(_field.surfaceFieldName);
                                if (upImage != null)
                                {
                                    // The item id is 0 for an item that has not been saved yet.
                                    // Files for such an item are still stored, under a folder
                                    // named 0.
                                    int surfaceItemId = fieldData.surfaceItemId;

                                    if (upImage.UploadedFiles.Count > 0)
                                    {
                                        foreach (UploadedFile file in upImage.UploadedFiles)
                                        {
                                            string fileExtension = upImage.UploadedFiles[0].GetExtension();
                                            // Each file gets a new GUID name, so repeated uploads
                                            // never overwrite each other.
                                            Guid guid = Guid.NewGuid();
                                            string guidFileName = guid.ToString() + fileExtension;
                                            // The posted file is first saved to the temp folder,
                                            // then resized to at most 800 pixels wide into the
                                            // item's folder under the same name. Both folders are
                                            // created if they are missing.
                                            string tempFile = Server.MapPath(tempPath) + guidFileName;
                                            string imagePath = Server.MapPath("~/upload/surface/" + surfaceItemId.ToString() + "/");

                                            utils.validateFolder(Server.MapPath(tempPath));
                                            utils.validateFolder(imagePath);

                                            // The stored value is "itemId/guid.ext", relative to
                                            // the upload root. When several files are posted, the
                                            // last one processed is the one stored.
                                            fieldData.surfaceFieldValueChar = surfaceItemId.ToString() + "/" + guidFileName;

                                            file.SaveAs(tempFile);

                                            utils.ResizeImageMaxWidth(tempFile, imagePath, guidFileName, true, true, 800);

                                            // For a new item, each image is appended to a session
                                            // list as "folder|file|fieldId", separated by
                                            // semicolons. This keeps it so it can be linked once
                                            // the item has an id.
                                            if (surfaceItemId == 0) //new item and file has not yet been linked to an item, remember to link
                                            {
                                                if (utils.verifySession("SurfaceItemImagesNotLinked"))
                                                    Session["SurfaceItemImagesNotLinked"] = Session["SurfaceItemImagesNotLinked"] + ";" + imagePath.TrimEnd(new char[] { '/' }) + "|" + guidFileName + "|" + fieldData.surfaceFieldID;
                                                else
                                                    Session["SurfaceItemImagesNotLinked"] = imagePath.TrimEnd(new char[] { '/' }) + "|" + guidFileName + "|" + fieldData.surfaceFieldID;
                                            }
                                            else
                                            {
                                                // For a saved item, the preview div named after the
                                                // field plus "Div" is pointed at the new image at
                                                // once.
                                                HtmlGenericControl imageDiv = (HtmlGenericControl)pnlSurfaceForm.FindControl(_field.surfaceFieldName + "Div");
                                                if (imageDiv != null)
                                                {
                                                    string image = "/upload/surface/" + surfaceItemId.ToString() + "/" + guidFileName;
                                                    imageDiv.Style.Add("background-image", "url(" + image + ")");
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                            }

                        case pNums.FieldType.Anatomical:
                            {
                                string moduleName = "";
                                string controlName = "";
                                // For an anatomical field, controlledValue holds the recId of the
                                // module that renders it. If several modules match, the last one
                                // read sets the names.
                                foreach (oModule mod in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", _field.controlledValue, "", "pal_"))
                                {
                                    moduleName = mod.module;
                                    controlName = mod.objectName + _field.surfaceFieldName;
                                }
                                // A BodyMap field saves from the browser. A startup script calls
                                // formSaveClick with the item and field ids, and is registered
                                // under a key per field so several fields can each register one.
                                if (moduleName == "BodyMap")
                                {
                                    string strsurfaceItemId = fieldData.surfaceItemId.ToString();
                                    string strsurfaceFieldId = fieldData.surfaceFieldID.ToString();
                                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "formSaveClick" + strsurfaceFieldId, "formSaveClick(" + strsurfaceItemId + "," + strsurfaceFieldId + ");", true);
                                }
                                else
                                {
                                    // Other anatomical modules are reached through a late-bound
                                    // call on the control named objectName plus the field name.
                                    // That control fills the record by reference. A missing method
                                    // fails at run time and ends in the catch block.
                                    dynamic anatomicalControl = this.FindControl(controlName);

                                    if (anatomicalControl != null)
                                        anatomicalControl.SaveControlData(ref fieldData);
                                }
                                break;
                            }
                    }

                    // The record is added even when no control was found, so every eligible field
                    // yields exactly one entry.
                    surfaceData.Add(fieldData);
                }
            }

            // Only a student user under the SHOU-1 setup code gets the registration email. It is
            // sent only when the email-sent box was unchecked and an email address was captured.
            if (_user.userType == (int)pNums.UserType.Student && handler.ReturnSetup(false).code == "SHOU-1")
            {
                if (!mailSent && emailAddress != string.Empty)
                {
                    mailSent = SendRegistrationEmail(firstName, lastName, emailAddress, regNr, mobileNr, regDate);
                }
            }
            // The email-sent record and its checkbox are both set from mailSent. A successful send
            // therefore shows as checked and is stored as true.
            if (emailSentData != null)
            {
                emailSentData.surfaceFieldValueBool = mailSent;
                emailSentChk.Checked = mailSent;
            }

            // Linking a user to a surface item 
            if (base.SurfaceApp.linkUser && _user.userType == 1)
                _surfaceItem.userLink = _user.recId;

            return true;
        }
        catch (Exception ex)
        {
            // The exception is handled and logged with the session user, then the browser is
            // redirected to the error page. Redirect is called with false so the response is not
            // ended, and false is still returned to the caller.
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, base.Session["user"], true);
            Response.Redirect("/error", false);
            return false;
        }
    }
    #endregion
}
