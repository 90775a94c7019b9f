/*
 * Collects what a user entered on a dynamically built surface form and saves it as one field-data
 * record per surface field, then loads a related child surface into the parent page.
 * SaveBubbleData walks the surface's field definitions. For each one it pairs the field with the
 * item's stored row or a new record, and fills that record from the control found in
 * pnlSurfaceForm under the field's name. Some values are computed instead of typed:
 * stored-procedure lookups, sums over another surface, and divisions of two other fields on the
 * same form. Patient details gathered during the loop feed a registration e-mail, and its outcome
 * is written into the EmailSent field before the whole list is saved in one call. PersistChildApp
 * creates, configures and reloads the control for ChildAppItem inside placeholders found on the
 * parent control.
 */
using System;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using framework_business;
using framework_library;
using Telerik.Web.UI;
using System.Linq;

public partial class controls_surface_custom_ExaminationDocumentPack_form : ISurfaceBase
{
    /// <summary>
    /// Returns true after saving every field record. It returns false as soon as IsDuplicate
    /// reports a unique field's value as taken, and then nothing in surfaceFieldDataList is saved.
    /// Controlled-value updates and control-state calls already made for earlier fields in the loop
    /// are not undone.
    /// </summary>
    private bool SaveBubbleData(oSurfaceItem surfaceItem)
    {
        ArrayList surfaceFieldDataList = new ArrayList();
        // Every definition returned here produces one record in surfaceFieldDataList. That
        // includes labels, images and inactive fields, which are never read from the form.
        ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceItem.surfaceId.ToString(), "sequence", "pal_", false);
        // All stored values of this item are fetched once, and the loop filters them per field
        // instead of querying once per field.
        DataTable surfaceFieldDataTable = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", surfaceItem.surfaceId + "," + surfaceItem.recId, "recId", "pal_", false);
        DataTable surfaceFieldDataTableTemp = new DataTable();
        // Clone copies only the schema, giving an empty table with the same columns that is
        // refilled for each field.
        surfaceFieldDataTableTemp = surfaceFieldDataTable.Clone();
        // Starting from blank actions keeps the recId comparisons below from dereferencing null
        // when an action of that name is not configured.
        oSurfaceAction divideAction = new oSurfaceAction();
        oSurfaceAction lookupAction = new oSurfaceAction();
        oSurfaceAction lookupFieldAction = new oSurfaceAction();
        oSurfaceAction sumAction = new oSurfaceAction();
        // Every action is scanned. If two actions share a type and name, the one later in the
        // collection replaces the earlier one.
        foreach (oSurfaceAction surfaceAction in xData.GetTypedCollection("recId", typeof(oSurfaceAction), "", "pal_", false))
        {
            if (surfaceAction.actionType == (int)pNums.SurfaceActionType.Overkill)
            {
                if (surfaceAction.action == "Divide")
                    divideAction = surfaceAction;
                else if (surfaceAction.action == "Lookup") lookupAction = surfaceAction;
                else if (surfaceAction.action == "Lookup Field") lookupFieldAction = surfaceAction;
            }
            else if (surfaceAction.actionType == (int)pNums.SurfaceActionType.Aggregation)
            {
                if (surfaceAction.action == "Sum")
                    sumAction = surfaceAction;
            }
        }

        // These are filled only from fields with specific names and are used only by the
        // registration e-mail after the loop.
        string patientName = "";
        string patientSurname = "";
        string patientEmail = "";
        string patientNumber = "";
        string patientMobileNumber = "";
        string patientRegistrationDate = "";
        // Kept so the EmailSent record and its checkbox can be overwritten with the final mail
        // state once the e-mail step has run.
        oSurfaceFieldData emailSentData = null;
        CheckBox emailSentCheckBox = null;

