/*
 * Reads the submitted values of a dynamic form into one data record per field, ready for the
 * caller to persist. SaveSurfaceForm loads the form's field definitions, the rows already stored
 * for the current item, and the Divide, Lookup, Lookup Field and Sum actions. It then walks the
 * fields in sequence order. For each field it finds the control by the field's name, turns the
 * control's state into the matching value column, and appends the record to the caller's list.
 * Some fields are calculated, summed, looked up or numbered from a counter rather than read from
 * the user. After the loop it may send a registration e-mail and link the item to the current
 * user. Any exception is logged and sends the browser to the error page.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Telerik.Web.UI;
using System.Reflection;

using framework_business;
using framework_library;

using System.Linq;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_form : ISurfaceBase
{
    /// <summary>
    /// Returns true when every field was read, and false when a unique field holds a duplicate or
    /// an exception was caught. surfaceData is filled in place. createParentSurfaceItem is set to
    /// true only when a parent item had to be created here. Records for fields handled before a
    /// duplicate stop are already in surfaceData when false is returned.
    /// </summary>
    private bool SaveSurfaceForm(ref oSurfaceItem _surfaceItem, ref ArrayList surfaceData, ref bool createParentSurfaceItem)
    {
        try
        {
            // Runs before any control is read, so whatever it does to the item is in place before
            // the field loop starts.
            PerformCustomSaveAddOn(_surfaceItem);
            //*INFO: custom implementation
            oUser user = handler.ReturnUser();

            // Loads the form's field definitions for this surface, ordered by their sequence
            // column. Records are appended to surfaceData in this order. The Divide and Lookup
            // branches also search this list for their source fields.
            ArrayList fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", _surfaceItem.surfaceId.ToString(), "sequence", "pal_", false);

            // Loads every stored value row for this surface and item in one query. The loop then
            // filters it per field instead of querying once per field. For a new item with recId 0
            // this normally matches nothing, so each field starts from a fresh record.
            DataTable dt = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId, "recId", "pal_", false);
            DataTable dtCopy = new DataTable();
            // Clone copies only the schema, so dtCopy can take the per-field filtered rows without
            // touching dt.
            dtCopy = dt.Clone();

            // These four start as freshly built actions. If no action of a given name exists,
            // comparisons against its recId below use the default of a new object.
            oSurfaceAction actionDivide = new oSurfaceAction();
            oSurfaceAction actionLookup = new oSurfaceAction();
            oSurfaceAction actionLookupField = new oSurfaceAction();
            oSurfaceAction actionSumField = new oSurfaceAction();

            // Scans every action and keeps one action per known name. When two actions share a
            // name, the later one in the collection wins because each match overwrites the
            // variable.
            foreach (oSurfaceAction action in xData.GetTypedCollection("recId", typeof(oSurfaceAction), "", "pal_", false))
            {
                if (action.actionType == (int)pNums.ActionType.Calculation)
                {
                    if (action.action == "Divide")
                        actionDivide = action;
                    else if (action.action == "Lookup")
                        actionLookup = action;
                    else if (action.action == "Lookup Field")
                        actionLookupField = action;

                }
                else if (action.actionType == (int)pNums.ActionType.Aggregation)
                    if (action.action == "Sum")
                        actionSumField = action;
            }

            // These values are gathered from specific patient fields while looping and are passed
            // to the registration e-mail after the loop. Any that are not found stay empty.
            string patientNames = "";
            string patientSurname = "";
            string patientEmail = "";
            string patientNumber = "";
            string patientMobile = "";
            string patientDate = "";
            // Keep the EmailSent field's record and checkbox so both can be set to the final send
            // result once the loop ends.
            oSurfaceFieldData emailSentData = null;
            CheckBox emailSentCheckBox = null;

            foreach (oSurfaceField field in fields)
            {
                // Skips Label and HTML5 fields and inactive fields, so none of them produce a
                // record. Label here is a different enum member from LABEL, which the switch below
                // handles.
                if (field.surfaceFieldTypeId != (int)pNums.FieldType.Label &&
                    field.surfaceFieldTypeId != (int)pNums.FieldType.HTML5 &&
                    field.isActive)
                {
                    // Starts from a blank record and replaces it with the first stored row for
                    // this field, if there is one. A save then updates the existing row instead of
                    // adding another.
                    oSurfaceFieldData data = new oSurfaceFieldData();
                    dtCopy.Clear();
                    // Filters the cached rows down to this field's id. dtCopy is cleared first so
                    // rows from the previous field do not carry over.
                    dt.AsEnumerable().Where(r => r.Field<int>("surfaceFieldId") == field.recId).CopyToDataTable(dtCopy, LoadOption.OverwriteChanges);
                    foreach (oSurfaceFieldData fieldData in utils.ConvertDataTableToList(dtCopy, typeof(oSurfaceFieldData)))
                    {
                        data = fieldData;
                        break;
                    }

                    // Stamp the keys on every record, whether it was loaded or new, so a fresh
                    // record for a new item still points at the right field, surface and item.
                    data.surfaceFieldID = field.recId;
                    data.surfaceId = _surfaceItem.surfaceId;
                    data.surfaceItemId = _surfaceItem.recId;

                    // Converts the stored type number to the enum. A number with no matching case
                    // runs no branch, and the record is still added holding only its keys.
                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                    {
                        #region STRING
                        case pNums.FieldType.STRING:
                            // FindControl returns null when no control has this name, and then the
                            // field keeps its loaded value. A control of another type makes the
                            // cast throw, which ends in the catch block.
                            TextBox txtString = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (txtString != null)
                            {
                                // A STRING field tied to the Lookup Field calculation is filled by
                                // a stored procedure instead of from user input.
                                if (field.actionType == (int)pNums.ActionType.Calculation && field.action == actionLookupField.recId)
                                {
                                    string strUnsavedItemValueToMatch = "";
                                    // Only for an item not yet saved: the procedure cannot read
                                    // the source field from the database, so the source control's
                                    // current text is passed for matching instead.
                                    if (_surfaceItem.recId == 0)
                                    {
                                        // Looks up the source field named by actionSource. Only
                                        // STRING and DROPDOWN sources supply a value; any other
                                        // type leaves the match value empty.
                                        foreach (oSurfaceField source in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", field.actionSource.ToString(), "", "pal_", false))
                                        {
                                            if (source.surfaceFieldTypeId == (int)pNums.FieldType.STRING)
                                            {
                                                TextBox txtSource = (TextBox)pnlSurfaceForm.FindControl(source.surfaceFieldName);
                                                if (txtSource != null)
                                                    strUnsavedItemValueToMatch = txtSource.Text;
                                            }
                                            else if (source.surfaceFieldTypeId == (int)pNums.FieldType.DROPDOWN)
                                            {
                                                DropDownList ddlSource = (DropDownList)pnlSurfaceForm.FindControl(source.surfaceFieldName);
                                                // A dropdown whose selected value is "0" counts as
                                                // no selection. Its display text, not its value, is
                                                // what gets matched.
                                                if (ddlSource != null && ddlSource.SelectedItem != null && ddlSource.SelectedItem.Value != "0")
                                                    strUnsavedItemValueToMatch = ddlSource.SelectedItem.Text;
                                            }
                                        }
                                    }

                                    // The procedure takes the field id, the item id (0 when
                                    // unsaved) and the text to match.
                                    List<oDynamicParam> lstParams = new List<oDynamicParam>();

                                    oDynamicParam fieldid = new oDynamicParam();
                                    fieldid.paramDisplayName = "surfaceFieldId";
                                    fieldid.paramObject = field.recId;
                                    lstParams.Add(fieldid);

                                    oDynamicParam itemid = new oDynamicParam();
                                    itemid.paramDisplayName = "surfaceItemId";
                                    itemid.paramObject = _surfaceItem.recId;
                                    lstParams.Add(itemid);

                                    oDynamicParam unsaveditemvaluetomatch = new oDynamicParam();
                                    unsaveditemvaluetomatch.paramDisplayName = "unsavedItemValueToMatch";
                                    unsaveditemvaluetomatch.paramObject = strUnsavedItemValueToMatch;
                                    lstParams.Add(unsaveditemvaluetomatch);

                                    DataTable dtValue = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", lstParams, "pal_", false);
                                    // The first column of the first row is the looked-up value. It
                                    // is written back to the textbox so the form shows it after
                                    // the postback. With no row, both the textbox and the stored
                                    // value are emptied.
                                    if (dtValue != null && dtValue.Rows.Count > 0)
                                    {
                                        txtString.Text = dtValue.Rows[0][0].ToString();
                                        data.surfaceFieldValueChar = txtString.Text;
                                    }
                                    else
                                    {
                                        txtString.Text = "";
                                        data.surfaceFieldValueChar = "";
                                    }
                                }
                                else
                                {
                                    //*INFO: check for existing value
                                    if (field.isUnique)
                                    {
                                        string strVal = txtString.Text;
                                        if (_surfaceItem.isActive && IsDuplicate(data.surfaceItemId, field, strVal, false))
                                            return false;
                                    }

                                    data.surfaceFieldValueChar = txtString.Text;

                                    //*INFO: custom implementation
                                    if (field.surfaceFieldName == "PatientInformation_PatientDetails_FirstNames")
                                        patientNames = txtString.Text;
                                    if (field.surfaceFieldName == "PatientInformation_PatientDetails_Surname")
                                        patientSurname = txtString.Text;
                                    if (field.surfaceFieldName == "PatientInformation_PatientDetails_EmailAddress")
                                        patientEmail = txtString.Text;
                                    if (field.surfaceFieldName == "PatientInformation_PatientDetails_MobileNumber")
                                        patientMobile = txtString.Text;
                                }
                            }
                            break;
                        #endregion
                        #region INTEGER
                        case pNums.FieldType.INTEGER:
                            TextBox txtInteger = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (txtInteger != null)
                            {
                                // The ParentSurfaceItemId field is never taken from the textbox.
                                // Its value comes from the parent link handled in the else branch.
                                if (field.surfaceFieldName != "ParentSurfaceItemId")
                                {
                                    // A Sum-aggregated INTEGER field ignores its textbox.
                                    // actionValue must parse to the source field id; otherwise
                                    // nothing is assigned and the loaded value stays.
                                    if (field.actionType == (int)pNums.ActionType.Aggregation && field.action == actionSumField.recId)
                                    {
                                        int intSourceFieldId = 0;
                                        if (int.TryParse(field.actionValue, out intSourceFieldId))
                                        {
                                            decimal totalValue = xData.GetSurfaceAggregationSum(intSourceFieldId, field.actionSource, _surfaceItem.recId, false);
                                            int finalValue = 0;
                                            // The sum is truncated toward zero and must fit an
                                            // int. For example 12.7 becomes 12 and -3.9 becomes
                                            // -3, while a total beyond int range fails to parse
                                            // and is stored as 0.
                                            if (!int.TryParse(Math.Truncate(totalValue).ToString(), out finalValue))
                                                finalValue = 0;
                                            data.surfaceFieldValueNum = finalValue;
                                        }
                                    }
                                    else
                                    {
                                        //*INFO: check for existing value
                                        if (field.isUnique)
                                        {
                                            string strVal = txtInteger.Text;
                                            if (IsDuplicate(data.surfaceItemId, field, strVal, true))
                                                return false;
                                        }

                                        int intFieldValueNum = 0;
                                        // Text that is not a valid integer, including empty text,
                                        // becomes 0.
                                        int.TryParse(txtInteger.Text, out intFieldValueNum);

                                        //*INFO: check controlled field value
                                        if (field.isControlled && data.surfaceFieldValueNum != intFieldValueNum)
                                        {
                                            int intControlledVal = 0;
                                            int.TryParse(field.controlledValue, out intControlledVal);
                                            intControlledVal++;
                                            field.controlledValue = intControlledVal.ToString();
                                            // The counter is persisted right away on the field
                                            // definition. The next save that triggers it moves on
                                            // from the new value, even if this save later fails.
                                            xData.UpdateTyped("recId", field.recId.ToString(), typeof(oSurfaceField), field, "pal_", false);
                                            data.surfaceFieldValueNum = intControlledVal;
                                            txtInteger.Text = intControlledVal.ToString();
                                        }
                                        else
                                            data.surfaceFieldValueNum = intFieldValueNum;

                                        //*INFO: custom implementation
                                        if (field.surfaceFieldName == "PatientInformation_PatientDetails_PatientNumber")
                                            patientNumber = data.surfaceFieldValueNum.ToString();
                                    }
                                }
                                else
                                {
                                    // The parent link is only set when the item is new. For an
                                    // existing item nothing is assigned, so the loaded link is
                                    // kept.
                                    if (field.surfaceFieldName == "ParentSurfaceItemId" &&
                                        _surfaceItem.recId <= 0)
                                    {
                                        int intParentSurfaceItemId = 0;

                                        // A child form with no parent item yet gets a new parent
                                        // item created first. If a parent item id is already
                                        // known, that id is used.
                                        if (ParentSurfaceItemId == 0 && IsChildSurface)
                                        {
                                            // A child form must know which surface its parent
                                            // belongs to. The exception is caught below and leads
                                            // to the error page.
                                            if (IsChildSurface && ParentSurfaceId == 0)
                                                throw new Exception("The parent surface Id for the child surface " + SurfaceApp.name + " is 0.");

                                            int intUserId = 0;
                                            // The creator is the session user when there is one,
                                            // otherwise 0.
                                            if (utils.verifySession("user"))
                                                intUserId = ((oUser)Session["user"]).recId;

                                            oSurfaceItem parentSurfaceItem = new oSurfaceItem();
                                            parentSurfaceItem.createdBy = intUserId;
                                            parentSurfaceItem.dateCreated = System.DateTime.Now;
                                            // The parent item is saved inactive. SaveTyped's
                                            // return value is taken as the new record id.
                                            parentSurfaceItem.isActive = false;
                                            parentSurfaceItem.isDeleted = false;
                                            parentSurfaceItem.surfaceId = ParentSurfaceId;
                                            parentSurfaceItem.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), parentSurfaceItem, "pal_", false);

                                            intParentSurfaceItemId = parentSurfaceItem.recId;
                                            // Storing the id in ParentSurfaceItemId lets later
                                            // uses of that property see the new parent. Setting
                                            // the ref flag tells the caller a parent item was
                                            // created during this save.
                                            ParentSurfaceItemId = intParentSurfaceItemId;
                                            createParentSurfaceItem = true;
                                        }
                                        else
                                            intParentSurfaceItemId = ParentSurfaceItemId;

                                        data.surfaceFieldValueNum = intParentSurfaceItemId;
                                    }
                                }
                            }
                            break;
                        #endregion
                        #region DECIMAL
                        case pNums.FieldType.DECIMAL:
                            TextBox txtDecimal = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (txtDecimal != null)
                            {
                                //*INFO: custom implementation
                                if (handler.ReturnSetup(false).code == "STUD-1" &&
                                    field.surfaceFieldDisplay.StartsWith("Portion of Total Monthly Income"))
                                {
                                    // With no SurfaceAppItemId nothing is computed or assigned,
                                    // and the loaded value stays.
                                    if (SurfaceAppItemId != 0)
                                    {
                                        List<oDynamicParam> lstParams = new List<oDynamicParam>();

                                        oDynamicParam surfaceId = new oDynamicParam();
                                        surfaceId.paramDisplayName = "surfaceId";
                                        surfaceId.paramObject = _surfaceItem.surfaceId;
                                        lstParams.Add(surfaceId);

                                        oDynamicParam surfaceItemId = new oDynamicParam();
                                        surfaceItemId.paramDisplayName = "surfaceItemId";
                                        surfaceItemId.paramObject = SurfaceAppItemId;
                                        lstParams.Add(surfaceItemId);

                                        oDynamicParam option = new oDynamicParam();
                                        option.paramDisplayName = "option";
                                        // The option comes from the display text, with "Primary"
                                        // checked before "Member". So "…(Primary)" gives
                                        // "Primary", "…(Member)" gives "Member", and any other
                                        // text gives an empty string.
                                        option.paramObject = field.surfaceFieldDisplay.Contains("Primary") ? "Primary" : field.surfaceFieldDisplay.Contains("Member") ? "Member" : "";
                                        lstParams.Add(option);

                                        DataTable dtValue = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_CalculatePortionOfTotalMonthlyIncome", lstParams, "pal_", false);
                                        decimal decValue = 0;
                                        if (dtValue != null && dtValue.Rows.Count > 0)
                                        {
                                            // The result is formatted into the textbox and then
                                            // parsed back. The stored decimal therefore matches
                                            // what is shown, and it stays 0 when there is no row
                                            // or the text does not parse.
                                            txtDecimal.Text = utils.returnFormattedDecimal(dtValue.Rows[0][0].ToString(), false);
                                            decimal.TryParse(txtDecimal.Text, out decValue);
                                        }

                                        data.surfaceFieldValueDecimal = decValue;
                                    }
                                }
                                else if (field.actionType == (int)pNums.ActionType.Aggregation && field.action == actionSumField.recId)
                                {
                                    int intSourceId = 0;
                                    // actionValue holds the source field id. The stored decimal is
                                    // the sum the data layer returns for that field, actionSource
                                    // and this item.
                                    if (int.TryParse(field.actionValue, out intSourceId))
                                        data.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(intSourceId, field.actionSource, _surfaceItem.recId, false);
                                }
                                else if (field.actionType == (int)pNums.ActionType.Calculation && field.action == actionDivide.recId)
                                {
                                    // Divide reads the actionSource field as the dividend and the
                                    // field whose id is in actionValue as the divisor. Both are
                                    // read from their controls as posted in this request, not from
                                    // stored data.
                                    decimal? firstVal = null;
                                    decimal? secondVal = null;

                                    foreach (oSurfaceField actionField in fields)
                                    {
                                        int divisorFieldId = 0;
                                        // A non-numeric actionValue gives 0, and then only firstVal
                                        // can be set, so the result is 0.
                                        int.TryParse(field.actionValue, out divisorFieldId);
                                        decimal parsedValue = 0;
                                        // actionSource is checked first. If actionSource and
                                        // actionValue name the same field, only firstVal gets a
                                        // value, and the result is 0.
                                        if (actionField.recId == field.actionSource)
                                        {
                                            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), actionField.surfaceFieldTypeId))
                                            {
                                                case pNums.FieldType.STRING:
                                                    TextBox textBox = (TextBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                                    if (textBox != null && decimal.TryParse(textBox.Text, out parsedValue))
                                                        firstVal = parsedValue;
                                                    break;
                                                case pNums.FieldType.INTEGER:
                                                case pNums.FieldType.DECIMAL:
                                                    TextBox numberBox = (TextBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                                    if (numberBox != null && decimal.TryParse(numberBox.Text, out parsedValue))
                                                        firstVal = parsedValue;
                                                    break;
                                            }
                                        }
                                        else if (divisorFieldId > 0 && actionField.recId == divisorFieldId)
                                        {
                                            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), actionField.surfaceFieldTypeId))
                                            {
                                                case pNums.FieldType.STRING:
                                                    TextBox textBox = (TextBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                                    if (textBox != null && decimal.TryParse(textBox.Text, out parsedValue))
                                                        secondVal = parsedValue;
                                                    break;
                                                case pNums.FieldType.INTEGER:
                                                case pNums.FieldType.DECIMAL:
                                                    TextBox numberBox = (TextBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                                    if (numberBox != null && decimal.TryParse(numberBox.Text, out parsedValue))
                                                        secondVal = parsedValue;
                                                    break;
                                            }
                                        }
                                    }

                                    // Both operands must parse and the divisor must be non-zero,
                                    // otherwise 0 is stored. For example 150 and 4 give 37.5,
                                    // while 150 and 0 give 0.
                                    if (firstVal.HasValue && secondVal.HasValue && secondVal != 0)
                                        data.surfaceFieldValueDecimal = firstVal.Value / secondVal.Value;
                                    else
                                        data.surfaceFieldValueDecimal = 0;
                                }
                                else
                                {
                                    decimal decFieldValueDecimal = 0;
                                    // Text that does not parse, including empty text, is stored as
                                    // 0.
                                    decimal.TryParse(txtDecimal.Text, out decFieldValueDecimal);
                                    data.surfaceFieldValueDecimal = decFieldValueDecimal;
                                }
                            }
                            break;
                        #endregion
                        #region DROPDOWN
                        case pNums.FieldType.DROPDOWN:
                            DropDownList ddlDropDown = (DropDownList)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (ddlDropDown != null)
                            {
                                //*INFO: custom implementation
                                if (handler.ReturnSetup(false).code == "STUD-1")
                                    if (SurfaceApp.name == "DeviceManagement" ||
                                        SurfaceApp.name.StartsWith("Mentorship"))
                                        if (field.surfaceFieldName.EndsWith("Email"))
                                        {
                                            if (ddlDropDown.SelectedItem != null &&
                                                ddlDropDown.SelectedValue != "0")
                                                data.surfaceFieldValueChar = ddlDropDown.SelectedItem.Text;
                                            else
                                                data.surfaceFieldValueChar = "";
                                            break;
                                        }

                                // A field with a relationalObject other than "" or "0" stores
                                // text. For "oSurface" with a selection it stores the item's text,
                                // or "" when the value is "0". For any other relational object, or
                                // for "oSurface" with nothing selected, it stores SelectedValue.
                                if (field.relationalObject.Length > 0 && field.relationalObject != "0")
                                    if (field.relationalObject == "oSurface" && ddlDropDown.SelectedItem != null)
                                        if (ddlDropDown.SelectedItem.Value == "0")
                                            data.surfaceFieldValueChar = "";
                                        else
                                            data.surfaceFieldValueChar = ddlDropDown.SelectedItem.Text;
                                    else
                                        data.surfaceFieldValueChar = ddlDropDown.SelectedValue.ToString();
                                else
                                {
                                    // Without a relational object, the selected value is stored as
                                    // a lookup id. A non-numeric value becomes 0.
                                    int intDropDownValue = 0;
                                    int.TryParse(ddlDropDown.SelectedValue, out intDropDownValue);
                                    data.surfaceFieldLookupID = intDropDownValue;

                                    //*INFO: default patient status in profiles
                                    if (SurfaceApp.name == "Profiles" && field.surfaceFieldName.EndsWith("_Status"))
                                        if (intDropDownValue == 0)
                                            if (ddlDropDown.Items.FindByText("Applicant") != null)
                                                if (int.TryParse(ddlDropDown.Items.FindByText("Applicant").Value, out intDropDownValue))
                                                    data.surfaceFieldLookupID = intDropDownValue;
                                    if (SurfaceApp.name == "Profiles" && field.surfaceFieldName.EndsWith("_Status"))
                                        if (intDropDownValue == 0)
                                            if (ddlDropDown.Items.FindByText("Applicant") != null)
                                                if (int.TryParse(ddlDropDown.Items.FindByText("Applicant").Value, out intDropDownValue))
                                                    data.surfaceFieldLookupID = intDropDownValue;

                                    if (SurfaceApp.name == "Profiles" && field.surfaceFieldName.EndsWith("_Status"))
                                        if (intDropDownValue == 0)
                                            if (ddlDropDown.Items.FindByText("Applicant") != null)
                                                if (int.TryParse(ddlDropDown.Items.FindByText("Applicant").Value, out intDropDownValue))
                                                    data.surfaceFieldLookupID = intDropDownValue;
                                    if (SurfaceApp.name == "Profiles" && field.surfaceFieldName.EndsWith("_Status"))
                                        if (intDropDownValue == 0)
                                            if (ddlDropDown.Items.FindByText("Applicant") != null)
                                                if (int.TryParse(ddlDropDown.Items.FindByText("Applicant").Value, out intDropDownValue))
                                                    data.surfaceFieldLookupID = intDropDownValue;
                                    if (SurfaceApp.name == "Profiles" && field.surfaceFieldName.EndsWith("_Status"))
                                        if (intDropDownValue == 0)
                                            if (ddlDropDown.Items.FindByText("Applicant") != null)
                                                if (int.TryParse(ddlDropDown.Items.FindByText("Applicant").Value, out intDropDownValue))
                                                    data.surfaceFieldLookupID = intDropDownValue;
                                    if (SurfaceApp.name == "Profiles" && field.surfaceFieldName.EndsWith("_Status"))
                                        if (intDropDownValue == 0)
                                            if (ddlDropDown.Items.FindByText("Applicant") != null)
                                                if (int.TryParse(ddlDropDown.Items.FindByText("Applicant").Value, out intDropDownValue))
                                                    data.surfaceFieldLookupID = intDropDownValue;

                                    // A textbox named "reason" plus the field name, when present,
                                    // supplies the free-text reason stored next to the lookup id.
                                    TextBox txtReason = (TextBox)pnlSurfaceForm.FindControl("reason" + field.surfaceFieldName);
                                    if (txtReason != null)
                                        data.surfaceFieldValueChar = txtReason.Text;
                                }
                            }
                            break;
                        #endregion
                        #region DROPDOWNMULTI
                        case pNums.FieldType.DROPDOWNMULTI:
                            ListBox lbDropDownMulti = (ListBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (lbDropDownMulti != null)
                            {
                                string strDropDownMultiValues = string.Empty;

                                // Selected values are joined with commas in list order; for
                                // example, selecting the items valued 3 and 7 stores "3,7". With
                                // none selected an empty string is stored.
                                foreach (ListItem item in lbDropDownMulti.Items)
                                    if (item.Selected)
                                        if (strDropDownMultiValues == string.Empty)
                                            strDropDownMultiValues = item.Value.ToString();
                                        else
                                            strDropDownMultiValues += "," + item.Value;

                                data.surfaceFieldValueChar = strDropDownMultiValues;
                            }
                            break;
                        #endregion
                        #region DATE
                        case pNums.FieldType.DATE:
                            TextBox txtDate = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (txtDate != null)
                            {
                                // Empty text leaves the date as loaded. A year-only field is
                                // completed to the first of January, so "2020" is parsed as
                                // "2020/01/01".
                                if (txtDate.Text != string.Empty)
                                    if (field.surfaceDateTypeId == pNums.SurfaceDateType.yyyyOnly)
                                        data.surfaceFieldValueDate = utils.formatStringToDate(txtDate.Text + "/01/01");
                                    else
                                        data.surfaceFieldValueDate = utils.formatStringToDate(txtDate.Text);

                                //*INFO: custom implementation
                                if (field.surfaceFieldName == "PatientInformation_PatientDetails_RegistrationDate")
                                    patientDate = txtDate.Text;
                            }
                            break;
                        #endregion
                        #region BOOLEAN
                        case pNums.FieldType.BOOLEAN:
                            // The checkbox state is stored as the field's boolean value. For the
                            // EmailSent field it may be replaced after the loop with the e-mail
                            // result.
                            CheckBox cbBoolean = (CheckBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (cbBoolean != null)
                            {
                                //*INFO: custom implementation
                                if (field.surfaceFieldName == "PatientInformation_PatientDetails_EmailSent")
                                {
                                    // mailSent records whether the e-mail had already been sent,
                                    // and this controls the registration mail below. The checkbox
                                    // and stored flag are set from the send result after the loop.
                                    mailSent = cbBoolean.Checked;

                                    // Keeping both references lets the record and the checkbox be
                                    // updated once the send result is known.
                                    emailSentData = data;
                                    emailSentCheckBox = cbBoolean;
                                }

                                data.surfaceFieldValueBool = cbBoolean.Checked;
                            }
                            break;
                        #endregion
                        #region RADIOLOOKUP
                        case pNums.FieldType.RADIOLOOKUP:
                            RadioButtonList rblRadioLookup = (RadioButtonList)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (rblRadioLookup != null)
                                if (field.isCustomSource)
                                    data.surfaceFieldValueChar = rblRadioLookup.SelectedValue;
                                else
                                {
                                    int intFieldLookupID = 0;
                                    int.TryParse(rblRadioLookup.SelectedValue, out intFieldLookupID);
                                    data.surfaceFieldLookupID = intFieldLookupID;
                                    TextBox txtReason = (TextBox)pnlSurfaceForm.FindControl("reason" + field.surfaceFieldName);
                                    if (txtReason != null)
                                        data.surfaceFieldValueChar = txtReason.Text;
                                }
                            break;
                        #endregion
                        #region LABEL
                        // LABEL fields are rendered as textboxes, so the value is read from a
                        // TextBox.
                        case pNums.FieldType.LABEL:
                            TextBox lblLabel = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (lblLabel != null)
                                data.surfaceFieldValueChar = lblLabel.Text;
                            break;
                        #endregion
                        #region LABELTEXT
                        case pNums.FieldType.LABELTEXT:
                            // The text is cleared first so a calculation that cannot run leaves an
                            // empty string rather than the loaded value.
                            data.surfaceFieldValueChar = "";

                            TextBox lblLabelText = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (lblLabelText != null)
                                if (field.actionType == (int)pNums.ActionType.Calculation && field.action == actionDivide.recId)
                                {
                                    decimal? firstVal = null;
                                    decimal? secondVal = null;
                                    //*INFO: show decimal point where dealing with monetary data
                                    bool bolMonetaryCalc = false;

                                    foreach (oSurfaceField actionField in fields)
                                    {
                                        int divisorFieldId = 0;
                                        int.TryParse(field.actionValue, out divisorFieldId);
                                        decimal parsedValue = 0;

                                        if (actionField.recId == field.actionSource)
                                        {
                                            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), actionField.surfaceFieldTypeId))
                                            {
                                                case pNums.FieldType.STRING:
                                                    TextBox textBox = (TextBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                                    if (textBox != null && decimal.TryParse(textBox.Text, out parsedValue))
                                                        firstVal = parsedValue;
                                                    break;
                                                case pNums.FieldType.INTEGER:
                                                    TextBox integerBox = (TextBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                                    if (integerBox != null && decimal.TryParse(integerBox.Text, out parsedValue))
                                                        firstVal = parsedValue;
                                                    break;
                                                case pNums.FieldType.DECIMAL:
                                                    TextBox decimalBox = (TextBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                                    if (decimalBox != null && decimal.TryParse(decimalBox.Text, out parsedValue))
                                                        firstVal = parsedValue;
                                                    break;
                                            }
                                            // The result is formatted as a decimal only when the
                                            // dividend field is of type DECIMAL. Otherwise it is
                                            // rounded to a whole number.
                                            if (actionField.surfaceFieldTypeId == (int)pNums.FieldType.DECIMAL)
                                                bolMonetaryCalc = true;
                                        }
                                        else if (divisorFieldId > 0 && actionField.recId == divisorFieldId)
                                        {
                                            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), actionField.surfaceFieldTypeId))
                                            {
                                                case pNums.FieldType.STRING:
                                                    TextBox textBox = (TextBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                                    if (textBox != null && decimal.TryParse(textBox.Text, out parsedValue))
                                                        secondVal = parsedValue;
                                                    break;
                                                case pNums.FieldType.INTEGER:
                                                case pNums.FieldType.DECIMAL:
                                                    TextBox numberBox = (TextBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                                    if (numberBox != null && decimal.TryParse(numberBox.Text, out parsedValue))
                                                        secondVal = parsedValue;
                                                    break;
                                            }
                                        }
                                    }

                                    if (firstVal.HasValue && secondVal.HasValue && secondVal != 0)
                                    {
                                        if (bolMonetaryCalc)
                                            data.surfaceFieldValueChar = utils.returnFormattedDecimal((firstVal.Value / secondVal.Value).ToString(), false);
                                        else
                                            data.surfaceFieldValueChar = decimal.Round(firstVal.Value / secondVal.Value, 0).ToString();

                                        lblLabelText.Text = data.surfaceFieldValueChar;
                                    }
                                    else
                                        data.surfaceFieldValueChar = "";
                                }
                                else if (field.actionType == (int)pNums.ActionType.Calculation && field.action == actionLookup.recId)
                                {
                                    decimal decFromAmount = 0;
                                    bool bolFromAmount = false;

                                    // Only the first field matching actionSource is read. If its
                                    // control is missing or its text does not parse, no lookup is
                                    // done and the text stays empty.
                                    foreach (oSurfaceField actionField in fields)
                                        if (actionField.recId == field.actionSource)
                                        {
                                            TextBox txtVal = (TextBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                            if (txtVal == null)
                                                break;
                                            else
                                                bolFromAmount = decimal.TryParse(txtVal.Text, out decFromAmount);

                                            break;
                                        }

                                    if (bolFromAmount)
                                    {
                                        data.surfaceFieldValueChar = CalculateLookup(field, decFromAmount);

                                        lblLabelText.Text = data.surfaceFieldValueChar;
                                    }
                                }
                                else if (field.actionType == (int)pNums.ActionType.Aggregation && field.action == actionSumField.recId)
                                {
                                    int intSourceId = 0;
                                    if (int.TryParse(field.actionValue, out intSourceId))
                                        data.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(intSourceId, field.actionSource, _surfaceItem.recId, false);
                                }
                                else
                                {
                                    // A label with numeric text stores a decimal. Any other text
                                    // is kept as text.
                                    decimal decFieldValueDecimal = 0;
                                    if (decimal.TryParse(lblLabelText.Text, out decFieldValueDecimal))
                                        data.surfaceFieldValueDecimal = decFieldValueDecimal;
                                    else
                                        data.surfaceFieldValueChar = lblLabelText.Text;

                                    //*INFO: custom implementation 
                                    if (field.actionType == 5) //CROSS PROCESS LINKED FIELD
                                        Session["surfaceCodeUsed"] = lblLabelText.Text;
                                }
                            break;
                        #endregion
                        #region ADDRESSBLOCK
                        case pNums.FieldType.ADDRESSBLOCK:
                            //surfaceFieldValueChar = ~1~[Address Line 1]~|~~2~[Address Line 2]~|~~3~[Address Line 3]~|~~4~[Postal Code]~|~~5~[Country]~|~~6~[Region]
                            string strAddresses = string.Empty;

                            // Each address part is a control named after the field plus a suffix
                            // from 1 to 6.
                            TextBox txtAddressLine1 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "1");
                            TextBox txtAddressLine2 = null;
                            DropDownList ddlAddressLine2 = null;
                            // Under STUD-1, the second address part is a dropdown whose id ends in
                            // "2dd" and is stored by its selected value. Other setups use a
                            // textbox.
                            if (handler.ReturnSetup(false).code == "STUD-1")
                                ddlAddressLine2 = (DropDownList)pnlSurfaceForm.FindControl(field.surfaceFieldName + "2dd");
                            else
                                txtAddressLine2 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "2");
                            TextBox txtAddressLine3 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "3");
                            TextBox txtAddressLine4 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "4");
                            TextBox txtAddressLine5 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "5");
                            TextBox txtAddressLine6 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "6");

                            // A missing control adds only the "~|~" separator, without its
                            // numbered tag.
                            if (txtAddressLine1 != null)
                                strAddresses += "~1~" + txtAddressLine1.Text + "~|~";
                            else
                                strAddresses += "~|~";

                            if (handler.ReturnSetup(false).code == "STUD-1")
                                if (ddlAddressLine2 != null)
                                    strAddresses += "~2~" + ddlAddressLine2.SelectedValue + "~|~";
                                else
                                    strAddresses += "~|~";
                            else if (txtAddressLine2 != null)
                                strAddresses += "~2~" + txtAddressLine2.Text + "~|~";
                            else
                                strAddresses += "~|~";

                            if (txtAddressLine3 != null)
                                strAddresses += "~3~" + txtAddressLine3.Text + "~|~";
                            else
                                strAddresses += "~|~";

                            if (txtAddressLine4 != null)
                                strAddresses += "~4~" + txtAddressLine4.Text + "~|~";
                            else
                                strAddresses += "~|~";

                            // An empty country box is stored as "South Africa". A missing country
                            // control adds only a separator.
                            if (txtAddressLine5 != null)
                                if (txtAddressLine5.Text == string.Empty)
                                    strAddresses += "~5~South Africa~|~";
                                else
                                    strAddresses += "~5~" + txtAddressLine5.Text + "~|~";
                            else
                                strAddresses += "~|~";

                            // The sixth part is the last one, so it gets no trailing separator.
                            // When its control is missing, the string ends with the separator from
                            // the fifth part.
                            if (txtAddressLine6 != null)
                                strAddresses += "~6~" + txtAddressLine6.Text;

                            if (strAddresses.Substring(strAddresses.Length - 4).Equals("~|~") && strAddresses.Length > 4)
                                strAddresses = strAddresses.Substring(0, strAddresses.Length - 4);

                            data.surfaceFieldValueChar = strAddresses;
                            break;
                        #endregion
                        #region CHECKBOXMULTI
                        case pNums.FieldType.CHECKBOXMULTI:
                            // The alternate view stores each checked value as "value~R~~|~". For
                            // example, checking 4 and 9 gives "4~R~~|~9~R~~|~", and nothing
                            // checked gives "".
                            if (field.alternateView)
                            {
                                CheckBoxList cblCheckBoxMulti = (CheckBoxList)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                                if (cblCheckBoxMulti != null)
                                {
                                    string strSelected = "";
                                    foreach (ListItem item in cblCheckBoxMulti.Items)
                                        if (item.Selected)
                                            strSelected += item.Value.ToString() + "~R~" + "~|~";

                                    data.surfaceFieldValueChar = strSelected;
                                }
                            }
                            else
                            {
                                Panel pnlCheckBoxMulti = (Panel)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                                if (pnlCheckBoxMulti != null)
                                {
                                    string strValue = "";

                                    // Only controls whose exact type is CheckBox count. Subclasses
                                    // such as RadioButton are skipped by this exact type
                                    // comparison.
                                    foreach (Control control in pnlCheckBoxMulti.Controls)
                                        if (control.GetType() == typeof(CheckBox))
                                        {
                                            CheckBox cbChecked = (CheckBox)control;
                                            if (cbChecked.Checked)
                                            {
                                                string strLookupId = "";
                                                string strReason = "";
                                                // The lookup id is the text after the last
                                                // underscore of the checkbox id, so "cb_Field_12"
                                                // gives "12". The reason comes from a sibling
                                                // textbox whose id is the checkbox id plus "Text".
                                                // An id with no underscore after its first character
                                                // leaves both empty.
                                                if (cbChecked.ID.LastIndexOf("_") > 0)
                                                {
                                                    strLookupId = cbChecked.ID.Substring(cbChecked.ID.LastIndexOf("_") + 1);
                                                    TextBox txtReason = (TextBox)cbChecked.Parent.FindControl(cbChecked.ID + "Text");
                                                    if (txtReason != null)
                                                        strReason += txtReason.Text;
                                                }

                                                strValue += strLookupId + "~R~" + strReason + "~|~";
                                            }
                                            else
                                                strValue += "~R~" + "~|~";
                                        }

                                    data.surfaceFieldValueChar = strValue;
                                }
                            }
                            break;
                        #endregion
                        #region FILEUPLOAD
                        case pNums.FieldType.FILEUPLOAD:
                            RadAsyncUpload auFileUpload = (RadAsyncUpload)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (auFileUpload != null)
                            {
                                // For an unsaved item this id is 0, so files go under the folder
                                // "0" until they are linked later.
                                int intCurrentSurfaceItemId = data.surfaceItemId;
                                if (auFileUpload.UploadedFiles.Count > 0)
                                    foreach (UploadedFile flUploaded in auFileUpload.UploadedFiles)
                                    {
                                        string extension = flUploaded.GetExtension();

                                        // Each file gets a new GUID name with its original
                                        // extension, so uploads never overwrite one another.
                                        Guid guiGUID = new Guid();
                                        guiGUID = Guid.NewGuid();
                                        string strFilename = guiGUID.ToString() + extension;

                                        string strSavePath = Server.MapPath(tempPath) + strFilename;

                                        string strImagePath = Server.MapPath("~/upload/surface/" + intCurrentSurfaceItemId.ToString() + "/");
                                        utils.validateFolder(Server.MapPath(tempPath));
                                        utils.validateFolder(strImagePath);

                                        // The stored value is "itemId/filename". With several
                                        // files, each pass overwrites it, so the record holds the
                                        // last file's path.
                                        data.surfaceFieldValueChar = intCurrentSurfaceItemId.ToString() + "/" + strFilename;

                                        // The upload is saved to the temporary folder first.
                                        // ResizeImageMaxWidth then writes a copy of at most 800
                                        // pixels wide into the item's upload folder.
                                        flUploaded.SaveAs(strSavePath);

                                        utils.ResizeImageMaxWidth(strSavePath, strImagePath, strFilename, true, true, 800);

                                        // For an unsaved item, "folder|filename|fieldId" is
                                        // appended to the session, with entries separated by ";",
                                        // so the files can be tied to the item once it has an id.
                                        // For a saved item, the preview div shows the new image at
                                        // once.
                                        if (intCurrentSurfaceItemId == 0)
                                            if (utils.verifySession("SurfaceItemImagesNotLinked"))
                                                Session["SurfaceItemImagesNotLinked"] = Session["SurfaceItemImagesNotLinked"] + ";" + (strImagePath.TrimEnd('/')) + "|" + strFilename + "|" + data.surfaceFieldID;
                                            else
                                                Session["SurfaceItemImagesNotLinked"] = (strImagePath.TrimEnd('/')) + "|" + strFilename + "|" + data.surfaceFieldID;
                                        else
                                        {
                                            HtmlGenericControl previewDiv = (HtmlGenericControl)pnlSurfaceForm.FindControl(field.surfaceFieldName + "Div");
                                            if (previewDiv != null)
                                            {
                                                string strImageUrl = "/upload/surface/" + intCurrentSurfaceItemId.ToString() + "/" + strFilename;
                                                previewDiv.Style.Add("background-image", "url(" + strImageUrl + ")");
                                            }
                                        }
                                    }
                            }
                            break;
                        #endregion
                        #region USERCONTROL
                        case pNums.FieldType.USERCONTROL:
                            string strModuleValue = string.Empty;
                            string strControlId = string.Empty;

                            // controlledValue holds the module's record id. If several modules
                            // match, the last one sets the module name and the control id.
                            foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", field.controlledValue, "", "pal_", false))
                            {
                                strModuleValue = module.module;
                                strControlId = module.objectName + field.surfaceFieldName;
                            }

                            // A BodyMap module saves through the browser: a startup script calls
                            // formSaveClick with the item and field ids. The script key includes
                            // the field id so several body maps on one form each register their
                            // own call.
                            if (strModuleValue == "BodyMap")
                            {
                                string strSurfaceFieldValue = data.surfaceItemId.ToString();
                                string strSurfaceFieldID = data.surfaceFieldID.ToString();

                                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "formSaveClick" + strSurfaceFieldID, "formSaveClick(" + strSurfaceFieldValue + "," + strSurfaceFieldID + ");", true);
                            }
                            else
                            {
                                // The user control is found by module object name plus field name
                                // and saves itself into the record. The call is bound at run time,
                                // so a control without a matching SaveControlData method throws,
                                // which ends in the catch block.
                                dynamic userControl = this.FindControl(strControlId);
                                if (userControl != null)
                                    userControl.SaveControlData(ref data);
                            }
                            break;
                        #endregion
                    }

                    // Every field that passed the type and active filter adds exactly one record
                    // here, even when no control was found and the record only has its keys.
                    surfaceData.Add(data);
                }
            }

            // The registration e-mail goes out only for user type 1 under setup SHOU-1, when it
            // was not already marked as sent and an e-mail address was entered. mailSent takes the
            // send result.
            if (user.userType == 1 && handler.ReturnSetup(false).code == "SHOU-1" && !mailSent && patientEmail != string.Empty)
                mailSent = SendRegistrationEmail(patientNames, patientSurname, patientEmail, patientNumber, patientMobile, patientDate);
            // The EmailSent record and checkbox are set to the final flag. If it was already
            // checked they stay true; otherwise they show whether the e-mail just went out.
            if (emailSentData != null)
            {
                emailSentData.surfaceFieldValueBool = mailSent;
                emailSentCheckBox.Checked = mailSent;
            }

            // For forms that link users, an item saved by a user of type 1 is tied to that user's
            // record id.
            if (SurfaceApp.linkUser && user.userType == 1)
                _surfaceItem.userLink = user.recId;

            return true;
        }
        catch (Exception ex)
        {
            // The error is logged with this method's name and the session user. Redirect is called
            // with endResponse false so the request is not aborted, and false is returned to the
            // caller.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
            return false;
        }
    }
}
