/*
 * Turns the values posted in a surface form's dynamically built controls into one field-data
 * record per active, non-heading field of a surface item, and appends each record to the caller's
 * list. SaveSurfaceForm loads the field definitions, the item's stored field data and the
 * calculation and aggregation action definitions. It then walks the fields in sequence order,
 * starting each record from the stored row so that fields it cannot read keep their earlier
 * values. A switch on the field type fills in the value, which may be typed in, computed from
 * other controls, fetched by a stored procedure, or written by a child module control. After the
 * loop it may send a registration e-mail and sets the user link on the item; it returns false on a
 * duplicate value or on any exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Diagnostics;
using System.Reflection;
using framework_library;
using framework_business;
using Telerik.Web.UI;


public partial class controls_surface_custom_SubjectManagement_form : ISurfaceBase
{
	#region Private Methods

    /// <summary>
    /// Returns true when every field was read, false when a unique field holds a duplicate or an
    /// exception was handled. It adds to surfaceData in place: records added before an early false
    /// stay in the list. createParentSurfaceItem is set to true only when this call creates a new
    /// parent item for a child surface. _surfaceItem.recId of 0 marks an item not yet saved;
    /// several branches (lookup fields, parent creation, image linking) behave differently for it.
    /// </summary>
    private bool SaveSurfaceForm(ref oSurfaceItem _surfaceItem, ref ArrayList surfaceData, ref bool createParentSurfaceItem)
    {
        // Any exception, including the one thrown for a child surface whose parent surface id is
        // 0, is logged by the catch block, which then sends the browser to the error page.
        try
        {
            // The custom add-on runs on the item before any field is read, so whatever it changes
            // on _surfaceItem is seen by the rest of the save.
            PerformCustomSaveAddOn(_surfaceItem);
            oUser user = handler.ReturnUser();
            // Field definitions of this surface, ordered by their sequence column; this order
            // decides the order of records in surfaceData.
            ArrayList theFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", _surfaceItem.surfaceId.ToString(), "sequence", "pal_", false);
        	// All stored data rows for this surface and item, matched on both ids. For a new item
        	// (recId 0) this is expected to hold no rows, so every record below starts out blank.
        	DataTable surfaceDataTable = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId.ToString() + "," + _surfaceItem.recId.ToString(), "recId", "pal_", false);
			DataTable surfaceFieldTable = new DataTable();
	
			// Clone copies only the column schema, giving an empty table with the same shape into
			// which each field's own rows are copied in the loop.
			surfaceFieldTable = surfaceDataTable.Clone();

            oSurfaceAction actionDiv = new oSurfaceAction();
            // Lookup
            oSurfaceAction actionLookup = new oSurfaceAction();
            //Lookup Field
            oSurfaceAction actionLookupField = new oSurfaceAction();
             //Sum
            oSurfaceAction actionSum = new oSurfaceAction();
            // Every action definition is loaded and matched by type and name. When several match
            // the same kind, the last one read wins. Fields point at an action by its recId, so
            // these four objects are only used for their recId in later comparisons.
            ArrayList surfaceActions = xData.GetTypedCollection("recId", typeof(oSurfaceAction), "", "pal_", false);
            foreach (oSurfaceAction action in surfaceActions)
            {
                if (action.actionType == (int)pNums.ActionType.Calculation)
                {
                    if (action.action == "Divide")
                        actionDiv = action;
                    else if (action.action == "Lookup")
                        actionLookup = action;
                    else if (action.action == "Lookup Field")
                        actionLookupField = action;
                }
                else if (action.actionType == (int)pNums.ActionType.Aggregation && action.action == "Sum")
                {
                    actionSum = action;
                }
            }
         
            // Patient details are gathered while fields are read, for the registration e-mail sent
            // after the loop; each stays empty unless its named field is on the form.
            string patientFirstNames = "";
            string patientSurname = "";
            string patientEmail = "";
            string patientMobile = "";
            string patientRegistrationDate = "";
            string patientNumber = "";
            // Keeps the record and checkbox of the e-mail-sent field so both can be set to the
            // final send result after the loop.
            oSurfaceFieldData emailSentData = null;
            CheckBox emailSentChk = null;
            
            foreach (oSurfaceField surfaceField in theFields)
            {
                // Heading types carry no value and inactive fields are not saved, so neither
                // produces a record.
                if ((pNums.FieldType)surfaceField.surfaceFieldTypeId != pNums.FieldType.RadModelHeading && (pNums.FieldType)surfaceField.surfaceFieldTypeId != pNums.FieldType.Heading && surfaceField.isActive)
                {
                
                        // The record starts as a blank object and is replaced by the first stored
                        // row for this field, if one exists. Fields whose control is missing
                        // therefore still produce a record carrying their stored (or blank) value.
                        oSurfaceFieldData surfaceResult = new oSurfaceFieldData();
                        // The shared scratch table is emptied for each field so rows from the
                        // previous field are not picked up.
                        surfaceFieldTable.Clear();
                        // Filters the stored rows to this field. surfaceFieldId is read as text
                        // and parsed, so a value in that column that is not an integer throws and
                        // ends the save in the catch block.
                        surfaceDataTable.AsEnumerable().Where(row => int.Parse(row["surfaceFieldId"].ToString()) == surfaceField.recId).CopyToDataTable(surfaceFieldTable, LoadOption.OverwriteChanges);
                        foreach (oSurfaceFieldData obj in utils.ConvertDataTableToList(surfaceFieldTable, typeof(oSurfaceFieldData)))
                        {
                            // Only the first matching row is used; any further rows for the same
                            // field are ignored.
                            surfaceResult = obj;
                            break;
                        }
                        // The ids are set again in every case so a new blank record is tied to
                        // this field, surface and item.
                        surfaceResult.surfaceFieldID = surfaceField.recId;
                        surfaceResult.surfaceId = _surfaceItem.surfaceId;
                        surfaceResult.surfaceItemId = _surfaceItem.recId;


                        // Switch Section
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), surfaceField.surfaceFieldTypeId))
                        {
                            case pNums.FieldType.Text:
                                // Text fields: either filled by a Lookup Field action or taken
                                // from the text box, with a uniqueness check on plain entry.
                                TextBox txt = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);

                                if (txt != null)
                                {
                                    #region Lookup Field

                                    // A Lookup Field action replaces whatever was typed with a
                                    // value fetched by a stored procedure, so the text box is
                                    // overwritten and shows the fetched value.
                                    if (surfaceField.actionType == (int)pNums.ActionType.Calculation
                        && surfaceField.action == actionLookupField.recId)
                                    {

                                        string saveText = "";
                                        // Only a not-yet-saved item (recId 0) sends the current
                                        // on-screen value of the source field. For a saved item
                                        // saveText stays empty, and the procedure gets only the
                                        // field and item ids.
                                        if (_surfaceItem.recId == 0)
                                        {
                                            
                                            // actionSource holds the recId of the source field;
                                            // the query is by recId, so normally one definition
                                            // comes back.
                                            foreach (oSurfaceField lookUpField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", surfaceField.actionSource.ToString(), "", "pal_", false))
                                            {
                                                if ((pNums.FieldType)lookUpField.surfaceFieldTypeId == pNums.FieldType.Text)
                                                {
                                                    //Find the Text box control
                                                    TextBox txtBox = (TextBox)pnlSurfaceForm.FindControl(lookUpField.surfaceFieldName);

                                                    if (txtBox != null)
                                                    {
                                                        saveText = txtBox.Text;
                                                    }
                                                }
                                                else if ((pNums.FieldType)lookUpField.surfaceFieldTypeId == pNums.FieldType.DropDown)
                                                {
                                                    DropDownList sourceDropDown = (DropDownList)pnlSurfaceForm.FindControl(lookUpField.surfaceFieldName);

                                                    // A drop-down whose selected value is "0" counts as
                                                    // no selection and leaves saveText empty. Otherwise
                                                    // the visible text is sent, not the value.
                                                    if (sourceDropDown != null && sourceDropDown.SelectedItem != null && sourceDropDown.SelectedItem.Value != "0")
                                                    {
                                                        saveText = sourceDropDown.SelectedItem.Text;
                                                    }
                                                }
                                            }
                                        }
                                        // Parameters are matched by name to the procedure's own
                                        // parameter names, so these three names must stay as they
                                        // are.
                                        List<oDynamicParam> dynParam = new List<oDynamicParam>();

                                        oDynamicParam surfaceFieldId = new oDynamicParam();
                                        surfaceFieldId.paramDisplayName = "surfaceFieldId";
                                        surfaceFieldId.paramObject = surfaceField.recId;
                                        dynParam.Add(surfaceFieldId);

                                        oDynamicParam surfaceItemId = new oDynamicParam();
                                        surfaceItemId.paramDisplayName = "surfaceItemId";
                                        surfaceItemId.paramObject = _surfaceItem.recId;
                                        dynParam.Add(surfaceItemId);

                                        oDynamicParam unsavedItemValueToMatch = new oDynamicParam();
                                        unsavedItemValueToMatch.paramDisplayName = "unsavedItemValueToMatch";
                                        unsavedItemValueToMatch.paramObject = saveText;
                                        dynParam.Add(unsavedItemValueToMatch);

                                        DataTable lookResult = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", dynParam, "pal_", false);
                                        
                                        // The first column of the first row is the looked-up
                                        // value. With no row, the field is blanked both on screen
                                        // and in the record.
                                        if (lookResult != null && lookResult.Rows.Count > 0)
                                        {
                                            txt.Text = lookResult.Rows[0][0].ToString();
                                            surfaceResult.surfaceFieldValueChar = txt.Text;
                                        }
                                        else
                                        {
                                            txt.Text = "";
                                            surfaceResult.surfaceFieldValueChar = "";
                                        }

                                    }
                                    else
                                    {
                                        // The duplicate check on text runs only while the item is
                                        // active. A duplicate aborts the whole save with false,
                                        // leaving earlier records in surfaceData.
                                        if (surfaceField.isUnique)
                                        {
                                            string duplicateValue = txt.Text;
                                            if (_surfaceItem.isActive && IsDuplicate(surfaceResult.surfaceItemId, surfaceField, duplicateValue, false))
                                            {
                                                return false;
                                            }
                                        }                                       
                                        surfaceResult.surfaceFieldValueChar = txt.Text;

                                        // These exact field names mark the patient details used
                                        // for the registration e-mail; other fields are stored but
                                        // not captured.
                                        if (surfaceField.surfaceFieldName == "PatientInformation_PatientDetails_FirstNames")
                                            patientFirstNames = txt.Text;
                                        if (surfaceField.surfaceFieldName == "PatientInformation_PatientDetails_Surname")
                                            patientSurname = txt.Text;
                                        if (surfaceField.surfaceFieldName == "PatientInformation_PatientDetails_EmailAddress")
                                            patientEmail = txt.Text;
                                        if (surfaceField.surfaceFieldName == "PatientInformation_PatientDetails_MobileNumber")
                                            patientMobile = txt.Text;

                                    }
                                    #endregion
                                }
                                break;

                            case pNums.FieldType.NumericalValue:
                                // Numerical fields: ParentSurfaceItemId is handled apart from all
                                // others, which are summed, checked for uniqueness, numbered by a
                                // counter, or parsed from the text box.
                                TextBox txtNum = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);

                                if (txtNum != null)
                                {
                                    if (surfaceField.surfaceFieldName != "ParentSurfaceItemId")
                                    {
                                        #region Sum
                                        // For a Sum aggregation, actionValue names the source
                                        // surface and actionSource the field summed there. The sum
                                        // is scoped to this item's recId.
                                        if (surfaceField.actionType == (int)pNums.ActionType.Aggregation
                                            && surfaceField.action == actionSum.recId)
                                        {
                                            int sourceSurfaceId = 0;

                                            // actionValue must parse as an int surface id; if it
                                            // does not, the field keeps its previous value.
                                            if (int.TryParse(surfaceField.actionValue, out sourceSurfaceId))
                                            {
                                                // The decimal sum is cut toward zero and stored as
                                                // an int. For example a sum of 12.75 becomes 12 and
                                                // -3.9 becomes -3; a sum too large for an int fails
                                                // the parse and is stored as 0.
                                                decimal getSum = xData.GetSurfaceAggregationSum(sourceSurfaceId, surfaceField.actionSource, _surfaceItem.recId);

                                                int intVal = 0;
                                                Decimal myDecimal = Math.Truncate(getSum);
                                                if (!int.TryParse(myDecimal.ToString(), out intVal))
                                                    intVal = 0;
                                                surfaceResult.surfaceFieldValueNum = intVal;
                                            }

                                        }
                                        #endregion
                                        else
                                        {
                                            // Unlike the text case, the numeric uniqueness check
                                            // runs whether or not the item is active, and passes
                                            // true as the last argument.
                                            if (surfaceField.isUnique)
                                            {
                                                string duplicateValue = txtNum.Text;
                                                if (IsDuplicate(surfaceResult.surfaceItemId, surfaceField, duplicateValue, true))
                                                {
                                                    return false;
                                                }
                                            }
                                            int intValue = 0;
                                            // Text that is empty or not an integer is taken as 0.
                                            int.TryParse(txtNum.Text, out intValue);
                                            // A controlled field takes the next number from a
                                            // counter kept on the field definition whenever the
                                            // posted number differs from the stored one. For
                                            // example controlledValue "57" becomes 58, which is
                                            // saved on the definition, stored in the record and
                                            // written back to the text box. If the posted number
                                            // equals the stored one, the counter is left alone. An
                                            // unparsable counter counts as 0, so the first number
                                            // given is 1.
                                            if (surfaceField.isControlled && surfaceResult.surfaceFieldValueNum != intValue)
                                            {
                                                int lastVal = 0;
                                                int.TryParse(surfaceField.controlledValue, out lastVal);
                                                lastVal++;
                                                surfaceField.controlledValue = lastVal.ToString();
                                                // The raised counter is saved on the field
                                                // definition at once, before the item's data, so the
                                                // number is used up even if the save stops later.
                                                xData.UpdateTyped("recId", surfaceField.recId.ToString(), typeof(oSurfaceField), surfaceField, "pal_", false);

                                                surfaceResult.surfaceFieldValueNum = lastVal;
                                                txtNum.Text = lastVal.ToString();
                                            }
                                            else
                                            {
                                                surfaceResult.surfaceFieldValueNum = intValue;
                                            }


                                            // The number that is stored is sent, including a
                                            // controlled number assigned above.
                                            if (surfaceField.surfaceFieldName == "PatientInformation_PatientDetails_PatientNumber")
                                                patientNumber = surfaceResult.surfaceFieldValueNum.ToString();
                                        }
                                    }
                                    else
                                    {
                                        // The parent link is set only on a new item (recId 0 or
                                        // below); for a saved item the loaded value is kept.
                                        if (surfaceField.surfaceFieldName == "ParentSurfaceItemId" && _surfaceItem.recId <= 0)
                                        {
                                            int parentItemId = 0;
                                            // A child surface with no parent item yet gets a new
                                            // parent item created here. For any other surface the
                                            // current ParentSurfaceItemId is used as is, and that
                                            // may be 0.
                                            if (this.ParentSurfaceItemId == 0 && IsChildSurface)
                                            {
                                                // A child surface must know its parent surface; a 0
                                                // id throws, and the catch block logs it and returns
                                                // false.
                                                if (this.IsChildSurface && this.ParentSurfaceId == 0)
                                                    throw new Exception("The parent surface Id for the child surface " + SurfaceApp.name + " is 0.");

                                                int userId = 0;
                                                // The creator is the session user when there is one;
                                                // otherwise createdBy stays 0.
                                                if (utils.verifySession("user"))
                                                    userId = ((oUser)Session["user"]).recId;

                                                oSurfaceItem surfaceItem = new oSurfaceItem();
                                                surfaceItem.createdBy = userId;
                                                surfaceItem.dateCreated = DateTime.Now;
                                                // The new parent item is saved inactive and not
                                                // deleted. Its new recId is kept on the control and
                                                // createParentSurfaceItem tells the caller that a
                                                // parent was made in this call.
                                                surfaceItem.isActive = false;
                                                surfaceItem.isDeleted = false;
                                                surfaceItem.surfaceId = this.ParentSurfaceId;
                                                surfaceItem.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), surfaceItem, "pal_", false);
                                                parentItemId = surfaceItem.recId;
                                                this.ParentSurfaceItemId = parentItemId;
                                                createParentSurfaceItem = true;
                                            }
                                            else
                                                parentItemId = this.ParentSurfaceItemId;
                                            surfaceResult.surfaceFieldValueNum = parentItemId;
                                        }
                                        else
                                        { }
                                    }
                                }
                                else
                                { }
                                break;


                            case pNums.FieldType.DecimalValue:
                                // Decimal fields: in order, the STUD-1 income portion, Sum
                                // aggregation, Division calculation, or plain parsing of the text
                                // box.
                                TextBox txtDecNum = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);

                                if (txtDecNum != null)
                                {
                                    #region STUD-1 Calculate
                                    // Only under setup code STUD-1, for fields whose display label
                                    // starts with that text, the value comes from a stored
                                    // procedure rather than from what was typed.
                                    if (handler.ReturnSetup(false).code == "STUD-1"
                                        && surfaceField.surfaceFieldDisplay.StartsWith("Portion of Total Monthly Income"))
									{
										// With no app item id, nothing is computed and the record
										// keeps its stored decimal.
										if (this.SurfaceAppItemId != 0)
										{

											List<oDynamicParam> dynParams = new List<oDynamicParam>();
											oDynamicParam surfaceId = new oDynamicParam();
											surfaceId.paramDisplayName = "surfaceId";
											surfaceId.paramObject = _surfaceItem.surfaceId;
											dynParams.Add(surfaceId);
											oDynamicParam surfaceItemId = new oDynamicParam();
											surfaceItemId.paramDisplayName = "surfaceItemId";
											surfaceItemId.paramObject = this.SurfaceAppItemId;
											dynParams.Add(surfaceItemId);
											oDynamicParam option = new oDynamicParam();
											option.paramDisplayName = "option";
											// The option parameter is "Primary" if the label
											// contains that word, otherwise "Member" if it
											// contains that, otherwise empty; "Primary" is tested
											// first.
											option.paramObject = surfaceField.surfaceFieldDisplay.Contains("Primary") ? "Primary" : surfaceField.surfaceFieldDisplay.Contains("Member") ? "Member" : "";
											dynParams.Add(option);

											DataTable procResult = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_CalculatePortionOfTotalMonthlyIncome", dynParams, "pal_", false);
											decimal returnValue = 0;
											if (procResult != null && procResult.Rows.Count > 0)
											{
												// The procedure result is formatted for display and
												// then parsed back, so the stored decimal matches
												// what the box shows. If there is no row, or the
												// formatted text does not parse, 0 is stored.
												txtDecNum.Text = utils.returnFormattedDecimal(procResult.Rows[0][0].ToString());
												decimal.TryParse(txtDecNum.Text, out returnValue);
											}
											surfaceResult.surfaceFieldValueDecimal = returnValue;
										}
									}
									#endregion
									#region Sum
									else if (surfaceField.actionType == (int)pNums.ActionType.Aggregation
                                   && surfaceField.action == actionSum.recId)
                                    {
                                        int sourceSurfaceId = 0;

                                        // actionValue must parse as an int surface id; if it does
                                        // not, the field keeps its stored decimal. Here the sum is
                                        // stored unrounded, unlike the numerical case.
                                        if (int.TryParse(surfaceField.actionValue, out sourceSurfaceId))
                                        {
                                            surfaceResult.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(sourceSurfaceId, surfaceField.actionSource, _surfaceItem.recId);
                                        }
                                    }
                                    #endregion
                                    #region Division
                                    else if (surfaceField.actionType == (int)pNums.ActionType.Calculation
                                    && surfaceField.action == actionDiv.recId)
                                    {
                                        // Division reads the dividend from the field whose recId
                                        // equals actionSource, and the divisor from the field
                                        // whose recId is the integer in actionValue. Both are read
                                        // from the posted controls, not from stored data.
                                        decimal? num1 = null, num2 = null;

                                        foreach (oSurfaceField field in theFields)
                                        {
                                            int divisorFieldId = 0;

                                            // A non-numeric actionValue gives 0, which the
                                            // divisorFieldId > 0 test below treats as no divisor
                                            // field.
                                            int.TryParse(surfaceField.actionValue, out divisorFieldId);

                                            decimal myResult = 0;

                                            if (field.recId == surfaceField.actionSource)
                                            {
                                                // Only Text, Numerical and Decimal source fields are
                                                // read. Any other type leaves the number null, and
                                                // the quotient then becomes 0.
                                                switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                                                {
                                                    case pNums.FieldType.Text:
                                                        TextBox txtDivNum = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                                                        if (txtDivNum != null && decimal.TryParse(txtDivNum.Text, out myResult))
                                                            num1 = myResult;
                                                        break;

                                                    case pNums.FieldType.NumericalValue:
                                                    case pNums.FieldType.DecimalValue:
                                                        TextBox txtDecDivNum = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                                                        if (txtDecDivNum != null && decimal.TryParse(txtDecDivNum.Text, out myResult))
                                                            num1 = myResult;
                                                        break;
                                                }
                                            }
                                            else if (divisorFieldId > 0 && field.recId == divisorFieldId)
                                            {
                                                switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                                                {
                                                    case pNums.FieldType.Text:
                                                        TextBox txtDivNum2 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                                                        if (txtDivNum2 != null && decimal.TryParse(txtDivNum2.Text, out myResult))
                                                            num2 = myResult;

                                                        break;
                                                    case pNums.FieldType.NumericalValue:
                                                    case pNums.FieldType.DecimalValue:
                                                        TextBox txtDecDivNum2 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                                                        if (txtDecDivNum2 != null && decimal.TryParse(txtDecDivNum2.Text, out myResult))
                                                            num2 = myResult;

                                                        break;
                                                }
                                            }
                                        }

                                        // Both numbers must be present and the divisor non-zero.
                                        // For example 150 and 4 store 37.5; a missing value or a 0
                                        // divisor stores 0 instead of throwing.
                                        if (num1 != null && num2 != null && num2 != 0)
                                        {
                                            surfaceResult.surfaceFieldValueDecimal = ((decimal)num1) / ((decimal)num2);
                                        }
                                        else
                                        {
                                            surfaceResult.surfaceFieldValueDecimal = 0;
                                        }

                                    }
                                    #endregion
                                    else
                                    {
                                        // Text that does not parse as a decimal stores 0.
                                        decimal myResult = 0;
                                        decimal.TryParse(txtDecNum.Text, out myResult);
                                        surfaceResult.surfaceFieldValueDecimal = myResult;

                                    }
                                }
                                else
                                { }
                                break;

                            // Both drop-down enum members share one handler.
                            case pNums.FieldType.Dropdown: // a pick list (type 6); the framework gives DropDown a value of its own
                            case pNums.FieldType.DropDown:
                                
                                DropDownList dropDown = (DropDownList)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);

                                if (dropDown != null)
                                {
                                    
                                    // Under setup STUD-1, for DeviceManagement or any Mentorship
                                    // app, a field whose name ends in Email stores the selected
                                    // item's visible text (empty when nothing or "0" is chosen).
                                    // The break leaves the whole switch, so the record is still
                                    // added below.
                                    if (handler.ReturnSetup(false).code == "STUD-1"
                                        && (base.SurfaceApp.name == "DeviceManagement" || base.SurfaceApp.name.StartsWith("Mentorship")))
                                        if (surfaceField.surfaceFieldName.EndsWith("Email"))
                                        {
                                            if (dropDown.SelectedItem != null && dropDown.SelectedValue != "0")
                                                surfaceResult.surfaceFieldValueChar = dropDown.SelectedItem.Text;
                                            else
                                                surfaceResult.surfaceFieldValueChar = "";
                                            break;
                                        }
                                    // A field with a relational object stores text instead of a
                                    // lookup id. For "oSurface" the visible text is stored (empty
                                    // when the value is "0"); for any other object, or for
                                    // "oSurface" with no selected item, the selected value is
                                    // stored.
                                    if (surfaceField.relationalObject.Length > 0 && surfaceField.relationalObject != "0" )
                                    {
                                        if (surfaceField.relationalObject == "oSurface" && dropDown.SelectedItem != null)
                                            if (dropDown.SelectedItem.Value == "0")
                                                surfaceResult.surfaceFieldValueChar = "";
                                            else
                                                surfaceResult.surfaceFieldValueChar = dropDown.SelectedItem.Text;
                                        else
                                            surfaceResult.surfaceFieldValueChar = dropDown.SelectedValue.ToString();
                                    }
                                    else
                                    {
                                        // A plain drop-down stores the selected value as a lookup
                                        // id, 0 when it is not an integer.
                                        int drpselectedId = 0;
                                        int.TryParse(dropDown.SelectedValue, out drpselectedId);
                                        surfaceResult.surfaceFieldLookupID = drpselectedId;
                                        //Registration Process
                                        if (this.SurfaceApp.name == "Profiles" && surfaceField.surfaceFieldName.EndsWith("_Status") && drpselectedId == 0 &&
                                            dropDown.Items.FindByText("Applicant") != null && int.TryParse(dropDown.Items.FindByText("Applicant").Value, out drpselectedId))
                                            surfaceResult.surfaceFieldLookupID = drpselectedId;

                                        // A companion text box named "reason" plus the field name,
                                        // if present, supplies a free-text reason stored alongside
                                        // the id.
                                        TextBox txtreason =
                                            (TextBox)pnlSurfaceForm.FindControl("reason" + surfaceField.surfaceFieldName);

                                        if (txtreason != null)
                                            surfaceResult.surfaceFieldValueChar = txtreason.Text;
                                        else
                                        { }
                                    }
                                }
                                break;
                                

                            case pNums.FieldType.ListBox:
                                ListBox lstBox = (ListBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);

                                if (lstBox != null)
                                {
                                    // Selected item values are joined with commas in list order,
                                    // for example "3,7,9". With nothing selected an empty string
                                    // is stored.
                                    string values = string.Empty;

                                    foreach (ListItem item in lstBox.Items)
                                    {
                                        if (item.Selected)
                                        {
                                            if (values == string.Empty)
                                                values = item.Value.ToString();
                                            else
                                                values = values + "," + item.Value;
                                        }
                                    }
                                    surfaceResult.surfaceFieldValueChar = values;
                                }
                                else
                                { }
                                break;
                            case pNums.FieldType.Date:
                                
                                TextBox txtDate = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);

                                if (txtDate != null)
                                {
                                    // An empty box leaves the stored date as loaded. A year-only
                                    // field gets "/01/01" appended so the text parses as the first
                                    // day of that year.
                                    if (txtDate.Text != string.Empty)
                                        if (surfaceField.surfaceDateTypeId == pNums.SurfaceDateType.Year)
                                            surfaceResult.surfaceFieldValueDate = utils.formatStringToDate(txtDate.Text + "/01/01");
                                        else
                                            surfaceResult.surfaceFieldValueDate = utils.formatStringToDate(txtDate.Text);

                                    // The registration date is passed on as the raw text typed,
                                    // not as the parsed date.
                                    if (surfaceField.surfaceFieldName == "PatientInformation_PatientDetails_RegistrationDate")
                                        patientRegistrationDate = txtDate.Text;
                                }
                                else
                                { }
                                break;

                            case pNums.FieldType.Boolean:
                                
                                CheckBox chk = (CheckBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);

                                if (chk != null)
                                {
                                    // mailSent reflects whether the e-mail-sent box had already been
                                    // ticked; the box and saved value are set after the send.
                                    if (surfaceField.surfaceFieldName == "PatientInformation_PatientDetails_EmailSent")
                                    {
                                        // mailSent is a class field; here it takes the checkbox's
                                        // posted state, so an already ticked box stops a second
                                        // e-mail being sent after the loop.
                                        mailSent = chk.Checked;
                                        // The record itself is kept, not a copy, so setting it
                                        // after the loop changes the record already added to
                                        // surfaceData.
                                        emailSentData = surfaceResult;
                                        emailSentChk = chk;
                                    }
                                    surfaceResult.surfaceFieldValueBool = chk.Checked;
                                }
                                else
                                { }
                                break;

                            case pNums.FieldType.Radio:
                                RadioButtonList rdbLst = (RadioButtonList)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);

                                if (rdbLst != null)
                                {
                                    // A custom-source radio list stores the selected value as
                                    // text. Otherwise the value is parsed as a lookup id (0 if not
                                    // an integer), with an optional reason box as for drop-downs.
                                    if (surfaceField.isCustomSource)
                                        surfaceResult.surfaceFieldValueChar = rdbLst.SelectedValue;
                                    else
                                    {
                                        int sourceId = 0;
                                        int.TryParse(rdbLst.SelectedValue, out sourceId);
                                        surfaceResult.surfaceFieldLookupID = sourceId;
                                        
                                        TextBox txtradreason = (TextBox)pnlSurfaceForm.FindControl("reason" + surfaceField.surfaceFieldName);

                                        if (txtradreason != null)
                                            surfaceResult.surfaceFieldValueChar = txtradreason.Text;
                                        else
                                        { }
                                    }
                                }
                                else
                                { }
                                break;

                            case pNums.FieldType.Description:
                                //Find the Description control
                                TextBox txtDesc = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);

                                if (txtDesc != null)
                                {
                                    surfaceResult.surfaceFieldValueChar = txtDesc.Text;
                                }
                                else
                                { }
                                break;

                            case pNums.FieldType.ManageData:
                                // The stored text is cleared first, so a computation that yields
                                // nothing leaves an empty value rather than the one loaded from
                                // the database.
                                surfaceResult.surfaceFieldValueChar = "";
                                TextBox txtManageData = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                                if (txtManageData != null)
                                {
                                    //Lookup(Division)
                                    if (surfaceField.actionType == (int)pNums.ActionType.Calculation
                                    && surfaceField.action == actionDiv.recId)
                                    {
                                        decimal? num1 = null, num2 = null;
                                        // isCurrency is set when the dividend field is a decimal
                                        // field, and it changes how the quotient is formatted.
                                        bool isCurrency = false;

                                        foreach (oSurfaceField field in theFields)
                                        {
                                            int divisorFieldId = 0;

                                            // The same division as for decimal fields, but the
                                            // result is stored as text and shown in the box.
                                            int.TryParse(surfaceField.actionValue, out divisorFieldId);

                                            decimal myResult = 0;

                                            if (field.recId == surfaceField.actionSource)
                                            {
                                                switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                                                {
                                                    case pNums.FieldType.Text:
                                                        TextBox txtDivNum = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                                                        if (txtDivNum != null && decimal.TryParse(txtDivNum.Text, out myResult))
                                                            num1 = myResult;
                                                        break;

                                                    case pNums.FieldType.NumericalValue:
                                                    case pNums.FieldType.DecimalValue:
                                                        TextBox txtDecDivNum = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                                                        if (txtDecDivNum != null && decimal.TryParse(txtDecDivNum.Text, out myResult))
                                                            num1 = myResult;
                                                        break;
                                                }

                                                if (field.surfaceFieldTypeId == (int)pNums.FieldType.DecimalValue)
                                                    isCurrency = true;
                                            }
                                            else if (divisorFieldId > 0 && field.recId == divisorFieldId)
                                            {
                                                switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                                                {
                                                    case pNums.FieldType.Text:
                                                        TextBox txtDivNum2 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                                                        if (txtDivNum2 != null && decimal.TryParse(txtDivNum2.Text, out myResult))
                                                            num2 = myResult;

                                                        break;
                                                    case pNums.FieldType.NumericalValue:
                                                    case pNums.FieldType.DecimalValue:
                                                        TextBox txtDecDivNum2 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                                                        if (txtDecDivNum2 != null && decimal.TryParse(txtDecDivNum2.Text, out myResult))
                                                            num2 = myResult;

                                                        break;
                                                }
                                            }
                                        }

                                        if (num1 != null && num2 != null && num2 != 0)
                                        {

                                            // A decimal dividend gives a formatted decimal.
                                            // Otherwise the quotient is rounded to a whole number
                                            // with Decimal.Round's default rounding to even, so
                                            // 7/2 = 3.5 shows 4 while 5/2 = 2.5 shows 2.
                                            if (isCurrency)
                                            {
                                                surfaceResult.surfaceFieldValueChar = utils.returnFormattedDecimal(((decimal)num1 / (decimal)num2).ToString());
                                            }
                                            else
                                            {
                                                surfaceResult.surfaceFieldValueChar = (Decimal.Round(((decimal)num1 / (decimal)num2), 0)).ToString();
                                            }
                                            txtManageData.Text = surfaceResult.surfaceFieldValueChar;
                                        }
                                        else
                                        {
                                            // With a missing number or a 0 divisor the value is
                                            // blank and the text box is left unchanged.
                                            surfaceResult.surfaceFieldValueChar = "";
                                        }
                                    }
                                    else if (surfaceField.actionType == (int)pNums.ActionType.Calculation
                                       && surfaceField.action == actionLookup.recId)
                                    {
                                        decimal lookValue = 0;
                                        bool hasLookValue = false;

                                        // The first field matching actionSource is read and the
                                        // loop stops there. A source value that is not a decimal
                                        // leaves the record's text empty and the box untouched.
                                        foreach (oSurfaceField field in theFields)
                                        {
                                            if (field.recId == surfaceField.actionSource)
                                            {
                                                TextBox txtVal = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                                                if (txtVal != null)
                                                {
                                                    hasLookValue = decimal.TryParse(txtVal.Text, out lookValue);
                                                }

                                                // break out of for each
                                                break;
                                            }
                                        }

                                        if (hasLookValue)
                                        {
                                            // CalculateLookup turns the source number into this
                                            // field's text, which is both stored and shown.
                                            surfaceResult.surfaceFieldValueChar = CalculateLookup(surfaceField, lookValue);
                                            txtManageData.Text = surfaceResult.surfaceFieldValueChar;
                                        }

                                    }
                                    else if (surfaceField.actionType == (int)pNums.ActionType.Aggregation
                        && surfaceField.action == actionSum.recId)
                                    {
                                        int sourceSurfaceId = 0;

                                        if (int.TryParse(surfaceField.actionValue, out sourceSurfaceId))
                                        {
                                            surfaceResult.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(sourceSurfaceId, surfaceField.actionSource, _surfaceItem.recId);
                                        }
                                    }
                                    else
                                    {
                                        decimal myResult = 0;
                                        // Text that parses as a decimal is stored as a decimal and
                                        // the text value stays empty. Any other text is stored as
                                        // text.
                                        if (decimal.TryParse(txtManageData.Text, out myResult))
                                            surfaceResult.surfaceFieldValueDecimal = myResult;
                                        else
                                            surfaceResult.surfaceFieldValueChar = txtManageData.Text;
                                        // For Lookup-type fields the code typed is also kept in
                                        // session under surfaceCodeUsed.
                                        if (surfaceField.actionType == (int)pNums.ActionType.Lookup)
                                            Session["surfaceCodeUsed"] = txtManageData.Text;
                                    }
                                }
                                else
                                { }
                                break;

                            case pNums.FieldType.Composite:

                                // The composite (address) value is read from up to six controls
                                // named by the field name plus a suffix 1 to 6. Under STUD-1 the
                                // second part is a drop-down ("2dd") instead of a text box.
                                TextBox txtCompPostalArr = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName + "1");
                                TextBox txtComTownArr = null;
                                DropDownList drpComTown = null;
                                if(handler.ReturnSetup(false).code == "STUD-1")
                                    drpComTown = (DropDownList)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName + "2dd");
                                else
                                    txtComTownArr = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName + "2");
                                
                                TextBox txtComStArr = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName + "3");
                                TextBox txtComProArr = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName + "4");
                                TextBox txtComPosArr = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName + "5");
                                TextBox txtComCounArr = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName + "6");

                                string AddressData = string.Empty;

                                    // Each part is written as "~n~value~|~", and a missing control
                                    // writes only "~|~" so later parts keep their place. For
                                    // example parts A, B, C, D, E, F give
                                    // "~1~A~|~~2~B~|~~3~C~|~~4~D~|~~5~E~|~~6~F".
                                    if(txtCompPostalArr != null)
                                        AddressData	+= "~1~" + txtCompPostalArr.Text + "~|~";
									else
										AddressData += "~|~";

									if (handler.ReturnSetup(false).code == "STUD-1")
                                        if (drpComTown != null)
                                            AddressData += "~2~" + drpComTown.SelectedValue.ToString() + "~|~";
                                        else
                                            AddressData += "~|~";
                                    else if (txtComTownArr != null)
										AddressData += "~2~" + txtComTownArr.Text + "~|~";
									else
										AddressData += "~|~";

									if (txtComStArr != null)
										AddressData += "~3~" + txtComStArr.Text + "~|~";
									else
										AddressData += "~|~";

									if (txtComProArr != null)
										AddressData += "~4~" + txtComProArr.Text + "~|~";
									else
										AddressData += "~|~";

									if (txtComPosArr != null)
									{
										// An empty fifth part is not stored empty; the fixed
										// default text in this branch is written in its place.
										if (txtComPosArr.Text == string.Empty)
											AddressData += "~5~South Africa~|~";
										else
											AddressData += "~5~" + txtComPosArr.Text + "~|~";
									}
									else
										AddressData += "~|~";
									// The sixth part has no trailing separator and is left out
									// entirely when its control is missing.
									if (txtComCounArr != null)
										AddressData += "~6~" + txtComCounArr.Text + "";

									if (AddressData.Substring(AddressData.Length - 4).Equals("~|~") && AddressData.Length > 4)
										AddressData = AddressData.Substring(0, AddressData.Length - 4);

									surfaceResult.surfaceFieldValueChar = AddressData;
                                   
                                
                                break;

                            case pNums.FieldType.Grid:

                                // Grid fields are stored as "id~R~text~|~" entries. In the
                                // alternate view only checked items of a checkbox list are
                                // written, with empty text, for example "4~R~~|~9~R~~|~".
                                if(surfaceField.alternateView)
                                {
                                    CheckBoxList chkList = (CheckBoxList)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                                    if (chkList != null)
                                    {
                                        string listVals = "";
                                        foreach (ListItem item in chkList.Items)
                                        {
                                            if (item.Selected) 
                                                listVals +=  item.Value.ToString() + "~R~" + "~|~";
                                        }
                                        surfaceResult.surfaceFieldValueChar = listVals;
                                        
                                    }
                                }
                                else
                                {
                                    Panel theParent = (Panel)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                                    if (theParent != null)
                                    {
                                        string controlledVals = "";
                                        // Only direct children of the panel whose exact type is
                                        // CheckBox are read; controls nested deeper and subclasses
                                        // of CheckBox are skipped.
                                        foreach (Control theControls in theParent.Controls)
                                        {
                                            if (theControls.GetType() == typeof(CheckBox))
                                            {
                                                CheckBox theCheckBox = (CheckBox)theControls;
                                                if (theCheckBox.Checked)
                                                {
                                                    string recId = "";
                                                    string textVal = "";
                                                    // The id is the part of the checkbox ID after its
                                                    // last underscore, and its text comes from a sibling
                                                    // text box named ID plus "Text". For example a
                                                    // checked "chk_12" whose text box holds "abc" adds
                                                    // "12~R~abc~|~". An ID with no underscore, or only a
                                                    // leading one, adds "~R~~|~".
                                                    if (theCheckBox.ID.LastIndexOf("_") > 0)
                                                    {
                                                        recId = theCheckBox.ID.Substring(theCheckBox.ID.LastIndexOf("_") + 1);

                                                        TextBox textControl = (TextBox)theCheckBox.Parent.FindControl(theCheckBox.ID + "Text");
                                                        if (textControl != null)
                                                            textVal += textControl.Text;
                                                    }
                                                    controlledVals += recId + "~R~" + textVal + "~|~";
                                                }
                                                else
                                                    controlledVals += "~R~" + "~|~";
                                            }
                                        }
                                        surfaceResult.surfaceFieldValueChar = controlledVals;
                                    }
                                    else
                                    { }
                                }
                                break;
                            case pNums.FieldType.Image:
                                RadAsyncUpload radImage = (RadAsyncUpload)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                                if (radImage != null)
                                {
                                    // The item id becomes the upload folder name, so a new item's
                                    // images go to folder 0 until they are linked.
                                    int recId = surfaceResult.surfaceItemId;
                                    if (radImage.UploadedFiles.Count > 0)
                                    {
                                        // Each file gets a new GUID name that keeps the extension.
                                        // The text stored is "itemId/guid.ext", so with several
                                        // files the last one saved is the value kept.
                                        foreach (UploadedFile file in radImage.UploadedFiles)
                                        {
                                            string extension, sFileName, fullFilePath;

                                            extension = radImage.UploadedFiles[0].GetExtension();
                                            Guid fileGuid = Guid.NewGuid();
                                            sFileName = fileGuid.ToString() + extension;

                                            //save the original size picture in temp folder for resize picture process
                                            fullFilePath = Server.MapPath(this.tempPath) + sFileName;
                                            string saveToPath = Server.MapPath("~/upload/surface/" + recId + "/");

                                            framework_library.utils.validateFolder(Server.MapPath(this.tempPath));
                                            framework_library.utils.validateFolder (saveToPath);

                                            surfaceResult.surfaceFieldValueChar = recId + "/" + sFileName;
                                            // The upload is written to the temp folder first, then
                                            // resized to at most 800 pixels wide into the item's
                                            // upload folder under the same name.
                                            file.SaveAs(fullFilePath);
                                            framework_library.utils.ResizeImageMaxWidth(fullFilePath, saveToPath, sFileName, true, true, 800);

                                            // For an unsaved item, each image is added to the
                                            // session list SurfaceItemImagesNotLinked as
                                            // "folder|file|fieldId", with entries separated by
                                            // semicolons.
                                            if (recId == 0)
                                            {
                                                if (framework_library.utils.verifySession("SurfaceItemImagesNotLinked"))
                                                {
                                                    Session["SurfaceItemImagesNotLinked"] = Session["SurfaceItemImagesNotLinked"] + ";" + saveToPath.TrimEnd('/') + "|" + sFileName + "|" + surfaceResult.surfaceFieldID;
                                                }
                                                else
                                                    Session["SurfaceItemImagesNotLinked"] = saveToPath.TrimEnd('/') + "|" + sFileName + "|" + surfaceResult.surfaceFieldID;
                                            }
                                            else
                                            {
                                                // For a saved item, the preview element named field
                                                // name plus "Div" shows the new image as its
                                                // background at once.
                                                HtmlGenericControl tinyControl = (HtmlGenericControl)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName + "Div");
                                                if (tinyControl != null)
                                                {
                                                    string theSource = "/upload/surface/" + recId + "/" + sFileName;
                                                    tinyControl.Style.Add("background-image", "url(" + theSource + ")");
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                            case pNums.FieldType.Module:
                                string moduleName = string.Empty;
                                string moduleCode = string.Empty;

                                // controlledValue holds the module's recId. If several rows come
                                // back, the last one sets the name and control id; with none, both
                                // stay empty and nothing is saved by a module.
                                foreach (oModule theModule in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", surfaceField.controlledValue, "", "pal_", false))
                                {
                                    moduleName = theModule.module;
                                    moduleCode = theModule.objectName + surfaceField.surfaceFieldName;
                                }

                                // BodyMap is saved in the browser: a startup script calls
                                // formSaveClick with the item and field ids. The key includes the
                                // field id, so each such field registers its own script.
                                if (moduleName == "BodyMap")
                                {
                                    string surfaceItemIdVar = surfaceResult.surfaceItemId.ToString();
                                    string surfaceFieldIdVar = surfaceResult.surfaceFieldID.ToString();

                                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "formSaveClick" + surfaceFieldIdVar, "formSaveClick(" + surfaceItemIdVar + "," + surfaceFieldIdVar + ");", true);
                                }
                                else
                                {
                                    // Any other module is found by its object name plus the field
                                    // name and is called through dynamic binding to fill the
                                    // record by reference. A control without a matching
                                    // SaveControlData method throws at run time and is handled by
                                    // the catch block.
                                    dynamic ctl = this.FindControl(moduleCode);



                                    if (ctl != null)
                                    {
                                        ctl.SaveControlData(ref surfaceResult);
                                    }
                                }
                                break;
                        }

                        // Every field that reached the switch adds one record, whether or not its
                        // control was found.
                        surfaceData.Add(surfaceResult);

                    
                }
            }

            // The registration e-mail goes out only under setup SHOU-1, for a user of type 1, when
            // the e-mail-sent box was not already ticked and an address was entered. mailSent
            // takes the send result.
            if (user.userType == 1 && handler.ReturnSetup(false).code == "SHOU-1" && !mailSent && patientEmail != string.Empty)
                mailSent = SendRegistrationEmail(patientFirstNames, patientSurname, patientEmail, patientNumber, patientMobile, patientRegistrationDate);
            // The e-mail-sent record and checkbox are set to the final flag, which is either the
            // posted state or the send result.
            if (emailSentData != null)
            {
                emailSentData.surfaceFieldValueBool = mailSent;
                emailSentChk.Checked = mailSent;
            }

            // For apps that link items to users, a type-1 user saving the item becomes its linked
            // user.
            if (this.SurfaceApp.linkUser && user.userType == 1)
            {
                _surfaceItem.userLink = user.recId;
            }
            return true;
        }
        catch (Exception ex)
        {
            // The error is logged with the current session user and the page redirects to the
            // error page with endResponse false, so the request is not ended here and the method
            // returns false.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
            return false;
        }
    }
	#endregion
}
