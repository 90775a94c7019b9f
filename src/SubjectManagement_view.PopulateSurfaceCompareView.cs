/*
 * Fills read-only labels in pnlSurfaceView with one surface item's stored values, formatted by
 * field type, and fills content labels with stored HTML. PopulateSurfaceCompareView loads the
 * surface's active fields and the item's stored values, and picks out the action records for
 * divide, lookup and sum. It then walks the fields in sequence order and writes each value into
 * the label whose ID is built from the column number, the field name and an optional parent field.
 * A field whose label is not found is skipped, so output appears only where a matching label
 * already exists. PopulateSurfaceFormContentType does the same for a surface's content fields,
 * using a different ID prefix. Both methods log any exception and send the browser to the error
 * page instead of rethrowing.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Net.Sockets;
using System.Net.Configuration;
using System.Net.Mail;

using framework_library;
using framework_business;

public partial class controls_surface_custom_SubjectManagement_view : framework_business.ISurfaceBase
{
    //extendable version of populate surface
    private void PopulateSurfaceCompareView(oSurfaceItem _surfaceItem, Int32 colNum, string parentSurfaceField = "")
    {
        // Writes only labels whose IDs carry this colNum, so calls with different colNum values
        // for different items do not overwrite each other. Fields come back ordered by sequence,
        // and criteria names and values are passed as parallel comma-separated lists, e.g.
        // "surfaceId,isActive" with "7,1" for surface 7. Any failure anywhere below is caught at
        // the end, and labels filled before the failure keep their text.
        try
        {
            //populate specific colNum
            ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId + ",1", "sequence", "pal_");
            // Loads every stored row for this item on this surface. The branches below match rows
            // to fields by surfaceFieldID, and most of them use only the first matching row.
            ArrayList surfaceFieldValues = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId, "recId", "pal_");

            // These placeholders give the comparisons below an object to read recId from. If no
            // action record matches a name, the placeholder stays in place, and its recId is what
            // fields are compared against.
            oSurfaceAction quotientAction = new oSurfaceAction();
            oSurfaceAction lookupAction = new oSurfaceAction();
            oSurfaceAction sumAction = new oSurfaceAction();
            // Scans the whole action collection, not only this surface's actions. If several
            // records share a type and name, the last one seen wins, because each match overwrites
            // the variable.
            foreach (oSurfaceAction surfaceAction in xData.GetTypedCollection("recId", typeof(oSurfaceAction), "", "pal_"))
            {
                // Keeps only CalculatedField actions named "Divide" or "Lookup" and
                // AggregationField actions named "Sum". The string comparison is exact and
                // case-sensitive, so "divide" would not match.
                if (surfaceAction.actionType == (Int32)pNums.SurfaceActionTypes.CalculatedField)
                {
                    if (surfaceAction.action == "Divide")
                    {
                        quotientAction = surfaceAction;
                    }
                    else if (surfaceAction.action == "Lookup")
                    {
                        lookupAction = surfaceAction;
                    }
                }
                else if (surfaceAction.actionType == (Int32)pNums.SurfaceActionTypes.AggregationField)
                {
                    if (surfaceAction.action == "Sum")
                    {
                        sumAction = surfaceAction;
                    }
                }
            }
            // Each matching label is cleared or set to a default before its value is looked up.
            // This way a label reused from an earlier call does not keep stale text when this item
            // has no stored value.
            foreach (oSurfaceField surfaceField in surfaceFields)
            {
                // Video and information-icon fields are skipped before the type switch. Type ids
                // that have no case below also leave their labels untouched.
                if (surfaceField.surfaceFieldTypeId != (Int32)pNums.SurfaceFieldTypes.YouTubeVideo && surfaceField.surfaceFieldTypeId != (Int32)pNums.SurfaceFieldTypes.InformationIcon)
                {
                    // Enum.ToObject does not check that the number is a defined FieldType, so an
                    // unknown type id simply matches no case.
                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), surfaceField.surfaceFieldTypeId))
                    {
                        case pNums.FieldType.Text:
                            Label lblFieldInputText = null;
                            // The label ID is "lblC_" + colNum + field name, with "__" +
                            // parentSurfaceField added when a parent is given. For example, column
                            // 2, field "age" and parent "visit" give "lblC_2age__visit". With a
                            // parent there is no fallback to the plain ID. Every case below
                            // repeats this lookup.
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    lblFieldInputText = (Label)pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName) != null)
                                lblFieldInputText = (Label)pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName);
                            if (lblFieldInputText != null)
                            {
                                //set to nothing in case we dont find value
                                lblFieldInputText.Text = "";
                                // Only the first stored row for this field is used. If no row
                                // exists, the label stays empty.
                                foreach (oSurfaceFieldData surfaceFieldValue in surfaceFieldValues)
                                {
                                    if (surfaceField.recId == surfaceFieldValue.surfaceFieldID)
                                    {
                                        // Stored text is HTML-encoded because a Label writes its
                                        // Text into the page without encoding. Markup typed into
                                        // the field therefore shows as literal characters.
                                        lblFieldInputText.Text = HttpUtility.HtmlEncode(surfaceFieldValue.surfaceFieldValueChar);
                                        break;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.Number:
                            Label lblFieldInputNumber = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    lblFieldInputNumber = (Label)pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName) != null)
                                lblFieldInputNumber = (Label)pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName);
                            if (lblFieldInputNumber != null)
                            {
                                //set to nothing in case we dont find value
                                lblFieldInputNumber.Text = "";
                                // A Sum aggregation field shows a total fetched from another
                                // surface instead of a stored value. actionValue holds that
                                // surface's id as text, and actionSource and this item's recId are
                                // passed through unchanged.
                                if (surfaceField.actionType == (Int32)pNums.SurfaceActionTypes.AggregationField && surfaceField.action == sumAction.recId)
                                {
                                    Int32 childSurfaceId = 0;
                                    // If actionValue is not an integer, no sum is fetched and the
                                    // label stays empty.
                                    if (Int32.TryParse(surfaceField.actionValue, out childSurfaceId))
                                    {
                                        Decimal sumFieldValue = xData.GetSurfaceAggregationSum(childSurfaceId, surfaceField.actionSource, _surfaceItem.recId, false);
                                        // Math.Floor rounds toward negative infinity, so a sum of
                                        // 12.7 shows as "12" and a sum of -2.3 shows as "-3".
                                        lblFieldInputNumber.Text = Math.Floor(sumFieldValue).ToString();
                                    }
                                }
                                else
                                {
                                    foreach (oSurfaceFieldData surfaceFieldValue in surfaceFieldValues)
                                    {
                                        if (surfaceField.recId == surfaceFieldValue.surfaceFieldID)
                                        {
                                            // A plain Number field shows surfaceFieldValueNum
                                            // through its default ToString, with no extra
                                            // formatting.
                                            lblFieldInputNumber.Text = surfaceFieldValue.surfaceFieldValueNum.ToString();
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.Decimal:
                            Label lblFieldInputDecimal = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    lblFieldInputDecimal = (Label)pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName) != null)
                                lblFieldInputDecimal = (Label)pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName);
                            if (lblFieldInputDecimal != null)
                            {
                                // The label is cleared first, so a failed id parse or a missing
                                // row leaves it blank.
                                lblFieldInputDecimal.Text = "";
                                // Uses the same Sum rule as Number fields. Here the total keeps
                                // its fraction and goes through returnFormattedDecimal instead of
                                // being floored.
                                if (surfaceField.actionType == (Int32)pNums.SurfaceActionTypes.AggregationField && surfaceField.action == sumAction.recId)
                                {
                                    Int32 childSurfaceId = 0;
                                    if (Int32.TryParse(surfaceField.actionValue, out childSurfaceId))
                                    {
                                        Decimal sumFieldValue = xData.GetSurfaceAggregationSum(childSurfaceId, surfaceField.actionSource, _surfaceItem.recId, false);
                                        lblFieldInputDecimal.Text = utils.returnFormattedDecimal(Convert.ToString(sumFieldValue), false);
                                    }
                                }
                                else
                                {
                                    foreach (oSurfaceFieldData surfaceFieldValue in surfaceFieldValues)
                                    {
                                        if (surfaceField.recId == surfaceFieldValue.surfaceFieldID)
                                        {
                                            // Convert.ToString renders the decimal with the
                                            // current culture before returnFormattedDecimal
                                            // receives it.
                                            lblFieldInputDecimal.Text = utils.returnFormattedDecimal(Convert.ToString(surfaceFieldValue.surfaceFieldValueDecimal), false);
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.DropDownList:
                            Label lblFieldInputLookup = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    lblFieldInputLookup = (Label)pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName) != null)
                                lblFieldInputLookup = (Label)pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName);
                            if (lblFieldInputLookup != null)
                            {
                                lblFieldInputLookup.Text = "";
                                foreach (oSurfaceFieldData surfaceFieldValue in surfaceFieldValues)
                                {
                                    if (surfaceField.recId == surfaceFieldValue.surfaceFieldID)
                                    {
                                        // Loads the option record for the stored lookup id and
                                        // uses only the first one returned. When alternateView is
                                        // set and customCode is non-empty, customCode is shown;
                                        // otherwise the display text is shown.
                                        foreach (oSurfaceLookup surfaceLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", surfaceFieldValue.surfaceFieldLookupID.ToString(), "", "pal_"))
                                        {
                                            if (surfaceField.alternateView == true && surfaceLookup.customCode != "")
                                                lblFieldInputLookup.Text += HttpUtility.HtmlEncode(surfaceLookup.customCode);
                                            else
                                                lblFieldInputLookup.Text += HttpUtility.HtmlEncode(surfaceLookup.display);
                                            break;
                                        }
                                        // Stops after the first stored row for this field, whether
                                        // or not an option record was found for it.
                                        break;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.MultiSelect:
                            Label lblFieldInputLookupMultiple = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    lblFieldInputLookupMultiple = (Label)pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName) != null)
                                lblFieldInputLookupMultiple = (Label)pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName);
                            if (lblFieldInputLookupMultiple != null)
                            {
                                lblFieldInputLookupMultiple.Text = "";
                                foreach (oSurfaceFieldData surfaceFieldValue in surfaceFieldValues)
                                {
                                    if (surfaceField.recId == surfaceFieldValue.surfaceFieldID)
                                    {
                                        // MultiSelect stores option ids as one comma-separated
                                        // string. For example, "4,9" is split into "4" and "9",
                                        // and each id is looked up with its own query.
                                        string[] optionValues = surfaceFieldValue.surfaceFieldValueChar.ToString().Split(',');
                                        foreach (string oValue in optionValues)
                                        {
                                            // Every record returned for an id is appended, and ",
                                            // " is added before it once the label already has
                                            // text. Ids 4 and 9 with displays A and B give "A, B".
                                            // An id with no record adds nothing.
                                            foreach (oSurfaceLookup surfaceLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", oValue, "", "pal_"))
                                            {
                                                //check if there is any existing value
                                                if (lblFieldInputLookupMultiple.Text != "")
                                                    lblFieldInputLookupMultiple.Text += ", ";
                                                // Uses the same alternateView and customCode rule as
                                                // drop-down lists, applied to each option
                                                // separately.
                                                if (surfaceField.alternateView == true && surfaceLookup.customCode != "")
                                                    lblFieldInputLookupMultiple.Text += HttpUtility.HtmlEncode(surfaceLookup.customCode);
                                                else
                                                    lblFieldInputLookupMultiple.Text += HttpUtility.HtmlEncode(surfaceLookup.display);
                                            }
                                        }
                                        // Only the first stored row for the field is expanded.
                                        break;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.Date:
                            Label lblFieldInputDate = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    lblFieldInputDate = (Label)pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName) != null)
                                lblFieldInputDate = (Label)pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName);
                            if (lblFieldInputDate != null)
                            {
                                lblFieldInputDate.Text = "";
                                foreach (oSurfaceFieldData surfaceFieldValue in surfaceFieldValues)
                                {
                                    if (surfaceField.recId == surfaceFieldValue.surfaceFieldID)
                                    {
                                        // Dates are written day first. In a .NET custom format
                                        // string, "/" is replaced by the current culture's date
                                        // separator, so the output may use another character.
                                        lblFieldInputDate.Text = surfaceFieldValue.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                        break;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.CheckBox:
                            Label lblFieldInputCheckBox = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    lblFieldInputCheckBox = (Label)pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName) != null)
                                lblFieldInputCheckBox = (Label)pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName);
                            if (lblFieldInputCheckBox != null)
                            {
                                // A checkbox starts as "No", so a missing row and a stored false
                                // look the same. Only a stored true shows "Yes".
                                lblFieldInputCheckBox.Text = "No";
                                foreach (oSurfaceFieldData surfaceFieldValue in surfaceFieldValues)
                                {
                                    if (surfaceField.recId == surfaceFieldValue.surfaceFieldID)
                                    {
                                        if (surfaceFieldValue.surfaceFieldValueBool == true)
                                        {
                                            lblFieldInputCheckBox.Text = "Yes";
                                        }
                                        break;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.RadioButtonList:
                            Label lblFieldInputDropDown = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    lblFieldInputDropDown = (Label)pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName) != null)
                                lblFieldInputDropDown = (Label)pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName);
                            if (lblFieldInputDropDown != null)
                            {
                                lblFieldInputDropDown.Text = "";
                                foreach (oSurfaceFieldData surfaceFieldValue in surfaceFieldValues)
                                {
                                    if (surfaceField.recId == surfaceFieldValue.surfaceFieldID)
                                    {
                                        // A radio list shows only the first option record's
                                        // display text. Unlike drop-down lists, this branch does
                                        // not consult alternateView or customCode.
                                        foreach (oSurfaceLookup surfaceLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", surfaceFieldValue.surfaceFieldLookupID.ToString(), "", "pal_"))
                                        {
                                            lblFieldInputDropDown.Text = HttpUtility.HtmlEncode(surfaceLookup.display);
                                            break;
                                        }
                                        break;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.Memo:
                            Label lblFieldInputTextArea = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    lblFieldInputTextArea = (Label)pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName) != null)
                                lblFieldInputTextArea = (Label)pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName);
                            if (lblFieldInputTextArea != null)
                            {
                                // Memo text is encoded like Text fields. Its line breaks stay
                                // plain characters, so HTML renders them as ordinary whitespace.
                                lblFieldInputTextArea.Text = "";
                                foreach (oSurfaceFieldData surfaceFieldValue in surfaceFieldValues)
                                {
                                    if (surfaceField.recId == surfaceFieldValue.surfaceFieldID)
                                    {
                                        lblFieldInputTextArea.Text = HttpUtility.HtmlEncode(surfaceFieldValue.surfaceFieldValueChar);
                                        break;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.Calculated:
                            Label lblFieldCalculated = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    lblFieldCalculated = (Label)pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName) != null)
                                lblFieldCalculated = (Label)pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName);
                            if (lblFieldCalculated != null)
                            {
                                lblFieldCalculated.Text = "";
                                // Calculated fields take one of three paths. A Lookup action
                                // computes the text now from another field's stored value, a Sum
                                // action totals a child surface, and any other field shows the
                                // value already stored for it.
                                if (surfaceField.actionType == (Int32)pNums.SurfaceActionTypes.CalculatedField && surfaceField.action == lookupAction.recId)
                                {
                                    Decimal sourceValue = 0;
                                    Boolean hasSourceValue = false;
                                    // Finds the source field, the one whose recId equals this
                                    // field's actionSource, among this surface's active fields. It
                                    // then reads that field's stored value according to the source
                                    // field's own type.
                                    foreach (oSurfaceField sourceField in surfaceFields)
                                    {
                                        //find nominator value
                                        if (sourceField.recId == surfaceField.actionSource)
                                        {
                                            //find the stored value
                                            foreach (oSurfaceFieldData surfaceFieldValue in surfaceFieldValues)
                                            {
                                                if (sourceField.recId == surfaceFieldValue.surfaceFieldID)
                                                {
                                                    // A Number source goes through ToString and
                                                    // TryParse, so 42 becomes 42m. A Decimal source is
                                                    // taken directly. Any other type is parsed from its
                                                    // text, so "abc" leaves hasSourceValue false.
                                                    if (sourceField.surfaceFieldTypeId == (Int32)pNums.FieldType.Number)
                                                        hasSourceValue = Decimal.TryParse(surfaceFieldValue.surfaceFieldValueNum.ToString(), out sourceValue);
                                                    else if (sourceField.surfaceFieldTypeId == (Int32)pNums.FieldType.Decimal)
                                                    {
                                                        hasSourceValue = true;
                                                        sourceValue = surfaceFieldValue.surfaceFieldValueDecimal;
                                                    }
                                                    else
                                                        hasSourceValue = Decimal.TryParse(surfaceFieldValue.surfaceFieldValueChar, out sourceValue);
                                                    break;
                                                }
                                            }
                                            // Stop once the source field is found. If it has no
                                            // stored value, hasSourceValue stays false and the
                                            // label stays empty.
                                            break;
                                        }
                                    }
                                    // CalculateLookup turns the source value into this field's
                                    // label text. It is skipped when no usable source value was
                                    // found, which leaves the label empty.
                                    if (hasSourceValue) lblFieldCalculated.Text = CalculateLookup(surfaceField, sourceValue);
                                    //end of lookup
                                }
                                else if (surfaceField.actionType == (Int32)pNums.SurfaceActionTypes.AggregationField && surfaceField.action == sumAction.recId)
                                {
                                    // Uses the same Sum rule as Number and Decimal fields. The
                                    // total goes through returnFormattedDecimal without flooring.
                                    Int32 childSurfaceId = 0;
                                    if (Int32.TryParse(surfaceField.actionValue, out childSurfaceId))
                                    {
                                        Decimal sumFieldValue = xData.GetSurfaceAggregationSum(childSurfaceId, surfaceField.actionSource, _surfaceItem.recId, false);
                                        lblFieldCalculated.Text = utils.returnFormattedDecimal(sumFieldValue.ToString(), false);
                                    }
                                }
                                else
                                {
                                    foreach (oSurfaceFieldData surfaceFieldValue in surfaceFieldValues)
                                    {
                                        if (surfaceField.recId == surfaceFieldValue.surfaceFieldID)
                                        {
                                            // A Divide result is shown from its stored text,
                                            // HTML-encoded. Any other calculated field shows its
                                            // stored decimal through returnFormattedDecimal.
                                            if (surfaceField.actionType == (Int32)pNums.SurfaceActionTypes.CalculatedField && surfaceField.action == quotientAction.recId)
                                                lblFieldCalculated.Text = HttpUtility.HtmlEncode(surfaceFieldValue.surfaceFieldValueChar);
                                            else
                                                lblFieldCalculated.Text = utils.returnFormattedDecimal(Convert.ToString(surfaceFieldValue.surfaceFieldValueDecimal), false);
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.CheckBoxList:
                            Label lblFieldMultipleUpload = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    lblFieldMultipleUpload = (Label)pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName) != null)
                                lblFieldMultipleUpload = (Label)pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName);
                            if (lblFieldMultipleUpload != null)
                            {
                                lblFieldMultipleUpload.Text = "";
                                foreach (oSurfaceFieldData surfaceFieldValue in surfaceFieldValues)
                                {
                                    // Rows with empty text are skipped. This loop has no break, so
                                    // if several rows match this field, each one rebuilds the text
                                    // and the last one sets the label.
                                    if (surfaceField.recId == surfaceFieldValue.surfaceFieldID && (surfaceFieldValue.surfaceFieldValueChar.ToString() != "" ))
                                    {

                                        string myDisplayString = "";

                                        // Entries are separated by "~|~", and anything from "~R~"
                                        // onward is cut off before the lookup. For example,
                                        // "5~R~x~|~9" yields ids "5" and "9".
                                        string[] optionValues = surfaceFieldValue.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None);
                                        foreach (string oValue in optionValues)
                                        {
                                            string myOptionValue = "";
                                            if (oValue.IndexOf("~R~") >= 0)
                                                myOptionValue = oValue.Substring(0, oValue.IndexOf("~R~"));
                                            else
                                                myOptionValue = oValue;

                                            // Only the first record per id is used. Display texts
                                            // are joined with ", ", and an id with no record adds
                                            // nothing.
                                            foreach (oSurfaceLookup surfaceLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", myOptionValue, "", "pal_"))
                                            {
                                                //check if there is any existing value
                                                if (myDisplayString == "")
                                                    myDisplayString = surfaceLookup.display;
                                                else
                                                    myDisplayString += ", " + surfaceLookup.display;
                                                break;
                                            }
                                        }

                                        // The joined string is encoded once, here, so any markup
                                        // in a display text is shown literally.
                                        lblFieldMultipleUpload.Text = HttpUtility.HtmlEncode(myDisplayString);

                                    }
                                }                               
                            }
                            break;
                        case pNums.FieldType.Image:
                            Label lblFieldInputFile = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    lblFieldInputFile = (Label)pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName) != null)
                                lblFieldInputFile = (Label)pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + surfaceField.surfaceFieldName);
                            if (lblFieldInputFile != null)
                            {
                                lblFieldInputFile.Text = "";
                                foreach (oSurfaceFieldData surfaceFieldValue in surfaceFieldValues)
                                {
                                    if (surfaceField.recId == surfaceFieldValue.surfaceFieldID)
                                    {
                                        // Writes markup directly because this label has to render
                                        // an image. The field name and stored file name are
                                        // attribute-encoded, and src points under
                                        // /upload/surface/. The img ID is "imgC" + colNum + field
                                        // name, e.g. "imgC2photo" for column 2 and field "photo".
                                        lblFieldInputFile.Text = "<div style=\"height:350px;\"><img ID=\"imgC" + colNum.ToString() + HttpUtility.HtmlAttributeEncode(surfaceField.surfaceFieldName) + "\" src=\"/upload/surface/" + HttpUtility.HtmlAttributeEncode(surfaceFieldValue.surfaceFieldValueChar) + "\" class=\"img-responsive img-center\" style=\"max-height:350px;\"></div>";
                                        break;
                                    }
                                }
                            }
                            break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Logs the exception with this method's name and the session's user object.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            // Passing false does not end the response, so no ThreadAbortException is raised. The
            // method then returns normally, and labels already filled keep their text.
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Fills view labels for a surface's content fields with HTML from content records. Only active
    /// fields of this surface whose type is the content field type are queried, in sequence order.
    /// Each one is written into the label with ID "lblv" + field name, with no column number or
    /// parent suffix.
    /// </summary>
    private void PopulateSurfaceFormContentType(Int32 _surfaceId)
    {
        try
        {
            foreach (oSurfaceField surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", _surfaceId + ",1," + (Int32)pNums.SurfaceFieldTypes.Content, "sequence", "pal_"))
            {
                if (surfaceField.surfaceFieldTypeId != (Int32)pNums.SurfaceFieldTypes.YouTubeVideo && surfaceField.surfaceFieldTypeId != (Int32)pNums.SurfaceFieldTypes.InformationIcon)
                {
                    pNums.FieldType selectedSurfaceFieldType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), surfaceField.surfaceFieldTypeId);
                    switch (selectedSurfaceFieldType)
                    {
                        // Only type value 18 is handled here. Any other value cast from a field's
                        // type id leaves its label untouched.
                        case (pNums.FieldType)18:
                            // The cast runs before the null check. A missing control yields null
                            // and is skipped, while a control of another type throws and ends in
                            // the catch below.
                            Label lblViewContent = (Label)pnlSurfaceView.FindControl("lblv" + surfaceField.surfaceFieldName);
                            if (lblViewContent != null)
                            {                                
                                // Content is fetched by the field's contentId, and its HTML is
                                // assigned without encoding so the markup renders. If several
                                // records come back, the last one wins; if none come back, the
                                // label keeps its previous text.
                                foreach (oContent content in xData.GetTypedByCriteriaSpecific("recId", typeof(oContent), "recId", surfaceField.contentId.ToString(), "", "pal_"))
                                    lblViewContent.Text = content.contentHTML;
                            }
                            break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Handles errors the same way as the compare view: it logs the exception, then
            // redirects to /error without ending the response.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
