/*
 * Turns the controls of a form built at run time into field-value records for one surface item and
 * saves them, and shows a child form inside this one. SaveBubbleData loads the surface's field
 * definitions and any stored values for the item. For each field it finds the control whose ID is
 * the field name inside pnlSurfaceForm and reads it according to the field type, or computes the
 * value from a configured divide, lookup or sum action. It then may send a registration email,
 * records the outcome in the class-level mailSent flag, and writes every record in one collection
 * save followed by a query-table update. PersistChildApp loads the control for ChildAppItem's
 * surface, passes it the parent's identifiers and places it in placeholders found on this
 * control's parent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Reflection;
using framework_library;
using framework_business;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_form : ISurfaceBase
{
    /// <summary>
    /// Returns false as soon as a unique Text or Number field holds a value that IsDuplicate
    /// reports as taken. At that point no field data has been saved, but controlled-value updates
    /// already made for earlier Number fields stay written. Otherwise it saves every field's record
    /// and returns true. The item must already have a recId, because each record is keyed by it.
    /// </summary>
    private bool SaveBubbleData(oSurfaceItem surfaceItem)
    {
        // Collects one record per field, including tab, group and inactive fields, in the order
        // the fields are processed. It is then saved as one collection.
        ArrayList surfaceFieldDataList = new ArrayList();
        // The loop below works through these field definitions. The divide and lookup steps also
        // search this same list for their source and divisor fields.
        ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceItem.surfaceId.ToString(), "sequence", "pal_", false);
        // All stored values for this surface and item are fetched in one query and then split per
        // field in memory, so the database is not queried once per field.
        DataTable allData = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", surfaceItem.surfaceId.ToString() + "," + surfaceItem.recId.ToString(), "recId", "pal_", false);
        // This is a deferred query over the table's rows. The Where in the field loop filters it
        // again for each field.
        var allDataList = from data in allData.AsEnumerable()
                          select data;
        // Clone copies only the columns of allData, not its rows. This gives an empty table with a
        // matching schema that filtered rows can be copied into, and it is reused for every field.
        DataTable filteredTable = new DataTable();
        filteredTable = allData.Clone();
        

        // Each action starts as an empty object, so its recId can still be read in the field
        // comparisons below when no action of that name exists. If several actions share a name,
        // the last one in the collection replaces the earlier ones.
        oSurfaceAction divideAction = new oSurfaceAction();
        oSurfaceAction lookupAction = new oSurfaceAction();
        oSurfaceAction lookupFieldAction = new oSurfaceAction();
        oSurfaceAction sumAction = new oSurfaceAction();
        //here we get all the actions that we need.
        foreach (oSurfaceAction action in xData.GetTypedCollection("recId", typeof(oSurfaceAction), "", "pal_", false))
        {
            // Only four actions are recognised: Divide, Lookup and Lookup Field of the calculation
            // type, and Sum of the aggregation type. Actions with any other name or type are
            // ignored.
            if (action.actionType == (int)pNums.ActionType.Calculation)
            {
                if (action.action == "Divide")
                {
                    divideAction = action;
                }
                else if (action.action == "Lookup")
                {
                    lookupAction = action;
                }

                else if (action.action == "Lookup Field")
                {
                    lookupFieldAction = action;
                }

            }
            else if (action.actionType == (int)pNums.ActionType.Aggregation)
            {
                if (action.action == "Sum")
                {
                    sumAction = action;
                }
            }
        }
        // These hold patient details picked out of specific fields by name while the loop runs.
        // They become the arguments of SendRegistrationEmail once every field has been read.
        string name = "";
        string surname = "";
        string email = "";
        string patientNumber = "";
        string cell = "";
        string stringRegDate = "";
        // These are set only when a checkbox field with the EmailSent name is found. After the
        // email step they let the box and its record show the final mailSent value.
        CheckBox emailSentBox = null;
        oSurfaceFieldData emailSentData = null;
        foreach (oSurfaceField field in surfaceFields)
        {
            ArrayList fieldData = new ArrayList();


            // Clearing before each copy matters: without it, rows of earlier fields would pile up
            // in the shared table, and the first row read below could belong to another field.
            filteredTable.Clear();
            // Picks out the stored rows whose surfaceFieldId equals this field's recId and copies
            // them into the cleared table, replacing any values in rows with the same key.
            allDataList.Where(x => (int)x["surfaceFieldId"] == field.recId).ToList<DataRow>().CopyToDataTable(filteredTable, LoadOption.OverwriteChanges);
            fieldData = utils.ConvertDataTableToList(filteredTable, typeof(oSurfaceFieldData));
            oSurfaceFieldData fieldValue = new oSurfaceFieldData();
            // Only the first stored record is used. When the field has no stored value, the new
            // empty record from the line above is kept, so every field produces exactly one
            // record.
            foreach (oSurfaceFieldData data in fieldData)
            {
                fieldValue = data;
                break;
            }
            // The keys are set again on loaded records too, so each record points at this field,
            // surface and item whatever the stored row held.
            fieldValue.surfaceFieldID = field.recId;
            fieldValue.surfaceId = surfaceItem.surfaceId;
            fieldValue.surfaceItemId = surfaceItem.recId;
            // Tab and group fields and inactive fields keep their stored value untouched and skip
            // all control reading. They are still added, so the saved collection covers every
            // field definition.
            if (field.surfaceFieldTypeId == (int)pNums.FieldType.Tab || field.surfaceFieldTypeId == (int)pNums.FieldType.Group || !field.isActive)
            {
                surfaceFieldDataList.Add(fieldValue);
                continue;
            }
            // Each case finds the control by field name, reads its value into one of the typed
            // slots of the record and leaves the other slots as loaded. A break inside a case
            // leaves only the switch, so the record is still added after the attachment check
            // below.
            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
            {
                // A Text field whose control is missing keeps its stored value. A Lookup Field
                // calculation replaces the typed text altogether.
                case (pNums.FieldType.Text):
                    	TextBox nonNumberBox = (TextBox)this.pnlSurfaceForm.FindControl(field.surfaceFieldName);
                        if (nonNumberBox != null)
                        {
                            if (field.actionType == (int)pNums.ActionType.Calculation)
                            {
                                // The stored procedure gets this field's id and the item id. The
                                // first column of its first row is shown in the box and stored,
                                // and an empty result clears both. The break skips the uniqueness
                                // check and the capture of patient details.
                                if (field.action == lookupFieldAction.recId)
                                {
                                    List<oDynamicParam> paramsList = new List<oDynamicParam>();
                                    oDynamicParam fieldIdParam = new oDynamicParam();
                                    fieldIdParam.paramDisplayName = "surfaceFieldId";
                                    fieldIdParam.paramObject = field.recId;
                                    paramsList.Add(fieldIdParam);
                                    
                                    oDynamicParam itemIdParam = new oDynamicParam();
                                    itemIdParam.paramDisplayName = "surfaceItemId";
                                    itemIdParam.paramObject = surfaceItem.recId;
                                    paramsList.Add(itemIdParam);

                                    DataTable lookupData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", paramsList, "pal_", false);
                                    if (lookupData != null && lookupData.Rows.Count > 0)
                                    {
                                        nonNumberBox.Text = lookupData.Rows[0][0].ToString();
                                        fieldValue.surfaceFieldValueChar = nonNumberBox.Text;
                                    }
                                    else
                                    {
                                        nonNumberBox.Text = "";
                                        fieldValue.surfaceFieldValueChar = "";
                                    }
                                    break;
                                }
                            }
                            // Uniqueness is checked with the text as entered. The false argument
                            // here and true in the Number case appear to pick a text or a numeric
                            // comparison inside IsDuplicate.
                            if (field.isUnique)
                            {
                                string textValue = nonNumberBox.Text;
                                if (this.IsDuplicate(fieldValue.surfaceItemId, field, textValue, false))
                                    return false;
                            }
                            // The text is stored as typed. The four name checks below copy first
                            // names, surname, email address and mobile number for the registration
                            // email.
                            fieldValue.surfaceFieldValueChar = nonNumberBox.Text;
                            //this does the send email and reg date.
                            if (field.surfaceFieldName == "PatientInformation_PatientDetails_FirstNames")
                                name = nonNumberBox.Text;
                            if (field.surfaceFieldName == "PatientInformation_PatientDetails_Surname")
                                surname = nonNumberBox.Text;
                            if (field.surfaceFieldName == "PatientInformation_PatientDetails_EmailAddress")
                                email = nonNumberBox.Text;
                            if (field.surfaceFieldName == "PatientInformation_PatientDetails_MobileNumber")
                                cell = nonNumberBox.Text;

                        }
                    break;
                // This case is braced so that its local names do not clash with the same names
                // declared in other cases of the switch.
                case (pNums.FieldType.Number): {
                        TextBox numberBox = (TextBox)this.pnlSurfaceForm.FindControl(field.surfaceFieldName);
                        if (numberBox != null)
                        {
                            // A field named ParentSurfaceItemId is never read from its box. It
                            // takes the class's ParentSurfaceItemId, which links this item to the
                            // parent item of a child form.
                            if (field.surfaceFieldName != "ParentSurfaceItemId")
                            {
                                // For a Sum aggregation, actionValue must parse as an integer that
                                // is passed to GetSurfaceAggregationSum with actionSource and the
                                // item id. If it does not parse, the break keeps the stored number
                                // and ignores the box.
                                if (field.actionType == (int)pNums.ActionType.Aggregation)
                                {
                                    if (field.action == sumAction.recId)
                                    {
                                        int aggAction = 0;
                                        if (!int.TryParse(field.actionValue, out aggAction))
                                            break;
                                        decimal totalValue = xData.GetSurfaceAggregationSum(aggAction, field.actionSource, surfaceItem.recId, false);
                                        int finalValue = 0;
                                        // The sum is cut to a whole number through its string
                                        // form. For example, 12.7 becomes "12" and then 12, while
                                        // a total outside the int range fails to parse and is
                                        // stored as 0.
                                        if (!int.TryParse(Math.Truncate(totalValue).ToString(), out finalValue))
			                                finalValue = 0;
                                        fieldValue.surfaceFieldValueNum = finalValue;
                                        break;

                                    }
                                }
                                if (field.isUnique)
                                {
                                    string textValue = numberBox.Text;
                                    if (this.IsDuplicate(fieldValue.surfaceItemId, field, textValue, true))
                                        return false;
                                }
                                // Text that does not parse, including an empty box, is stored as
                                // 0.
                                int numberVal = 0;
                                
                                int.TryParse(numberBox.Text, out numberVal);
                                
                                fieldValue.surfaceFieldValueNum = numberVal;
                                // For a controlled field, an entry above controlledValue raises
                                // the limit by exactly one and saves the field definition straight
                                // away. For example, limit 10 and entry 15 give a limit of 11, not
                                // 15.
                                if ((field.isControlled) && (numberVal > System.Convert.ToInt32(field.controlledValue)))
                                {
                                    int controlledValue = 0;
                                    int.TryParse(field.controlledValue, out controlledValue);
                                    controlledValue += 1;
                                    field.controlledValue = controlledValue.ToString();
                                    xData.UpdateTyped("recId", field.recId.ToString(), typeof(oSurfaceField), field, "pal_", false);
                                }

                                // The patient number is captured from the parsed value, so
                                // non-numeric input reaches the email as "0".
                                if (field.surfaceFieldName == "PatientInformation_PatientDetails_PatientNumber")
                                    patientNumber = numberVal.ToString();
                            }
                            else
                            {
                                if (field.surfaceFieldName == "ParentSurfaceItemId")
                                {
                                    fieldValue.surfaceFieldValueNum = ParentSurfaceItemId;
                                }
                            }

                        }
                    break; }
                // A Decimal field's value comes from one of three places, tried in order: a Sum
                // aggregation, a Divide calculation, or else the parsed box text, which becomes 0
                // when it does not parse.
                case (pNums.FieldType.Decimal):
                        TextBox decimalBox = (TextBox)this.pnlSurfaceForm.FindControl(field.surfaceFieldName);
                        if (decimalBox != null)
                        {
                            if (field.actionType == (int)pNums.ActionType.Aggregation)
                            {
                                if (field.action == sumAction.recId)
                                {
                                    int aggAction = 0;
                                    if (!int.TryParse(field.actionValue, out aggAction))
                                        break;
                                    // The aggregation result is stored unrounded, unlike the
                                    // Number case, which truncates it.
                                    fieldValue.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(aggAction, field.actionSource, surfaceItem.recId, false);
                                    break;
                                }
                            }
                            if (field.actionType == (int)pNums.ActionType.Calculation)
                            {

                                // The dividend is taken from the field whose recId equals
                                // actionSource, and the divisor from the field whose recId equals
                                // actionValue parsed as an integer. For example, 10 in the source
                                // and 4 in the divisor field stores 2.5.
                                if (field.action == divideAction.recId)
                                {
                                    // Nullable values tell "no parsable source found" apart from a
                                    // real zero. The quotient is computed only when both were
                                    // found.
                                    decimal? firstVal = null;
                                    decimal? secondVal = null;
                                    // The whole field list is scanned on every Divide, and the
                                    // values come from the source controls as they stand on the
                                    // form, not from stored data.
                                    foreach (oSurfaceField actionField in surfaceFields)
                                    {
                                        int divisorFieldId = 0;
                                        // An actionValue that does not parse leaves divisorFieldId
                                        // at 0, so no divisor is found and the result falls back
                                        // to zero.
                                        int.TryParse(field.actionValue, out divisorFieldId);
                                        decimal parsedValue = 0;
                                        // The source check comes first in an if/else. If
                                        // actionSource and the divisor id name the same field,
                                        // only the dividend is set, and the result falls back to
                                        // zero.
                                        if (actionField.recId == field.actionSource)
                                        {
                                            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), actionField.surfaceFieldTypeId))
                                            {
                                                case (pNums.FieldType.Text):
                                                    TextBox textBox = (TextBox)this.pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                                    if (textBox != null)
                                                    {
                                                        if (decimal.TryParse(textBox.Text, out parsedValue))
                                                            firstVal = parsedValue;
                                                    }
                                                    break;
                                                case (pNums.FieldType.Number):
                                                case (pNums.FieldType.Decimal):
                                                    TextBox numberBox = (TextBox)this.pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                                    if (numberBox != null)
                                                    {
                                                        if (decimal.TryParse(numberBox.Text, out parsedValue))
                                                            firstVal = parsedValue;
                                                    }
                                                    break;
                                            }
                                        }
                                        else if ((divisorFieldId > 0) && (actionField.recId == divisorFieldId))
                                        {
                                            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), actionField.surfaceFieldTypeId))
                                            {
                                                case (pNums.FieldType.Text):
                                                    TextBox textBox = (TextBox)this.pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                                    if (textBox != null)
                                                    {
                                                        if (decimal.TryParse(textBox.Text, out parsedValue))
                                                            secondVal = parsedValue;
                                                    }
                                                    break;
                                                case (pNums.FieldType.Number):
                                                case (pNums.FieldType.Decimal):
                                                    TextBox numberBox = (TextBox)this.pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                                    if (numberBox != null)
                                                    {
                                                        if (decimal.TryParse(numberBox.Text, out parsedValue))
                                                            secondVal = parsedValue;
                                                    }
                                                    break;
                                            }
                                        }
                                    }
                                    // A missing operand or a zero divisor gives an exact zero, not
                                    // an error. The break after the quotient and the one after the
                                    // zero both skip the box parsing below.
                                    if ((firstVal.HasValue) && (secondVal.HasValue))
                                    {
                                        if (secondVal.Value != 0)
                                        {
                                            fieldValue.surfaceFieldValueDecimal = firstVal.Value / secondVal.Value;
                                            break;
                                        }
                                    }
                                    fieldValue.surfaceFieldValueDecimal = decimal.Zero;
                                    break;
                                }
                            }
                            // This parsing runs only when neither the sum nor the divide branch
                            // applied.
                            decimal decimalVal = 0;
                            decimal.TryParse(decimalBox.Text, out decimalVal);
                            fieldValue.surfaceFieldValueDecimal = decimalVal;
                        }
                    break;
                // When relationalObject names a related object, the list's text is stored. It is
                // the visible item text for "oSurface" and the selected value for any other
                // object, and the lookup id is left as loaded.
                case (pNums.FieldType.Selection_DB):
                        DropDownList ddlSurface = (DropDownList)this.pnlSurfaceForm.FindControl(field.surfaceFieldName);
                        if (ddlSurface != null)
                        {
                            if (field.relationalObject.Length > 0 && field.relationalObject != "0")
                            {
                                if (field.relationalObject == "oSurface" && ddlSurface.SelectedItem != null)
                                    fieldValue.surfaceFieldValueChar = ddlSurface.SelectedItem.Text;
                                else
                                    fieldValue.surfaceFieldValueChar = ddlSurface.SelectedValue.ToString();
                                break;
                            }
                            // Otherwise the selected value is stored as a numeric lookup id, 0
                            // when nothing parses. Free text from an optional companion box with
                            // the ID "reason" plus the field name goes into the text slot.
                            int lookupValue = 0;
                            int.TryParse(ddlSurface.SelectedValue, out lookupValue);
                            fieldValue.surfaceFieldLookupID = lookupValue;
                            TextBox txtReason = (TextBox)this.pnlSurfaceForm.FindControl("reason" + field.surfaceFieldName);
                            if (txtReason != null)
                                fieldValue.surfaceFieldValueChar = txtReason.Text;
                        }
                    break;
                // Values of all selected items are joined with commas in list order. For example,
                // items 3 and 7 selected give "3,7", and no selection stores an empty string.
                case (pNums.FieldType.Selection):
                        ListBox ddlSelection = (ListBox)this.pnlSurfaceForm.FindControl(field.surfaceFieldName);
                        if (ddlSelection != null)
                        {
                            string selectionValue = string.Empty;
                            foreach (ListItem item in ddlSelection.Items)
                            {
                                if (item.Selected)
                                {
                                    if (selectionValue == string.Empty)
                                        selectionValue = item.Value.ToString();
                                    else
                                        selectionValue = selectionValue + "," + item.Value;
                                }
                            }
                            fieldValue.surfaceFieldValueChar = selectionValue;
                        }
                    break;
                // An empty box leaves the stored date as loaded rather than clearing it. The text
                // of the registration date field is passed to the email step unchanged, even when
                // empty.
                case (pNums.FieldType.Date):
                        TextBox dateBox = (TextBox)this.pnlSurfaceForm.FindControl(field.surfaceFieldName);
                        if (dateBox != null)
                        {
                            if (dateBox.Text != string.Empty)
                                fieldValue.surfaceFieldValueDate = utils.formatStringToDate(dateBox.Text);
                            if (field.surfaceFieldName == "PatientInformation_PatientDetails_RegistrationDate")
                                stringRegDate = dateBox.Text;
                        }
                    break;
                // Any checkbox field stores its checked state. The one with the EmailSent name
                // also feeds the email step after the loop.
                case (pNums.FieldType.CheckBox):
                        CheckBox checkBox = (CheckBox)this.pnlSurfaceForm.FindControl(field.surfaceFieldName);
                        if (checkBox != null)
                        {
                            // The checkbox state before the save decides whether an email was
                            // already sent; the box and saved value are set after the send.
                            if (field.surfaceFieldName == "PatientInformation_PatientDetails_EmailSent")
                            {
                                mailSent = checkBox.Checked;
                                emailSentBox = checkBox;
                                emailSentData = fieldValue;
                            }
                            fieldValue.surfaceFieldValueBool = checkBox.Checked;
                        }
                    break;
                // The radio list stores its selected value as a lookup id, 0 when nothing is
                // selected. An optional companion box named "reason" plus the field name supplies
                // the text slot, as in the database selection case.
                case (pNums.FieldType.RadioButton):
                        RadioButtonList radioSelection = (RadioButtonList)this.pnlSurfaceForm.FindControl(field.surfaceFieldName);
                        if (radioSelection != null)
                        {
                            int radioListValue = 0;
                            int.TryParse(radioSelection.SelectedValue, out radioListValue);
                            fieldValue.surfaceFieldLookupID = radioListValue;
                            TextBox txtReason = (TextBox)this.pnlSurfaceForm.FindControl("reason" + field.surfaceFieldName);
                            if (txtReason != null)
                                fieldValue.surfaceFieldValueChar = txtReason.Text;
                        }
                    break;
                 // The password is stored as the text typed in the box.
                 case (pNums.FieldType.Password):
                        TextBox passwordfield = (TextBox)this.pnlSurfaceForm.FindControl(field.surfaceFieldName);
                        if (passwordfield != null)
                            fieldValue.surfaceFieldValueChar = passwordfield.Text;
                    break;
                 // The currency steps run in order: Divide, then Lookup, then Sum, then plain
                 // parsing. Each step that applies ends the case, and text that does not parse as
                 // a number is kept in the text slot instead of the decimal slot.
                 case (pNums.FieldType.Currency):
                        TextBox currencyBox = (TextBox)this.pnlSurfaceForm.FindControl(field.surfaceFieldName);
                        if (currencyBox != null)
                        {
                            // This mirrors the Decimal divide, with the same source and divisor
                            // rules, but the quotient goes through returnFormattedDecimal into the
                            // box before it is stored.
                            if (field.actionType == (int)pNums.ActionType.Calculation)
                            {
                                if (field.action == divideAction.recId)
                                {
                                    decimal? firstVal = null;
                                    decimal? secondVal = null;
                                    foreach (oSurfaceField actionField in surfaceFields)
                                    {
                                        int divisorFieldId = 0;
                                        int.TryParse(field.actionValue, out divisorFieldId);
                                        decimal parsedValue = 0;
                                        if (actionField.recId == field.actionSource)
                                        {
                                            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), actionField.surfaceFieldTypeId))
                                            {
                                                case (pNums.FieldType.Text):
                                                    TextBox textBox = (TextBox)this.pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                                    if (textBox != null)
                                                    {
                                                        if (decimal.TryParse(textBox.Text, out parsedValue))
                                                            firstVal = parsedValue;
                                                    }
                                                    break;
                                                case (pNums.FieldType.Number):
                                                case (pNums.FieldType.Decimal):
                                                    TextBox numberBox = (TextBox)this.pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                                    if (numberBox != null)
                                                    {
                                                        if (decimal.TryParse(numberBox.Text, out parsedValue))
                                                            firstVal = parsedValue;
                                                    }
                                                    break;
                                            }
                                        }
                                        else if ((divisorFieldId > 0) && (actionField.recId == divisorFieldId))
                                        {
                                            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), actionField.surfaceFieldTypeId))
                                            {
                                                case (pNums.FieldType.Text):
                                                    TextBox textBox = (TextBox)this.pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                                    if (textBox != null)
                                                    {
                                                        if (decimal.TryParse(textBox.Text, out parsedValue))
                                                            secondVal = parsedValue;
                                                    }
                                                    break;
                                                case (pNums.FieldType.Number):
                                                case (pNums.FieldType.Decimal):
                                                    TextBox numberBox = (TextBox)this.pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                                    if (numberBox != null)
                                                    {
                                                        if (decimal.TryParse(numberBox.Text, out parsedValue))
                                                            secondVal = parsedValue;
                                                    }
                                                    break;
                                            }
                                        }
                                    }
                                    if ((firstVal.HasValue) && (secondVal.HasValue))
                                    {
                                        if (secondVal.Value != 0)
                                        {
                                            // The currency quotient is written to the box, and the
                                            // stored value is whatever parses from that box, in the
                                            // same way as the save code further down.
                                            currencyBox.Text = utils.returnFormattedDecimal((firstVal/secondVal).ToString(),false);
                                            decimal quotientVal = 0;
                                            if (decimal.TryParse(currencyBox.Text, out quotientVal))
                                                fieldValue.surfaceFieldValueDecimal = quotientVal;
                                            else
                                                fieldValue.surfaceFieldValueChar = currencyBox.Text;
                                            break;
                                        }
                                    }
                                    // With no usable operands or a zero divisor, the box is
                                    // cleared, but the record keeps whatever value it was loaded
                                    // with.
                                    currencyBox.Text = "";
                                    break;
                                }
                            }
                            // For a Lookup calculation, the number is read from the control of the
                            // field whose recId equals actionSource, and CalculateLookup turns it
                            // into the stored text.
                            if (field.actionType == (int)pNums.ActionType.Calculation)
                            {
                                if (field.action == lookupAction.recId)
                                {
                                    decimal actionVal = 0.0M;
                                    bool detected = false;
                                    foreach (oSurfaceField actionField in surfaceFields)
                                    {
                                        if (actionField.recId == field.actionSource)
                                        {
                                            TextBox resultField = (TextBox)this.pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                            if (resultField != null)
                                            {
                                                detected = decimal.TryParse(resultField.Text, out actionVal);
                                                break;
                                            }
                                            else
                                                break;
                                        }
                                    }
                                    // If the source control is missing or its text does not parse,
                                    // the stored value is left as loaded.
                                    if (detected)
                                        fieldValue.surfaceFieldValueChar = this.CalculateLookup(field, actionVal);
                                    break;
                                }
                            }
                            // The sum is stored as a decimal. An actionValue that does not parse
                            // as an integer makes the break keep the loaded value.
                            if (field.actionType == (int)pNums.ActionType.Aggregation)
                            {
                                if (field.action == sumAction.recId)
                                {
                                    int aggAction = 0;
                                    if (!int.TryParse(field.actionValue, out aggAction))
                                        break;
                                    fieldValue.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(aggAction, field.actionSource, surfaceItem.recId, false);
                                    break;
                                }
                            }
                            // A parsable amount goes to the decimal slot; anything else, including
                            // an empty box, is kept as text in the char slot.
                            decimal decimalVal = 0;
                            if (decimal.TryParse(currencyBox.Text, out decimalVal))
                                fieldValue.surfaceFieldValueDecimal = decimalVal;
                            else
                                fieldValue.surfaceFieldValueChar = currencyBox.Text;
                        }
                        
                    break;
                 // The six parts live in text boxes whose IDs are the field name followed by 1 to
                 // 6. They are encoded into one string of segments, "~n~" plus the part's text
                 // plus "~|~", where n is the part's number.
                 case (pNums.FieldType.YearDateMonth):
                        TextBox ydmYear = (TextBox)this.pnlSurfaceForm.FindControl(field.surfaceFieldName + "1");
                        TextBox ydmMonth = (TextBox)this.pnlSurfaceForm.FindControl(field.surfaceFieldName + "2");
                        TextBox ydmDay = (TextBox)this.pnlSurfaceForm.FindControl(field.surfaceFieldName + "3");
                        TextBox cpynYear = (TextBox)this.pnlSurfaceForm.FindControl(field.surfaceFieldName + "4");
                        TextBox cpynMonth = (TextBox)this.pnlSurfaceForm.FindControl(field.surfaceFieldName + "5");
                        TextBox cpynDay = (TextBox)this.pnlSurfaceForm.FindControl(field.surfaceFieldName + "6");
                        // A missing box still writes a bare "~|~", so each later segment keeps its
                        // position. For example, with only boxes 1 and 2 present and holding 3 and
                        // 4, the string starts "~1~3~|~~2~4~|~~|~".
                        string ydmvalue = string.Empty;
                        if (ydmYear != null)
                            ydmvalue += "~1~" + ydmYear.Text + "~|~";
                        else
                            ydmvalue += "~|~";
                        if (ydmMonth != null)
                            ydmvalue += "~2~" + ydmMonth.Text + "~|~";
                        else
                            ydmvalue += "~|~";
                        if (ydmDay != null)
                            ydmvalue += "~3~" + ydmDay.Text + "~|~";
                        else
                            ydmvalue += "~|~";
                        if (cpynYear != null)
                            ydmvalue += "~4~" + cpynYear.Text + "~|~";
                        else
                            ydmvalue += "~|~";
                        // An empty fifth box is stored with a fixed default text instead of being
                        // left blank.
                        if (cpynMonth != null)
                        {
                            if (cpynMonth.Text == string.Empty)
                                ydmvalue += "~5~" + "South Africa" + "~|~";
                            else
                                ydmvalue += "~5~" + cpynMonth.Text + "~|~";
                        }
                        else
                            ydmvalue += "~|~";
                        // The sixth segment has no trailing separator, and a missing sixth box
                        // adds nothing.
                        if (cpynDay != null)
                            ydmvalue += "~6~" + cpynDay.Text;
                        if (ydmvalue.Substring(ydmvalue.Length - 4).Equals("~|~") && ydmvalue.Length>4)
                            ydmvalue = ydmvalue.Substring(0, ydmvalue.Length - 4);
                        fieldValue.surfaceFieldValueChar = ydmvalue;
                    break;
                 // With alternateView, each selected item of the checkbox list adds its value
                 // followed by "~R~~|~", and unselected items add nothing.
                 case (pNums.FieldType.YesNo):
                        if (field.alternateView)
                        {
                            CheckBoxList checkboxSelection = (CheckBoxList)this.pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (checkboxSelection != null)
                            {
                                string checkboxValues = "";
                                foreach (ListItem item in checkboxSelection.Items)
                                {
                                    if (item.Selected)
                                        checkboxValues += item.Value.ToString() + "~R~~|~";
                                }
                                fieldValue.surfaceFieldValueChar = checkboxValues;
                            }
                        }
                        else
                        {
                            // Without alternateView, only the direct children of the panel whose
                            // type is exactly CheckBox are read. Each adds one segment, so
                            // positions follow the panel's control order.
                            Panel checkPanel = (Panel)this.pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (checkPanel != null)
                            {
                                string checkBoxValues = "";
                                foreach (Control control in checkPanel.Controls)
                                {
                                    if (control.GetType() == typeof(CheckBox))
                                    {
                                        CheckBox subCheckBox = (CheckBox)control;
                                        if (subCheckBox.Checked)
                                        {
                                            string detail = "";
                                            string detailValue = "";
                                            // For a checked box, the text after the last
                                            // underscore of its ID becomes the detail, and a
                                            // sibling text box with the same ID plus "Text"
                                            // supplies the detail text. For example, a checked
                                            // "Q_Yes" with the text "x" adds "Yes~R~x~|~".
                                            if (subCheckBox.ID.LastIndexOf("_") > 0)
                                            {
                                                detail = subCheckBox.ID.Substring(subCheckBox.ID.LastIndexOf("_") + 1);
                                                TextBox detailBox = (TextBox)subCheckBox.Parent.FindControl(subCheckBox.ID+"Text");
                                                if (detailBox != null)
                                                    detailValue += detailBox.Text;
                                            }
                                            // A checked box without an underscore past the first
                                            // character adds "~R~~|~". An unchecked box adds the
                                            // same empty segment, so each box still holds its
                                            // place.
                                            checkBoxValues += detail + "~R~" + detailValue + "~|~";
                                        }
                                        else
                                            checkBoxValues += "~R~~|~";
                                    }

                                }
                                fieldValue.surfaceFieldValueChar = checkBoxValues;
                            }
                        }

                    break;
                // An attachment has no value to read in this switch. It is handled after the
                // switch.
                case (pNums.FieldType.Attachment):
                    break;
                default:
                    break;
            }
            // A fresh record with only its keys set is passed to SetSurfaceControlState together
            // with this field, while the record loaded for the field is still added below.
            if (field.surfaceFieldTypeId == (int)pNums.FieldType.Attachment)
            {
                oSurfaceFieldData attachmentValue = new oSurfaceFieldData();
                attachmentValue.surfaceId = surfaceItem.surfaceId;
                attachmentValue.surfaceItemId = surfaceItem.recId;
                attachmentValue.surfaceFieldID = field.recId;
                ArrayList FieldDataList = new ArrayList();
                FieldDataList.Add(attachmentValue);
                this.SetSurfaceControlState(surfaceItem, FieldDataList, field, null);
            }
            // Every field that reaches this point adds one record, whatever its type, including
            // types the switch does not handle.
            surfaceFieldDataList.Add(fieldValue);
        }
        // This runs only after all fields are read, so the captured name, contact and registration
        // details are complete. The email is attempted only for a session user of type 1 when the
        // box did not already show it as sent.
        if (utils.verifySession("user"))
        {
            oUser user = (oUser)Session["user"];
            if (user.userType == 1)
            {
                if (!mailSent)
                {
                    mailSent = this.SendRegistrationEmail(name, surname, email, patientNumber, cell, stringRegDate);
                }
            }
        }
        // The send result is written back to the EmailSent record and its checkbox. The saved flag
        // therefore reflects a send made during this save, not only the box as posted.
        if (emailSentData != null)
        {
            emailSentData.surfaceFieldValueBool = mailSent;
            emailSentBox.Checked = mailSent;
        }
        // Every record is stamped with the item's id once more before the save, including records
        // added early for tab, group and inactive fields.
        foreach (oSurfaceFieldData fieldData in surfaceFieldDataList)
        {
            fieldData.surfaceItemId = surfaceItem.recId;
        }
        // All field records are written in one collection call. Then the item's row in the query
        // table is refreshed from the newly saved values.
        xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), surfaceFieldDataList, "pal_", false);
        xData.SaveSurfaceItemToQueryTable(surfaceItem.surfaceId, surfaceItem.recId, false, false);
        return true;
    }
    /// <summary>
    /// Does nothing when ChildAppItem is null. Any exception is passed to the shared handler, and
    /// the browser is redirected to the error page.
    /// </summary>
    private void PersistChildApp()
    {
        try
        {
            // Runs whenever there is a child item to show.
            if (base.ChildAppItem != null)
            {
                // Fetches the surface definition whose recId equals the child item's surfaceId.
                // Each definition returned is loaded into the same placeholder, each time
                // replacing the one before.
                var subSurfaces = (xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", base.ChildAppItem.surfaceId.ToString(), "", "pal_", false));
                foreach (oSurface subSurface in subSurfaces)
                {
                    // The user control file is generated by BuildControl only when it does not
                    // exist yet, so LoadControl below always has a file to load.
                    if (!System.IO.File.Exists(Server.MapPath(surfacePath + subSurface.name + ".ascx")))
                        BuildControl(subSurface);
                    // The child's ID joins the surface name and the child item's recId, so
                    // separate child items get separate control IDs.
                    ISurfaceBase formControl = (ISurfaceBase)Page.LoadControl(surfacePath + subSurface.name + ".ascx");
                    formControl.ID = subSurface.name + base.ChildAppItem.recId;
                    formControl.SurfaceApp = subSurface;
                    // The child gets this form's item id and surface id as its parent links. The
                    // Number case of SaveBubbleData stores that parent item id in a field named
                    // ParentSurfaceItemId.
                    formControl.ParentSurfaceItemId = base.SurfaceAppItemId;
                    formControl.ParentSurfaceId = SurfaceApp.recId;
                    formControl.SurfaceAppItem = base.ChildAppItem;
                    formControl.SurfaceAppItemId = base.ChildAppItem.recId;
                    formControl.IsClone = base.ChildIsClone;
                    formControl.IsChildSurface = true;
                    // The child's own field-editing modal panel is hidden, so only the parent's
                    // modal can show.
                    Panel pnlSurfaceFieldModal = (Panel)formControl.FindControl("pnlSurfaceFieldModal");
                    if (pnlSurfaceFieldModal != null)
                        pnlSurfaceFieldModal.Visible = false;
                    // The suffix chooses which set of placeholder, title label and update panel on
                    // the parent the child goes into: the plain names, or the ones ending in
                    // "Sub".
                    string subChildSuffix = string.Empty;
                    // A child surface that itself loads a child uses the "Sub" placeholders and
                    // marks the child a sub-child.
                    if (base.IsChildSurface)
                    {
                        subChildSuffix = "Sub";
                        formControl.IsSubChildSurface = true;
                    }    

                    PlaceHolder holder = this.Parent.FindControl("plcChildApp" + subChildSuffix) as PlaceHolder;
                    Label title = this.Parent.FindControl("lblChildAppTitle" + subChildSuffix) as Label;
                    UpdatePanel upChildApp = this.Parent.FindControl("upChildApp" + subChildSuffix) as UpdatePanel;

                    if (holder != null)
                    {

                        // Clearing first keeps exactly one child form in the placeholder. The
                        // control is added to the page tree before ReloadControl, so it is part of
                        // the page when it fills itself.
                        holder.Controls.Clear();
                        holder.Controls.Add(formControl);
                        title.Text = subSurface.surface;

                        // The child is reloaded with the view and new-item flags from the base
                        // class, and the update panel is refreshed so the new child shows on a
                        // partial postback.
                        formControl.ReloadControl(base.ChildAppItem, base.ChildIsView, base.ChildIsNew, true);
                        upChildApp.Update();
                        this.BindChildGrid(subSurface);
                    }

                }
            }
        }
        catch (Exception ex)
        {
            // The method name and the session user are passed to the handler along with the
            // exception.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            // Passing false to Redirect keeps the rest of the request from being ended at once.
            base.Response.Redirect("/error", false);
        }
    }

}
