/*
 * Saves one form submission of a surface item and shows a linked child surface. SaveBubbleData
 * walks the surface's configured fields in sequence order and finds each field's control in
 * pnlSurfaceForm by the field's name. It starts from the field's stored record if one exists and
 * overwrites it with the posted value, or with a value it computes from sums, divisions, lookups
 * or a stored procedure. It collects a few patient details on the way, may send a registration
 * email afterwards and records the result in the EmailSent field. Only then does it save all
 * records in one call and refresh the query table. A duplicate on a unique field stops the method
 * with false before anything is saved. PersistChildApp loads the child item's surface control into
 * the parent page's placeholder, sets it up and binds its grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using System.Reflection;
using framework_library;
using framework_business;

public partial class controls_surface_custom_ExaminationDocumentPack_ExternalMod_form : framework_business.ISurfaceBase
{	    
      // Process all Surface data 
    private bool SaveBubbleData(oSurfaceItem surfaceItem)
    {      
		// Gets one record per field, in field sequence order, and all of them are saved together
		// at the end.
		ArrayList surfaceFieldDataCollection = new ArrayList();
        // These are the surface's field definitions, ordered by "sequence". The divide and lookup
        // branches below search this same list for their operand fields.
        ArrayList SurfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceItem.surfaceId.ToString(), "sequence", "pal_", false);			
        // All stored values for this surface item are loaded at once, so each field's existing row
        // can be picked out in memory instead of being queried one field at a time.
        DataTable surfaceItemData = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", surfaceItem.surfaceId.ToString() + "," + surfaceItem.recId.ToString(), "recId", "pal_", false);
        DataTable returnFieldData = new DataTable();
        // Clone copies only the columns, not the rows, so returnFieldData can take the filtered
        // rows for one field at a time.
        returnFieldData = surfaceItemData.Clone();
        // Each action holder starts as a new object, so the recId comparisons in the switch can
        // run even when no action of that name is configured.
        oSurfaceAction divideAction = new oSurfaceAction();
        oSurfaceAction lookupAction = new oSurfaceAction();
        oSurfaceAction lookupFieldAction = new oSurfaceAction();
        oSurfaceAction sumAction = new oSurfaceAction();
        // Fields refer to actions by recId in field.action, so these recIds are what each field is
        // matched against. If two actions share a type and name, the one met last is kept.
        foreach (oSurfaceAction s in xData.GetTypedCollection("recId", typeof(oSurfaceAction), "", "pal_", false))
        {
            if (s.actionType == (int)pNums.SurfaceFieldActionType.MathsFunction)
            {
                if (s.action == "Divide") divideAction = s;
                if (s.action == "Lookup") lookupAction = s;
                if (s.action == "Lookup Field") lookupFieldAction = s;
            }
            else if (s.actionType == (int)pNums.SurfaceFieldActionType.AggregateFunction)
            {
                if (s.action == "Sum") sumAction = s;
            }
        }

        // These are filled while the fields are walked and passed to SendRegistrationEmail after
        // the loop. Each stays empty when its field is absent, inactive or has no control on the
        // form.
        string tempFirstname = "";
        string tempSurname = "";
        string tempEmail = "";
        string tempPatientNo = "";
        string tempMobile = "";
        string tempRegistrationDate = "";
        // Both stay null unless the EmailSent checkbox is found. The null test after the email
        // step depends on that.
        CheckBox emailSentBox = null;
        oSurfaceFieldData emailSentData = null;
        
		// Sections, subsections and inactive fields go through this loop too. They still get a
		// record in the collection, with only their ids set.
		foreach (oSurfaceField field in SurfaceFields)
		{
			// A new record is the fallback when the field has no stored row yet. Otherwise the
			// stored row, with its existing values, is used instead.
			oSurfaceFieldData fieldData = new oSurfaceFieldData();
            // CopyToDataTable adds rows to the target table, so the previous field's rows must be
            // cleared first.
            returnFieldData.Clear();
            (from s in surfaceItemData.AsEnumerable()
             where s.Field<int>("SurfaceFieldId") == field.recId
             select s).CopyToDataTable<DataRow>(returnFieldData, LoadOption.OverwriteChanges);
            // Only the first matching row is used, and the rows are in recId order. If field 7 has
            // two stored rows, the one with the lower recId is the one updated.
            foreach (oSurfaceFieldData o in utils.ConvertDataTableToList(returnFieldData, typeof(oSurfaceFieldData)))
            {
                fieldData = o;
                break;
            }

			// The ids are set whether or not a stored row was found, so a new record is tied to
			// this surface, item and field.
			fieldData.surfaceFieldID = field.recId;
			fieldData.surfaceId = surfaceItem.surfaceId;
            fieldData.surfaceItemId = surfaceItem.recId;
			
			// Sections and subsections only lay out the form, so they have no value to read.
			// Inactive fields are skipped too, and their records keep whatever values were stored
			// before.
			if (field.surfaceFieldTypeId != (int)pNums.FieldType.Section && field.surfaceFieldTypeId != (int)pNums.FieldType.SubSection && field.isActive)
			{
				string fieldDataValue;
                // A type id with no FieldType member reaches the default case and leaves the
                // record unchanged.
                switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
				{
                    case pNums.FieldType.Text:
                        // Each control's ID is the field's surfaceFieldName. When the control
                        // isn't on the form, the stored value is kept.
                        TextBox textBox = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                        if (textBox != null)
						{
                            // A Lookup Field text field takes its value from the database, not
                            // from what the user typed. The result is written back to the box so
                            // the page shows it. The break skips the uniqueness check and the
                            // capture of patient details.
                            if (field.actionType == (int)pNums.SurfaceFieldActionType.MathsFunction && field.action == lookupFieldAction.recId)
                            {
                                List<oDynamicParam> lookupParams = new List<oDynamicParam>();
                                oDynamicParam fieldIdParam = new oDynamicParam();
                                fieldIdParam.paramDisplayName = "surfaceFieldId";
                                fieldIdParam.paramObject = field.recId;
                                lookupParams.Add(fieldIdParam);
                                oDynamicParam itemIdParam = new oDynamicParam();
                                itemIdParam.paramDisplayName = "surfaceItemId";
                                itemIdParam.paramObject = surfaceItem.recId;
                                lookupParams.Add(itemIdParam);

                                // The procedure receives the field id and the item id. Only the
                                // first column of the first returned row is used.
                                DataTable dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", lookupParams, "pal_", false);

                                if (dt != null && dt.Rows.Count > 0)
                                {
                                    textBox.Text = dt.Rows[0][0].ToString();
                                    fieldData.surfaceFieldValueChar = textBox.Text;
                                }
                                else
                                {
                                    textBox.Text = "";
                                    fieldData.surfaceFieldValueChar = "";
                                }
                                break;
                            }

                            // A duplicate ends the whole save with false. No record is saved for
                            // any field, and the email step doesn't run.
                            if (field.isUnique)
                            {
                                string Uvalue = textBox.Text;
                                if (IsDuplicate(fieldData.surfaceItemId, field, Uvalue, false))
                                    return false;
                            }

							fieldDataValue = textBox.Text;
                            fieldData.surfaceFieldValueChar = fieldDataValue;

                            // These exact field names choose which posted texts are given to the
                            // registration email.
                            if (field.surfaceFieldName == "PatientInformation_PatientDetails_FirstNames") tempFirstname = textBox.Text;
                            if (field.surfaceFieldName == "PatientInformation_PatientDetails_Surname") tempSurname = textBox.Text;
                            if (field.surfaceFieldName == "PatientInformation_PatientDetails_EmailAddress") tempEmail = textBox.Text;
                            if (field.surfaceFieldName == "PatientInformation_PatientDetails_MobileNumber") tempMobile = textBox.Text;
                        }
                        break;
                    case pNums.FieldType.NumberWhole:
                        TextBox numberBox = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                        if (numberBox != null)
                        {
                            // ParentSurfaceItemId doesn't come from its textbox. The else branch
                            // stores the parent item id held by the base class.
                            if (field.surfaceFieldName != "ParentSurfaceItemId")
                            {
                                // For a Sum, actionValue holds the source field's id as text. If
                                // that text isn't a number, the break leaves the record's value
                                // unchanged.
                                if (field.actionType == (int)pNums.SurfaceFieldActionType.AggregateFunction && field.action == sumAction.recId)
                                {
                                    int sourceField = 0;
                                    if (!int.TryParse(field.actionValue, out sourceField))
                                        break;
                                    decimal aggregateSum = xData.GetSurfaceAggregationSum(sourceField, field.actionSource, surfaceItem.recId, false);
                                    int wholeSum = 0;
                                    // Truncate cuts the fraction toward zero, so 12.9 becomes 12
                                    // and -3.7 becomes -3. A sum outside the int range fails the
                                    // parse and is stored as 0.
                                    decimal truncatedSum = Math.Truncate(aggregateSum);
                                    if (!int.TryParse(truncatedSum.ToString(), out wholeSum)) wholeSum = 0;
                                   
                                    fieldData.surfaceFieldValueNum = wholeSum;
                                    break;
                                }

                                if (field.isUnique)
                                {
                                    string Uvalue = numberBox.Text;
                                    if (IsDuplicate(fieldData.surfaceItemId, field, Uvalue, true))
                                        return false;
                                }

                                int tempInt = 0;
                                // Empty or non-numeric text is stored as 0.
                                int.TryParse(numberBox.Text, out tempInt);

                                fieldData.surfaceFieldValueNum = tempInt;

                                // Controlled value - Update the controlled value on field with the last value saved
                                if (field.isControlled && tempInt > Convert.ToInt32(field.controlledValue))
                                {
                                    // The controlled value goes up by one; it isn't set to the
                                    // entered number. With controlledValue "41" and an entry of 45
                                    // it becomes "42". The field definition is written at once,
                                    // before the value records are saved.
                                    int id = 0;
                                    int.TryParse(field.controlledValue, out id);
                                    id++;
                                    field.controlledValue = id.ToString();
                                    xData.UpdateTyped("recId", field.recId.ToString(), typeof(oSurfaceField), field, "pal_", false);
                                }

                                // The patient number comes from the parsed integer, so non-numeric
                                // text reaches the email as "0".
                                if (field.surfaceFieldName == "PatientInformation_PatientDetails_PatientNumber") tempPatientNo = tempInt.ToString();

                                break;
                            }
                            else
                            {
                                // The break above means this branch is reached only for
                                // ParentSurfaceItemId.
                                if (field.surfaceFieldName == "ParentSurfaceItemId")
                                    fieldData.surfaceFieldValueNum = base.ParentSurfaceItemId;
                            }
                        }
                        break;
                    case pNums.FieldType.NumberDecimal:
                        TextBox decimalBox = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                        if (decimalBox != null)
						{
                            if (field.actionType == (int)pNums.SurfaceFieldActionType.AggregateFunction && field.action == sumAction.recId)
                            {
                                int sourceField = 0;
                                if (!int.TryParse(field.actionValue, out sourceField))
                                    break;
                                // The decimal sum is stored without rounding. It goes through its
                                // text form and is parsed back.
                                fieldDataValue = xData.GetSurfaceAggregationSum(sourceField, field.actionSource, surfaceItem.recId, false).ToString();
                                fieldData.surfaceFieldValueDecimal = decimal.Parse(fieldDataValue);
                                break;
                            }

                            // For a Divide, actionSource holds the numerator field's recId and
                            // actionValue holds the denominator field's recId as text.
                            if (field.actionType == (int)pNums.SurfaceFieldActionType.MathsFunction && field.action == divideAction.recId)
                            {
                                decimal? firstDecimal = null;
                                decimal? secondDecimal = null;

                                // Both operands are read from the controls as posted now, not from
                                // stored values, so the quotient matches what the user just
                                // entered.
                                foreach (oSurfaceField oField in SurfaceFields)
                                {
                                    int denominatorFieldId = 0;
                                    // Text that isn't a number gives 0, and 0 turns off the
                                    // denominator match below.
                                    int.TryParse(field.actionValue, out denominatorFieldId);
                                    decimal fieldVal = 0;
                                    if (oField.recId == field.actionSource)
                                    {
                                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), oField.surfaceFieldTypeId))
                                        {
                                            case pNums.FieldType.Text:
                                                TextBox operandTextBox = (TextBox)pnlSurfaceForm.FindControl(oField.surfaceFieldName);
                                                if (operandTextBox != null)
                                                {
                                                    // When the text isn't a number, this moves on to the
                                                    // next field and the operand stays null.
                                                    if (!decimal.TryParse(operandTextBox.Text, out fieldVal))
                                                        continue;
                                                    firstDecimal = fieldVal;
                                                }
                                                break;
                                            case pNums.FieldType.NumberWhole:
                                            case pNums.FieldType.NumberDecimal:
                                                TextBox operandNumberBox = (TextBox)pnlSurfaceForm.FindControl(oField.surfaceFieldName);
                                                if (operandNumberBox != null)
                                                {
                                                    if (!decimal.TryParse(operandNumberBox.Text, out fieldVal))
                                                        continue;
                                                    firstDecimal = fieldVal;
                                                }
                                                break;
                                        }
                                        // This skips the denominator test, so the numerator field
                                        // can't also be taken as the denominator.
                                        continue;
                                    }

                                    if (denominatorFieldId > 0 && oField.recId == denominatorFieldId)
                                    {
                                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), oField.surfaceFieldTypeId))
                                        {
                                            case pNums.FieldType.Text:
                                                TextBox operandTextBox = (TextBox)pnlSurfaceForm.FindControl(oField.surfaceFieldName);
                                                if (operandTextBox != null)
                                                {
                                                    if (!decimal.TryParse(operandTextBox.Text, out fieldVal))
                                                        continue;
                                                    secondDecimal = fieldVal;
                                                }
                                                break;
                                            case pNums.FieldType.NumberWhole:
                                            case pNums.FieldType.NumberDecimal:
                                                TextBox operandNumberBox = (TextBox)pnlSurfaceForm.FindControl(oField.surfaceFieldName);
                                                if (operandNumberBox != null)
                                                {
                                                    if (!decimal.TryParse(operandNumberBox.Text, out fieldVal))
                                                        continue;
                                                    secondDecimal = fieldVal;
                                                }
                                                break;
                                        }
                                    }
                                }

                                // For example, 150 over 4 stores 37.5. A zero denominator, or an
                                // operand that is missing or not a number, stores 0.
                                if (firstDecimal.HasValue && secondDecimal.HasValue)
                                {
                                    if (secondDecimal != 0)
                                        fieldData.surfaceFieldValueDecimal = firstDecimal.Value / secondDecimal.Value;
                                    else
                                        fieldData.surfaceFieldValueDecimal = 0;
                                }
                                else
                                    fieldData.surfaceFieldValueDecimal = 0;

                                break;
                            }
                            
							// This is the plain decimal entry. Text that doesn't parse is stored
							// as 0.
							decimal tempDecimal = 0;
							decimal.TryParse(decimalBox.Text, out tempDecimal);
							fieldData.surfaceFieldValueDecimal = tempDecimal;
						}
                        break;
                    case pNums.FieldType.Dropdown:
                        DropDownList ddlDropdown = (DropDownList)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                        if (ddlDropdown != null)
						{
							// A list bound to other objects stores text. For "oSurface" that is
							// the shown item text, and for any other object it is the selected
							// value.
							if (field.relationalObject.Length > 0 && field.relationalObject != "0") 
							{
								if (field.relationalObject == "oSurface" && ddlDropdown.SelectedItem != null)
								{
									fieldData.surfaceFieldValueChar = ddlDropdown.SelectedItem.Text;
								}
								else
								{
									fieldData.surfaceFieldValueChar = ddlDropdown.SelectedValue;
								}
							}
							else
							{
								// Otherwise the items are lookup ids and go into
								// surfaceFieldLookupID, with 0 for a value that isn't a number. An
								// optional "reason" textbox adds free text in the char value.
								int val = 0;
								int.TryParse(ddlDropdown.SelectedValue, out val);
								fieldData.surfaceFieldLookupID = val;

                                TextBox dropdownReasonBox = (TextBox)pnlSurfaceForm.FindControl("reason" + field.surfaceFieldName);
                                if (dropdownReasonBox != null)
                                    fieldData.surfaceFieldValueChar = dropdownReasonBox.Text;
							}
						}
						break;
                    case pNums.FieldType.Lookup:
                        ListBox listBox = (ListBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                        if (listBox != null)
						{
                            string selectedCSV = string.Empty;

                            // The selected values are joined by commas in list order. With 3 and 8
                            // selected the result is "3,8". With nothing selected the empty string
                            // is stored.
                            foreach (ListItem item in listBox.Items)
                            {
                                if (item.Selected)
                                    if (selectedCSV == string.Empty)
                                        selectedCSV = item.Value;
                                    else
                                        selectedCSV = selectedCSV + "," + item.Value;
                            }
                            fieldData.surfaceFieldValueChar = selectedCSV;
						}
						break;
                    case pNums.FieldType.Date:
                        TextBox dateBox = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                        if (dateBox != null) 
						{
							// An empty date box keeps whatever date the record already held.
							if (dateBox.Text != string.Empty)
								fieldData.surfaceFieldValueDate = utils.formatStringToDate(dateBox.Text);

                            // The registration date goes to the email as the text that was typed,
                            // not as a parsed date.
                            if (field.surfaceFieldName == "PatientInformation_PatientDetails_RegistrationDate") tempRegistrationDate = dateBox.Text;
						}
                        break;
                    case pNums.FieldType.YesNo:
                        CheckBox chkLookup = (CheckBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                        if (chkLookup != null)
                        {
                            // The earlier state is kept in mailSent so the email step can tell
                            // whether to send. The box and its stored value are set from the send
                            // result after the loop.
                            if (field.surfaceFieldName == "PatientInformation_PatientDetails_EmailSent") { mailSent = chkLookup.Checked; emailSentBox = chkLookup; emailSentData = fieldData; }


                            // This is the box state as posted. For the EmailSent field it is
                            // replaced after the email step.
                            fieldData.surfaceFieldValueBool = chkLookup.Checked;
						}
						break;
                    case pNums.FieldType.LookupRadioButton:
                        // A radio list works like an unbound dropdown: a lookup id plus an
                        // optional reason text.
                        RadioButtonList radioButtonList = (RadioButtonList)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                        if (radioButtonList != null)
						{
							int radioLookupId = 0;
							int.TryParse(radioButtonList.SelectedValue, out radioLookupId);
							fieldData.surfaceFieldLookupID = radioLookupId;

                            TextBox radioReasonBox = (TextBox)pnlSurfaceForm.FindControl("reason" + field.surfaceFieldName);
                            if (radioReasonBox != null)
                                fieldData.surfaceFieldValueChar = radioReasonBox.Text;
						}
						break;
                    case pNums.FieldType.MoneyGroup:
                        TextBox moneyGroupBox = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                        if (moneyGroupBox != null)
						{
							// The money group text is stored as entered, without parsing.
							fieldData.surfaceFieldValueChar = moneyGroupBox.Text;
						}
						break;
                    case pNums.FieldType.Currency:
                        TextBox currencyBox = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                        if (currencyBox != null)
						{
                            // A Currency divide writes the formatted result into the text box and
                            // stores it, or empties the box, and then leaves the switch.
                            if (field.actionType == (int)pNums.SurfaceFieldActionType.MathsFunction && field.action == divideAction.recId)
                            {
                                // The operands are found the same way as in the decimal divide
                                // above.
                                decimal? firstDecimal = null;
                                decimal? secondDecimal = null;

                                foreach (oSurfaceField oField in SurfaceFields)
                                {
                                    int denominatorFieldId = 0;
                                    int.TryParse(field.actionValue, out denominatorFieldId);
                                    decimal fieldVal = 0;
                                    if (oField.recId == field.actionSource)
                                    {
                                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), oField.surfaceFieldTypeId))
                                        {
                                            case pNums.FieldType.Text:
                                                TextBox operandTextBox = (TextBox)pnlSurfaceForm.FindControl(oField.surfaceFieldName);
                                                if (operandTextBox != null)
                                                {
                                                    if (!decimal.TryParse(operandTextBox.Text, out fieldVal))
                                                        continue;
                                                    firstDecimal = fieldVal;
                                                }
                                                break;
                                            case pNums.FieldType.NumberWhole:
                                            case pNums.FieldType.NumberDecimal:
                                                TextBox operandNumberBox = (TextBox)pnlSurfaceForm.FindControl(oField.surfaceFieldName);
                                                if (operandNumberBox != null)
                                                {
                                                    if (!decimal.TryParse(operandNumberBox.Text, out fieldVal))
                                                        continue;
                                                    firstDecimal = fieldVal;
                                                }
                                                break;
                                        }
                                        continue;
                                    }

                                    if (denominatorFieldId > 0 && oField.recId == denominatorFieldId)
                                    {
                                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), oField.surfaceFieldTypeId))
                                        {
                                            case pNums.FieldType.Text:
                                                TextBox operandTextBox = (TextBox)pnlSurfaceForm.FindControl(oField.surfaceFieldName);
                                                if (operandTextBox != null)
                                                {
                                                    if (!decimal.TryParse(operandTextBox.Text, out fieldVal))
                                                        continue;
                                                    secondDecimal = fieldVal;
                                                }
                                                break;
                                            case pNums.FieldType.NumberWhole:
                                            case pNums.FieldType.NumberDecimal:
                                                TextBox operandNumberBox = (TextBox)pnlSurfaceForm.FindControl(oField.surfaceFieldName);
                                                if (operandNumberBox != null)
                                                {
                                                    if (!decimal.TryParse(operandNumberBox.Text, out fieldVal))
                                                        continue;
                                                    secondDecimal = fieldVal;
                                                }
                                                break;
                                        }
                                    }
                                }

                                if (firstDecimal.HasValue && secondDecimal.HasValue)
                                {
                                    if (secondDecimal != 0)
                                    {
                                        // The quotient is formatted by returnFormattedDecimal and
                                        // shown in the box. It is then parsed back: text that
                                        // parses is stored as a decimal, and any other text is
                                        // kept as char.
                                        currencyBox.Text = utils.returnFormattedDecimal((firstDecimal / secondDecimal).ToString(), false);
                                        decimal quotientDecimal = 0;
                                        if (decimal.TryParse(currencyBox.Text, out quotientDecimal))
                                            fieldData.surfaceFieldValueDecimal = quotientDecimal;
                                        else
                                            fieldData.surfaceFieldValueChar = currencyBox.Text;
                                    }
                                    else
                                        currencyBox.Text = "";
                                }
                                else
                                    currencyBox.Text = "";

                                break;
                            }
                            // For a Lookup, the number in the source field's box is handed to
                            // CalculateLookup and the text it returns is stored. A missing box or
                            // text that isn't a number stores nothing.
                            if (field.actionType == (int)pNums.SurfaceFieldActionType.MathsFunction && field.action == lookupAction.recId)
                            {
                                decimal valueImpact = 0;
                                bool toParse = false;
                                foreach (oSurfaceField oField in SurfaceFields)
                                {
                                    if (oField.recId == field.actionSource)
                                    {
                                        TextBox fieldImpact = (TextBox)pnlSurfaceForm.FindControl(oField.surfaceFieldName);
                                        if (fieldImpact != null)
                                            toParse = decimal.TryParse(fieldImpact.Text, out valueImpact);
                                        else
                                            break;
                                        break;
                                    }
                                }
                                if (toParse)
                                    fieldData.surfaceFieldValueChar = CalculateLookup(field, valueImpact);
                                break;
                            }
                            // Unlike the whole-number sum, the currency sum is stored with its
                            // fraction.
                            if (field.actionType == (int)pNums.SurfaceFieldActionType.AggregateFunction && field.action == sumAction.recId)
                            {
                                int sourceField = 0;
                                if (!int.TryParse(field.actionValue, out sourceField))
                                    break;
                                fieldData.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(sourceField, field.actionSource, surfaceItem.recId, false);
                                break;
                            }                            

							// Text that parses is stored as a decimal. Any other text is kept as
							// char, so an entry that isn't numeric is still saved.
							decimal cTempDecimal = 0;
							if (decimal.TryParse(currencyBox.Text, out cTempDecimal))
								fieldData.surfaceFieldValueDecimal = cTempDecimal;
							else
								fieldData.surfaceFieldValueChar = currencyBox.Text;
						}
						break;
                    case pNums.FieldType.MoneyRan:
                        // A MoneyRan field is made of six textboxes named with the field name plus
                        // 1 to 6.
                        TextBox M1 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "1");
                        TextBox M2 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "2");
                        TextBox M3 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "3");
                        TextBox M4 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "4");
                        TextBox M5 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "5");
                        TextBox M6 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "6");
                        // Each present box adds "~n~text~|~" and a missing one adds only "~|~".
                        // With all six present this gives "~1~a~|~~2~b~|~...~6~f". An empty fifth
                        // box is saved with the fixed text "South Africa".
                        string cSaveField = string.Empty;
                        if (M1 != null) cSaveField += "~1~" + M1.Text + "~|~"; else cSaveField += "~|~";
                        if (M2 != null) cSaveField += "~2~" + M2.Text + "~|~"; else cSaveField += "~|~";
                        if (M3 != null) cSaveField += "~3~" + M3.Text + "~|~"; else cSaveField += "~|~";
                        if (M4 != null) cSaveField += "~4~" + M4.Text + "~|~"; else cSaveField += "~|~";
                        if (M5 != null) if (M5.Text == string.Empty) cSaveField += "~5~South Africa~|~"; else cSaveField += "~5~" + M5.Text + "~|~"; else cSaveField += "~|~";
                        if (M6 != null) cSaveField += "~6~" + M6.Text;

                        if (cSaveField.Substring(cSaveField.Length - 4).Equals("~|~") && cSaveField.Length > 4)
                            cSaveField = cSaveField.Substring(0, cSaveField.Length - 4);

                        // The joined string is stored as one char value, so the positions 1 to 6
                        // have to be read back from the "~n~" markers.
                        fieldData.surfaceFieldValueChar = cSaveField;

                        break;
                    case pNums.FieldType.LookupMultiValue:
                        // In the alternate view, each selected value is followed by "~R~~|~" and
                        // unselected items add nothing. With 4 and 9 selected the result is
                        // "4~R~~|~9~R~~|~".
                        if (field.alternateView)
                        {
                            CheckBoxList chkListMulti = (CheckBoxList)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (chkListMulti != null)
                            {
                                string mulitChk = "";
                                foreach (ListItem li in chkListMulti.Items)
                                {
                                    if (li.Selected)
                                        mulitChk += li.Value + "~R~~|~";
                                }

                                fieldData.surfaceFieldValueChar = mulitChk;
                            }
                        }
                        else
                        {
                            // In the panel view every direct CheckBox child adds one entry, so
                            // positions line up with the boxes. An unchecked box adds "~R~~|~".
                            // The exact type test leaves out other control types.
                            Panel plnMultiChk = (Panel)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (plnMultiChk != null)
                            {
                                string mulitVal = "";
                                foreach (Control lin in plnMultiChk.Controls)
                                {
                                    if (lin.GetType() == typeof(CheckBox))
                                    {
                                        CheckBox chkMul = (CheckBox)lin;
                                        if (chkMul.Checked)
                                        {
                                            string text = "";
                                            string val = "";
                                            // A checked box gives the part of its ID after the
                                            // last underscore, plus the text of a sibling named ID
                                            // plus "Text". For "Symptoms_12" checked with "mild"
                                            // the entry is "12~R~mild~|~". An ID whose only
                                            // underscore is first gives empty parts.
                                            if (chkMul.ID.LastIndexOf("_") > 0)
                                            {
                                                text = chkMul.ID.Substring(chkMul.ID.LastIndexOf("_") + 1);
                                                TextBox txt = (TextBox)chkMul.Parent.FindControl(chkMul.ID + "Text");
                                                if (txt != null)
                                                    val += txt.Text;
                                            }
                                            mulitVal += (String.Format("{0}~R~{1}~|~", text, val));
                                        }
                                        else mulitVal += "~R~~|~";
                                    }
                                }
                                fieldData.surfaceFieldValueChar = mulitVal;
                            }
                        }
                        break;
                    // Help text has no value to read, so its record keeps only its ids.
                    case pNums.FieldType.HelpText:
                    default:
                        break;
				}
                
                #region modal content
                // A help text field passes a bare record to SetSurfaceControlState. That record
                // isn't added to the collection, so it isn't saved.
                if ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId) == pNums.FieldType.HelpText)
                {
                    oSurfaceFieldData moFieldData = new oSurfaceFieldData();
                    moFieldData.surfaceId = surfaceItem.surfaceId;
                    moFieldData.surfaceItemId = surfaceItem.recId;
                    moFieldData.surfaceFieldID = field.recId;
                    ArrayList moFieldDataCollection = new ArrayList();
                    moFieldDataCollection.Add(moFieldData);

                    SetSurfaceControlState(surfaceItem, moFieldDataCollection, field, null);
                }
                #endregion
			}
			// Every field gets a record, even when it was skipped or its control wasn't found.
			surfaceFieldDataCollection.Add(fieldData);
		}

        #region Send email
        // The email goes only to a session user of type User, and only while mailSent is false,
        // that is, when EmailSent wasn't already checked. The send result then replaces mailSent.
        if (utils.verifySession("user"))
        {
            oUser user = (oUser)Session["user"];
            {
                if (user.userType == (int)pNums.UserType.User && !mailSent) mailSent = SendRegistrationEmail(tempFirstname, tempSurname, tempEmail, tempPatientNo, tempMobile, tempRegistrationDate);
            }
        }
        // When the EmailSent checkbox was found, the box and its stored value both show mailSent,
        // replacing the state read in the loop.
        if (emailSentData != null) { emailSentBox.Checked = mailSent; emailSentData.surfaceFieldValueBool = mailSent; }
        #endregion

		// Every record carries this item's recId before the save.
		foreach(oSurfaceFieldData fieldData in surfaceFieldDataCollection)
			fieldData.surfaceItemId = surfaceItem.recId;

        // The records are saved first and then the query table is refreshed for this item. This
        // order lets the refresh see the saved values.
        xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), surfaceFieldDataCollection, "pal_", false);
        xData.SaveSurfaceItemToQueryTable(surfaceItem.surfaceId, surfaceItem.recId, false, false);
		
		return true;
    }

    /// <summary>
    /// Shows the child item in the parent page. It builds the surface's .ascx when the file is
    /// missing, loads it and passes on the parent and child ids. It then places the control, sets
    /// the title, reloads and refreshes the panel, and binds the child grid.
    /// </summary>
    private void PersistChildApp()
    {
        try
        {
            if (ChildAppItem != null)
            {
                // Only the surface definition whose recId matches the child item's surfaceId is
                // loaded.
                foreach (oSurface o in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", ChildAppItem.surfaceId.ToString(), "", "pal_", false))
                {
                    // The user control file is generated on demand when it doesn't exist on disk
                    // yet.
                    if (!File.Exists(Server.MapPath(surfacePath + o.name + ".ascx")))
                        BuildControl(o);

                    // The control's ID joins the surface name and the child item's recId, so
                    // different child items get different IDs.
                    ISurfaceBase control = (ISurfaceBase)LoadControl(surfacePath + o.name + ".ascx");
                    control.ID = o.name + ChildAppItem.recId;

                    // The ids and flags are set before ReloadControl, which is called after the
                    // control is placed.
                    control.SurfaceApp = o;
                    control.ParentSurfaceItemId = SurfaceAppItemId;
                    control.ParentSurfaceId = SurfaceApp.recId;
                    control.SurfaceAppItem = ChildAppItem;
                    control.SurfaceAppItemId = ChildAppItem.recId;
                    control.IsClone = ChildIsClone;

                    control.IsChildSurface = true;

                    // The embedded child's own modal panel is hidden.
                    Panel modal = (Panel)control.FindControl("pnlSurfaceFieldModal");
                    if (modal != null)
                        modal.Visible = false;

                    string subChild = string.Empty;
                    // A child that embeds its own child uses the "Sub" placeholder, title and
                    // update panel, so the two levels get separate containers.
                    if (IsChildSurface)
                    {
                        subChild = "Sub";
                        control.IsSubChildSurface = true;
                    }

                    PlaceHolder plcChildApp = Parent.FindControl("plcChildApp" + subChild) as PlaceHolder;

                    Label lblChildAppTitle = Parent.FindControl("lblChildAppTitle" + subChild) as Label;
                    
                    UpdatePanel upChildApp = Parent.FindControl("upChildApp" + subChild) as UpdatePanel;

                    if (plcChildApp != null)
                    {
                        // Clearing first means only one child control is shown in the placeholder
                        // at a time.
                        plcChildApp.Controls.Clear();
                        plcChildApp.Controls.Add(control);
                        lblChildAppTitle.Text = o.surface;
                        // The reload runs after the control is added to the placeholder, so it is
                        // already part of the page's control tree.
                        control.ReloadControl(ChildAppItem, ChildIsView, ChildIsNew, true);
                        upChildApp.Update();
                        BindChildGrid(o);
                    }
                }
            }

        }
        catch (Exception err)
        {
            // Any error is handed to the exception handler with the current user, and then the
            // page redirects to the error page. Passing false to Redirect lets the current request
            // finish instead of ending it at once.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
