/*
 * Reads every field of a surface form from the page's controls into field-data records and writes
 * them back in one save. SaveBubbleData loads the surface's field definitions, the item's stored
 * values and the action records, then walks the fields once, fills each record according to the
 * field's type and action, and returns false early if a unique field already has the entered
 * value. While walking, it collects patient details and the email-sent checkbox so that a
 * registration email can be sent after the loop and its result stored before the save.
 * PersistChildApp loads a child surface user control, copies this control's item and surface ids
 * into it and places it in a placeholder on the parent page. Both methods depend on state held on
 * the class, such as pnlSurfaceForm, mailSent and the ChildApp values.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using framework_business;
using framework_library;


public partial class controls_surface_custom_ExaminationDocumentPack_ExamDocs_form : ISurfaceBase
{
    /// <summary>
    /// Returns true once all records are saved, or false, with nothing written, when a unique field
    /// holds a duplicate value. Each record keeps its stored row when one exists, so a field whose
    /// branch leaves a value untouched keeps its previous stored value.
    /// </summary>
    private bool SaveBubbleData(oSurfaceItem surfaceItem)
    {
        ArrayList surfaceFieldDataCol = new ArrayList();
        // The field definitions of this item's surface. Each one is matched to its stored value
        // and to the control of the same name on pnlSurfaceForm.
        ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceItem.surfaceId.ToString(), "sequence", "pal_");
        // The item's stored values are loaded as a DataTable rather than a list so that the rows
        // for one field can be filtered with LINQ inside the loop.
        DataTable surfaceFieldDataTable = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", surfaceItem.surfaceId + "," + surfaceItem.recId, "recId", "pal_");

        DataTable tempFieldTable = new DataTable();
        // DataTable.Clone copies only the columns, so tempFieldTable starts empty with the stored
        // table's schema. It is reused for each field, and the table created on the line above is
        // discarded.
        tempFieldTable = surfaceFieldDataTable.Clone();

        // These empty actions are placeholders. If no action with a given name exists, fields are
        // compared against the placeholder's recId and not against a real action's id.
        oSurfaceAction actionDivide = new oSurfaceAction();
        oSurfaceAction actionLookup = new oSurfaceAction();
        oSurfaceAction actionLookupField = new oSurfaceAction();
        oSurfaceAction actionSum = new oSurfaceAction();
        ArrayList actions = xData.GetTypedCollection("recId", typeof(oSurfaceAction), "", "pal_");
        // When several actions share a name and type, the last one in the collection replaces the
        // earlier ones.
        foreach (oSurfaceAction action in actions)
        {
            if (action.actionType == (int)pNums.ActionType.Simple)
            {
                // Only these names are recognised. Any other simple or aggregation action leaves
                // every placeholder unchanged.
                if (action.action == "Divide") actionDivide = action;
                if (action.action == "Lookup") actionLookup = action;
                if (action.action == "Lookup Field") actionLookupField = action;
            }
            else if (action.actionType == (int)pNums.ActionType.Aggregation)
            {
                if (action.action == "Sum") actionSum = action;
            }
        }

        // The patient values stay empty unless a field with the matching fixed name is found. They
        // are passed as they are to SendRegistrationEmail after the loop.
        String patientName = "";
        String patientSurname = "";
        String patientEmailAddress = "";
        String patientNumber = "";
        String patientMobileNumber = "";
        String patientRegistrationDate = "";
        // emailSentData and emailSentCheckBox are always set together, so the null check after the
        // loop covers both.
        oSurfaceFieldData emailSentData = null;
        CheckBox emailSentCheckBox = null;

        foreach (oSurfaceField field in surfaceFields)
        {
            // The query is deferred and only runs when CopyToDataTable enumerates it, once for
            // each field.
            var row = from dataRow in surfaceFieldDataTable.AsEnumerable()
                      where dataRow.Field<int>("surfaceFieldID") == field.recId
                      select dataRow;

            oSurfaceFieldData surfaceFieldData = new oSurfaceFieldData();
            // Clearing the table first means it holds only the current field's rows and none left
            // over from the previous field.
            tempFieldTable.Clear();
            row.CopyToDataTable(tempFieldTable, LoadOption.OverwriteChanges);

            // Only the first matching row is used. When the field has no stored row,
            // surfaceFieldData stays the new empty record created above, so the field gets a fresh
            // record.
            foreach (oSurfaceFieldData item in utils.ConvertDataTableToList(tempFieldTable, typeof(oSurfaceFieldData)))
            {
                surfaceFieldData = item;
                break;
            }

            // The keys are set on both stored and fresh records, so a fresh record is linked to
            // this surface, item and field.
            surfaceFieldData.surfaceFieldID = field.recId;
            surfaceFieldData.surfaceId = surfaceItem.surfaceId;
            surfaceFieldData.surfaceItemId = surfaceItem.recId;

            // Sections, tabs and inactive fields skip reading from controls, but their record is
            // still added to the collection at the end of the loop.
            if (field.surfaceFieldTypeId != (int)pNums.FieldType.Section && field.surfaceFieldTypeId != (int)pNums.FieldType.Tab && field.isActive == true)
            {
                // Enum.ToObject does not check the value, so a type id with no case here matches
                // nothing and leaves the record as it was loaded.
                switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                {
                    case pNums.FieldType.TextBox:
                        {
                            // FindControl returns null when no control has this name, and the cast
                            // keeps that null. A control of another type with this name would make
                            // the cast throw.
                            TextBox surfaceFieldControl = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                            if (surfaceFieldControl != null)
                            {
                                // A Lookup Field text box takes its value from the stored
                                // procedure, keyed by field and item, and not from what the user
                                // typed. The break leaves the case, so the unique check and the
                                // patient capture below are skipped.
                                if (field.actionType == (int)pNums.ActionType.Simple && field.action == actionLookupField.recId)
                                {
                                    List<oDynamicParam> parms = new List<oDynamicParam>();
                                    oDynamicParam parm1 = new oDynamicParam();
                                    parm1.paramDisplayName = "surfaceFieldId";
                                    parm1.paramObject = field.recId;
                                    parms.Add(parm1);

                                    oDynamicParam parm2 = new oDynamicParam();
                                    parm2.paramDisplayName = "surfaceItemId";
                                    parm2.paramObject = surfaceItem.recId;
                                    parms.Add(parm2);

                                    DataTable lookupDataTable = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", parms, "pal_");
                                    if (lookupDataTable != null && lookupDataTable.Rows.Count > 0)
                                    {
                                        // The first column of the first returned row is shown in
                                        // the box and stored as text. An empty result clears both.
                                        surfaceFieldControl.Text = lookupDataTable.Rows[0][0].ToString();
                                        surfaceFieldData.surfaceFieldValueChar = surfaceFieldControl.Text;
                                    }
                                    else
                                    {
                                        surfaceFieldControl.Text = "";
                                        surfaceFieldData.surfaceFieldValueChar = "";
                                    }

                                    break;
                                }

                                if (field.isUnique)
                                {
                                    String val = surfaceFieldControl.Text;

                                    // Returning false stops the save before anything is written.
                                    // Work already done for earlier fields, such as a
                                    // controlled-value update, is not undone.
                                    if (IsDuplicate(surfaceFieldData.surfaceItemId, field, val, false)) return false;
                                }

                                surfaceFieldData.surfaceFieldValueChar = surfaceFieldControl.Text;

                                // The entered patient details are captured by exact field name for
                                // the registration email after the loop.
                                if (field.surfaceFieldName == "PatientInformation_PatientDetails_FirstNames")
                                    patientName = surfaceFieldControl.Text;
                                if (field.surfaceFieldName == "PatientInformation_PatientDetails_Surname")
                                    patientSurname = surfaceFieldControl.Text;
                                if (field.surfaceFieldName == "PatientInformation_PatientDetails_EmailAddress")
                                    patientEmailAddress = surfaceFieldControl.Text;
                                if (field.surfaceFieldName == "PatientInformation_PatientDetails_MobileNumber")
                                    patientMobileNumber = surfaceFieldControl.Text;
                            }
                            break;
                        }
                    case pNums.FieldType.TextBoxNumeric:
                        {
                            TextBox surfaceFieldControl = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                            if (surfaceFieldControl != null)
                            {
                                // The ParentSurfaceItemId field ignores its text box and stores
                                // the parent item id that the base control holds.
                                if (field.surfaceFieldName != "ParentSurfaceItemId")
                                {
                                    // Sum fields are computed and never read from the box.
                                    // actionValue must parse as an int, or the break leaves the
                                    // stored value untouched.
                                    if (field.actionType == (int)pNums.ActionType.Aggregation && field.action == actionSum.recId)// Sum
                                    {
                                        int actionValue = 0;
                                        if (!int.TryParse(field.actionValue, out actionValue))
                                            break;
                                        decimal surfaceSum = xData.GetSurfaceAggregationSum(actionValue, field.actionSource, surfaceItem.recId);
                                        int surfaceSumInt = 0;
                                        // The decimal sum is truncated toward zero and then
                                        // converted to int through its string form. For example,
                                        // 12.7 becomes 12 and -3.9 becomes -3, while a sum outside
                                        // the int range fails to parse and is stored as 0.
                                        decimal surfaceSumTrunc = Math.Truncate(surfaceSum);
                                        if (!int.TryParse(surfaceSumTrunc.ToString(), out surfaceSumInt))
                                            surfaceSumInt = 0;
                                        surfaceFieldData.surfaceFieldValueNum = surfaceSumInt;
                                        break;
                                    }
                                    if (field.isUnique)
                                    {
                                        String val = surfaceFieldControl.Text;

                                        if (IsDuplicate(surfaceFieldData.surfaceItemId, field, val, true)) return false;
                                    }

                                    int fieldValue = 0;
                                    // TryParse sets fieldValue to 0 on failure, so empty or
                                    // non-numeric text is stored as 0.
                                    int.TryParse(surfaceFieldControl.Text, out fieldValue);
                                    surfaceFieldData.surfaceFieldValueNum = fieldValue;

                                    // Convert.ToInt32 runs only when isControlled is true and
                                    // throws if controlledValue is not numeric. When the entered
                                    // number is higher, the stored controlled value goes up by
                                    // exactly one and not to the entered number. For example, "5"
                                    // with 9 entered becomes "6".
                                    if (field.isControlled && fieldValue > Convert.ToInt32(field.controlledValue))
                                    {
                                        int controlledValue = 0;
                                        int.TryParse(field.controlledValue, out controlledValue);
                                        controlledValue++;
                                        field.controlledValue = controlledValue.ToString();
                                        // The field definition is written straight away, apart
                                        // from the batch save at the end, so this change stays
                                        // even if a later unique check returns false.
                                        xData.UpdateTyped("recId", field.recId.ToString(), typeof(oSurfaceField), field, "pal_");
                                    }

                                    // The patient number is captured after parsing, so a
                                    // non-numeric entry reaches the email as "0".
                                    if (field.surfaceFieldName == "PatientInformation_PatientDetails_PatientNumber")
                                        patientNumber = fieldValue.ToString();
                                }
                                else
                                {
                                    // This branch runs only for the ParentSurfaceItemId field, so
                                    // the name check always holds here.
                                    if (field.surfaceFieldName == "ParentSurfaceItemId")
                                        surfaceFieldData.surfaceFieldValueNum = base.ParentSurfaceItemId;
                                }
                            }
                            break;
                        }
                    case pNums.FieldType.TextBoxDecimal:
                        {
                            TextBox surfaceFieldControl = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                            if (surfaceFieldControl != null)
                            {
                                // The decimal sum is stored with its fraction, unlike the numeric
                                // case, which truncates it. When actionValue does not parse, the
                                // stored value is left as it was.
                                if (field.actionType == (int)pNums.ActionType.Aggregation && field.action == actionSum.recId)// Sum
                                {
                                    int actionValue = 0;
                                    if (!int.TryParse(field.actionValue, out actionValue))
                                        break;
                                    surfaceFieldData.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(actionValue, field.actionSource, surfaceItem.recId);
                                    break;
                                }

                                // Divide reads both operands from the live controls on the page
                                // and not from stored values. The field named by actionSource
                                // gives the value called divider, and the field whose recId parses
                                // from actionValue gives the value called dividend.
                                if (field.actionType == (int)pNums.ActionType.Simple && field.action == actionDivide.recId) // Divide
                                {
                                    decimal? divider = null;
                                    decimal? dividend = null;
                                    decimal tempVal = new decimal();

                                    foreach (oSurfaceField tField in surfaceFields)
                                    {
                                        int sourceRecId = 0;
                                        // The parse gives the same result on every pass. When it
                                        // fails, sourceRecId stays 0 and no field can supply the
                                        // second operand.
                                        int.TryParse(field.actionValue, out sourceRecId);

                                        // Because of the else-if, a field that is both the source
                                        // and the actionValue target only fills divider.
                                        if (tField.recId == field.actionSource)
                                        {
                                            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), tField.surfaceFieldTypeId))
                                            {
                                                case pNums.FieldType.TextBox:
                                                    TextBox sourceTextBox = (TextBox)pnlSurfaceForm.FindControl(tField.surfaceFieldName);
                                                    if (sourceTextBox != null)
                                                        if (decimal.TryParse(sourceTextBox.Text, out tempVal))
                                                            divider = tempVal;
                                                    break;
                                                case pNums.FieldType.TextBoxNumeric:
                                                case pNums.FieldType.TextBoxDecimal:
                                                    TextBox sourceNumberBox = (TextBox)pnlSurfaceForm.FindControl(tField.surfaceFieldName);
                                                    if (sourceNumberBox != null)
                                                        if (decimal.TryParse(sourceNumberBox.Text, out tempVal))
                                                            divider = tempVal;
                                                    break;
                                            }
                                        }
                                        else if (sourceRecId > 0 && tField.recId == sourceRecId)
                                        {
                                            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), tField.surfaceFieldTypeId))
                                            {
                                                case pNums.FieldType.TextBox:
                                                    TextBox sourceTextBox = (TextBox)pnlSurfaceForm.FindControl(tField.surfaceFieldName);
                                                    if (sourceTextBox != null)
                                                        if (decimal.TryParse(sourceTextBox.Text, out tempVal))
                                                            dividend = tempVal;
                                                    break;
                                                case pNums.FieldType.TextBoxNumeric:
                                                case pNums.FieldType.TextBoxDecimal:
                                                    TextBox sourceNumberBox = (TextBox)pnlSurfaceForm.FindControl(tField.surfaceFieldName);
                                                    if (sourceNumberBox != null)
                                                        if (decimal.TryParse(sourceNumberBox.Text, out tempVal))
                                                            dividend = tempVal;
                                                    break;
                                            }
                                        }
                                    }

                                    // The result is divider over dividend. For example, 10 and 4
                                    // give 2.5. A missing or unparsable operand, or a zero
                                    // dividend, stores 0 so that the division cannot throw.
                                    if (divider != null && dividend != null && dividend != 0.0m)
                                    {
                                        surfaceFieldData.surfaceFieldValueDecimal = (decimal)divider / (decimal)dividend;
                                    }
                                    else
                                    {
                                        surfaceFieldData.surfaceFieldValueDecimal = 0.0m;
                                    }
                                }
                                else
                                {
                                    decimal value = 0.0m;
                                    // Unparsable text stores 0, because TryParse sets value to 0
                                    // on failure.
                                    decimal.TryParse(surfaceFieldControl.Text, out value);
                                    surfaceFieldData.surfaceFieldValueDecimal = value;
                                }
                            }
                            break;
                        }
                    case pNums.FieldType.DropDownList:
                        {
                            DropDownList surfaceFieldControl = (DropDownList)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                            if (surfaceFieldControl != null)
                            {
                                // A field with a relational object stores text. When it is
                                // "oSurface", the displayed item text is stored, and otherwise the
                                // selected value. Any other field stores the selected value as a
                                // lookup id.
                                if (field.relationalObject.Length > 0 && field.relationalObject != "0")
                                {
                                    if (field.relationalObject == "oSurface" && surfaceFieldControl.SelectedItem != null)
                                    {
                                        surfaceFieldData.surfaceFieldValueChar = surfaceFieldControl.SelectedItem.Text;
                                    }
                                    else
                                    {
                                        surfaceFieldData.surfaceFieldValueChar = surfaceFieldControl.SelectedValue;
                                    }
                                }
                                else
                                {
                                    int lookupId = 0;
                                    // A selected value that is not an int, including no selection,
                                    // is stored as lookup id 0.
                                    int.TryParse(surfaceFieldControl.SelectedValue, out lookupId);
                                    surfaceFieldData.surfaceFieldLookupID = lookupId;

                                    // An optional companion text box named "reason" plus the field
                                    // name supplies the text stored next to the lookup id.
                                    TextBox tbNecessity = (TextBox)pnlSurfaceForm.FindControl("reason" + field.surfaceFieldName);
                                    if (tbNecessity != null)
                                        surfaceFieldData.surfaceFieldValueChar = tbNecessity.Text;
                                }
                            }
                            break;
                        }
                    case pNums.FieldType.ListBox:
                        {
                            ListBox surfaceFieldControl = (ListBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (surfaceFieldControl != null)
                            {
                                // The selected values are joined with commas in list order. For
                                // example, selecting items with values 3 and 7 stores "3,7", and
                                // selecting none stores an empty string.
                                String selectedList = String.Empty;
                                foreach (ListItem item in surfaceFieldControl.Items)
                                    if (item.Selected)
                                        if (selectedList == String.Empty) selectedList = item.Value; else selectedList = selectedList + "," + item.Value; ;

                                surfaceFieldData.surfaceFieldValueChar = selectedList;
                            }
                            break;
                        }
                    case pNums.FieldType.TextDate:
                        {
                            TextBox surfaceFieldControl = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                            if (surfaceFieldControl != null)
                            {
                                // An empty box leaves the date as it was loaded, so clearing a
                                // date on the page does not clear the stored date.
                                if (surfaceFieldControl.Text != String.Empty)
                                    surfaceFieldData.surfaceFieldValueDate = utils.formatStringToDate(surfaceFieldControl.Text);

                                if (field.surfaceFieldName == "PatientInformation_PatientDetails_RegistrationDate")
                                    patientRegistrationDate = surfaceFieldControl.Text;
                            }
                            break;
                        }
                    case pNums.FieldType.CheckBox:
                        {
                            CheckBox surfaceFieldControl = (CheckBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (surfaceFieldControl != null)
                            {
                                if (field.surfaceFieldName == "PatientInformation_PatientDetails_EmailSent")
                                {
                                    // mailSent takes the checkbox state as the user left it; the
                                    // box and stored value are set from the send result below.
                                    mailSent = surfaceFieldControl.Checked;
                                    // The record and the checkbox are kept so that both can be set
                                    // from the send result after the loop.
                                    emailSentData = surfaceFieldData;
                                    emailSentCheckBox = surfaceFieldControl;
                                }

                                // For the email-sent field, this value is replaced after the loop
                                // by the send result.
                                surfaceFieldData.surfaceFieldValueBool = surfaceFieldControl.Checked;
                            }
                            break;
                        }
                    case pNums.FieldType.RadioButtonList:
                        {
                            RadioButtonList surfaceFieldControl = (RadioButtonList)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                            if (surfaceFieldControl != null)
                            {
                                int lookupId = 0;
                                int.TryParse(surfaceFieldControl.SelectedValue, out lookupId);
                                // As with the drop-down, an unselected list or a non-integer value
                                // stores lookup id 0.
                                surfaceFieldData.surfaceFieldLookupID = lookupId;

                                TextBox tbNecessity = (TextBox)pnlSurfaceForm.FindControl("reason" + field.surfaceFieldName);
                                if (tbNecessity != null)
                                    surfaceFieldData.surfaceFieldValueChar = tbNecessity.Text;
                            }
                            break;
                        }
                    case pNums.FieldType.RichTextEditor:
                        {
                            TextBox surfaceFieldControl = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (surfaceFieldControl != null)
                            {
                                surfaceFieldData.surfaceFieldValueChar = surfaceFieldControl.Text;
                            }
                            break;
                        }
                    case pNums.FieldType.TextBoxDecimalCalc:
                        {
                            TextBox surfaceFieldControl = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                            if (surfaceFieldControl != null)
                            {
                                // This uses the same operand search as the decimal Divide case,
                                // but also writes the formatted ratio back into the text box.
                                if (field.actionType == (int)pNums.ActionType.Simple && field.action == actionDivide.recId) // Divide
                                {
                                    decimal? divider = null;
                                    decimal? dividend = null;
                                    decimal tempVal = new decimal();

                                    foreach (oSurfaceField tField in surfaceFields)
                                    {
                                        int sourceRecId = 0;
                                        int.TryParse(field.actionValue, out sourceRecId);

                                        if (tField.recId == field.actionSource)
                                        {
                                            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), tField.surfaceFieldTypeId))
                                            {
                                                case pNums.FieldType.TextBox:
                                                    TextBox sourceTextBox = (TextBox)pnlSurfaceForm.FindControl(tField.surfaceFieldName);
                                                    if (sourceTextBox != null)
                                                        if (decimal.TryParse(sourceTextBox.Text, out tempVal))
                                                            divider = tempVal;
                                                    break;
                                                case pNums.FieldType.TextBoxNumeric:
                                                case pNums.FieldType.TextBoxDecimal:
                                                    TextBox sourceNumberBox = (TextBox)pnlSurfaceForm.FindControl(tField.surfaceFieldName);
                                                    if (sourceNumberBox != null)
                                                        if (decimal.TryParse(sourceNumberBox.Text, out tempVal))
                                                            divider = tempVal;
                                                    break;
                                            }
                                        }
                                        else if (sourceRecId > 0 && tField.recId == sourceRecId)
                                        {
                                            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), tField.surfaceFieldTypeId))
                                            {
                                                case pNums.FieldType.TextBox:
                                                    TextBox sourceTextBox = (TextBox)pnlSurfaceForm.FindControl(tField.surfaceFieldName);
                                                    if (sourceTextBox != null)
                                                        if (decimal.TryParse(sourceTextBox.Text, out tempVal))
                                                            dividend = tempVal;
                                                    break;
                                                case pNums.FieldType.TextBoxNumeric:
                                                case pNums.FieldType.TextBoxDecimal:
                                                    TextBox sourceNumberBox = (TextBox)pnlSurfaceForm.FindControl(tField.surfaceFieldName);
                                                    if (sourceNumberBox != null)
                                                        if (decimal.TryParse(sourceNumberBox.Text, out tempVal))
                                                            dividend = tempVal;
                                                    break;
                                            }
                                        }
                                    }

                                    // Here the ratio is written back to the text box and put on
                                    // the stored data. A missing or zero side clears the box.
                                    if (divider != null && dividend != null && dividend != 0.0m)
                                    {
                                        surfaceFieldControl.Text = utils.returnFormattedDecimal(((decimal)divider / (decimal)dividend).ToString());
                                        surfaceFieldData.surfaceFieldValueDecimal = (decimal)divider / (decimal)dividend;
                                    }
                                    else
                                    {
                                        // In this case only the box is cleared. The stored decimal
                                        // keeps the value it was loaded with.
                                        surfaceFieldControl.Text = "";
                                    }
                                }
                                else if (field.actionType == (int)pNums.ActionType.Simple && field.action == actionLookup.recId) // Lookup
                                {
                                    // Lookup parses the text of the actionSource field and passes
                                    // the number to CalculateLookup, whose result is stored as
                                    // text.
                                    decimal tempVal = 0.0m;
                                    bool tempLookupDone = false;

                                    foreach (oSurfaceField tField in surfaceFields)
                                    {
                                        if (tField.recId == field.actionSource)
                                        {
                                            TextBox tLookup = (TextBox)pnlSurfaceForm.FindControl(tField.surfaceFieldName);
                                            // This break and the next one only leave the search
                                            // loop.
                                            if (tLookup == null)
                                                break;

                                            tempLookupDone = decimal.TryParse(tLookup.Text, out tempVal);
                                            break;
                                        }
                                    }

                                    // When the source field was not found, had no control or held
                                    // non-numeric text, the break leaves the case and the stored
                                    // value is unchanged.
                                    if (!tempLookupDone)
                                        break;

                                    surfaceFieldData.surfaceFieldValueChar = CalculateLookup(field, tempVal);
                                }
                                else if (field.actionType == (int)pNums.ActionType.Aggregation && field.action == actionSum.recId)// Sum
                                {
                                    int actionValue = 0;
                                    if (!int.TryParse(field.actionValue, out actionValue))
                                        break;

                                    // When actionValue parses, the sum is stored as a decimal with
                                    // its fraction kept.
                                    surfaceFieldData.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(actionValue, field.actionSource, surfaceItem.recId);
                                }
                                else
                                {
                                    decimal decVal = 0.0m;
                                    // Numeric text is stored as a decimal. Anything else is stored
                                    // as raw text in the character column, and the decimal value
                                    // is left as it was.
                                    if (decimal.TryParse(surfaceFieldControl.Text, out decVal))
                                    {
                                        surfaceFieldData.surfaceFieldValueDecimal = decVal;
                                    }
                                    else
                                    {
                                        surfaceFieldData.surfaceFieldValueChar = surfaceFieldControl.Text;
                                    }
                                }
                            }
                            break;
                        }
                    case pNums.FieldType.AddressField:
                        {
                            // An address is read from up to six text boxes named after the field
                            // with the suffixes 1 to 6.
                            TextBox surfaceFieldControlLevel1 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "1");
                            TextBox surfaceFieldControlLevel2 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "2");
                            TextBox surfaceFieldControlLevel3 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "3");
                            TextBox surfaceFieldControlLevel4 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "4");
                            TextBox surfaceFieldControlLevel5 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "5");
                            TextBox surfaceFieldControlLevel6 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "6");

                            // Each level found adds "~n~text~|~", and a missing control adds a
                            // bare "~|~" so that later levels keep their position. For example,
                            // levels "A", "", "C", "D" with level five empty and no level six give
                            // "~1~A~|~~2~~|~~3~C~|~~4~D~|~~5~South Africa~|~".
                            String finalLevel = string.Empty;

                            if (surfaceFieldControlLevel1 != null)
                                finalLevel = finalLevel + "~1~" + surfaceFieldControlLevel1.Text + "~|~";
                            else
                                finalLevel = finalLevel + "~|~";

                            if (surfaceFieldControlLevel2 != null)
                                finalLevel = finalLevel + "~2~" + surfaceFieldControlLevel2.Text + "~|~";
                            else
                                finalLevel = finalLevel + "~|~";

                            if (surfaceFieldControlLevel3 != null)
                                finalLevel = finalLevel + "~3~" + surfaceFieldControlLevel3.Text + "~|~";
                            else
                                finalLevel = finalLevel + "~|~";

                            if (surfaceFieldControlLevel4 != null)
                                finalLevel = finalLevel + "~4~" + surfaceFieldControlLevel4.Text + "~|~";
                            else
                                finalLevel = finalLevel + "~|~";

                            // An empty fifth level is stored as "South Africa" and not left blank.
                            if (surfaceFieldControlLevel5 != null)
                                if (surfaceFieldControlLevel5.Text == String.Empty) finalLevel = finalLevel + "~5~South Africa~|~";
                                else finalLevel = finalLevel + "~5~" + surfaceFieldControlLevel5.Text + "~|~";
                            else
                                finalLevel = finalLevel + "~|~";

                            // The sixth level is the only one with no separator after it.
                            if (surfaceFieldControlLevel6 != null)
                                finalLevel = finalLevel + "~6~" + surfaceFieldControlLevel6.Text;

                            if (finalLevel.Substring(finalLevel.Length - 4).Equals("~|~") && finalLevel.Length > 4)
                                finalLevel = finalLevel.Substring(0, finalLevel.Length - 4);

                            surfaceFieldData.surfaceFieldValueChar = finalLevel;
                            break;
                        }
                    case pNums.FieldType.ControlList:
                        // In the alternate view each ticked item adds its value followed by
                        // "~R~~|~". For example, ticking items with values 4 and 9 stores
                        // "4~R~~|~9~R~~|~", and ticking none stores an empty string.
                        if (field.alternateView)
                        {
                            CheckBoxList surfaceFieldControl = (CheckBoxList)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                            if (surfaceFieldControl != null)
                            {
                                String finalValue = "";
                                foreach (ListItem item in surfaceFieldControl.Items)
                                {
                                    if (item.Selected) finalValue = finalValue + item.Value + "~R~~|~";
                                }
                                surfaceFieldData.surfaceFieldValueChar = finalValue;
                            }
                        }
                        else
                        {
                            Panel surfaceFieldControl = (Panel)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                            if (surfaceFieldControl != null)
                            {
                                String finalValue = "";

                                // Only the panel's direct children are checked, and GetType() must
                                // equal CheckBox exactly, so nested boxes and subclasses of
                                // CheckBox are skipped.
                                foreach (Control item in surfaceFieldControl.Controls)
                                {
                                    if (item.GetType() == typeof(CheckBox))
                                    {
                                        CheckBox chkBox = (CheckBox)item;
                                        if (chkBox.Checked)
                                        {
                                            String txtValue = "";
                                            String recID = "";
                                            // The id after the last underscore becomes the stored
                                            // key, and its text comes from a sibling box whose ID
                                            // is the checkbox ID plus "Text". For example, ticked
                                            // "chk_15" with text "x" adds "15~R~x~|~".
                                            if (chkBox.ID.LastIndexOf("_") > 0)
                                            {
                                                recID = chkBox.ID.Substring(chkBox.ID.LastIndexOf("_") + 1);

                                                TextBox txtBox = (TextBox)chkBox.Parent.FindControl(chkBox.ID + "Text");
                                                if (txtBox != null)
                                                    txtValue += txtBox.Text;
                                            }

                                            finalValue = finalValue + recID + "~R~" + txtValue + "~|~";
                                        }
                                        else finalValue += "~R~~|~";
                                    }
                                }
                                surfaceFieldData.surfaceFieldValueChar = finalValue;
                            }
                        }
                        break;
                    case pNums.FieldType.Signature:
                        // A separate record with only the keys set is passed to
                        // SetSurfaceControlState. The signature's own record in the collection
                        // keeps its loaded values.
                        oSurfaceFieldData fieldData = new oSurfaceFieldData();
                        fieldData.surfaceId = surfaceItem.surfaceId;
                        fieldData.surfaceItemId = surfaceItem.recId;
                        fieldData.surfaceFieldID = field.recId;
                        ArrayList fieldDataCol = new ArrayList();
                        fieldDataCol.Add(fieldData);

                        SetSurfaceControlState(surfaceItem, fieldDataCol, field, null);
                        break;
                }
            }

            // Every field is added, including sections, tabs, inactive fields and fields whose
            // control was not found, so each one is saved in the same batch.
            surfaceFieldDataCol.Add(surfaceFieldData);
        }

        // A registration email is attempted only for a session user of the Owner type when
        // mailSent is false. When the form has no email-sent checkbox, mailSent holds whatever it
        // held before this call.
        if (utils.verifySession("user"))
        {
            oUser user = (oUser)Session["user"];

            // A ticked email-sent box stops a send, so unticking it lets the next save send again.
            if (user.userType == (int)pNums.UserType.Owner)
                if (!mailSent)
                    mailSent = SendRegistrationEmail(patientName, patientSurname, patientEmailAddress, patientNumber, patientMobileNumber, patientRegistrationDate);
        }
        if (emailSentData != null)
        {
            // The send result replaces the ticked state on both the record and the checkbox, so
            // the page shows what is being stored.
            emailSentData.surfaceFieldValueBool = mailSent;
            emailSentCheckBox.Checked = mailSent;
        }

        // The item id is set on every record once more, just before the batch is saved.
        foreach (oSurfaceFieldData fieldData in surfaceFieldDataCol)
            fieldData.surfaceItemId = surfaceItem.recId;


        // All records are written in one call, only after every field has passed its unique check.
        xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), surfaceFieldDataCol, "pal_");
        // The query table is refreshed for this item after its field values have been saved.
        xData.SaveSurfaceItemToQueryTable(surfaceItem.surfaceId, surfaceItem.recId);

        return true;
    }

    /// <summary>
    /// Loads and shows the child surface for ChildAppItem when one is set. Any exception is logged
    /// and the browser is sent to the error page.
    /// </summary>
    private void PersistChildApp()
    {
        try
        {
            if (ChildAppItem != null)
            {
                // This looks up the surface definitions whose recId matches the child item's
                // surfaceId.
                foreach (oSurface childSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", ChildAppItem.surfaceId.ToString(), "", "pal_"))
                {
                    // The child's .ascx is built on demand, because LoadControl needs the file to
                    // exist on disk.
                    if (!File.Exists(Server.MapPath(surfacePath + childSurface.name + ".ascx")))
                        BuildControl(childSurface);
                    ISurfaceBase uc = (ISurfaceBase)LoadControl(surfacePath + childSurface.name + ".ascx");
                    // The ID joins the surface name and item recId, so children for different
                    // items get distinct IDs.
                    uc.ID = childSurface.name + ChildAppItem.recId;
                    uc.SurfaceApp = childSurface;
                    // The child's parent ids point to this control's item and surface, and its own
                    // item and clone, view and new flags come from the ChildApp values.
                    uc.ParentSurfaceItemId = SurfaceAppItemId;
                    uc.ParentSurfaceId = SurfaceApp.recId;
                    uc.SurfaceAppItem = ChildAppItem;
                    uc.SurfaceAppItemId = ChildAppItem.recId;
                    uc.IsClone = ChildIsClone;
                    uc.IsChildSurface = true;

                    // The child's field modal panel, if it has one, is hidden while it is shown as
                    // a child.
                    Panel _pnlSurfaceFieldModal = (Panel)uc.FindControl("pnlSurfaceFieldModal");
                    if (_pnlSurfaceFieldModal != null)
                        _pnlSurfaceFieldModal.Visible = false;

                    // we need to put the control in its place in the page
                    // so we need to find the placeholder, the label and the update panel
                    String childSuffix = string.Empty;
                    // A child surface that itself loads a child uses the "Sub" placeholder, label
                    // and update panel, and the child is marked as a sub-child.
                    if (IsChildSurface)
                    {
                        childSuffix = "Sub";
                        // The sub flag tells the loaded control that it sits two levels down.
                        uc.IsSubChildSurface = true;
                    }

                    PlaceHolder _plc = this.Parent.FindControl("plcChildApp" + childSuffix) as PlaceHolder;
                    Label _label = this.Parent.FindControl("lblChildAppTitle" + childSuffix) as Label;
                    UpdatePanel _up = this.Parent.FindControl("upChildApp" + childSuffix) as UpdatePanel;

                    if (_plc != null)
                    {
                        // Clearing the placeholder first means only this child is shown, even when
                        // the method runs again on the same page.
                        _plc.Controls.Clear();
                        _plc.Controls.Add(uc);
                        // The label takes its text from the child surface's surface property, and
                        // not from its name.
                        _label.Text = childSurface.surface;
                        // The child is reloaded only after it is in the control tree, and the
                        // update panel is refreshed afterwards so that its new content is sent
                        // back.
                        uc.ReloadControl(ChildAppItem, ChildIsView, ChildIsNew, true);
                        _up.Update();

                        // The child grid is bound only when the placeholder was found.
                        BindChildGrid(childSurface);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // The method name and session user go to the handler. Passing false to
            // Response.Redirect lets the response finish, so no ThreadAbortException is raised
            // inside this catch.
            exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
