/*
 * Builds and saves the data records for one surface item from the controls in pnlSurfaceForm, then
 * shows a child surface inside the parent's placeholders. SaveBubbleData reads every field
 * definition of the item's surface and reuses the stored data row for each field. It turns each
 * control's value into the typed column its field type uses, running Sum, Divide, Lookup and
 * Lookup Field actions and unique checks on the way. For administrators it may send a registration
 * email, then saves all records together and refreshes the query table. The email result goes
 * through the class-level mailSent flag. PersistChildApp uses ChildAppItem and the child flags to
 * load, attach and reload a child control, and logs any exception before redirecting to the error
 * page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using System.Reflection;
using framework_business;
using framework_library;

public partial class controls_surface_custom_ExaminationDocumentPack_InternalMod_form : ISurfaceBase {
    /// <summary>
    /// Returns false as soon as a unique field's value is a duplicate, which skips the collection
    /// save at the end. Returns true after all field records are saved and the query table is
    /// refreshed.
    /// </summary>
    bool SaveBubbleData(oSurfaceItem surfaceItem)
    {
        // Gets exactly one record for each field definition, including labels, static and inactive
        // fields. It is saved in a single call at the end, so no field data record is written
        // before that point.
        ArrayList oSFDGroup = new ArrayList();
        // Holds the field definitions for this item's surface. The outer loop walks this list, and
        // the Divide and Lookup branches search it again to find their source fields.
        ArrayList oSF = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceItem.surfaceId.ToString(), "sequence", "pal_", false);
        // Loads every stored data row for this item in one query. The loop then filters it per
        // field, so there is no query per field.
        DataTable oData = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", surfaceItem.surfaceId.ToString() + "," + surfaceItem.recId.ToString(), "recId", "pal_", false);
        DataTable oDataFilter = new DataTable();
        // Clone copies only the schema, so the filter table has the same columns and starts empty.
        // It is cleared and refilled for each field.
        oDataFilter = oData.Clone();
        // The four action holders start as fresh objects, so the recId comparisons below work even
        // when no action with that name is defined.
        oSurfaceAction oActionDivide = new oSurfaceAction();
        oSurfaceAction oActionLookup = new oSurfaceAction();
        oSurfaceAction oActionLookupField = new oSurfaceAction();
        oSurfaceAction oActionSum = new oSurfaceAction();
        // Scans every surface action. If several actions have the same type and name, the last one
        // in the collection is the one kept.
        foreach (oSurfaceAction oSurfaceActionItem in xData.GetTypedCollection("recId", typeof(oSurfaceAction), "", "pal_", false))
        {
            if (oSurfaceActionItem.actionType == (int)pNums.SurfaceActionType.Validation)
            {
                if (oSurfaceActionItem.action == "Divide")
                    oActionDivide = oSurfaceActionItem;
                else if (oSurfaceActionItem.action == "Lookup")
                    oActionLookup = oSurfaceActionItem;
                else if (oSurfaceActionItem.action == "Lookup Field")
                    oActionLookupField = oSurfaceActionItem;
            }
            else if (oSurfaceActionItem.actionType == (int)pNums.SurfaceActionType.FieldValueAssignment)
                if (oSurfaceActionItem.action == "Sum")
                    oActionSum = oSurfaceActionItem;
        }

        // These values come only from specific patient detail fields. They are used only as
        // arguments to SendRegistrationEmail after the loop.
        string
            sNames = string.Empty,
            sSurname = string.Empty,
            sEmail = string.Empty,
            sNumber = string.Empty,
            sMobile = string.Empty,
            sDate = string.Empty;

        // Kept so the final send result can be written back to both the checkbox and its data
        // record once all fields are read.
        CheckBox oEmailSentBox = null;
        oSurfaceFieldData oEmailSentData = null;

        foreach (oSurfaceField oFieldItem in oSF)
        {
            // Stays a fresh record when no stored row exists for this field. Otherwise it is
            // replaced by the first stored row, so earlier values and the stored record id carry
            // over.
            oSurfaceFieldData oSFD = new oSurfaceFieldData();

            // Clear must run first, or rows from the previous field would stay in the filter table
            // and be picked up as this field's data.
            oDataFilter.Clear();
            oData.AsEnumerable().Where(optLK => optLK.Field<long>("surfaceFieldID") == oFieldItem.recId).CopyToDataTable(oDataFilter, LoadOption.OverwriteChanges);

            foreach (oSurfaceFieldData oItemFieldData in utils.ConvertDataTableToList(oDataFilter, typeof(oSurfaceFieldData)))
            {
                oSFD = oItemFieldData;
                break;
            }

            // The three ids are set on every record, whether reused or new, so the record always
            // points to this field, surface and item.
            oSFD.surfaceFieldID = oFieldItem.recId;
            oSFD.surfaceId = surfaceItem.surfaceId;
            oSFD.surfaceItemId = surfaceItem.recId;

            // Labels, static fields and inactive fields skip reading a control, but their record
            // is still added to the group below.
            if (oFieldItem.surfaceFieldTypeId != (int)pNums.FieldType.Label && oFieldItem.surfaceFieldTypeId != (int)pNums.FieldType.Static && oFieldItem.isActive)
            {
                // Enum.ToObject accepts any integer, so a type id that matches no listed case
                // falls to the default branch and leaves the record unchanged.
                switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), oFieldItem.surfaceFieldTypeId))
                {
                    case pNums.FieldType.Text:
                        TextBox oDisplayText = (TextBox)pnlSurfaceForm.FindControl(oFieldItem.surfaceFieldName);

                        if (oDisplayText != null)
                        {
                            // A Lookup Field action replaces user input with the stored
                            // procedure's result, both on screen and in the record.
                            if (oFieldItem.actionType == (int)pNums.SurfaceActionType.Validation &&
                                       oFieldItem.action == oActionLookupField.recId)
                            {
                                List<oDynamicParam> dynamicParams = new List<oDynamicParam>();
                                oDynamicParam paramSurfaceField = new oDynamicParam();
                                paramSurfaceField.paramDisplayName = "surfaceFieldId";
                                paramSurfaceField.paramObject = oFieldItem.recId;
                                dynamicParams.Add(paramSurfaceField);
                                oDynamicParam paramSurfaceItem = new oDynamicParam();
                                paramSurfaceItem.paramDisplayName = "surfaceItemId";
                                paramSurfaceItem.paramObject = surfaceItem.recId;
                                dynamicParams.Add(paramSurfaceItem);
                                // The procedure gets the field id and the item id. The first
                                // column of its first row becomes the value, and an empty or null
                                // result clears the box and the value.
                                DataTable dataTableLookupFieldValue = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", dynamicParams, "pal_", false);
                                if (dataTableLookupFieldValue != null && dataTableLookupFieldValue.Rows.Count > 0)
                                {
                                    oDisplayText.Text = dataTableLookupFieldValue.Rows[0][0].ToString();
                                    oSFD.surfaceFieldValueChar = oDisplayText.Text;
                                }
                                else
                                {
                                    oDisplayText.Text = "";
                                    oSFD.surfaceFieldValueChar = "";
                                }
                                // This break leaves the switch early, so a Lookup Field value
                                // never goes through the unique check or the patient detail
                                // capture below.
                                break;
                            }

                            if (oFieldItem.isUnique)
                            {
                                string strValue = oDisplayText.Text;
                                // A duplicate stops the whole save. Records for fields read
                                // earlier in this loop are dropped, because the group is never
                                // saved.
                                if (IsDuplicate(oSFD.surfaceItemId, oFieldItem, strValue, false))
                                    return false;
                            }

                            oSFD.surfaceFieldValueChar = oDisplayText.Text;

                            // Only these four text fields feed the registration email. Any other
                            // name leaves the captured values empty.
                            if (oFieldItem.surfaceFieldName == "PatientInformation_PatientDetails_FirstNames")
                                sNames = oDisplayText.Text;
                            else if (oFieldItem.surfaceFieldName == "PatientInformation_PatientDetails_Surname")
                                sSurname = oDisplayText.Text;
                            else if (oFieldItem.surfaceFieldName == "PatientInformation_PatientDetails_EmailAddress")
                                sEmail = oDisplayText.Text;
                            else if (oFieldItem.surfaceFieldName == "PatientInformation_PatientDetails_MobileNumber")
                                sMobile = oDisplayText.Text;
                        }
                        break;

                    case pNums.FieldType.Number:
                        TextBox oDisplayInt = (TextBox)pnlSurfaceForm.FindControl(oFieldItem.surfaceFieldName);

                        if (oDisplayInt != null)
                        {
                            // The field named ParentSurfaceItemId takes its value from the base
                            // property, not from the text box. All other number fields go through
                            // this branch.
                            if (oFieldItem.surfaceFieldName != "ParentSurfaceItemId")
                            {
                                if (oFieldItem.actionType == (int)pNums.SurfaceActionType.FieldValueAssignment && oFieldItem.action == oActionSum.recId)
                                {
                                    // For a Sum action, actionValue holds the surface id to
                                    // aggregate and actionSource is passed as the field to sum.
                                    // The result is computed for this item, so the typed text is
                                    // ignored.
                                    int iAggregationSurfaceId = 0;

                                    // A non-integer actionValue exits the switch. The record keeps
                                    // whatever value it held before, and it is still saved.
                                    if (!int.TryParse(oFieldItem.actionValue, out iAggregationSurfaceId))
                                        break;

                                    decimal dAggregationSum = xData.GetSurfaceAggregationSum(iAggregationSurfaceId, oFieldItem.actionSource, surfaceItem.recId, false);

                                    int iTruncatedSum = 0;
                                    // The sum is truncated toward zero, so 12.75 becomes 12 and
                                    // -3.9 becomes -3. A result that does not parse as an int, for
                                    // example one beyond the int range, is stored as 0.
                                    decimal dTruncatedSum = Math.Truncate(dAggregationSum);

                                    if (!int.TryParse(dTruncatedSum.ToString(), out iTruncatedSum))
                                        iTruncatedSum = 0;

                                    oSFD.surfaceFieldValueNum = iTruncatedSum;
                                }
                                else
                                {
                                    if (oFieldItem.isUnique)
                                    {
                                        string strValue = oDisplayInt.Text;
                                        if (IsDuplicate(oSFD.surfaceItemId, oFieldItem, strValue, true))
                                            return false;
                                    }

                                    // Text that is not a valid integer, including empty text, is
                                    // stored as 0.
                                    int iEnteredNumber = 0;

                                    int.TryParse(oDisplayInt.Text, out iEnteredNumber);
                                    oSFD.surfaceFieldValueNum = iEnteredNumber;

                                    // For a controlled field, an entry above controlledValue
                                    // raises that limit by one and saves the field definition
                                    // straight away. For example, a limit of 5 and an entry of 8
                                    // give a new limit of 6, not 8.
                                    if (oFieldItem.isControlled && iEnteredNumber > Convert.ToInt32(oFieldItem.controlledValue))
                                    {
                                        int iConatroledNumAmendment = 0;
                                        int.TryParse(oFieldItem.controlledValue, out iConatroledNumAmendment);
                                        iConatroledNumAmendment++;

                                        oFieldItem.controlledValue = iConatroledNumAmendment.ToString();
                                        xData.UpdateTyped("recId", oFieldItem.recId.ToString(), typeof(oSurfaceField), oFieldItem, "pal_", false);
                                    }

                                    // The patient number is taken from the parsed integer, so
                                    // non-numeric input reaches the email as "0".
                                    if (oFieldItem.surfaceFieldName == "PatientInformation_PatientDetails_PatientNumber")
                                        sNumber = iEnteredNumber.ToString();
                                }
                            }
                            else
                            {
                                if (oFieldItem.surfaceFieldName == "ParentSurfaceItemId")
                                    oSFD.surfaceFieldValueNum = base.ParentSurfaceItemId;
                            }
                        }
                        break;

                    case pNums.FieldType.Double:
                        TextBox oDisplayDouble = (TextBox)pnlSurfaceForm.FindControl(oFieldItem.surfaceFieldName);

                        if (oDisplayDouble != null)
                        {
                            // A Sum action stores the decimal sum for this item without truncating
                            // it, unlike the number field case.
                            if (oFieldItem.actionType == (int)pNums.SurfaceActionType.FieldValueAssignment && oFieldItem.action == oActionSum.recId)
                            {
                                int iAggregationSurfaceId = 0;

                                if (!int.TryParse(oFieldItem.actionValue, out iAggregationSurfaceId))
                                    break;

                                oSFD.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(iAggregationSurfaceId, oFieldItem.actionSource, surfaceItem.recId, false);
                            }
                            else if (oFieldItem.actionType == (int)pNums.SurfaceActionType.Validation && oFieldItem.action == oActionDivide.recId)
                            {
                                // These stay null until a source field parses as a decimal. A
                                // missing or unparseable source leads to a stored 0 below.
                                decimal? dNumerator = null;
                                decimal? dDenominer = null;

                                // The numerator is the field whose recId equals actionSource. The
                                // denominator is the field whose recId equals actionValue parsed
                                // as an integer, and a value of 0 or below means no denominator.
                                foreach (oSurfaceField oActionFieldItem in oSF)
                                {
                                    int iActionFieldId = 0;

                                    int.TryParse(oFieldItem.actionValue, out iActionFieldId);

                                    decimal dNumericValue = 0;

                                    // Only Text, Number and Double source fields are read. A
                                    // source of any other type leaves its side of the division
                                    // null.
                                    if (oActionFieldItem.recId == oFieldItem.actionSource) // numerator
                                    {
                                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), oActionFieldItem.surfaceFieldTypeId))
                                        {
                                            case pNums.FieldType.Text:
                                                TextBox oText = (TextBox)pnlSurfaceForm.FindControl(oActionFieldItem.surfaceFieldName);

                                                if (oText != null && decimal.TryParse(oText.Text, out dNumericValue))
                                                    dNumerator = dNumericValue;
                                                break;

                                            case pNums.FieldType.Number:
                                            case pNums.FieldType.Double:
                                                TextBox oNumber = (TextBox)pnlSurfaceForm.FindControl(oActionFieldItem.surfaceFieldName);

                                                if (oNumber != null && decimal.TryParse(oNumber.Text, out dNumericValue))
                                                    dNumerator = dNumericValue;
                                                break;
                                        }
                                    }
                                    else if (iActionFieldId > 0 && oActionFieldItem.recId == iActionFieldId) // denominator
                                    {
                                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), oActionFieldItem.surfaceFieldTypeId))
                                        {
                                            case pNums.FieldType.Text:
                                                TextBox oText = (TextBox)pnlSurfaceForm.FindControl(oActionFieldItem.surfaceFieldName);

                                                if (oText != null && decimal.TryParse(oText.Text, out dNumericValue))
                                                    dDenominer = dNumericValue;
                                                break;

                                            case pNums.FieldType.Number:
                                            case pNums.FieldType.Double:
                                                TextBox oNumber = (TextBox)pnlSurfaceForm.FindControl(oActionFieldItem.surfaceFieldName);

                                                if (oNumber != null && decimal.TryParse(oNumber.Text, out dNumericValue))
                                                    dDenominer = dNumericValue;
                                                break;
                                        }
                                    }
                                }

                                // Divides only when both sides were read and the denominator is
                                // not zero. Numerator 10 and denominator 4 store 2.5, while a
                                // denominator of 0 or a missing side stores 0.
                                if (dNumerator.HasValue && dDenominer.HasValue)
                                {
                                    if (dDenominer.GetValueOrDefault() != 0)
                                    {
                                        oSFD.surfaceFieldValueDecimal = dNumerator.Value / dDenominer.Value;
                                    }
                                    else
                                        oSFD.surfaceFieldValueDecimal = 0;
                                }
                                else
                                    oSFD.surfaceFieldValueDecimal = 0;
                            }
                            else
                            {
                                // A Double field with no action stores the parsed text. Empty or
                                // invalid input stores 0.
                                decimal dOut = new decimal();
                                decimal.TryParse(oDisplayDouble.Text, out dOut);
                                oSFD.surfaceFieldValueDecimal = dOut;
                            }
                        }
                        break;

                    case pNums.FieldType.Select:
                        DropDownList oDrop = (DropDownList)pnlSurfaceForm.FindControl(oFieldItem.surfaceFieldName);

                        if (oDrop != null)
                        {
                            // Fields with a relational object store text, and fields without one
                            // store a lookup id. A relational object of "oSurface" stores the
                            // selected item's text, any other stores the selected value.
                            if (oFieldItem.relationalObject.Length > 0 && oFieldItem.relationalObject != "0")
                            {
                                if (oFieldItem.relationalObject == "oSurface" && oDrop.SelectedItem != null)
                                    oSFD.surfaceFieldValueChar = oDrop.SelectedItem.Text;
                                else
                                    oSFD.surfaceFieldValueChar = oDrop.SelectedValue.ToString();
                            }
                            else
                            {
                                // An unparseable or empty selected value gives lookup id 0. A text
                                // box named "reason" plus the field name, if present, supplies the
                                // text value.
                                int iOut = 0;
                                int.TryParse(oDrop.SelectedValue, out iOut);
                                oSFD.surfaceFieldLookupID = iOut;

                                TextBox oReason = (TextBox)pnlSurfaceForm.FindControl("reason" + oFieldItem.surfaceFieldName);

                                if (oReason != null)
                                    oSFD.surfaceFieldValueChar = oReason.Text;
                            }
                        }
                        break;

                    case pNums.FieldType.MultiSelect:
                        ListBox oOptionsList = (ListBox)pnlSurfaceForm.FindControl(oFieldItem.surfaceFieldName);

                        if (oOptionsList != null)
                        {
                            // Selected values are joined with commas in list order, so items 3 and
                            // 7 selected give "3,7". With nothing selected the text is stored as
                            // an empty string.
                            string oOptions = string.Empty;

                            foreach (ListItem oOptionItem in oOptionsList.Items)
                            {
                                if (oOptionItem.Selected)
                                {
                                    if (oOptions == string.Empty)
                                        oOptions = oOptionItem.Value.ToString();
                                    else
                                        oOptions += "," + oOptionItem.Value;
                                }
                            }

                            oSFD.surfaceFieldValueChar = oOptions;
                        }
                        break;

                    case pNums.FieldType.Date:
                        TextBox oDate = (TextBox)pnlSurfaceForm.FindControl(oFieldItem.surfaceFieldName);

                        if (oDate != null)
                        {
                            // Empty text leaves the date as it was, so a reused record keeps its
                            // stored date. The registration date is still captured for the email,
                            // even when empty.
                            if (oDate.Text != string.Empty)
                                oSFD.surfaceFieldValueDate = utils.formatStringToDate(oDate.Text);

                            if (oFieldItem.surfaceFieldName == "PatientInformation_PatientDetails_RegistrationDate")
                                sDate = oDate.Text;
                        }
                        break;

                    case pNums.FieldType.Boolean:
                        CheckBox oBool = (CheckBox)pnlSurfaceForm.FindControl(oFieldItem.surfaceFieldName);

                        if (oBool != null)
                        {
                            #region EmailOncePerSubmission
                            // Stores whether the email flag was already set before this save; the
                            // saved flag is updated after the send attempt below.
                            if (oFieldItem.surfaceFieldName == "PatientInformation_PatientDetails_EmailSent")
                            {
                                // mailSent holds whether the box was ticked before this save. A
                                // ticked box stops the send below, and the final value is written
                                // back after the send attempt.
                                mailSent = oBool.Checked;
                                oEmailSentBox = oBool;
                                oEmailSentData = oSFD;
                            }
                            #endregion

                            oSFD.surfaceFieldValueBool = oBool.Checked;
                        }
                        break;

                    case pNums.FieldType.Switch:
                        // Works like the lookup branch of the select case. The selected value
                        // becomes the lookup id (0 if not numeric), and an optional reason box
                        // supplies the text.
                        RadioButtonList oSwitch = (RadioButtonList)pnlSurfaceForm.FindControl(oFieldItem.surfaceFieldName);

                        if (oSwitch != null)
                        {
                            int iRel = 0;
                            int.TryParse(oSwitch.SelectedValue, out iRel);
                            oSFD.surfaceFieldLookupID = iRel;

                            TextBox oReason = (TextBox)pnlSurfaceForm.FindControl("reason" + oFieldItem.surfaceFieldName);

                            if (oReason != null)
                                oSFD.surfaceFieldValueChar = oReason.Text;
                        }
                        break;

                    case pNums.FieldType.Email:
                        TextBox oEmail = (TextBox)pnlSurfaceForm.FindControl(oFieldItem.surfaceFieldName);

                        if (oEmail != null)
                        {
                            oSFD.surfaceFieldValueChar = oEmail.Text;
                        }
                        break;

                    case pNums.FieldType.Lookup:
                        TextBox oLookup = (TextBox)pnlSurfaceForm.FindControl(oFieldItem.surfaceFieldName);

                        if (oLookup != null)
                        {
                            // Same numerator and denominator rules as the Double field. In
                            // addition, the quotient is shown in the text box through
                            // returnFormattedDecimal.
                            if (oFieldItem.actionType == (int)pNums.SurfaceActionType.Validation && oFieldItem.action == oActionDivide.recId)
                            {
                                decimal? dNumerator = null;
                                decimal? dDenominer = null;

                                foreach (oSurfaceField oActionFieldItem in oSF)
                                {
                                    int iActionFieldId = 0;

                                    int.TryParse(oFieldItem.actionValue, out iActionFieldId);

                                    decimal dNumericValue = 0;

                                    if (oActionFieldItem.recId == oFieldItem.actionSource) // numerator
                                    {
                                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), oActionFieldItem.surfaceFieldTypeId))
                                        {
                                            case pNums.FieldType.Text:
                                                TextBox oText = (TextBox)pnlSurfaceForm.FindControl(oActionFieldItem.surfaceFieldName);

                                                if (oText != null && decimal.TryParse(oText.Text, out dNumericValue))
                                                    dNumerator = dNumericValue;
                                                break;

                                            case pNums.FieldType.Number:
                                            case pNums.FieldType.Double:
                                                TextBox oNumber = (TextBox)pnlSurfaceForm.FindControl(oActionFieldItem.surfaceFieldName);

                                                if (oNumber != null && decimal.TryParse(oNumber.Text, out dNumericValue))
                                                    dNumerator = dNumericValue;
                                                break;
                                        }
                                    }
                                    else if (iActionFieldId > 0 && oActionFieldItem.recId == iActionFieldId) // denominator
                                    {
                                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), oActionFieldItem.surfaceFieldTypeId))
                                        {
                                            case pNums.FieldType.Text:
                                                TextBox oText = (TextBox)pnlSurfaceForm.FindControl(oActionFieldItem.surfaceFieldName);

                                                if (oText != null && decimal.TryParse(oText.Text, out dNumericValue))
                                                    dDenominer = dNumericValue;
                                                break;

                                            case pNums.FieldType.Number:
                                            case pNums.FieldType.Double:
                                                TextBox oNumber = (TextBox)pnlSurfaceForm.FindControl(oActionFieldItem.surfaceFieldName);

                                                if (oNumber != null && decimal.TryParse(oNumber.Text, out dNumericValue))
                                                    dDenominer = dNumericValue;
                                                break;
                                        }
                                    }
                                }

                                // When a side is missing or the denominator is zero, only the
                                // display is cleared. The record's decimal keeps its earlier
                                // value, where the Double case stores 0 instead.
                                if (dNumerator.HasValue && dDenominer.HasValue)
                                {
                                    if (dDenominer.GetValueOrDefault() != 0)
                                    {
                                        oLookup.Text = utils.returnFormattedDecimal(((dNumerator / dDenominer)).ToString(), false);
                                        oSFD.surfaceFieldValueDecimal = dNumerator.Value / dDenominer.Value;
                                    }
                                    else
                                        oLookup.Text = "";
                                }
                                else
                                    oLookup.Text = "";
                            }
                            else if (oFieldItem.actionType == (int)pNums.SurfaceActionType.Validation && oFieldItem.action == oActionLookup.recId)
                            {
                                // For a Lookup action, the number typed into the source field
                                // (recId equal to actionSource) is passed to CalculateLookup, and
                                // its result is stored as text.
                                decimal dLookupNumericField = 0;

                                bool bIsNumeric = false;

                                foreach (oSurfaceField oActionFieldItem in oSF)
                                {
                                    if (oActionFieldItem.recId == oFieldItem.actionSource)
                                    {
                                        TextBox oNumericField = (TextBox)pnlSurfaceForm.FindControl(oActionFieldItem.surfaceFieldName);

                                        if (oNumericField != null)
                                            bIsNumeric = decimal.TryParse(oNumericField.Text, out dLookupNumericField);

                                        // Stops at the first field with a matching recId, whether
                                        // or not its control exists or its text parses.
                                        break;
                                    }
                                }

                                // A missing or non-numeric source exits the switch. The record
                                // keeps its earlier value and is still saved.
                                if (!bIsNumeric)
                                    break;

                                oSFD.surfaceFieldValueChar = CalculateLookup(oFieldItem, dLookupNumericField);
                            }
                            else if (oFieldItem.actionType == (int)pNums.SurfaceActionType.FieldValueAssignment && oFieldItem.action == oActionSum.recId)
                            {
                                int iAggregationSurfaceId = 0;

                                if (!int.TryParse(oFieldItem.actionValue, out iAggregationSurfaceId))
                                    break;

                                oSFD.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(iAggregationSurfaceId, oFieldItem.actionSource, surfaceItem.recId, false);
                            }
                            else
                            {
                                // With no action, numeric text is stored as a decimal and any
                                // other text as a string. Each case fills only one of the two
                                // columns.
                                decimal dValue;

                                if (decimal.TryParse(oLookup.Text, out dValue))
                                    oSFD.surfaceFieldValueDecimal = dValue;
                                else
                                    oSFD.surfaceFieldValueChar = oLookup.Text;
                            }
                        }
                        break;

                    case pNums.FieldType.TelelNo:
                        // A telephone value is spread over up to six text boxes, named by the
                        // field name followed by 1 to 6.
                        TextBox oTeleNo1 = (TextBox)pnlSurfaceForm.FindControl(oFieldItem.surfaceFieldName + "1");
                        TextBox oTeleNo2 = (TextBox)pnlSurfaceForm.FindControl(oFieldItem.surfaceFieldName + "2");
                        TextBox oTeleNo3 = (TextBox)pnlSurfaceForm.FindControl(oFieldItem.surfaceFieldName + "3");
                        TextBox oTeleNo4 = (TextBox)pnlSurfaceForm.FindControl(oFieldItem.surfaceFieldName + "4");
                        TextBox oTeleNo5 = (TextBox)pnlSurfaceForm.FindControl(oFieldItem.surfaceFieldName + "5");
                        TextBox oTeleNo6 = (TextBox)pnlSurfaceForm.FindControl(oFieldItem.surfaceFieldName + "6");

                        // Each present part adds "~n~text~|~", and a missing part adds only "~|~"
                        // so later parts stay in position. With all six parts filled with a to f,
                        // the result is "~1~a~|~~2~b~|~~3~c~|~~4~d~|~~5~e~|~~6~f".
                        string sTeleValues = string.Empty;

                        if (oTeleNo1 != null)
                            sTeleValues = sTeleValues + "~1~" + oTeleNo1.Text + "~|~";
                        else
                            sTeleValues += "~|~";

                        if (oTeleNo2 != null)
                            sTeleValues = sTeleValues + "~2~" + oTeleNo2.Text + "~|~";
                        else
                            sTeleValues += "~|~";

                        if (oTeleNo3 != null)
                            sTeleValues = sTeleValues + "~3~" + oTeleNo3.Text + "~|~";
                        else
                            sTeleValues += "~|~";

                        if (oTeleNo4 != null)
                            sTeleValues = sTeleValues + "~4~" + oTeleNo4.Text + "~|~";
                        else
                            sTeleValues += "~|~";

                        // An empty part 5 is stored as the fixed country text instead of an empty
                        // value.
                        if (oTeleNo5 != null)
                        {
                            if (oTeleNo5.Text == string.Empty)
                                sTeleValues += "~5~South Africa~|~";// default for country code
                            else
                                sTeleValues = sTeleValues + "~5~" + oTeleNo5.Text + "~|~";
                        }
                        else
                            sTeleValues += "~|~";

                        // Part 6 adds no trailing separator, and a missing part 6 adds nothing.
                        if (oTeleNo6 != null)
                            sTeleValues = sTeleValues + "~6~" + oTeleNo6.Text;

                        if (sTeleValues.Substring(sTeleValues.Length - 4).Equals("~|~") && sTeleValues.Length > 4)
                            sTeleValues = sTeleValues.Substring(0, sTeleValues.Length - 4);

                        oSFD.surfaceFieldValueChar = sTeleValues;
                        break;

                    case pNums.FieldType.CheckList:
                        // The alternate view keeps only selected items. Selected values 2 and 5
                        // give "2~R~~|~5~R~~|~", with an empty value after each ~R~.
                        if (oFieldItem.alternateView)
                        {
                            CheckBoxList oCheckList = (CheckBoxList)pnlSurfaceForm.FindControl(oFieldItem.surfaceFieldName);

                            if (oCheckList != null)
                            {
                                string sCheckListValues = "";

                                foreach (ListItem oItem in oCheckList.Items)
                                {
                                    if (oItem.Selected)
                                        sCheckListValues = sCheckListValues + oItem.Value.ToString() + "~R~~|~";
                                }

                                oSFD.surfaceFieldValueChar = sCheckListValues;
                            }
                        }
                        else
                        {
                            // The panel view writes one entry per checkbox in control order, and
                            // unchecked boxes add "~R~~|~" as an empty slot. A checked "chk_12"
                            // whose "chk_12Text" box holds "note" adds "12~R~note~|~".
                            Panel oCheckBoxPanel = (Panel)pnlSurfaceForm.FindControl(oFieldItem.surfaceFieldName);

                            if (oCheckBoxPanel != null)
                            {
                                string sCheckBoxValues = "";

                                foreach (Control c in oCheckBoxPanel.Controls)
                                {
                                    // The exact-type check means controls of a type derived from
                                    // CheckBox are skipped and add no entry.
                                    if (c.GetType() == typeof(CheckBox))
                                    {
                                        CheckBox oCheckItem = (CheckBox)c;

                                        if (oCheckItem.Checked)
                                        {
                                            string itemId = "";
                                            string itemValue = "";

                                            // An ID with no underscore, or with one only at the
                                            // start, gives an empty id and an empty value, but the
                                            // entry is still written.
                                            if (oCheckItem.ID.LastIndexOf("_") > 0)
                                            {
                                                itemId = oCheckItem.ID.Substring(oCheckItem.ID.LastIndexOf("_") + 1);

                                                TextBox txt = (TextBox)oCheckItem.Parent.FindControl(oCheckItem.ID + "Text");
                                                if (txt != null)
                                                    itemValue += txt.Text;
                                            }

                                            sCheckBoxValues = sCheckBoxValues + itemId + "~R~" + itemValue + "~|~";
                                        }
                                        else
                                            sCheckBoxValues += "~R~~|~";
                                    }
                                }

                                oSFD.surfaceFieldValueChar = sCheckBoxValues;
                            }
                        }
                        break;

                    case pNums.FieldType.ControlState:
                        // Control state is handed to SetSurfaceControlState through a separate
                        // fresh record. The oSFD for this field is still added to the group with
                        // only its ids updated.
                        oSurfaceFieldData _oSFD = new oSurfaceFieldData();
                        _oSFD.surfaceId = surfaceItem.surfaceId;
                        _oSFD.surfaceItemId = surfaceItem.recId;
                        _oSFD.surfaceFieldID = oFieldItem.recId;
                        ArrayList alfd = new ArrayList();
                        alfd.Add(_oSFD);
                        this.SetSurfaceControlState(surfaceItem, alfd, oFieldItem, null);
                        break;

                    default:
                        break;
                }
            }

            // Added after the switch, so fields skipped by the type check still get a record.
            // Breaks that exit a case early also still add the record.
            oSFDGroup.Add(oSFD);
        }

        // The email is only attempted when a user is in the session, that user is an
        // administrator, and the email-sent box was not already ticked.
        if (utils.verifySession("user"))
        {
            oUser currentUser = (oUser)Session["user"];

            if (currentUser.userType == (int)pNums.UserGroupType.Administrator && mailSent == false)
                mailSent = SendRegistrationEmail(sNames, sSurname, sEmail, sNumber, sMobile, sDate);
        }

        // The send result, or the value read from the checkbox when no send was attempted, is
        // copied to both the saved record and the checkbox.
        if (oEmailSentData != null)
            oEmailSentData.surfaceFieldValueBool = mailSent;
        if (oEmailSentBox != null)
            oEmailSentBox.Checked = mailSent;

        foreach (oSurfaceFieldData oFieldData in oSFDGroup)
            oFieldData.surfaceItemId = surfaceItem.recId;

        // All records are saved in one call. The query table refresh runs after it, once the field
        // data for this item is stored.
        xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), oSFDGroup, "pal_", false);

        // UPDATE QUERY TABLE
        xData.SaveSurfaceItemToQueryTable(surfaceItem.surfaceId, surfaceItem.recId, false, false);

        return true;
    }

    /// <summary>
    /// Builds the child surface's control file if it does not exist, loads it, and sets the parent,
    /// item and clone links from this control. It then places the control in the parent's
    /// placeholder and loads its data.
    /// </summary>
    void PersistChildApp()
    {
        try
        {
            // Runs whenever there is a child item to show. The sub placeholder names are used
            // below only when this control is itself a child surface.
            if (ChildAppItem != null)
            {
                // Looks up the surface by ChildAppItem's surfaceId, so normally at most one
                // surface matches. Each match replaces the placeholder's contents.
                foreach (oSurface oApp in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", ChildAppItem.surfaceId.ToString(), "", "pal_", false))
                {
                    // The control is generated only when its file is missing, so an existing file
                    // is loaded as it is.
                    if (!File.Exists(Server.MapPath(surfacePath + oApp.name + ".ascx")))
                        BuildControl(oApp);

                    // Create our user control
                    ISurfaceBase oChildApp = (ISurfaceBase)LoadControl(surfacePath + oApp.name + ".ascx");

                    // The ID combines the surface name and the child item id. A surface named
                    // "Visit" with item 42 gets "Visit42".
                    oChildApp.ID = oApp.name + ChildAppItem.recId;
                    oChildApp.SurfaceApp = oApp;
                    // This control's item and surface become the child's parent. The child's own
                    // item and id come from ChildAppItem.
                    oChildApp.ParentSurfaceItemId = SurfaceAppItemId;
                    oChildApp.ParentSurfaceId = SurfaceApp.recId;
                    oChildApp.SurfaceAppItem = ChildAppItem;
                    oChildApp.SurfaceAppItemId = ChildAppItem.recId;
                    oChildApp.IsClone = ChildIsClone;
                    oChildApp.IsChildSurface = true;

                    // Hides the child's field modal panel, if it has one, while the child is shown
                    // inside this page.
                    Panel pChild = (Panel)oChildApp.FindControl("pnlSurfaceFieldModal");

                    if (pChild != null)
                        pChild.Visible = false;

                    string sSub = string.Empty;

                    // A child of a child is marked as a sub child and uses the placeholder, label
                    // and update panel whose names end in "Sub".
                    if (IsChildSurface)
                    {
                        sSub = "Sub";
                        oChildApp.IsSubChildSurface = true;
                    }

                    // The target controls are looked up in this control's parent, not inside this
                    // control.
                    PlaceHolder _plc = (Parent.FindControl(("plcChildApp" + sSub)) as PlaceHolder);
                    Label _lbl = (Parent.FindControl(("lblChildAppTitle" + sSub)) as Label);
                    UpdatePanel _up = (Parent.FindControl(("upChildApp" + sSub)) as UpdatePanel);

                    if (_plc != null)
                    {
                        // Clearing first leaves exactly one child control in the placeholder.
                        _plc.Controls.Clear();
                        _plc.Controls.Add((Control)oChildApp);
                        _lbl.Text = oApp.surface;

                        // build data
                        oChildApp.ReloadControl(ChildAppItem, ChildIsView, ChildIsNew, true);

                        // Refreshes the update panel so the new child content is sent in a partial
                        // postback.
                        _up.Update();

                        BindChildGrid(oApp);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure is logged with the method name and the session user, then the user is
            // sent to the error page.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            // Passing false means the response is not ended at once, so the rest of the request
            // keeps running after the redirect is set.
            Response.Redirect("/error", false);
        }
    }
}