        foreach (oSurfaceField field in surfaceFields)
        {
            // Selects this item's stored rows that belong to the current field.
            var data = from d in surfaceFieldDataTable.AsEnumerable() where d.Field<int>("surfaceFieldId") == field.recId select d;
            // Clearing first keeps the previous field's rows out of this field's conversion.
            surfaceFieldDataTableTemp.Clear();
            data.CopyToDataTable(surfaceFieldDataTableTemp, LoadOption.OverwriteChanges);

            oSurfaceFieldData surfaceFieldData = new oSurfaceFieldData();
            // Only the first converted row is used. When the field has no stored row, the blank
            // record created above is kept, so a field that was never saved still gets a record.
            foreach (oSurfaceFieldData sfieldData in framework_library.utils.ConvertDataTableToList(surfaceFieldDataTableTemp, typeof(oSurfaceFieldData)))
            {
                surfaceFieldData = sfieldData;
                break;
            }

            // These keys are set on reused and new records alike, so each record is bound to this
            // field, surface and item.
            surfaceFieldData.surfaceFieldID = field.recId;
            surfaceFieldData.surfaceId = surfaceItem.surfaceId;
            surfaceFieldData.surfaceItemId = surfaceItem.recId;



            // Skipped fields still reach surfaceFieldDataList at the end of the loop, carrying
            // whatever values were loaded for them.
            if (field.surfaceFieldTypeId != (int)pNums.FieldType.Label && field.surfaceFieldTypeId != (int)pNums.FieldType.Image && field.isActive)
            {

                // Each case finds its control by the field name. If the control is missing, the
                // case ends early and the record keeps its loaded values.
                switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                {
                    case pNums.FieldType.TextBox:
                        TextBox textBox = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                        if (textBox == null) break;

                        // A lookup-field text box is not read from the user. Its value comes from
                        // a stored procedure keyed by field id and item id, and it is written both
                        // into the box and into the record.
                        if (field.actionType == (int)pNums.SurfaceActionType.Overkill && field.action == lookupFieldAction.recId)
                        {
                            List<oDynamicParam> dynamicParams = new List<oDynamicParam>();
                            oDynamicParam dynamicParam1 = new oDynamicParam();
                            dynamicParam1.paramDisplayName = "surfaceFieldId";
                            dynamicParam1.paramObject = field.recId;
                            dynamicParams.Add(dynamicParam1);
                            oDynamicParam dynamicParam2 = new oDynamicParam();
                            dynamicParam2.paramDisplayName = "surfaceItemId";
                            dynamicParam2.paramObject = surfaceItem.recId;
                            dynamicParams.Add(dynamicParam2);

                            DataTable actionResult = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", dynamicParams, "pal_", false);

                            if (actionResult != null && actionResult.Rows.Count > 0)
                            {
                                // The first column of the first row is the looked-up value. When
                                // no rows come back, both the box and the stored text are cleared.
                                textBox.Text = actionResult.Rows[0][0].ToString();
                                surfaceFieldData.surfaceFieldValueChar = textBox.Text;
                            }
                            else
                            {
                                textBox.Text = "";
                                surfaceFieldData.surfaceFieldValueChar = string.Empty;
                            }
                        }
                        else
                        {
                            // A duplicate ends the whole save with false before any record is
                            // written.
                            if (field.isUnique)
                            {
                                string uniqueValue = textBox.Text;
                                if (IsDuplicate(surfaceFieldData.surfaceItemId, field, uniqueValue, false))
                                    return false;
                            }

                            surfaceFieldData.surfaceFieldValueChar = textBox.Text;

                            // Patient details are picked out by exact field name. A field with a
                            // different name leaves the matching detail empty for the e-mail.
                            if (field.surfaceFieldName == "PatientInformation_PatientDetails_FirstNames")
                                patientName = textBox.Text;

                            if (field.surfaceFieldName == "PatientInformation_PatientDetails_Surname")
                                patientSurname = textBox.Text;

                            if (field.surfaceFieldName == "PatientInformation_PatientDetails_EmailAddress")
                                patientEmail = textBox.Text;

                            if (field.surfaceFieldName == "PatientInformation_PatientDetails_MobileNumber")
                                patientMobileNumber = textBox.Text;
                        }

                        break;

                    case pNums.FieldType.TextBoxNumeric:
                        TextBox textBoxNumber = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                        if (textBoxNumber == null) break;

                        // The ParentSurfaceItemId field never reads its box. It always stores the
                        // parent item id supplied to this control.
                        if (field.surfaceFieldName != "ParentSurfaceItemId")
                        {
                            // A sum field takes the target surface id from actionValue. If that is
                            // not an integer, the case ends and the stored number stays as loaded.
                            if (field.actionType == (int)pNums.SurfaceActionType.Aggregation && field.action == sumAction.recId)
                            {
                                int surfaceId = 0;

                                if (!int.TryParse(field.actionValue, out surfaceId))
                                    break;

                                decimal sumResult = xData.GetSurfaceAggregationSum(surfaceId, field.actionSource, surfaceItem.recId, false);
                                int agregateVal = 0;

                                // Truncation drops the fraction toward zero, so 12.9 is stored as
                                // 12 and -3.7 as -3. A sum outside the int range fails the parse
                                // and is stored as 0.
                                if (!int.TryParse(Math.Truncate(sumResult).ToString(), out agregateVal)) agregateVal = 0;
                                surfaceFieldData.surfaceFieldValueNum = agregateVal;
                            }
                            else
                            {
                                if (field.isUnique)
                                {
                                    string uniqueValue = textBoxNumber.Text;
                                    if (IsDuplicate(surfaceFieldData.surfaceItemId, field, uniqueValue, true))
                                        return false;
                                }

                                int fieldNumberVal = 0;
                                // Empty or non-integer text is stored as 0.
                                int.TryParse(textBoxNumber.Text, out fieldNumberVal);
                                surfaceFieldData.surfaceFieldValueNum = fieldNumberVal;

                                // When the entered number exceeds the controlled value, the
                                // definition's controlled value is raised by exactly one, not set
                                // to the entry. For example, controlledValue "10" and an entry of
                                // 15 give "11". The changed definition is saved at once through
                                // UpdateTyped.
                                if (field.isControlled && fieldNumberVal > Convert.ToInt32(field.controlledValue))
                                {
                                    int controlledVal = 0;
                                    int.TryParse(field.controlledValue, out controlledVal);
                                    controlledVal++;
                                    field.controlledValue = controlledVal.ToString();

                                    xData.UpdateTyped("recId", field.recId.ToString(), typeof(oSurfaceField), field, "pal_", false);
                                }

                                // The patient number is taken from the parsed value, so text that
                                // did not parse gives "0".
                                if (field.surfaceFieldName == "PatientInformation_PatientDetails_PatientNumber")
                                    patientNumber = fieldNumberVal.ToString();
                            }
                        }
                        else
                        {
                            if (field.surfaceFieldName == "ParentSurfaceItemId")
                            {
                                surfaceFieldData.surfaceFieldValueNum = base.ParentSurfaceItemId;
                            }
                        }
                        break;

                    case pNums.FieldType.TextBoxDecimal:
                        TextBox textBoxDecimal = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                        if (textBoxDecimal == null) break;

                        // A decimal sum field stores the aggregation result in full, without the
                        // truncation that numeric fields apply.
                        if (field.actionType == (int)pNums.SurfaceActionType.Aggregation && field.action == sumAction.recId)
                        {
                            int surfaceId = 0;

                            if (!int.TryParse(field.actionValue, out surfaceId))
                                break;

                            surfaceFieldData.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(surfaceId, field.actionSource, surfaceItem.recId, false);
                        }
                        else
                            if (field.actionType == (int)pNums.SurfaceActionType.Overkill && field.action == divideAction.recId)
                            {
                                // Divide computes dividend / divisor. dividend is the value of the field whose recId
                                // equals actionSource. divisor is the value of the field whose recId
                                // equals the number in actionValue. For example, 150 / 3 = 50.
                                decimal? dividend = null;
                                decimal? divisor = null;
                                // Every field is scanned. A field that matches neither
                                // actionSource nor the parsed divisor id adds nothing.
                                foreach (oSurfaceField sField in surfaceFields)
                                {
                                    int fieldId = 0;
                                    // A non-numeric actionValue leaves fieldId at 0, which later
                                    // rules out any divisor.
                                    int.TryParse(field.actionValue, out fieldId);

                                    decimal dVal = 0;

                                    // The numerator check runs first, so a field that is both
                                    // source and divisor only ever supplies dividend.
                                    if (sField.recId == field.actionSource)
                                    {
                                        // Only text, numeric and decimal boxes can supply the
                                        // dividend. Any other control type, a missing control or
                                        // text that is not a decimal leaves dividend null.
                                        switch ((pNums.FieldType)(Enum.ToObject(typeof(pNums.FieldType), sField.surfaceFieldTypeId)))
                                        {
                                            case pNums.FieldType.TextBox:
                                                TextBox syncTextBox = (TextBox)pnlSurfaceForm.FindControl(sField.surfaceFieldName);
                                                // Here continue moves the outer foreach on to the
                                                // next field rather than just leaving the switch.
                                                if (syncTextBox == null) continue;

                                                if (decimal.TryParse(syncTextBox.Text, out dVal))
                                                {
                                                    dividend = dVal;
                                                    continue;
                                                }
                                                break;

                                            case pNums.FieldType.TextBoxNumeric:
                                            case pNums.FieldType.TextBoxDecimal:
                                                TextBox syncTextBoxNumber = (TextBox)pnlSurfaceForm.FindControl(sField.surfaceFieldName);
                                                if (syncTextBoxNumber == null) continue;


                                                if (decimal.TryParse(syncTextBoxNumber.Text, out dVal))
                                                {
                                                    dividend = dVal;
                                                    continue;
                                                }
                                                break;

                                            default:
                                                break;
                                        }
                                        // Moving on here stops the source field from also being
                                        // tested as the divisor.
                                        continue;
                                    }



                                    // A divisor id of zero or less, or one that does not parse,
                                    // means divisor stays null.
                                    if (fieldId <= 0 || sField.recId != fieldId) continue;

                                    // The divisor is read by the same rules as the dividend.
                                    switch ((pNums.FieldType)(Enum.ToObject(typeof(pNums.FieldType), sField.surfaceFieldTypeId)))
                                    {
                                        case pNums.FieldType.TextBox:
                                            TextBox syncTextBox = (TextBox)pnlSurfaceForm.FindControl(sField.surfaceFieldName);
                                            if (syncTextBox == null) continue;

                                            if (decimal.TryParse(syncTextBox.Text, out dVal))
                                            {
                                                divisor = dVal;
                                                continue;
                                            }
                                            break;


                                        case pNums.FieldType.TextBoxNumeric:
                                        case pNums.FieldType.TextBoxDecimal:
                                            TextBox syncTextBoxNumber = (TextBox)pnlSurfaceForm.FindControl(sField.surfaceFieldName);
                                            if (syncTextBoxNumber == null) continue;


                                            if (decimal.TryParse(syncTextBoxNumber.Text, out dVal))
                                            {
                                                divisor = dVal;
                                                continue;
                                            }
                                            break;

                                        default:
                                            break;
                                    }
                                }

                                // A missing operand or a zero divisor stores 0 instead of
                                // dividing. For example, 150 with a divisor of 0 stores 0 rather
                                // than throwing.
                                if (dividend != null && divisor != null && divisor != 0)
                                {
                                    surfaceFieldData.surfaceFieldValueDecimal = (decimal)dividend / (decimal)divisor;
                                }
                                else
                                {
                                    surfaceFieldData.surfaceFieldValueDecimal = 00;
                                }
                            }
                            else
                            {
                                // A plain decimal box stores its parsed value, or 0 when the text
                                // is empty or not a decimal.
                                decimal fieldDecimalVal = 0;
                                decimal.TryParse(textBoxDecimal.Text, out fieldDecimalVal);
                                surfaceFieldData.surfaceFieldValueDecimal = fieldDecimalVal;
                            }
                        break;

                    case pNums.FieldType.DropDownList:
                        DropDownList dropDownList = (DropDownList)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                        if (dropDownList == null) break;

                        // An empty relationalObject, or "0", marks a list of lookup ids. Any other
                        // value marks a list bound to a related object, whose choice is stored as
                        // text.
                        if (field.relationalObject.Length > 0 && field.relationalObject != "0")
                        {
                            // For "oSurface" the visible item text is stored. Other relational
                            // lists store the selected value, and so does "oSurface" when nothing
                            // is selected.
                            if (field.relationalObject == "oSurface" && dropDownList.SelectedItem != null)
                            {
                                surfaceFieldData.surfaceFieldValueChar = dropDownList.SelectedItem.Text;
                            }else
                                surfaceFieldData.surfaceFieldValueChar = dropDownList.SelectedValue.ToString();
                        }
                        else
                        {
                            // A lookup list stores the selected value as an id, or 0 if it is not
                            // an integer. It also stores free text from a box named "reason"
                            // followed by the field name, when that box exists.
                            int fieldLookupVal = 0;
                            int.TryParse(dropDownList.SelectedValue, out fieldLookupVal);
                            surfaceFieldData.surfaceFieldLookupID = fieldLookupVal;

                            TextBox reasonTextBox = (TextBox)pnlSurfaceForm.FindControl("reason" + field.surfaceFieldName);
                            if (reasonTextBox == null) break;

                            surfaceFieldData.surfaceFieldValueChar = reasonTextBox.Text;
                        }
                        break;

                    case pNums.FieldType.ListBox:
                        ListBox listControl = (ListBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                        if (listControl == null) break;

                        string itemValues = string.Empty;

                        // Selected values are joined with commas in list order. For example, items
                        // 3 and 7 selected give "3,7", and no selection stores an empty string.
                        foreach (ListItem item in listControl.Items)
                            if (item.Selected)
                                if (itemValues == string.Empty)
                                    itemValues = item.Value.ToString();
                                else
                                    itemValues = itemValues + "," + item.Value;

                        surfaceFieldData.surfaceFieldValueChar = itemValues;

                        break;

                    case pNums.FieldType.CalendarField:
                        TextBox calendarControl = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                        if (calendarControl == null) break;

                        // An empty calendar box leaves the date as loaded, so clearing the box
                        // does not clear a stored date.
                        if (calendarControl.Text != string.Empty)
                            surfaceFieldData.surfaceFieldValueDate = utils.formatStringToDate(calendarControl.Text);

                        if (field.surfaceFieldName == "PatientInformation_PatientDetails_RegistrationDate")
                            patientRegistrationDate = calendarControl.Text;

                        break;


                    case pNums.FieldType.CheckBox:
                        CheckBox checkBoxControl = (CheckBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                        if (checkBoxControl == null) break;

                        // The previous state of EmailSent is captured here. The e-mail check after
                        // the loop relies on that value, and the box and stored flag are updated
                        // after sending.
                        if (field.surfaceFieldName == "PatientInformation_PatientDetails_EmailSent")
                        {
                            // mailSent takes the box's state from before this save. A box that is
                            // already checked stops the e-mail from being sent again.
                            mailSent = checkBoxControl.Checked;
                            emailSentData = surfaceFieldData;
                            emailSentCheckBox = checkBoxControl;
                        }

                        // This value may be replaced after the loop by the result of the e-mail
                        // step.
                        surfaceFieldData.surfaceFieldValueBool = checkBoxControl.Checked;

                        break;

                    case pNums.FieldType.RadioButtonList:
                        RadioButtonList radioButtonListControl = (RadioButtonList)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                        if (radioButtonListControl == null) break;

                        // The radio selection is stored as a lookup id, with 0 for no selection or
                        // a non-integer value.
                        int radioButtonListVal = 0;
                        int.TryParse(radioButtonListControl.SelectedValue, out radioButtonListVal);

                        surfaceFieldData.surfaceFieldLookupID = radioButtonListVal;

                        // If the reason box is missing, the lookup id above is kept but the stored
                        // text stays as loaded.
                        TextBox reasonTextRadioButton = (TextBox)pnlSurfaceForm.FindControl("reason" + field.surfaceFieldName);

                        if (reasonTextRadioButton == null) break;

                        surfaceFieldData.surfaceFieldValueChar = reasonTextRadioButton.Text;

                        break;

                    case pNums.FieldType.RadEditorField:
                        // The editor field is read through a TextBox found under the field name,
                        // and its text is stored as is.
                        TextBox reComments = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                        if (reComments == null) break;
                        surfaceFieldData.surfaceFieldValueChar = reComments.Text;
                        break;

                    case pNums.FieldType.LookupTextBoxField:
                        TextBox ltTextBox = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                        if (ltTextBox == null) break;

                        // In a lookup text box the divide result is formatted into the box and
                        // stored as the field's decimal value.
                        if (field.actionType == (int)pNums.SurfaceActionType.Overkill && field.action == divideAction.recId)
                        {
                            // The operands are gathered exactly as for decimal divide fields: the
                            // dividend comes from the actionSource field and the divisor from the
                            // field whose id is in actionValue.
                            decimal? dividend = null;
                            decimal? divisor = null;
                            foreach (oSurfaceField sField in surfaceFields)
                            {
                                int fieldId = 0;
                                int.TryParse(field.actionValue, out fieldId);

                                decimal dVal = 0;

                                if (sField.recId == field.actionSource)
                                {
                                    switch ((pNums.FieldType)(Enum.ToObject(typeof(pNums.FieldType), sField.surfaceFieldTypeId)))
                                    {
                                        case pNums.FieldType.TextBox:
                                            TextBox syncTextBox = (TextBox)pnlSurfaceForm.FindControl(sField.surfaceFieldName);
                                            if (syncTextBox == null) continue;

                                            if (decimal.TryParse(syncTextBox.Text, out dVal))
                                            {
                                                dividend = dVal;
                                                continue;
                                            }
                                            break;

                                        case pNums.FieldType.TextBoxNumeric:
                                        case pNums.FieldType.TextBoxDecimal:
                                            TextBox syncTextBoxNumber = (TextBox)pnlSurfaceForm.FindControl(sField.surfaceFieldName);
                                            if (syncTextBoxNumber == null) continue;


                                            if (decimal.TryParse(syncTextBoxNumber.Text, out dVal))
                                            {
                                                dividend = dVal;
                                                continue;
                                            }
                                            break;

                                        default:
                                            break;
                                    }
                                    continue;
                                }



                                if (fieldId <= 0 || sField.recId != fieldId) continue;

                                switch ((pNums.FieldType)(Enum.ToObject(typeof(pNums.FieldType), sField.surfaceFieldTypeId)))
                                {
                                    case pNums.FieldType.TextBox:
                                        TextBox syncTextBox = (TextBox)pnlSurfaceForm.FindControl(sField.surfaceFieldName);
                                        if (syncTextBox == null) continue;

                                        if (decimal.TryParse(syncTextBox.Text, out dVal))
                                        {
                                            divisor = dVal;
                                            continue;
                                        }
                                        break;


                                    case pNums.FieldType.TextBoxNumeric:
                                    case pNums.FieldType.TextBoxDecimal:
                                        TextBox syncTextBoxNumber = (TextBox)pnlSurfaceForm.FindControl(sField.surfaceFieldName);
                                        if (syncTextBoxNumber == null) continue;


                                        if (decimal.TryParse(syncTextBoxNumber.Text, out dVal))
                                        {
                                            divisor = dVal;
                                            continue;
                                        }
                                        break;

                                    default:
                                        break;
                                }
                            }

                            // The box shows the quotient formatted by
                            // utils.returnFormattedDecimal, while the record keeps the unformatted
                            // value. With a missing operand or a zero divisor the box is cleared,
                            // but the stored decimal stays as loaded.
                            if (dividend != null && divisor != null && divisor != 0)
                            {
                                ltTextBox.Text = utils.returnFormattedDecimal((dividend / divisor).ToString(), false);
                                surfaceFieldData.surfaceFieldValueDecimal = (decimal)dividend / (decimal)divisor;
                            }
                            else
                            {
                                ltTextBox.Text = "";
                            }
                        }
                        else
                            if (field.actionType == (int)pNums.SurfaceActionType.Overkill && field.action == lookupAction.recId)
                            {
                                decimal fieldVal = 0;
                                bool valid = false;
                                // Only the first field whose recId equals actionSource is read. A
                                // missing control or non-decimal text leaves valid false and the
                                // record's text untouched.
                                foreach (oSurfaceField lookupField in surfaceFields)
                                {
                                    if (lookupField.recId == field.actionSource)
                                    {
                                        TextBox lookupTextBox = (TextBox)pnlSurfaceForm.FindControl(lookupField.surfaceFieldName);
                                        if (lookupTextBox == null) break;

                                        valid = decimal.TryParse(lookupTextBox.Text, out fieldVal);
                                        break;
                                    }
                                }


                                // CalculateLookup turns the source number into the text stored for
                                // this field.
                                if (valid)
                                    surfaceFieldData.surfaceFieldValueChar = this.CalculateLookup(field, fieldVal);

                            }
                            else
                                if (field.actionType == (int)pNums.SurfaceActionType.Aggregation && field.action == sumAction.recId)
                                {
                                    int surfaceId = 0;

                                    // The same surface-id rule applies as for other sum fields: a
                                    // non-integer actionValue leaves the stored decimal as loaded.
                                    if (!int.TryParse(field.actionValue, out surfaceId))
                                        break;

                                    surfaceFieldData.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(surfaceId, field.actionSource, surfaceItem.recId, false);
                                }
                                else
                                {
                                    decimal fieldltNumberVal = 0;

                                    // Decimal text is stored as a decimal and the stored text is
                                    // left alone. Anything else is stored as text. For example,
                                    // "12.5" becomes the decimal 12.5, and "n/a" becomes the text
                                    // "n/a".
                                    if (decimal.TryParse(ltTextBox.Text, out fieldltNumberVal))
                                    {
                                        surfaceFieldData.surfaceFieldValueDecimal = fieldltNumberVal;
                                        break;
                                    }

                                    surfaceFieldData.surfaceFieldValueChar = ltTextBox.Text;
                                }
                        break;

                    //All address controls are handled here
                    case pNums.FieldType.Address:
                        // An address field is spread over six boxes named after the field, with
                        // the suffixes 1 to 6.
                        TextBox postalAddress1TextBox = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "1");
                        TextBox postalAddress2TextBox = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "2");
                        TextBox postalAddress3TextBox = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "3");
                        TextBox postalAddress4TextBox = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "4");
                        TextBox postalAddress5TextBox = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "5");
                        TextBox postalCodeTextBox = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "6");

                        // Each present part adds "~n~text~|~", and a missing box adds a bare
                        // "~|~". For example, boxes 1 to 5 holding "12 Main", "", "Town", "", ""
                        // with code "0001" give "~1~12 Main~|~~2~~|~~3~Town~|~~4~~|~~5~South
                        // Africa~|~~6~0001".
                        string pAddress = string.Empty;

                        if (postalAddress1TextBox != null)
                            pAddress += "~1~" + postalAddress1TextBox.Text + "~|~";
                        else
                            pAddress += "~|~";

                        if (postalAddress2TextBox != null)
                            pAddress += "~2~" + postalAddress2TextBox.Text + "~|~";
                        else
                            pAddress += "~|~";

                        if (postalAddress3TextBox != null)
                            pAddress += "~3~" + postalAddress3TextBox.Text + "~|~";
                        else
                            pAddress += "~|~";

                        if (postalAddress4TextBox != null)
                            pAddress += "~4~" + postalAddress4TextBox.Text + "~|~";
                        else
                            pAddress += "~|~";

                        // An empty fifth box is stored as "South Africa" instead of an empty part.
                        if (postalAddress5TextBox != null)
                            if (postalAddress5TextBox.Text == string.Empty)
                                pAddress += "~5~South Africa~|~";
                            else
                                pAddress += "~5~" + postalAddress5TextBox.Text + "~|~";
                        else
                            pAddress += "~|~";

                        // The postal code comes last, with no trailing separator. Without a code
                        // box, the string ends in "~|~".
                        if (postalCodeTextBox != null)
                            pAddress += "~6~" + postalCodeTextBox.Text;

                        if (pAddress.Substring(pAddress.Length - 4).Equals("~|~") && pAddress.Length > 4)
                            pAddress = pAddress.Substring(0, pAddress.Length - 4);

                        surfaceFieldData.surfaceFieldValueChar = pAddress;

                        break;

                    case pNums.FieldType.CheckBoxList:
                        // In the alternate view, each selected value adds its value followed by
                        // "~R~~|~", and unselected items add nothing. For example, selecting A and
                        // C gives "A~R~~|~C~R~~|~".
                        if (field.alternateView)
                        {
                            CheckBoxList checkBoxListControl = (CheckBoxList)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                            if (checkBoxListControl == null) break;

                            string selectedValues = "";
                            foreach (ListItem item in checkBoxListControl.Items)
                                if (item.Selected) selectedValues += (item.Value.ToString() + "~R~~|~");


                            surfaceFieldData.surfaceFieldValueChar = selectedValues;
                        }
                        else
                        {
                            Panel checkBoxPanel = (Panel)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                            if (checkBoxPanel == null) break;

                            string responseString = "";
                            // Every control directly inside the panel whose type is exactly
                            // CheckBox adds one segment, so each box keeps its position. An
                            // unchecked box adds "~R~~|~".
                            foreach (Control c in checkBoxPanel.Controls)
                            {
                                if (c.GetType() == typeof(CheckBox))
                                {
                                    CheckBox chkBox = (CheckBox)c;
                                    if (chkBox.Checked)
                                    {
                                        string code = "";
                                        string text = "";
                                        // The code is the part of the checkbox ID after its last
                                        // underscore, and the text comes from a sibling box whose
                                        // ID is the checkbox ID plus "Text". For example, "chk_A"
                                        // checked with text "x" gives "A~R~x~|~". An ID with no
                                        // underscore past its first character gives an empty code.
                                        if (chkBox.ID.LastIndexOf("_") > 0)
                                        {
                                            code = chkBox.ID.Substring(chkBox.ID.LastIndexOf("_") + 1);
                                            TextBox tBox = (TextBox)chkBox.Parent.FindControl(chkBox.ID + "Text");
                                            if (tBox != null)
                                                text = text + tBox.Text;
                                        }
                                        responseString += (code + "~R~" + text + "~|~");
                                    }
                                    else
                                        responseString += ("~R~" + "~|~");
                                }
                            }

                            surfaceFieldData.surfaceFieldValueChar = responseString;
                        }

                        break;

                    case pNums.FieldType.TelerikCalendar:
                        // A calendar field is handed to SetSurfaceControlState as a fresh record
                        // carrying only its keys. The loaded surfaceFieldData is still added to
                        // the list unchanged.
                        oSurfaceFieldData controlStateData = new oSurfaceFieldData();
                        controlStateData.surfaceId = surfaceItem.surfaceId;
                        controlStateData.surfaceItemId = surfaceItem.recId;
                        controlStateData.surfaceFieldID = field.recId;
                        SetSurfaceControlState(surfaceItem, new ArrayList() { controlStateData }, field, null);
                        break;
                }
            }


            // Every field in surfaceFields adds exactly one record unless the method returned
            // false earlier.
            surfaceFieldDataList.Add(surfaceFieldData);
        }

        oUser user = new oUser();

        // The e-mail goes out only when the session holds a patient-type user and mailSent is
        // still false. The send result becomes the new mailSent, so a failed send leaves it false
        // and the next save tries again.
        if (utils.verifySession("user"))
        {
            user = (oUser)Session["user"];

            if (user.userType == (int)pNums.UserType.Patient && !this.mailSent)
                this.mailSent = SendRegistrationEmail(patientName, patientSurname, patientEmail, patientNumber, patientMobileNumber, patientRegistrationDate);
        }
        // emailSentData is the same object already in the list, so this overwrite is what gets
        // saved. The checkbox is synced too, so the next postback reads the updated state.
        if (emailSentData != null)
        {
            emailSentData.surfaceFieldValueBool = this.mailSent;
            emailSentCheckBox.Checked = this.mailSent;
        }


        foreach (oSurfaceFieldData dataField in surfaceFieldDataList)
            dataField.surfaceItemId = surfaceItem.recId;

        // The whole list is saved in one call. The item's query-table entry is refreshed only
        // after the field data has been saved.
        xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), surfaceFieldDataList, "pal_", false);
        xData.SaveSurfaceItemToQueryTable(surfaceItem.surfaceId, surfaceItem.recId, false, false);

        return true;
    }

    /// <summary>
    /// Does nothing when ChildAppItem is null. Any exception is logged through HandleException, and
    /// the response is redirected to /error.
    /// </summary>
    private void PersistChildApp()
    {
        try
        {
            if (ChildAppItem != null)
            {
                //Determine if there are any child applications
                foreach (oSurface childSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", ChildAppItem.surfaceId.ToString(), "", "pal_", false))
                {
                    // If the child's .ascx file is not found under surfacePath on disk,
                    // BuildControl is called first to create it, and then the control is loaded.
                    if (!File.Exists(Server.MapPath(surfacePath + childSurface.name + ".ascx")))
                        this.BuildControl(childSurface);

                    ISurfaceBase ctrl = ((ISurfaceBase)LoadControl(surfacePath + childSurface.name + ".ascx"));
                    // The ID combines the surface name with the child item's recId. For example,
                    // "Visit" and 42 give "Visit42".
                    ctrl.ID = childSurface.name + ChildAppItem.recId;
                    ctrl.SurfaceApp = childSurface;
                    // These parent ids tie the child to this item. On the child,
                    // ParentSurfaceItemId is the value SaveBubbleData stores for its
                    // ParentSurfaceItemId field.
                    ctrl.ParentSurfaceItemId = SurfaceAppItemId;
                    ctrl.ParentSurfaceId = SurfaceApp.recId;
                    //needed for Ids and pojo
                    ctrl.SurfaceAppItem = ChildAppItem;
                    ctrl.SurfaceAppItemId = ChildAppItem.recId;
                    ctrl.IsClone = ChildIsClone;
                    ctrl.IsChildSurface = true;

                    // The child's pnlSurfaceFieldModal panel is hidden when it exists.
                    Panel childslabel = (Panel)((Control)ctrl).FindControl("pnlSurfaceFieldModal");
                    if (childslabel != null)
                        childslabel.Visible = false;

                    string subString = string.Empty;

                    // A child surface that itself loads a child uses the "Sub" placeholders.
                    if (IsChildSurface)
                    {
                        subString = "Sub";
                        ctrl.IsSubChildSurface = true;
                    }

                    // The placeholders are looked up on this control's Parent, not on the control
                    // itself. A child surface loading its own child uses the Sub names, such as
                    // "plcChildAppSub".
                    PlaceHolder plcChildApp = this.Parent.FindControl("plcChildApp" + subString) as PlaceHolder;
                    Label childAppLabel = this.Parent.FindControl("lblChildAppTitle" + subString) as Label;
                    UpdatePanel childPanel = this.Parent.FindControl("upChildApp" + subString) as UpdatePanel;

                    // If no placeholder is found, the control is created and configured but never
                    // added to the page.
                    if (plcChildApp != null)
                    {
                        plcChildApp.Controls.Clear();
                        plcChildApp.Controls.Add((ISurfaceBase)ctrl);
                        childAppLabel.Text = childSurface.surface;
                        // ReloadControl is called only after the control has been added to the
                        // placeholder's collection. After it, the update panel is refreshed and
                        // the child grid is bound.
                        ctrl.ReloadControl(ChildAppItem, ChildIsView, ChildIsNew, true);
                        childPanel.Update();
                        this.BindChildGrid(childSurface);
                    }
                }
            }
        }
        catch (Exception exception)
        {
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exception, Session["user"], true);

            // Passing false stops Redirect from ending the response at once, so the method returns
            // normally after the redirect is set.
            Response.Redirect("/error", false);
        }
    }
}
