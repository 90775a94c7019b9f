/*
 * Gathers the values a user entered on a dynamically built surface form and turns each active
 * input field into an oSurfaceFieldData record that is appended to surfaceData for the caller to
 * persist. SaveSurfaceForm loads the surface's field definitions and the item's stored values. For
 * each field it finds the control in pnlSurfaceForm by the field's name and reads it according to
 * the field type, running any configured divide, lookup, lookup-field or sum action as it goes.
 * Some branches write to the page, the session or the database during the pass: controlled
 * counters, a parent item starter, uploaded images and embedded control data. After the loop it
 * may send a registration email and sets the email-sent checkbox and its stored value from the
 * outcome. Any exception is logged, the response is redirected to the error page and false is
 * returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Configuration;
using System.Web.Script.Serialization;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Telerik.Web.UI;

using framework_library;
using framework_business;

public partial class controls_surface_custom_ExaminationDocumentPack_ExternalMod_form : framework_business.ISurfaceBase
{
	
	#region Core Methods

  /// <summary>
  /// Returns true once every field has been read. It returns false early when a unique field's
  /// value is a duplicate, or after an exception is caught. _surfaceItem supplies the surface and
  /// item ids and may get userLink set. createParentSurfaceItem is set to true only when this call
  /// saves a new parent item. surfaceData receives one record per processed field, in field
  /// sequence order.
  /// </summary>
  private bool SaveSurfaceForm(ref oSurfaceItem _surfaceItem, ref ArrayList surfaceData, ref bool createParentSurfaceItem)
  {
  // Everything runs inside this try, so any failure, including the deliberate throw for a missing
  // parent surface id, ends in the catch below.
  try
  {

    // Perform custom save add on if applicable
    PerformCustomSaveAddOn(_surfaceItem);

		oUser user = handler.ReturnUser();
  	// The fields are ordered by sequence, so records are added to surfaceData in form order.
  	ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId",typeof(oSurfaceField),"surfaceId",_surfaceItem.surfaceId.ToString(),"sequence","pal_",false);
    // All stored values for this item are fetched in one query. Each field's rows are picked out
    // of this table in memory inside the loop.
    DataTable surfaceFieldDataAll = xData.GetTypedByCriteriaSpecificTable("recId",typeof(oSurfaceFieldData),"surfaceId,surfaceItemId",_surfaceItem.surfaceId + "," + _surfaceItem.recId,"recId","pal_",false);
    DataTable surfaceFieldDataSingle = new DataTable();
    // Clone copies only the schema. The empty table is then reused as a per-field buffer that is
    // cleared on each pass.
    surfaceFieldDataSingle = surfaceFieldDataAll.Clone();

    // Each action starts as a new object so the later recId comparisons never dereference null
    // when no action of that kind is configured.
    oSurfaceAction divideAction = new oSurfaceAction();
    oSurfaceAction lookupAction = new oSurfaceAction();
    oSurfaceAction lookupFieldAction = new oSurfaceAction();
    oSurfaceAction sumAction = new oSurfaceAction();

    // Every configured action is scanned. If two actions share a name and type, the one read last
    // is the one used.
    foreach (oSurfaceAction sa in xData.GetTypedCollection("recId",typeof(oSurfaceAction),"","pal_",false))
    {
      if (sa.actionType == (int)pNums.ActionType.Calculation)
      {
        if (sa.action == "Divide")
          divideAction = sa;
        else if (sa.action == "Lookup")
          lookupAction = sa;
        else if (sa.action == "Lookup Field")
          lookupFieldAction = sa;
      }
      else if (sa.actionType == (int)pNums.ActionType.Aggregation)
      {
        if (sa.action == "Sum")
          sumAction = sa;
      }
    }

    // Instantiate strings to be passed for email registration
    string patientFirstNames = "";      // PatientInformation_PatientDetails_FirstNames
    string patientSurname = "";         // PatientInformation_PatientDetails_Surname
    string patientEmailAddress = "";    // PatientInformation_PatientDetails_EmailAddress
    string patientNumber = "";          // PatientInformation_PatientDetails_PatientNumber
    string patientCellphoneNumber = ""; // PatientInformation_PatientDetails_MobileNumber
    string patientRegistrationDate = "";// PatientInformation_PatientDetails_RegistrationDate
    // Filled only by the email-sent checkbox field. Both are used after the loop, once the send
    // result is known.
    CheckBox emailSentCheckBox = null;
    oSurfaceFieldData emailSentFieldData = null;

    // Loop through the surface form fields and populate surface field data
    foreach (oSurfaceField field in surfaceFields)
		{
			// only process the field if its not a spacer or section
			if (field.surfaceFieldTypeId != 1 && field.surfaceFieldTypeId != 2 && field.isActive)
			{
        // A fresh record is used only when this field has no stored row for the item. Otherwise
        // the first stored row replaces it below.
        oSurfaceFieldData fieldData = new oSurfaceFieldData();

        surfaceFieldDataSingle.Clear();
        // Copies only the rows whose surfaceFieldId matches this field into the cleared buffer.
        surfaceFieldDataAll.AsEnumerable().Where(row => row.Field<int>("surfaceFieldId") == field.recId).CopyToDataTable(surfaceFieldDataSingle, LoadOption.OverwriteChanges);
        // Only the first matching row is taken; the break stops after one.
        foreach (oSurfaceFieldData sfd in framework_library.utils.ConvertDataTableToList(surfaceFieldDataSingle, typeof(oSurfaceFieldData)))
        {
          fieldData = sfd;
          break;
        }
        // These ids are set on stored and new records alike, so every record points at this field,
        // surface and item.
        fieldData.surfaceFieldID = field.recId;
        fieldData.surfaceId = _surfaceItem.surfaceId;
        fieldData.surfaceItemId = _surfaceItem.recId;

        // process the field based upon its type - assignment
					
				switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
				{
          #region Text Box

					case pNums.FieldType.TextBox:
					TextBox textBox = (TextBox) pnlSurfaceForm.FindControl(field.surfaceFieldName);
					if (textBox != null)
					{
            // A lookup-field action fills the box from a stored procedure, not from what was
            // typed.
            if (field.actionType == (int)pNums.ActionType.Calculation && field.action == lookupFieldAction.recId)
            {
              string compareValue = "";
              // Only an unsaved item (recId 0) reads the source field's current page value. A
              // saved item sends an empty match value.
              if (_surfaceItem.recId == 0)
              {
                // actionSource holds the recId of the field whose value is matched.
                foreach (oSurfaceField sf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", field.actionSource.ToString(), "", "pal_", false))
                {
                  if (sf.surfaceFieldTypeId == (int)pNums.FieldType.TextBox)
                  {
                    TextBox tb = (TextBox) pnlSurfaceForm.FindControl(sf.surfaceFieldName);
                    if (tb != null)
                      compareValue = tb.Text;
                  }
                  if (sf.surfaceFieldTypeId == (int)pNums.FieldType.Combobox)
                  {
                    DropDownList ddl = (DropDownList) pnlSurfaceForm.FindControl(sf.surfaceFieldName);
                    // A selected value of "0" counts as no selection. When something is selected,
                    // its display text, not its value, is sent.
                    if (ddl != null && ddl.SelectedItem != null && ddl.SelectedItem.Value != "0")
                      compareValue = ddl.SelectedItem.Text;
                  }
                }
              }
              List<oDynamicParam> paramList = new List<oDynamicParam>();
              oDynamicParam oDynamicParam = new oDynamicParam();
              oDynamicParam.paramDisplayName = "surfaceFieldId";
              oDynamicParam.paramObject = field.recId;
              paramList.Add(oDynamicParam);
              oDynamicParam = new oDynamicParam();
              oDynamicParam.paramDisplayName = "surfaceItemId";
              oDynamicParam.paramObject = _surfaceItem.recId;
              paramList.Add(oDynamicParam);
              oDynamicParam = new oDynamicParam();
              oDynamicParam.paramDisplayName = "unsavedItemValueToMatch";
              oDynamicParam.paramObject = compareValue;
              paramList.Add(oDynamicParam);
              // The first column of the first row becomes the text. With no rows, both the box and
              // the stored value are cleared.
              DataTable dataResult = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", paramList, "pal_", false);
              if (dataResult != null && dataResult.Rows.Count > 0)
              {
                textBox.Text = dataResult.Rows[0][0].ToString();
                fieldData.surfaceFieldValueChar = textBox.Text;
              }
              else
              {
                textBox.Text = "";
                fieldData.surfaceFieldValueChar = "";
              }
            }
            else
            {
              if (field.isUnique)
              {
                string val = textBox.Text;
                // Only active items are checked for duplicates. A duplicate aborts the whole save
                // and leaves surfaceData partly filled.
                if (_surfaceItem.isActive && IsDuplicate(fieldData.surfaceItemId, field, val, false))
                  return false;
              }
              fieldData.surfaceFieldValueChar = textBox.Text;

              // The name fields are captured for the registration email sent after the loop.
              if (field.surfaceFieldName == "PatientInformation_PatientDetails_FirstNames")
                patientFirstNames = textBox.Text;
              if (field.surfaceFieldName == "PatientInformation_PatientDetails_Surname")
                patientSurname = textBox.Text;
              if (field.surfaceFieldName == "PatientInformation_PatientDetails_EmailAddress")
                patientEmailAddress = textBox.Text;
              if (field.surfaceFieldName == "PatientInformation_PatientDetails_MobileNumber")
                patientCellphoneNumber = textBox.Text;
            }
          }
          break;

          #endregion Text Box

          #region ID Number

					case pNums.FieldType.IDNumber:
          TextBox textIDNumberBox = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
					if (textIDNumberBox  != null)
          {
            // The field named ParentSurfaceItemId is not read from its box. The else branch
            // handles it.
            if (field.surfaceFieldName != "ParentSurfaceItemId")
            {
              // A sum aggregation ignores the typed text. actionValue must parse as an int, or
              // nothing is assigned.
              if (field.actionType == (int)pNums.ActionType.Aggregation && field.action == sumAction.recId)
              {
                int actionVal = 0;
                if (Int32.TryParse(field.actionValue, out actionVal))
                {
                  decimal result = framework_business.xData.GetSurfaceAggregationSum(actionVal, field.actionSource, _surfaceItem.recId, false);
                  int val = 0;
                  // The sum is cut to a whole number, for example 12.75 becomes 12. A total
                  // outside the Int32 range fails TryParse and stores 0.
                  decimal truncatedSum = decimal.Truncate(result);
                  if (!Int32.TryParse(truncatedSum.ToString(), out val))
                    val = 0;
                  fieldData.surfaceFieldValueNum = val;
                }
              }
              else
              {
                if (field.isUnique)
                {
                  string val = textIDNumberBox.Text;
                  // Unlike the text box case, this check runs whether or not the item is active.
                  // The true argument is the only difference in the call.
                  if (IsDuplicate(fieldData.surfaceItemId, field, val, true))
                    return false;
                }
                int value = 0;
                Int32.TryParse(textIDNumberBox.Text, out value);
                // A controlled field keeps the stored number unless the typed value differs from
                // it. In that case the next counter value is issued. For example, with
                // controlledValue "41", a stored 17 and a typed 20, the field definition becomes
                // "42" and both the record and the box get 42. A controlledValue that does not
                // parse counts from 0, so 1 is issued.
                if (field.isControlled && fieldData.surfaceFieldValueNum != value)
                {
                  int controlledValue = 0;
                  Int32.TryParse(field.controlledValue, out controlledValue);
                  controlledValue += 1;
                  field.controlledValue = controlledValue.ToString();

                  // The incremented counter is written to the field definition at once, whether or
                  // not the rest of the save completes.
                  xData.UpdateTyped("recId", field.recId.ToString(), typeof(oSurfaceField), field, "pal_", false);
                  fieldData.surfaceFieldValueNum = controlledValue;
                  textIDNumberBox.Text = controlledValue.ToString();
                }
                else
                  fieldData.surfaceFieldValueNum = value;

                // When the controlled counter was used, this records the issued value, not the
                // typed one.
                if (field.surfaceFieldName == "PatientInformation_PatientDetails_PatientNumber")
                  patientNumber = fieldData.surfaceFieldValueNum.ToString();
              }
            }
            else
            {
              // This repeats the outer else condition, so it always holds here.
              if (field.surfaceFieldName == "ParentSurfaceItemId")
              {
                // Only an unsaved item gets a parent id written. A saved item keeps whatever is
                // stored.
                if (_surfaceItem.recId <= 0)
                {
                  // If parent surfaceitem is 0, create a parent surface item starter, pass through params to accommodate
                  // post save event
                  int parentSurfaceItemId = 0;
                  // A starter parent is created only for a child surface with no known parent
                  // item. Otherwise the known ParentSurfaceItemId is used, even if it is 0.
                  if (ParentSurfaceItemId == 0 && IsChildSurface)
                  {
	                  // IsChildSurface is already true in this branch, so this throws whenever
	                  // ParentSurfaceId is 0, and the catch handles it.
	                  if (this.IsChildSurface && this.ParentSurfaceId == 0)
	                    throw new Exception("The parent surface Id for the child surface " + SurfaceApp.name + " is 0.");

                    int createdBy = 0;
                    // createdBy stays 0 when there is no user in the session.
                    if (utils.verifySession("user"))
                      createdBy = ((oUser)Session["user"]).recId;

                    oSurfaceItem surfaceItemParent = new oSurfaceItem();
                    surfaceItemParent.createdBy = createdBy;
                    surfaceItemParent.dateCreated = DateTime.Now;
                    // The starter parent is saved inactive. It only reserves an id for the child
                    // to reference.
                    surfaceItemParent.isActive = false;
                    surfaceItemParent.isDeleted = false;
                    surfaceItemParent.surfaceId = ParentSurfaceId;
                    // SaveTyped returns the new record's id, which becomes the parent id.
                    surfaceItemParent.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), surfaceItemParent, "pal_", false);
                    parentSurfaceItemId = surfaceItemParent.recId;

                    // Storing the id on the control means any later pass uses this parent instead
                    // of creating another. The ref flag tells the caller a parent was created.
                    ParentSurfaceItemId = parentSurfaceItemId;
                    createParentSurfaceItem = true;
                  }
                  else
                  {
                    parentSurfaceItemId = this.ParentSurfaceItemId;
                  }
                  fieldData.surfaceFieldValueNum = parentSurfaceItemId;
                }
              }
            }
					} 
          break;

          #endregion ID Number

          #region Number

					case pNums.FieldType.Number:
          TextBox textNumberBox = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
					if (textNumberBox != null)
          {
            // Under the STUD-1 setup, fields whose display text starts this way are computed by a
            // stored procedure, and the typed value is ignored.
            if (handler.ReturnSetup(false).code == "STUD-1" && field.surfaceFieldDisplay.StartsWith("Portion of Total Monthly Income"))
            {
              // With no SurfaceAppItemId nothing is assigned, so the record keeps its stored or
              // default decimal.
              if (SurfaceAppItemId != 0)
              {
                List<oDynamicParam> paramList = new List<oDynamicParam>();
                oDynamicParam oDynamicParam = new oDynamicParam();
                oDynamicParam.paramDisplayName = "surfaceId";
                oDynamicParam.paramObject = _surfaceItem.surfaceId;
                paramList.Add(oDynamicParam);
                oDynamicParam = new oDynamicParam();
                oDynamicParam.paramDisplayName = "surfaceItemId";
                oDynamicParam.paramObject = SurfaceAppItemId;
                paramList.Add(oDynamicParam);
                oDynamicParam = new oDynamicParam();
                oDynamicParam.paramDisplayName = "option";
                // "Primary" is tested first, so a display containing both words sends "Primary". A
                // display containing neither sends an empty string.
                oDynamicParam.paramObject = field.surfaceFieldDisplay.Contains("Primary") ? "Primary" : field.surfaceFieldDisplay.Contains("Member") ? "Member" : "";
                paramList.Add(oDynamicParam);
                DataTable dataResult = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_CalculatePortionOfTotalMonthlyIncome", paramList, "pal_", false);
                decimal monthlyIncome = 0;
                if (dataResult != null && dataResult.Rows.Count > 0)
                {
                  // The formatted result is shown and then parsed back for storage. If it does not
                  // parse, 0 is stored.
                  textNumberBox.Text = framework_library.utils.returnFormattedDecimal(dataResult.Rows[0][0].ToString(), false);
                  Decimal.TryParse(textNumberBox.Text, out monthlyIncome);
                }
                fieldData.surfaceFieldValueDecimal = monthlyIncome;
              }
            }
            else if (field.actionType == (int)pNums.ActionType.Aggregation && field.action == sumAction.recId)
            {
              int actionVal = 0;
              if (Int32.TryParse(field.actionValue, out actionVal))
                fieldData.surfaceFieldValueDecimal = framework_business.xData.GetSurfaceAggregationSum(actionVal, field.actionSource, _surfaceItem.recId, false);
            }
            else if (field.actionType == (int)pNums.ActionType.Calculation && field.action == divideAction.recId)
            {
              decimal? value1 = null;
              decimal? value2 = null;
              foreach (oSurfaceField surfaceField in surfaceFields)
              {
                int val = 0;
                // actionValue is parsed again on every pass but always gives the same id.
                Int32.TryParse(field.actionValue, out val);
                decimal val2;
                if (surfaceField.recId == field.actionSource)
                {
                  pNums.FieldType ftLookupAction = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), surfaceField.surfaceFieldTypeId);
                  switch (ftLookupAction)
                  {
                    case pNums.FieldType.TextBox: 
                      TextBox txtLookupSource = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                      if (txtLookupSource != null && decimal.TryParse(txtLookupSource.Text, out val2))
                        value1 = val2;
                      else
                      {
                        // An unreadable numerator leaves value1 null and moves on to the next
                        // field.
                        continue;
                      }
                      break;
                    case pNums.FieldType.IDNumber:
                    case pNums.FieldType.Number:
                      TextBox txtLookupSourceFloat = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                      if (txtLookupSourceFloat != null && decimal.TryParse(txtLookupSourceFloat.Text, out val2))
                        value1 = val2;
                      else
                      {
                        continue;
                      }
                      break;
                  }
                }
                else if(val > 0 && surfaceField.recId == val)
                {
                  pNums.FieldType ftLookupAction = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), surfaceField.surfaceFieldTypeId);
                  switch (ftLookupAction)
                  {
                    case pNums.FieldType.TextBox:
                      TextBox txtLookupSource2 = (TextBox) pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                      if (txtLookupSource2 != null && decimal.TryParse(txtLookupSource2.Text, out val2)) 
                        value2 = val2;
                      else
                      {
                        continue;
                      }
                      break;
                    case pNums.FieldType.IDNumber:
                    case pNums.FieldType.Number:
                      TextBox txtLookupSourceFloat2 = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                      if (txtLookupSourceFloat2 != null && decimal.TryParse(txtLookupSourceFloat2.Text, out val2))
                        value2 = val2;
                      break;
                  }
                }
              }
              if (value1.HasValue && value2.HasValue)
              {
                // Dividing by zero is avoided by storing 0 instead.
                if (value2 != 0)
                  fieldData.surfaceFieldValueDecimal = value1.Value / value2.Value;
                else
                  fieldData.surfaceFieldValueDecimal = 0;
              }
              else
              {
                fieldData.surfaceFieldValueDecimal = 0;
              }
            }
            else
            {
              // A plain number field stores the parsed text. Text that does not parse stores 0.
              decimal numberValue = 0;
              decimal.TryParse(textNumberBox.Text, out numberValue);
              fieldData.surfaceFieldValueDecimal = numberValue;
            }
					} 
          break;

          #endregion Number

          #region Combobox

					case pNums.FieldType.Combobox:
          DropDownList comboBox = (DropDownList) pnlSurfaceForm.FindControl(field.surfaceFieldName);
					if (comboBox != null)
          {
            // Under the STUD-1 setup, Email combos in the DeviceManagement and Mentorship apps
            // store the selected text and leave the switch early. The record is still added after
            // the switch.
            if (handler.ReturnSetup(false).code == "STUD-1")
            {
              if ((SurfaceApp.name == "DeviceManagement" || SurfaceApp.name.StartsWith("Mentorship")) && field.surfaceFieldName.EndsWith("Email"))
              {
                if (comboBox.SelectedItem != null && comboBox.SelectedValue != "0")
                  fieldData.surfaceFieldValueChar = comboBox.SelectedItem.Text;
                else
                  fieldData.surfaceFieldValueChar = "";
                break;
              }
            }
            // A relational combo stores text: the display text for oSurface, the selected value
            // otherwise.
            if (field.relationalObject.Length > 0 && field.relationalObject != "0")
            {

              // When nothing is selected, the condition fails and the else branch stores
              // SelectedValue, which is an empty string with no selection.
              if (field.relationalObject == "oSurface" && comboBox.SelectedItem != null)
              {
                if (comboBox.SelectedItem.Value == "0")
                  fieldData.surfaceFieldValueChar = "";
                else
                  fieldData.surfaceFieldValueChar = comboBox.SelectedItem.Text;
              }
              else
                fieldData.surfaceFieldValueChar = comboBox.SelectedValue;
            }
            else
            {
              // A non-relational combo stores the selected value as a lookup id. A non-numeric
              // value gives 0.
              int comboboxId = 0;
              Int32.TryParse(comboBox.SelectedValue, out comboboxId);
              fieldData.surfaceFieldLookupID = comboboxId;

              // In the Profiles app, a _Status combo with no selection falls back to the value of
              // the item whose text is Applicant. Once a check succeeds, comboboxId holds that
              // value, so the following identical checks pass again only when that value is itself
              // 0.
              if (SurfaceApp.name == "Profiles" && field.surfaceFieldName.EndsWith("_Status") && comboboxId == 0 && comboBox.Items.FindByText("Applicant") != null &&
                Int32.TryParse(comboBox.Items.FindByText("Applicant").Value, out comboboxId))
              {
                fieldData.surfaceFieldLookupID = comboboxId;
              }
              if (SurfaceApp.name == "Profiles" && field.surfaceFieldName.EndsWith("_Status") && comboboxId == 0 && comboBox.Items.FindByText("Applicant") != null &&
                  Int32.TryParse(comboBox.Items.FindByText("Applicant").Value, out comboboxId))
              {
                fieldData.surfaceFieldLookupID = comboboxId;
              }
              if (SurfaceApp.name == "Profiles" && field.surfaceFieldName.EndsWith("_Status") && comboboxId == 0 && comboBox.Items.FindByText("Applicant") != null &&
                  Int32.TryParse(comboBox.Items.FindByText("Applicant").Value, out comboboxId))
              {
                fieldData.surfaceFieldLookupID = comboboxId;
              }
              if (SurfaceApp.name == "Profiles" && field.surfaceFieldName.EndsWith("_Status") && comboboxId == 0 && comboBox.Items.FindByText("Applicant") != null &&
                  Int32.TryParse(comboBox.Items.FindByText("Applicant").Value, out comboboxId))
              {
                fieldData.surfaceFieldLookupID = comboboxId;
              }
              
              // A companion box named "reason" plus the field name supplies free text that is
              // stored next to the lookup id.
              TextBox textBoxReason = (TextBox) pnlSurfaceForm.FindControl("reason" + field.surfaceFieldName);
              if (textBoxReason != null)
                fieldData.surfaceFieldValueChar = textBoxReason.Text;
            }
          }
          break;

          #endregion Combobox

          #region Listbox

          case pNums.FieldType.Listbox:
          ListBox listBox = (ListBox) pnlSurfaceForm.FindControl(field.surfaceFieldName);
					if (listBox != null)
					{
							// Selected values are joined with commas, for example "3,7". With
							// nothing selected, an empty string is stored.
							string valuesSelected = string.Empty;
							foreach (ListItem li in listBox.Items)
									if (li.Selected)
											if (valuesSelected == string.Empty)
													valuesSelected = li.Value;
											else
													valuesSelected = valuesSelected + "," + li.Value;

							fieldData.surfaceFieldValueChar = valuesSelected;
					} 
          break;

          #endregion Listbox

          #region DateField

					case pNums.FieldType.DateField:
          TextBox fieldTextBox = (TextBox) pnlSurfaceForm.FindControl(field.surfaceFieldName);
					if (fieldTextBox != null)
          {
            // Empty text assigns nothing, so the record keeps its stored or default date.
            if (fieldTextBox.Text != string.Empty)
            {
              // A year-only field gets month and day added, for example "2019" is parsed as
              // "2019/01/01".
              if(field.surfaceDateTypeId == pNums.SurfaceDateType.Year) // year
                fieldData.surfaceFieldValueDate = utils.formatStringToDate(fieldTextBox.Text + "/01/01");
              else
                fieldData.surfaceFieldValueDate = utils.formatStringToDate(fieldTextBox.Text);
            }

            // The raw text is captured for the email even when it is empty.
            if (field.surfaceFieldName == "PatientInformation_PatientDetails_RegistrationDate")
              patientRegistrationDate = fieldTextBox.Text;
          }
          break;

          #endregion DateField

          #region Checkbox

					case pNums.FieldType.Checkbox:
					CheckBox checkBox = (CheckBox) pnlSurfaceForm.FindControl(field.surfaceFieldName);
					if (checkBox != null)
					{
            if (field.surfaceFieldName == "PatientInformation_PatientDetails_EmailSent")
            {
              // mailSent records whether the notice had already gone out before this save. The box
              // and its stored value are set from the send result after the loop.
              mailSent = checkBox.Checked;
              emailSentCheckBox = checkBox;
              emailSentFieldData = fieldData;
            }

            // Every checkbox, including the email-sent one, stores its posted state here. The
            // email-sent value may be overwritten after the loop.
            fieldData.surfaceFieldValueBool = checkBox.Checked;
					} 
          break;

          #endregion Checkbox

          #region Radio Button List

          case pNums.FieldType.RadioButtonList:
          RadioButtonList radioButtonList = (RadioButtonList) pnlSurfaceForm.FindControl(field.surfaceFieldName);
					if (radioButtonList != null)
          {
            // A custom-source list stores the selected value as text. Otherwise it stores a lookup
            // id plus optional reason text, as combos do.
            if (field.isCustomSource)
            {
              fieldData.surfaceFieldValueChar = radioButtonList.SelectedValue;
            }
            else
            {
              int radioBtnSelVal = 0;
              Int32.TryParse(radioButtonList.SelectedValue, out radioBtnSelVal);
              fieldData.surfaceFieldLookupID = radioBtnSelVal;

              TextBox radioTextBoxReason = (TextBox)pnlSurfaceForm.FindControl("reason" + field.surfaceFieldName);
              if (radioTextBoxReason != null)
                fieldData.surfaceFieldValueChar = radioTextBoxReason.Text;
            }
          }
          break;

          #endregion Radio Button List

          #region Email

          // The email text is stored as typed, without checks.
          case pNums.FieldType.Email:
          TextBox textTextBox = (TextBox) pnlSurfaceForm.FindControl(field.surfaceFieldName);
					if (textTextBox != null)
						fieldData.surfaceFieldValueChar = textTextBox.Text;
 				  break;
          
          #endregion Email

          #region Lookup

					case pNums.FieldType.Lookup:
          // Cleared first, so any branch below that does not set text leaves an empty string in
          // place of the stored text.
          fieldData.surfaceFieldValueChar = "";
          TextBox textLookupBox = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
					if (textLookupBox != null)
          {
            // The divide result is stored as text. A Number-type numerator is formatted as a
            // decimal; any other type is rounded to a whole number. For 10 / 4 with a TextBox
            // numerator, Decimal.Round rounds 2.5 to even, giving "2".
            if (field.actionType == (int)pNums.ActionType.Calculation && field.action == divideAction.recId)
            {
              decimal? value1 = null;
              decimal? value2 = null;
              bool isValue1Currency = false;
              foreach (oSurfaceField lSurfaceField in surfaceFields)
              {
                int val = 0;
                Int32.TryParse(field.actionValue, out val);
                decimal val2;
                // Unlike the Number case, an unreadable numerator does not skip ahead, but value1
                // stays null, so the result is empty.
                if (lSurfaceField.recId == field.actionSource)
                {
                  pNums.FieldType ftLookupAction = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), lSurfaceField.surfaceFieldTypeId);
                  switch (ftLookupAction)
                  {
                    case pNums.FieldType.TextBox:
                      TextBox txtLookupSource = (TextBox)pnlSurfaceForm.FindControl(lSurfaceField.surfaceFieldName);
                      if (txtLookupSource != null && decimal.TryParse(txtLookupSource.Text, out val2))
                        value1 = val2;
                      break;
                    case pNums.FieldType.IDNumber:
                    case pNums.FieldType.Number:
                      TextBox txtLookupSourceFloat = (TextBox)pnlSurfaceForm.FindControl(lSurfaceField.surfaceFieldName);
                      if (txtLookupSourceFloat != null && decimal.TryParse(txtLookupSourceFloat.Text, out val2))
                        value1 = val2;
                      break;
                  }
                  // The formatting choice depends only on the numerator field's type, not on
                  // whether it parsed.
                  if (lSurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.Number)
                    isValue1Currency = true;
                }
                else if (val > 0 && lSurfaceField.recId == val)
                {
                  pNums.FieldType ftLookupAction = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), lSurfaceField.surfaceFieldTypeId);
                  switch (ftLookupAction)
                  {
                    case pNums.FieldType.TextBox: 
                      TextBox txtLookupSource2 = (TextBox)pnlSurfaceForm.FindControl(lSurfaceField.surfaceFieldName);
                      if (txtLookupSource2 != null && decimal.TryParse(txtLookupSource2.Text, out val2))
                        value2 = val2;
                      else
                      {
                        continue;
                      }
                      break;
                    case pNums.FieldType.IDNumber:
                    case pNums.FieldType.Number:
                      TextBox txtLookupSourceFloat2 = (TextBox)pnlSurfaceForm.FindControl(lSurfaceField.surfaceFieldName);
                      if (txtLookupSourceFloat2 != null && decimal.TryParse(txtLookupSourceFloat2.Text, out val2))
                        value2 = val2;
                      break;
                  }
                }
              }
              if (value1.HasValue && value2.HasValue)
              {
                // A zero divisor stores empty text and leaves the box as it was.
                if (value2 != 0)
                {
                  if (isValue1Currency)
                    fieldData.surfaceFieldValueChar = framework_library.utils.returnFormattedDecimal((value1/value2).ToString(), false);
                  else
                    fieldData.surfaceFieldValueChar = Decimal.Round(value1.Value / value2.Value,0).ToString();
                  textLookupBox.Text = fieldData.surfaceFieldValueChar;
                }
                else
                {
                  fieldData.surfaceFieldValueChar = "";
                }
              }
              else
              {
                fieldData.surfaceFieldValueChar = "";
              }
            }
            else if (field.actionType == (int)pNums.ActionType.Calculation && field.action == lookupAction.recId)
            {
              // Finds the source field by actionSource, parses its text and maps the number
              // through CalculateLookup.
              decimal value = 0;
              bool parsed = false;
              foreach (oSurfaceField lookupfield in surfaceFields)
              {
                if (lookupfield.recId == field.actionSource)
                {
                  TextBox txtLookupSource = (TextBox)pnlSurfaceForm.FindControl(lookupfield.surfaceFieldName);
                  // A source field that is missing from the page leaves parsed false, so nothing is
                  // computed and the stored value stays empty.
                  if (txtLookupSource == null)
                    break;
                  parsed = decimal.TryParse(txtLookupSource.Text, out value);
                  break;
                }
              }
              if (parsed)
              {
                // The mapped text is stored and echoed back into the box.
                fieldData.surfaceFieldValueChar = CalculateLookup(field,value);
                textLookupBox.Text = fieldData.surfaceFieldValueChar;
              }
            }
            else if (field.actionType == (int)pNums.ActionType.Aggregation && field.action == sumAction.recId)
            {
              int actionVal = 0;
              if(Int32.TryParse(field.actionValue,out actionVal))
                fieldData.surfaceFieldValueDecimal = framework_business.xData.GetSurfaceAggregationSum(actionVal, field.actionSource, _surfaceItem.recId, false);
            }
            else
            {
              // Numeric text goes to the decimal value with empty text. Anything else is kept as
              // text.
              decimal decimalValue;
              if (decimal.TryParse(textLookupBox.Text, out decimalValue))
                fieldData.surfaceFieldValueDecimal = decimalValue;
              else
                fieldData.surfaceFieldValueChar = textLookupBox.Text;

              // For GenerateCode fields, the code shown is also kept in the session under
              // surfaceCodeUsed.
              if (field.actionType == (int)pNums.ActionType.GenerateCode)
                Session["surfaceCodeUsed"] = textLookupBox.Text;
            }
					}
 				  break;
                    
          #endregion Lookup

          #region Phone Number

          // Up to six boxes named with suffixes 1 to 6 are serialized into one string as
          // "~n~value~|~" segments. A missing box adds a bare "~|~" so the later segments keep
          // their positions.
          case pNums.FieldType.PhoneNumber:
          TextBox textPhoneNumber1 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "1");
          TextBox textPhoneNumber2 = null;
          DropDownList dropDownPhoneNumber2 = null;
          // Under the STUD-1 setup, part 2 is a drop-down with suffix 2dd, and its selected value
          // is stored.
          if (handler.ReturnSetup(false).code == "STUD-1")
            dropDownPhoneNumber2 = (DropDownList)pnlSurfaceForm.FindControl(field.surfaceFieldName + "2dd");
          else
            textPhoneNumber2 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "2");
          TextBox textPhoneNumber3 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "3");
          TextBox textPhoneNumber4 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "4");
          TextBox textPhoneNumber5 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "5");
          TextBox textPhoneNumber6 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "6");
          string phoneNumberData = string.Empty;
          // For example, boxes 1 and 2 holding 11 and 22, with boxes 3 to 6 missing, build
          // "~1~11~|~~2~22~|~~|~~|~~|~".
          if (textPhoneNumber1 != null) phoneNumberData += "~1~" + textPhoneNumber1.Text + "~|~"; else phoneNumberData += "~|~";
          if (handler.ReturnSetup(false).code == "STUD-1")
          {
            if (dropDownPhoneNumber2 != null) phoneNumberData += "~2~" + dropDownPhoneNumber2.SelectedValue + "~|~"; else phoneNumberData += "~|~";
          }
          else
          {
            if (textPhoneNumber2 != null) phoneNumberData += "~2~" + textPhoneNumber2.Text + "~|~"; else phoneNumberData += "~|~";
          }
          if (textPhoneNumber3 != null) phoneNumberData += "~3~" + textPhoneNumber3.Text + "~|~"; else phoneNumberData += "~|~";
          if (textPhoneNumber4 != null) phoneNumberData += "~4~" + textPhoneNumber4.Text + "~|~"; else phoneNumberData += "~|~";
          // An empty part 5 is stored as "South Africa".
          if (textPhoneNumber5 != null) { if (textPhoneNumber5.Text == string.Empty) phoneNumberData += "~5~South Africa~|~"; else phoneNumberData += "~5~" + textPhoneNumber5.Text + "~|~"; } else phoneNumberData += "~|~";
					if (textPhoneNumber6 != null) phoneNumberData += "~6~" + textPhoneNumber6.Text;
          // remove excessive trailing ~|~
          if (phoneNumberData.Length > 3 && phoneNumberData.Substring(phoneNumberData.Length - 3).Equals("~|~")) { phoneNumberData = phoneNumberData.Substring(0, phoneNumberData.Length - 3); }
          fieldData.surfaceFieldValueChar = phoneNumberData;
 				  break;
          
          #endregion Phone Number
					
          #region Check Box List

          case pNums.FieldType.CheckBoxList:
          // The alternate view writes "value~R~~|~" for each selected item only, for example
          // "4~R~~|~9~R~~|~". Unselected items write nothing.
          if (field.alternateView)
          {
              CheckBoxList cbl = (CheckBoxList)pnlSurfaceForm.FindControl(field.surfaceFieldName);
            if (cbl != null)
            {
              string valuesSelected = "";
              foreach (ListItem li in cbl.Items)
                if (li.Selected)
                  valuesSelected += li.Value + "~R~~|~";
              fieldData.surfaceFieldValueChar = valuesSelected;
            }
          }
          else
          {
            // The panel view writes one segment per checkbox, so positions are kept. An unchecked
            // box writes "~R~~|~". A checked box writes the ID text after its last underscore and
            // its companion "Text" box, for example "opt_5" with text "x" gives "5~R~x~|~".
            Panel panel = (Panel)pnlSurfaceForm.FindControl(field.surfaceFieldName);
            if (panel != null)
            {

              string valuesSelected = "";
              foreach (Control ctrl in panel.Controls)
              {
                // The exact type match skips controls derived from CheckBox, such as radio
                // buttons.
                if (ctrl.GetType() == typeof(CheckBox))
                {
                  CheckBox cb = (CheckBox)ctrl;
                  if (cb.Checked)
                  {
                    string controlId = "";
                    string value = "";
                    // A checked box whose ID has no underscore after its first character writes an
                    // empty id and value, the same as an unchecked box.
                    if (cb.ID.LastIndexOf("_") > 0)
                    {
                      controlId = cb.ID.Substring(cb.ID.LastIndexOf("_") + 1);
                      TextBox optionTextBox = (TextBox)cb.Parent.FindControl(cb.ID + "Text");
                      if (optionTextBox != null)
                        value += optionTextBox.Text;
                    }
                    valuesSelected += controlId + "~R~" + value + "~|~";
                  }
                  else
                    valuesSelected += "~R~~|~";
                }
              }
              fieldData.surfaceFieldValueChar = valuesSelected;
            }
          }
					break;

          #endregion Check Box List
		
          #region RadAsyncUpload
          // Each uploaded file is saved under a new GUID name in the temp folder, then resized
          // into upload/surface/<item id>/. With several files, only the last file's path stays in
          // the stored text.
          case pNums.FieldType.Images:
          RadAsyncUpload radUpload = (RadAsyncUpload)pnlSurfaceForm.FindControl(field.surfaceFieldName);
          if (radUpload != null)
          {
            int id = fieldData.surfaceItemId;
            if (radUpload.UploadedFiles.Count > 0)
            {
              foreach (UploadedFile file in radUpload.UploadedFiles)
              {
                // get extensions
                string ext = file.GetExtension();
                Guid tempGuid = Guid.NewGuid();
                string imageName = tempGuid.ToString() + ext;
                string tempPathFile = Server.MapPath(tempPath) + imageName;
                string actualPath = Server.MapPath("~/upload/surface/" + id.ToString() + "/");
                framework_library.utils.validateFolder(Server.MapPath(tempPath));
                framework_library.utils.validateFolder(actualPath);
                fieldData.surfaceFieldValueChar = id.ToString() + "/" + imageName;
                file.SaveAs(tempPathFile);
                framework_library.utils.ResizeImageMaxWidth(tempPathFile, actualPath, imageName, true, true, 800);
                // An unsaved item uses folder 0. Each file is recorded in the session as
                // "folder|name|fieldId", with entries joined by ";", so it can be linked once the
                // item exists.
                if (id == 0)
                {
                  if (utils.verifySession("SurfaceItemImagesNotLinked"))
                    Session["SurfaceItemImagesNotLinked"] = Session["SurfaceItemImagesNotLinked"] + ";" + actualPath.TrimEnd('/') + "|" + imageName + "|" + fieldData.surfaceFieldID;
                  else
                    Session["SurfaceItemImagesNotLinked"] = actualPath.TrimEnd('/') + "|" + imageName + "|" + fieldData.surfaceFieldID;
                }
                else
                {
                  // For a saved item, the preview div shows the new image at once.
                  HtmlGenericControl divImage = (HtmlGenericControl)pnlSurfaceForm.FindControl(field.surfaceFieldName + "Div");
                  if (divImage != null)
                  {
                    string virtualImageFilePath = "/upload/surface/" + id.ToString() + "/" + imageName;
                    divImage.Style.Add("background-image", "url(" + virtualImageFilePath + ")");
                  }
                }
              }
           }
          }
          break; 
        
          #endregion RadAsyncUpload

          #region BodyMap

          // The field's controlledValue holds the recId of a module. The module decides the
          // control type, and its objectName plus the field name gives the control's id. If
          // several modules match, the last one wins.
          case pNums.FieldType.ControlForm:

          // determine the control type from the module's id and then call the control's SaveControlData method
          string controlType = string.Empty;
          string controlName = string.Empty;
          foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", field.controlledValue, "", "pal_", false))
          {
            controlType = module.module;
            controlName = module.objectName + field.surfaceFieldName;
          }

          // special controls

          // BodyMap
          if (controlType == "BodyMap")
          {
            string surfaceItemId = fieldData.surfaceItemId.ToString();
            string surfaceFieldId = fieldData.surfaceFieldID.ToString();
            // The browser-side formSaveClick is queued with the item and field ids, which are 0
            // for an unsaved item. The key includes the field id so that several body maps each
            // register. fieldData is not changed here.
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "formSaveClick" + surfaceFieldId, "formSaveClick(" + surfaceItemId + "," + surfaceFieldId + ");", true);
          }
          else
          {
            // SaveControlData is bound at run time and fills fieldData by ref. A control without
            // that method throws, and the catch handles it.
            dynamic objectControl = this.FindControl(controlName);
            if (objectControl != null)
              objectControl.SaveControlData(ref fieldData);
          }
          break;

          #endregion BodyMap

        }

        // Every processed field is added, including those whose control was not found. Such
        // records carry only their ids and any stored values.
        surfaceData.Add(fieldData);
      }

		}

    // The registration email is sent only for user type 1 under the SHOU-1 setup, when it was not
    // already sent and an email address was captured. Otherwise mailSent keeps its earlier value.
    if (user.userType == 1 && (handler.ReturnSetup(false).code == "SHOU-1") && !mailSent && patientEmailAddress != string.Empty)
      mailSent = SendRegistrationEmail(patientFirstNames, patientSurname, patientEmailAddress, patientNumber, patientCellphoneNumber, patientRegistrationDate);
    // emailSentFieldData refers to the same object that was already added to surfaceData, so
    // setting it here changes the record that will be saved.
    if (emailSentFieldData != null)
    {
      emailSentCheckBox.Checked = mailSent;
      emailSentFieldData.surfaceFieldValueBool = mailSent;
    }

    // Link to user only if the applet form saves a user record - it is a parent form
		if (SurfaceApp.linkUser && user.userType == 1)
      _surfaceItem.userLink = user.recId;

    // Reached only when no duplicate stopped the loop and nothing threw.
    return true;
  }
  catch (Exception ex)
  {
    // The exception is logged with the method name and session user.
    exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
    // Passing false to Redirect does not end the response, so the return below still runs and the
    // caller sees false.
    Response.Redirect("/error", false);
    return false;
  }
  }

  #endregion
}
