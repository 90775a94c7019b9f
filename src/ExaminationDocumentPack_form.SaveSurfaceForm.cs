/*
 * Gathers the values of a dynamic form's controls into field-data records for one surface item.
 * SaveSurfaceForm loads the surface's field definitions and the item's stored field data, and
 * picks out the configured Divide, Lookup, Lookup Field and Sum actions. It then walks the active
 * input fields in sequence order, finds each field's control in pnlSurfaceForm by field name,
 * converts the value by field type and appends the record to surfaceData. Some values are computed
 * rather than read: lookups, sums, divisions and controlled numbers. Patient details collected
 * during the walk feed a registration e-mail after the loop, and its outcome is written back to
 * the EmailSent field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections;
using System.Security.Cryptography;
using System.Web.UI.WebControls.WebParts;
using framework_library;
using framework_business;
using Telerik.Web.UI;

public partial class controls_surface_custom_ExaminationDocumentPack_form :ISurfaceBase
{
   	/// <summary>
   	/// Fills surfaceData with one oSurfaceFieldData per processed field and returns true. It
   	/// returns false when a unique field holds a duplicate value or when any exception is caught.
   	/// Most of the collected values are only gathered here. The writes it makes directly are the
   	/// controlled-number counter on a field definition, a new parent surface item (reported through
   	/// createParentSurfaceItem), and uploaded image files. _surfaceItem.recId of 0 marks an item
   	/// that has not been saved yet, and several branches behave differently for it.
   	/// </summary>
   	private bool SaveSurfaceForm(ref oSurfaceItem _surfaceItem,ref ArrayList surfaceData,ref bool createParentSurfaceItem)
    	{
    		try
    		{

    		// Runs the custom add-on before any control is read, so anything it changes on the
    		// item or the form is seen by the rest of the save.
    		PerformCustomSaveAddOn(_surfaceItem);

    		oUser loggedInUser = handler.ReturnUser();

    		// Field definitions ordered by "sequence". This order decides the order of records in
    		// surfaceData and which values are already captured when the e-mail details are read.
    		ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", _surfaceItem.surfaceId.ToString(), "sequence");

    		// All stored field-data rows for this surface and item. For a new item (recId 0) this
    		// normally yields none, so every field starts from a fresh record.
    		DataTable dtSurfaceExisting = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", (_surfaceItem.surfaceId) + "," + (_surfaceItem.recId), "recId");
    		DataTable oneRow = new DataTable();
    		// Clone copies only the schema, giving an empty table of the same shape that is
    		// refilled for each field below.
    		oneRow = dtSurfaceExisting.Clone();

            // Holds the configured actions that field definitions point at through field.action.
            // Fields are later matched by comparing field.action with each action's recId.
            oSurfaceAction _splitAction = new oSurfaceAction(), _lookupAction = new oSurfaceAction(), _fieldLookupAction = new oSurfaceAction(), _sumAction = new oSurfaceAction();
            // Scans every action. When several share a name and type, the last one read wins the
            // slot.
            foreach (oSurfaceAction surfaceAction in xData.GetTypedCollection("recId", typeof(oSurfaceAction), "", "pal_", false))
            {
                if (surfaceAction.actionType == (int)pNums.FormActionType.SaveAction)
                {
                    if (surfaceAction.action == "Divide")
                        _splitAction = surfaceAction;
                    else if (surfaceAction.action == "Lookup")
                        _lookupAction = surfaceAction;
                    else if (surfaceAction.action == "Lookup Field")
                        _fieldLookupAction = surfaceAction;
                }
                else if (surfaceAction.actionType == (int)pNums.FormActionType.PostSaveAction)
                {
                    if (surfaceAction.action == "Sum")
                        _sumAction = surfaceAction;
                }
            }

    		string firstName = "";
    		string surName = "";
    		string email = "";
            string patientNumber = "";
            string mobile = "";
    		string regDate = "";
    		oSurfaceFieldData emailSentData = null;
    		CheckBox emailSentChk = null;
    		foreach(oSurfaceField field in surfaceFields)
    		{
                // oneRow is reused across iterations, so it must be emptied before the next
                // field's stored rows are copied in.
                oneRow.Clear();
                dtSurfaceExisting.AsEnumerable().Where(row => row.Field<int>("recId") == 0 || row.Field<int>("surfaceFieldId") == field.recId).CopyToDataTable(oneRow, LoadOption.OverwriteChanges);
                ArrayList surfaceFieldDataList = (ArrayList)utils.ConvertDataTableToList(oneRow, typeof(oSurfaceFieldData));

                oSurfaceFieldData surfaceFieldData = new oSurfaceFieldData();
                // Takes the first stored row as the record to update, so previously stored values
                // stay unless a branch below overwrites them. When no row is found, the fresh
                // object from the line above is used.
                foreach (oSurfaceFieldData sfd in surfaceFieldDataList) { surfaceFieldData = sfd; break; }
                // These three keys are set whether the record is reused or new, tying it to this
                // field, surface and item.
                surfaceFieldData.surfaceFieldID = field.recId;
                surfaceFieldData.surfaceId = _surfaceItem.surfaceId;
                surfaceFieldData.surfaceItemId = _surfaceItem.recId;

                // Label and Font fields, and inactive fields, get no record at all: they never
                // reach surfaceData.
                if (field.surfaceFieldTypeId != (int)pNums.FieldType.Label && field.surfaceFieldTypeId != (int)pNums.FieldType.Font && field.isActive)
    			{
    			    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
    				{
    					case pNums.FieldType.NumberInputBox:
    						TextBox txtNr = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
    						if (txtNr != null) {
                                // Lookup Field branch. It runs when the field's actionType is 1
                                // and its action is the configured "Lookup Field" save action. The
                                // box's content is replaced by the stored procedure's result
                                // instead of being taken from the user.
                                if (field.actionType == 1 && field.action == _fieldLookupAction.recId)
                                {
                                    string valueToMatch = "";
                                    // Only a new item collects the source field's on-screen value.
                                    // The source is the field whose recId equals actionSource.
                                    // Text comes from a number box, and the selected text from a
                                    // dropdown unless its value is "0". For an existing item the
                                    // procedure gets an empty string plus the item id.
                                    if (_surfaceItem.recId == 0) //new record
                                        foreach (oSurfaceField surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", field.actionSource.ToString(), ""))
                                            if (surfaceField.surfaceFieldTypeId == (int)pNums.FieldType.NumberInputBox)
                                            {
                                                TextBox sourceTxt = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                                                if (sourceTxt != null) valueToMatch = sourceTxt.Text;
                                            }
                                            else if (surfaceField.surfaceFieldTypeId == (int)pNums.FieldType.DropDownList)
                                            {
                                                DropDownList sourceDrp = (DropDownList)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                                                if (sourceDrp != null && sourceDrp.SelectedItem != null && sourceDrp.SelectedItem.Value != "0") valueToMatch = sourceDrp.SelectedItem.Text;
                                            }

                                    List<oDynamicParam> sqlParams = new List<oDynamicParam>();
                                    oDynamicParam paramOne = new oDynamicParam() { paramDisplayName = "surfaceFieldId", paramObject = field.recId };
                                    sqlParams.Add(paramOne);
                                    oDynamicParam paramTwo = new oDynamicParam() { paramDisplayName = "surfaceItemId", paramObject = _surfaceItem.recId };
                                    sqlParams.Add(paramTwo);
                                    oDynamicParam paramThree = new oDynamicParam() { paramDisplayName = "unsavedItemValueToMatch", paramObject = valueToMatch };
                                    sqlParams.Add(paramThree);
                                    DataTable resultTable = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", sqlParams);

                                    // The first column of the first row becomes both the displayed
                                    // and the stored text. With no rows, both are cleared.
                                    if (resultTable != null && resultTable.Rows.Count > 0) {
                                        txtNr.Text = resultTable.Rows[0][0].ToString();
                                        surfaceFieldData.surfaceFieldValueChar = txtNr.Text;
                                    }
                                    else {
                                        txtNr.Text = "";
                                        surfaceFieldData.surfaceFieldValueChar = "";
                                    }

                                }
                                else
                                {

                                    // Number boxes are checked for duplicates only while the item
                                    // is active. A duplicate ends the whole save with false,
                                    // leaving surfaceData partly filled.
                                    if (field.isUnique)
                                    {
                                        string fieldValue = txtNr.Text;
                                        if (_surfaceItem.isActive)
                                            if (this.IsDuplicate(surfaceFieldData.surfaceItemId, field, fieldValue, false)) return false;
                                    }

                                    surfaceFieldData.surfaceFieldValueChar = txtNr.Text;

                                    // Captures patient details by exact field name for the
                                    // registration e-mail sent after the loop.
                                    if (field.surfaceFieldName == "PatientInformation_PatientDetails_FirstNames") firstName = txtNr.Text;
                                    if (field.surfaceFieldName == "PatientInformation_PatientDetails_Surname") surName = txtNr.Text;
                                    if (field.surfaceFieldName == "PatientInformation_PatientDetails_EmailAddress") email = txtNr.Text;

                                    if (field.surfaceFieldName == "PatientInformation_PatientDetails_MobileNumber") mobile = txtNr.Text;

                                }
                            }
                    		break;
    					case pNums.FieldType.IntegerInputField:
    						TextBox txtInt = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
    						// IntegerInputField has three paths. A Sum post-save action stores an
    						// aggregate. A field named ParentSurfaceItemId on a new item gets the
    						// parent item's id. Any other field stores the typed number.
    						if (txtInt != null)
                                if (field.surfaceFieldName != "ParentSurfaceItemId")
                                
                                    if (field.actionType == (int)pNums.FormActionType.PostSaveAction && field.action == _sumAction.recId)
                                    {
                                        int surfaceId = 0;
                                        // actionValue names the surface to aggregate. If it is not
                                        // an integer, the break leaves the switch and the record
                                        // keeps its stored number, but it is still added to
                                        // surfaceData.
                                        if (Int32.TryParse(field.actionValue, out surfaceId))
                                        {
                                            decimal resultSum = 0;
                                            resultSum = xData.GetSurfaceAggregationSum(surfaceId, field.actionSource, _surfaceItem.recId, false);
                                            int resultTruncSum = 0;
                                            // The decimal sum is cut to an integer. For example,
                                            // 12.75 becomes 12. A total outside the Int32 range,
                                            // such as 3000000000, fails the parse and is stored as
                                            // 0.
                                            decimal resultTruncSumNum = Math.Truncate(resultSum);
                                            if (!Int32.TryParse(resultTruncSumNum.ToString(), out resultTruncSum)) resultTruncSum = 0;
                                            
                                            surfaceFieldData.surfaceFieldValueNum = resultTruncSum;
                                        }
                                        else
                                        {
                                            break;
                                        }

                                    }
                                    else
                                    {
                                        if (field.isUnique)
                                        {
                                            string fieldValue = txtInt.Text;
                                            // Integer fields are checked for duplicates regardless
                                            // of the item's active flag. The true argument marks
                                            // the value as numeric for the check.
                                            if (this.IsDuplicate(surfaceFieldData.surfaceItemId, field, fieldValue, true)) return false;
                                        }

                                        Int32 outVal = 0;
                                        // Text that is empty or not an integer leaves outVal at 0.
                                        Int32.TryParse(txtInt.Text, out outVal);

                                        // A controlled field only draws a new number when the
                                        // typed value differs from the stored one. For example,
                                        // with controlledValue "41", stored 0 and typed 5, the
                                        // counter becomes 42. It is written back to the field
                                        // definition, stored and shown in the box. Re-saving an
                                        // unchanged value keeps it and does not advance the
                                        // counter.
                                        if (field.isControlled && surfaceFieldData.surfaceFieldValueNum != outVal)
                                        {

                                            Int32 controlledVal = 0;
                                            Int32.TryParse(field.controlledValue, out controlledVal);
                                            controlledVal++;
                                            field.controlledValue = controlledVal.ToString();
                                            xData.UpdateTyped("recId", field.recId.ToString(), typeof(oSurfaceField), field, "pal_", false);

                                            surfaceFieldData.surfaceFieldValueNum = controlledVal;
                                            txtInt.Text = controlledVal.ToString();
                                        }
                                        else surfaceFieldData.surfaceFieldValueNum = outVal;




                                        // The stored value is used here, so the e-mail gets a
                                        // controlled number that replaced the typed one.
                                        if (field.surfaceFieldName == "PatientInformation_PatientDetails_PatientNumber") patientNumber = surfaceFieldData.surfaceFieldValueNum.ToString();
                                    }
                                else if (field.surfaceFieldName == "ParentSurfaceItemId" && _surfaceItem.recId <= 0)
                                {
                                    int parentItemId = 0;
                                    // A child surface with no known parent item gets a new,
                                    // inactive parent item of the parent surface. Its id is kept
                                    // in base.ParentSurfaceItemId, so later fields and saves reuse
                                    // it. createParentSurfaceItem tells the caller it was created.
                                    if (base.ParentSurfaceItemId == 0 && base.IsChildSurface)
                                    //Need create the parent item
                                    {
                                        // This throw lands in the catch below, which logs the
                                        // error, redirects to /error and returns false.
                                        if (base.IsChildSurface && base.ParentSurfaceId == 0)
                                            throw new Exception("The parent surface Id for the child surface " + base.SurfaceApp.name + " is 0.");

                                        int _createdBy = 0;
                                        // createdBy stays 0 when no user is in the session.
                                        if (utils.verifySession("user"))
                                            _createdBy = ((oUser)Session["user"]).recId;

                                        oSurfaceItem newParentSurfaceItem = new oSurfaceItem();
                                        newParentSurfaceItem.createdBy = _createdBy;
                                        newParentSurfaceItem.dateCreated = DateTime.Now;
                                        newParentSurfaceItem.isActive = false;
                                        newParentSurfaceItem.isDeleted = false;
                                        newParentSurfaceItem.surfaceId = base.ParentSurfaceId;
                                        newParentSurfaceItem.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), newParentSurfaceItem, "pal_", false);

                                        parentItemId = newParentSurfaceItem.recId;

                                        base.ParentSurfaceItemId = parentItemId;
                                        createParentSurfaceItem = true;
                                    }
                                    else
                                        parentItemId = base.ParentSurfaceItemId;

                                    surfaceFieldData.surfaceFieldValueNum = parentItemId;

                                }
                                else
                                {
                                }
    						break;
    					case pNums.FieldType.DecimalInputField:
    						TextBox txtDec = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
    						// DecimalInputField branches, tried in order: the STUD-1 income
    						// portion, a Sum post-save action, a Divide save action, and otherwise
    						// the typed number.
    						if (txtDec != null)
                            if (handler.ReturnSetup(false).code == "STUD-1" && field.surfaceFieldDisplay.StartsWith("Portion of Total Monthly Income")) {
                                // Only computed once an application item id exists. Otherwise the
                                // record keeps its stored decimal.
                                if (base.SurfaceAppItemId != 0)
                                {

                                    List<oDynamicParam> sqlParams = new List<oDynamicParam>();
                                    oDynamicParam paramOne = new oDynamicParam() { paramDisplayName = "surfaceId", paramObject = _surfaceItem.surfaceId };
                                    sqlParams.Add(paramOne);
                                    oDynamicParam paramTwo = new oDynamicParam() { paramDisplayName = "surfaceItemId", paramObject = base.SurfaceAppItemId };
                                    sqlParams.Add(paramTwo);
                                    // Picks "Primary" if the display text contains it, else
                                    // "Member", else an empty option. "Primary" is tested first,
                                    // so a label containing both words gets "Primary".
                                    oDynamicParam paramThree = new oDynamicParam() { paramDisplayName = "option", paramObject = field.surfaceFieldDisplay.Contains("Primary") ? "Primary" : field.surfaceFieldDisplay.Contains("Member") ? "Member" : "" };
                                    sqlParams.Add(paramThree);
                                    DataTable resultTable = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_CalculatePortionOfTotalMonthlyIncome", sqlParams);

                                    decimal decVal = 0;
                                    if (resultTable != null && resultTable.Rows.Count > 0){
                                        // The result is formatted for display, then parsed back so
                                        // the stored value matches what is shown. With no rows, 0
                                        // is stored and the box is left as it was.
                                        txtDec.Text = utils.returnFormattedDecimal(resultTable.Rows[0][0].ToString(), false);
                                        decimal.TryParse(txtDec.Text, out decVal);
                                    }
                                    surfaceFieldData.surfaceFieldValueDecimal = decVal;
                                }
                            }
                            else if (field.actionType == (int)pNums.FormActionType.PostSaveAction && field.action == _sumAction.recId)
                            {
                                Int32 surfaceId = 0;
                                if (Int32.TryParse(field.actionValue, out surfaceId))
                                {
                                    surfaceFieldData.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(surfaceId, field.actionSource, _surfaceItem.recId, false);
                                }
                            }
                            else if (field.actionType == (int)pNums.FormActionType.SaveAction && field.action == _splitAction.recId)
                            {

                                // Divide action: actionSource names the dividend field and
                                // actionValue holds the id of the divisor field. The loop scans
                                // all fields of the form to read both values from their controls.
                                decimal dividend = 0;
                                decimal divisor = 0;

                                foreach (oSurfaceField surfaceField in surfaceFields)
                                {
                                    Int32 relationalFieldId = 0; //NB! relational fields between application divide forms and other forms (to caclulate portions())
                                    Int32.TryParse(field.actionValue, out relationalFieldId);

                                    decimal fieldValue = 0;
                                    //1. Locate actionSource field and it's value in form
                                    if (surfaceField.recId == field.actionSource)
                                    {
                                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), surfaceField.surfaceFieldTypeId))
                                        {
                                            case pNums.FieldType.NumberInputBox:
                                                TextBox sourceTxt = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                                                // When the source text is not a number, continue
                                                // moves on to the next field and the dividend stays
                                                // 0.
                                                if (sourceTxt != null && decimal.TryParse(sourceTxt.Text, out fieldValue))
                                                    dividend = fieldValue;
                                                else
                                                    continue;
                                                break;
                                            case pNums.FieldType.IntegerInputField:
                                            case pNums.FieldType.DecimalInputField:
                                                TextBox sourceTxtInt = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                                                if (sourceTxtInt != null && decimal.TryParse(sourceTxtInt.Text, out fieldValue))
                                                    dividend = fieldValue;
                                                else
                                                    continue;
                                    		    break;
                                        }
                                                
                                    }
                                    //2. Locate the actionValue field and it's value in form (linked prev. entered form)
                                    else if (relationalFieldId > 0 && surfaceField.recId == relationalFieldId)
                                    {
                                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), surfaceField.surfaceFieldTypeId))
                                        {
                                            case pNums.FieldType.NumberInputBox:
                                                TextBox divisorTxt = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                                                if (divisorTxt != null && decimal.TryParse(divisorTxt.Text, out fieldValue))
                                                    divisor = fieldValue;
                                                else
                                                    continue;
                                                break;
                                            case pNums.FieldType.IntegerInputField:
                                            case pNums.FieldType.DecimalInputField:
                                                TextBox divisorTxtInt = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                                                if (divisorTxtInt != null && decimal.TryParse(divisorTxtInt.Text, out fieldValue))
                                                    divisor = fieldValue;
                                                break;
                                        }
                                    }


                                }
                                //3. Divide source field by destination field (ONLY type, IF 2nd value = 0, then value = 0, ELSE utility divide)
                                if ((decimal?)dividend != null && (decimal?)divisor != null && (divisor != null && divisor != 0))
                                {
                                    // For example, a dividend of 1500 and a divisor of 3 store
                                    // 500. A divisor that is 0 or never found stores 0.
                                    surfaceFieldData.surfaceFieldValueDecimal = dividend / divisor;
                                }
                                else
                                {
                                    surfaceFieldData.surfaceFieldValueDecimal = 0;
                                }
                            }
                            else
                            {
                                decimal outVal = 0;
                                    // Text that is empty or not a number stores 0.
                                    decimal.TryParse(txtDec.Text, out outVal);
                                    surfaceFieldData.surfaceFieldValueDecimal = outVal;
                            }
    						break;
                        case pNums.FieldType.DropDownList:
                            DropDownList ddl = (DropDownList)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (ddl != null)
                            {

                                // On STUD-1, e-mail dropdowns in DeviceManagement and Mentorship
                                // apps store the selected text rather than an id. A value of "0"
                                // counts as no selection. The break leaves the switch, skipping
                                // the general handling below.
                                if (handler.ReturnSetup(false).code == "STUD-1")
                                    if (SurfaceApp.name == "DeviceManagement" || SurfaceApp.name.StartsWith("Mentorship"))
                                        if (field.surfaceFieldName.EndsWith("Email"))
                                        {
                                            if (ddl.SelectedItem != null && ddl.SelectedValue != "0")
                                                surfaceFieldData.surfaceFieldValueChar = ddl.SelectedItem.Text;
                                            else
                                                surfaceFieldData.surfaceFieldValueChar = "";
                                            break;
                                        }
                                // A dropdown bound to a relational object stores text. For
                                // "oSurface" this is the selected item's text, or "" for value
                                // "0". For any other object it is the selected value.
                                if (field.relationalObject.Length > 0 && field.relationalObject != "0")
                                    if (field.relationalObject == "oSurface" && ddl.SelectedItem != null)
                                        if (ddl.SelectedItem.Value == "0")
                                            surfaceFieldData.surfaceFieldValueChar = "";
                                        else
                                            surfaceFieldData.surfaceFieldValueChar = ddl.SelectedItem.Text;
                                    else
                                        surfaceFieldData.surfaceFieldValueChar = ddl.SelectedValue.ToString();
                                else
                                {
                                    int outVal = 0;
                                    // Otherwise the selection is stored as a lookup id, with 0 for
                                    // an empty or non-integer value.
                                    Int32.TryParse(ddl.SelectedValue, out outVal);
                                    surfaceFieldData.surfaceFieldLookupID = outVal;
                                    // In the Profiles app, a _Status field with nothing selected
                                    // falls back to the id of the item whose text is "Applicant",
                                    // when such an item exists.
                                    if (SurfaceApp.name == "Profiles" && field.surfaceFieldName.EndsWith("_Status") && outVal == 0 && ddl.Items.FindByText("Applicant") != null && Int32.TryParse(ddl.Items.FindByText("Applicant").Value, out outVal)) surfaceFieldData.surfaceFieldLookupID = outVal;

                                    // An optional companion box named "reason" plus the field name
                                    // supplies free text alongside the lookup id.
                                    TextBox txt = (TextBox)pnlSurfaceForm.FindControl("reason" + field.surfaceFieldName);
                                    if (txt != null)
                                        surfaceFieldData.surfaceFieldValueChar = txt.Text;
                                    else
                                    {
                                    }
                                }
                            }
                    		break;
                        case pNums.FieldType.ListBox:
                            ListBox lbx = (ListBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (lbx != null)
                            {
                                    string outVal = string.Empty;

                                    // Selected values are joined with commas in list order. For
                                    // example, items 3 and 7 selected give "3,7", and no selection
                                    // gives "".
                                    foreach (ListItem item in lbx.Items)
                                    {
                                        if (item.Selected)
                                        {
                                            if (outVal == string.Empty)
                                                outVal = item.Value.ToString();
                                            else
                                                outVal += "," + item.Value;
                                        }
                                    }

                                    surfaceFieldData.surfaceFieldValueChar = outVal;
                            }
                            else
                            {
                            }
                            break;
                        case pNums.FieldType.DatePicker:
                            TextBox dateTxt = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (dateTxt != null) {
                                // Empty text leaves the stored date untouched. A year-only field
                                // is padded to the first of January, so "2019" is parsed as
                                // "2019/01/01".
                                if(dateTxt.Text != string.Empty)
                                    if(field.surfaceDateTypeId == pNums.SurfaceDateType.Year)
                                        surfaceFieldData.surfaceFieldValueDate = utils.formatStringToDate(dateTxt.Text + "/01/01");
                                    else
                                        surfaceFieldData.surfaceFieldValueDate = utils.formatStringToDate(dateTxt.Text);

                                // The raw text is kept, so the e-mail shows the date as typed.
                                if (field.surfaceFieldName == "PatientInformation_PatientDetails_RegistrationDate") regDate = dateTxt.Text;
                            }
                    		break;
                        case pNums.FieldType.CheckBox:
                            CheckBox chk = (CheckBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (chk != null)
                            {
                                // The check box state before save decides whether the e-mail has
                                // already gone. The box and stored flag are updated after sending.
                                if (field.surfaceFieldName == "PatientInformation_PatientDetails_EmailSent")
                                {
                                    // mailSent takes the box's state before saving. The record and
                                    // box are kept so that the e-mail outcome after the loop can
                                    // overwrite the value set on the next line.
                                    mailSent = chk.Checked;
                                    emailSentData = surfaceFieldData;
                                    emailSentChk = chk;
                                }
                                surfaceFieldData.surfaceFieldValueBool = chk.Checked;
                            }
                            else
                            {
                            }
                            break;
                        case pNums.FieldType.RadioButtonList:
                            RadioButtonList rdo = (RadioButtonList)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (rdo != null)
                                if (field.isCustomSource) surfaceFieldData.surfaceFieldValueChar = rdo.SelectedValue;
                                else
                                {
                                    int outVal = 0;
                                    Int32.TryParse(rdo.SelectedValue, out outVal);
                                    surfaceFieldData.surfaceFieldLookupID = outVal;
                                    TextBox txt = (TextBox)pnlSurfaceForm.FindControl("reason" + field.surfaceFieldName);
                                    if (txt != null)
                                        surfaceFieldData.surfaceFieldValueChar = txt.Text;
                                    else
                                    {
                                    }
                                }
                    		break;
                        case pNums.FieldType.CapsInputField:
                            TextBox lblTxt = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (lblTxt != null) surfaceFieldData.surfaceFieldValueChar = lblTxt.Text;
                            else
                            {

                            }
                    		break;
    					case pNums.FieldType.CalculatedField:
                            // Cleared up front, so any path below that computes nothing stores an
                            // empty string.
                            surfaceFieldData.surfaceFieldValueChar = "";

    						TextBox txtCalc = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
    						if (txtCalc != null)
                            {
                                if (field.actionType == (int)pNums.FormActionType.SaveAction && field.action == _splitAction.recId)
                                {
                                // Nullable values distinguish "not found or not a number" from a
                                // real 0. Both operands must be read, and the divisor must be
                                // non-zero, before anything is stored.
                                decimal? dividend = null;
                                decimal? divisor = null;
                                bool isDecimalSource = false;
                                foreach (oSurfaceField surfaceField in surfaceFields)
                                {
                                    Int32 relationalFieldId = 0;
                                    Int32.TryParse(field.actionValue, out relationalFieldId);

                                    decimal fieldValue = 0;
                                    //1. Locate actionSource field and it's value in form
                                    if (surfaceField.recId == field.actionSource)
                                    {
                                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), surfaceField.surfaceFieldTypeId))
                                        {
                                            case pNums.FieldType.NumberInputBox:
                                            TextBox sourceTxt = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                                            if (sourceTxt != null && decimal.TryParse(sourceTxt.Text, out fieldValue))
                                                dividend = fieldValue;
                                            else
                                            {
                                            }
                                    		break;
                                            case pNums.FieldType.IntegerInputField:
                                            case pNums.FieldType.DecimalInputField:
                                                TextBox sourceTxtInt = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                                                if (sourceTxtInt != null && decimal.TryParse(sourceTxtInt.Text, out fieldValue))
                                                    dividend = fieldValue;
                                                break;
                                        }

                                        // Whether the result keeps decimals depends on the source
                                        // field's type, not on the divisor's type.
                                        if (surfaceField.surfaceFieldTypeId == (int)pNums.FieldType.DecimalInputField) isDecimalSource = true;
                                    }
                                    //2. Locate the actionValue field and it's value in form (linked prev. entered form)
                                    else if (relationalFieldId > 0 && surfaceField.recId == relationalFieldId)
                                    {
                                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), surfaceField.surfaceFieldTypeId))
                                        {
                                            case pNums.FieldType.NumberInputBox:
                                                TextBox divisorTxt = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                                                if (divisorTxt != null && decimal.TryParse(divisorTxt.Text, out fieldValue))
                                                    divisor = fieldValue;
                                                break;
                                            case pNums.FieldType.IntegerInputField:
                                            case pNums.FieldType.DecimalInputField:
                                                TextBox divisorTxtInt = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                                                if (divisorTxtInt != null && decimal.TryParse(divisorTxtInt.Text, out fieldValue))
                                                    divisor = fieldValue;
                                                break;
                                        }
                                    }
                                }

                                //3. Divide source field by destination field (IF 2nd value = 0, then value is empty)
                                if (dividend.HasValue && divisor.HasValue && divisor.Value != 0)
                                {
                                    // A decimal source gives a formatted decimal. Any other source
                                    // is rounded to a whole number with banker's rounding, so 10 /
                                    // 4 = 2.5 gives "2" and 14 / 4 = 3.5 gives "4". The break
                                    // leaves the switch after the box is updated.
                                    if (isDecimalSource)
                                        surfaceFieldData.surfaceFieldValueChar = utils.returnFormattedDecimal((dividend / divisor).ToString(), false);
                                    else
                                        surfaceFieldData.surfaceFieldValueChar = decimal.Round((dividend.Value / divisor.Value), 0).ToString();
                                    txtCalc.Text = surfaceFieldData.surfaceFieldValueChar;
                                    break;
                                }
                                surfaceFieldData.surfaceFieldValueChar = "";
                                }
                                else if (field.actionType == (int)pNums.FormActionType.SaveAction && field.action == _lookupAction.recId)
                                {
                                    // Lookup action: reads the actionSource field's text. Only a
                                    // numeric value is passed to CalculateLookup. Otherwise the
                                    // stored text stays "" and the box is not changed.
                                    decimal actionSourceFieldValue = 0;
                                    bool actionSourceValueIsNum = false;
                                    foreach (oSurfaceField surfaceField in surfaceFields)
                                    {
                                        if (surfaceField.recId == field.actionSource)
                                        {
                                            TextBox sourceTxt = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                                            if (sourceTxt == null) break;
                                            actionSourceValueIsNum = decimal.TryParse(sourceTxt.Text, out actionSourceFieldValue);
                                            break;
                                        }
                                    }

                                //2. Compare action-value as number with source as text in the range rows provided to see which row stands within the range. 
                                //Take of the result value from this row and apply it to the Calculated Field
                                if (actionSourceValueIsNum)
                                {
                                    surfaceFieldData.surfaceFieldValueChar = CalculateLookup(field, actionSourceFieldValue);
                                    txtCalc.Text = surfaceFieldData.surfaceFieldValueChar;
                                }
                                }
                                else if (field.actionType == (int)pNums.FormActionType.PostSaveAction && field.action == _sumAction.recId)
                                {
                                    Int32 surfaceId = 0;
                                    if (Int32.TryParse(field.actionValue, out surfaceId))
                                    {
                                        // The sum is stored as a decimal, while the text value
                                        // stays "" from the reset above.
                                        surfaceFieldData.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(surfaceId, field.actionSource, _surfaceItem.recId, false);

                                        break;
                                    }
                                }
                                else
                                {
                                    decimal outVal = 0;
                                    // Numeric text is stored as a decimal. Anything else is stored
                                    // as text.
                                    if (decimal.TryParse(txtCalc.Text, out outVal)) surfaceFieldData.surfaceFieldValueDecimal = outVal;
                                    else surfaceFieldData.surfaceFieldValueChar = txtCalc.Text;

                                    // For a Validation action the entered text is also left in
                                    // Session["surfaceCodeUsed"].
                                    if (field.actionType == (int)pNums.FormActionType.Validation) Session["surfaceCodeUsed"] = txtCalc.Text;
                                }
                            }

    						break;
                        case pNums.FieldType.Address:
                            // An address is made of up to six controls named after the field with
                            // suffixes 1 to 6. On STUD-1, the second part is a dropdown with the
                            // "2dd" suffix instead of a text box.
                            TextBox addressLine1 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "1");
                            TextBox addressLine2 = null;
                            DropDownList addressLine2List = null;
                            if (handler.ReturnSetup(false).code == "STUD-1")
                                addressLine2List = (DropDownList)pnlSurfaceForm.FindControl(field.surfaceFieldName + "2dd");
                            else
                                addressLine2 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "2");
                            TextBox addressLine3 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "3");
                            TextBox addressLine4 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "4");
                            TextBox addressCountry = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "5");
                            TextBox addressCode = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "6");

                            string addressValue = string.Empty;
                            if (addressLine1 != null) addressValue += "~1~" + addressLine1.Text + "~|~";
                            else addressValue += "~|~";
                            if (handler.ReturnSetup(false).code == "STUD-1")
                                if (addressLine2List != null) addressValue += "~2~" + addressLine2List.SelectedValue + "~|~";
                                else addressValue += "~|~";
                            else if (addressLine2 != null) addressValue += "~2~" + addressLine2.Text + "~|~";
                            else addressValue += "~|~";
                            if (addressLine3 != null) addressValue += "~3~" + addressLine3.Text + "~|~";
                            else addressValue += "~|~";
                            if (addressLine4 != null) addressValue += "~4~" + addressLine4.Text + "~|~";
                            else addressValue += "~|~";
                            if (addressCountry != null)
                                if (addressCountry.Text == string.Empty) addressValue += "~5~South Africa~|~";
                                else addressValue += "~5~" + addressCountry.Text + "~|~";
                            else addressValue += "~|~";
                            if (addressCode != null) addressValue += "~6~" + addressCode.Text;

                            if (addressValue.Substring(addressValue.Length - 4).Equals("~|~") && addressValue.Length > 4)
                                addressValue = addressValue.Substring(0, addressValue.Length - 4);

                            surfaceFieldData.surfaceFieldValueChar = addressValue;
                            break;
                        case pNums.FieldType.CheckBoxList:
                            // In the alternate view only selected items are written, each as its
                            // value followed by "~R~~|~".
                            if (field.alternateView)
                            {
                                CheckBoxList cbl = (CheckBoxList)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                                if (cbl != null)
                                {
                                    string selectedValues = "";
                                    foreach (ListItem listItem in cbl.Items)
                                    {
                                        if (listItem.Selected) selectedValues += listItem.Value.ToString() + "~R~~|~";
                                    }
                                    surfaceFieldData.surfaceFieldValueChar = selectedValues;
                                }
                            }
                            else
                            {
                                Panel pnlCheckList = (Panel)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                                if (pnlCheckList != null)
                                {
                                    string checkValues = "";
                                    // Only controls whose type is exactly CheckBox count;
                                    // subclasses are skipped. Every checked box adds
                                    // "value~R~text~|~". The value is the ID after its last
                                    // underscore, and the text comes from a companion box with the
                                    // ID plus "Text". An unchecked box adds "~R~~|~". For example,
                                    // chk_3 checked with "left" and chk_4 unchecked give
                                    // "3~R~left~|~~R~~|~".
                                    foreach (Control ctrl in pnlCheckList.Controls)
                                    {
                                        if (ctrl.GetType() == typeof(CheckBox))
                                        {
                                            CheckBox chkItem = (CheckBox)ctrl;
                                            if (chkItem.Checked)
                                            {
                                                string itemValue = "";
                                                string itemText = "";
                                                if (chkItem.ID.LastIndexOf("_") > 0)
                                                {
                                                    itemValue = chkItem.ID.Substring(chkItem.ID.LastIndexOf("_") + 1);
                                                    TextBox itemTxt = (TextBox)chkItem.Parent.FindControl(chkItem.ID + "Text");
                                                    if (itemTxt != null) itemText += itemTxt.Text;
                                                }
                                                checkValues += itemValue + "~R~" + itemText + "~|~";
                                            }
                                            else checkValues += "~R~~|~";
                                        }
                                    }
                                    surfaceFieldData.surfaceFieldValueChar = checkValues;
                                }
                                else
                                {
                                }
                            }
                            break;
                        case pNums.FieldType.RadAsyncUpload:
                            RadAsyncUpload fup = (RadAsyncUpload)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (fup != null)
                            {
                                int surfaceItemId = surfaceFieldData.surfaceItemId;
                                // Each upload gets a new GUID file name. It is saved to the temp
                                // path and then resized to a width of at most 800 into the item's
                                // folder. The stored text is overwritten per file, so with several
                                // files it names the last one.
                                if (fup.UploadedFiles.Count > 0)
                                {
                                    foreach (UploadedFile file in fup.UploadedFiles)
                                    {
                                        string extension = file.GetExtension();
                                        Guid newFileName = Guid.NewGuid();
                                        string fileName = newFileName.ToString() + extension;
                                        string imgPath = Server.MapPath(tempPath) + fileName;

                                        string path = Server.MapPath("~/upload/surface/" + surfaceItemId.ToString() + "/");
                                        utils.validateFolder(Server.MapPath(tempPath));
                                        utils.validateFolder(path);
                                        surfaceFieldData.surfaceFieldValueChar = surfaceItemId.ToString() + "/" + fileName;
                                        file.SaveAs(imgPath);

                                        utils.ResizeImageMaxWidth(imgPath, path, fileName, true, true, 800);

                                        // A new item has id 0, so its files land under folder "0".
                                        // Entries of the form "folder|file|fieldId" are appended,
                                        // separated by ";", to
                                        // Session["SurfaceItemImagesNotLinked"].
                                        if (surfaceItemId == 0)
                                            if (utils.verifySession("SurfaceItemImagesNotLinked"))
                                                Session["SurfaceItemImagesNotLinked"] = Session["SurfaceItemImagesNotLinked"] + ";" + path.TrimEnd('/') + "|" + fileName + "|" + surfaceFieldData.surfaceFieldID;
                                            else
                                                Session["SurfaceItemImagesNotLinked"] = path.TrimEnd('/') + "|" + fileName + "|" + surfaceFieldData.surfaceFieldID;
                                        else
                                        {//ASSIGN IMAGEPATH TO DIV LOADER
                                            // For an existing item, the preview div named after
                                            // the field with "Div" shows the new image as its
                                            // background.
                                            HtmlGenericControl imgLoader = (HtmlGenericControl)pnlSurfaceForm.FindControl(field.surfaceFieldName + "Div");
                                            if (imgLoader != null)
                                            {
                                                string newBgImgUrl = "/upload/surface/" + surfaceItemId.ToString() + "/" + fileName;
                                                imgLoader.Style.Add("background-image", "url(" + newBgImgUrl + ")");
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.ModuleLoader:

                            string moduleType = string.Empty;
                            string moduleControlToSaveToRef = string.Empty;
                            // controlledValue holds the module's recId. If several rows match, the
                            // last one sets the module type and the control name.
                            foreach (oModule modParam in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", field.controlledValue, ""))
                            {
                                moduleType = modParam.module;
                                moduleControlToSaveToRef = modParam.objectName + field.surfaceFieldName;
                            }
                            if (moduleType == "BodyMap")
                            {
                                string itemId = surfaceFieldData.surfaceItemId.ToString();
                                string fieldId = surfaceFieldData.surfaceFieldID.ToString();
                                // A body map is saved on the client: the startup script calls
                                // formSaveClick with the item and field ids. The key includes the
                                // field id, so each body-map field registers its own script.
                                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(),
                                            "formSaveClick" + fieldId, "formSaveClick(" + itemId + "," + fieldId + ");", true);
                            }
                            else
                            {

                                // Other modules are found by object name plus field name and
                                // asked, through dynamic dispatch, to fill the record. Because it
                                // is passed by ref, the module may replace the record that gets
                                // added below.
                                dynamic moduleControl = this.FindControl(moduleControlToSaveToRef);
                                if (moduleControl != null)
                               
                                    moduleControl.SaveControlData(ref surfaceFieldData);
                            }

    						break;
    				}	
                    // Every processed field's record is added here, including those whose branch
                    // left the switch early.
                    surfaceData.Add(surfaceFieldData);
    			}
            }

            // The registration e-mail is only attempted on SHOU-1 by an IxrotorAdmin user when it
            // has not gone already and an e-mail address was captured. mailSent then takes the
            // send result.
            if (loggedInUser.userType == (int)pNums.UserType.IxrotorAdmin && handler.ReturnSetup(false).code == "SHOU-1" && !mailSent && email != string.Empty)
                mailSent = SendRegistrationEmail(firstName, surName, email, patientNumber, mobile, regDate);
            // The EmailSent record and box are overwritten with the final state, replacing the
            // pre-save value stored during the loop. Without such a field the outcome is not
            // stored.
            if (emailSentData != null)
            {
                emailSentData.surfaceFieldValueBool = mailSent;
                emailSentChk.Checked = mailSent;
            }

            // Items of apps with linkUser set are tied to the IxrotorAdmin user who captured them.
            if (SurfaceApp.linkUser && loggedInUser.userType == (int)pNums.UserType.IxrotorAdmin) _surfaceItem.userLink = loggedInUser.recId; //Link patient to user that captured surface

            return true;
    		}
    		catch(Exception ex)
            {
                exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
                // The redirect does not end the response, so the method still returns false to its
                // caller.
                Response.Redirect("/error",false);
                return false;
            }
            
    	}
}
