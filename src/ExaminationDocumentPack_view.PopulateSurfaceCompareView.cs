/*
 * Fills the labels of a page template with the stored values of surface items, in two ways: a
 * compare view that writes one item's values into one numbered column, and a form view that places
 * static content blocks. For each active field of the item's surface, taken in sequence order, the
 * compare view finds a label by a name built from the column number, the field name and an
 * optional parent field. It then writes the matching stored value into that label, formatted
 * according to the field type. Sum, lookup and divide actions loaded up front decide whether a
 * value is read as stored, aggregated from another surface, or mapped through CalculateLookup.
 * Both methods catch every exception, log it with the session user and redirect to the error page.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_library;
using framework_business;
using System.Collections;

public partial class controls_surface_custom_ExaminationDocumentPack_view : ISurfaceBase
{

    /// <summary>
    /// Writes one surface item's values into the labels of column colNum. The labels must already
    /// exist in pnlSurfaceView, because this method only fills them and never creates them. A
    /// non-empty parentSurfaceField targets labels whose names carry a "__" suffix, so the same
    /// field can appear once per parent field. Calling it again for another item and column number
    /// fills another column of the same view.
    /// </summary>
    private void PopulateSurfaceCompareView(oSurfaceItem _surfaceItem, int colNum, string parentSurfaceField = "")
    {

        // Any failure in a query, a cast or a conversion stops the whole loop. Labels filled
        // before the failure keep their values, and the rest stay as they were.
        try
        {
            //need to find control that matches field names
            //relevant fields for view.

            ArrayList arrSurfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId + "," + "1", "sequence");

            // Data rows come back ordered by recId, so in every loop below "the first matching
            // row" means the matching row with the lowest recId.
            ArrayList arrSurfaceFieldData = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId, "recId");


            // These placeholders stand in until a matching action is found. If none matches, the
            // comparisons further down test against whatever recId a newly constructed
            // oSurfaceAction holds.
            oSurfaceAction surfaceDivideAction = new oSurfaceAction();
            oSurfaceAction surfaceLookupAction = new oSurfaceAction();
            oSurfaceAction surfaceSumAction = new oSurfaceAction();

            // The empty criteria load every surface action. A later match overwrites an earlier
            // one, so the last Divide, Lookup or Sum action in the collection is the one used.
            foreach (oSurfaceAction oSurfaceAction in xData.GetTypedCollection("recId", typeof(oSurfaceAction), ""))
            {
                //templates are built this way...
                if (oSurfaceAction.actionType == (int)pNums.ActionType.tab_or_section_in_surface)
                {
                    if (oSurfaceAction.action == "Divide") surfaceDivideAction = oSurfaceAction;
                    else if (oSurfaceAction.action == "Lookup") surfaceLookupAction = oSurfaceAction;
                }

                //nobody knows this, but you can make a calculated section action to calcumlate a sum fo an issue
                else if (oSurfaceAction.actionType == (int)pNums.ActionType.calc_section && oSurfaceAction.action == "Sum")
                {
                    // Only a calc_section action named "Sum" is kept, and fields elsewhere in this
                    // method refer to it through their action id.
                    surfaceSumAction = oSurfaceAction;
                }
            }

            // Each field is handled on its own and in sequence order, and no state carries over
            // from one field to the next apart from the three actions above.
            foreach (oSurfaceField oSurfaceField in arrSurfaceFields)
            {
                // Plain uploads are skipped here. Image uploads have their own uploadImage case
                // below.
                if (oSurfaceField.surfaceFieldTypeId != (int)pNums.FieldType.upload)
                {
                    // Enum.ToObject does not check the id. An id outside the enum, or a type with
                    // no case here such as contentType, matches nothing, and the label is left
                    // untouched.
                    switch (((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), oSurfaceField.surfaceFieldTypeId)))
                    {
                        // Label names have no separator between the column number and the field
                        // name. For example, column 2, field "weight" and parent "items" give
                        // "lblC_2weight__items", and without a parent the name is "lblC_2weight".
                        case (pNums.FieldType.text): //text
                            Label lblFTText = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    lblFTText = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName) != null)
                                    lblFTText = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName);
                            }

                            // If the template has no label for this field in this column, the
                            // field is silently left out. The template therefore decides which
                            // fields are shown.
                            if (lblFTText != null)
                            {
                                // The label is cleared first so a value from an earlier fill does
                                // not remain. If no data row matches, the label stays blank.
                                lblFTText.Text = "";
                                foreach (oSurfaceFieldData oSurfaceFieldData in arrSurfaceFieldData)
                                {
                                    if (oSurfaceField.recId == oSurfaceFieldData.surfaceFieldID)
                                    {
                                        // The free text is HTML-encoded before it is written, so
                                        // any markup it contains shows as literal characters.
                                        lblFTText.Text = HttpUtility.HtmlEncode(oSurfaceFieldData.surfaceFieldValueChar);
                                        break;
                                    }
                                }
                            }
                            break;
                        case (pNums.FieldType.number): //number
                            Label lblFTTextArea = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    lblFTTextArea = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName) != null)
                                    lblFTTextArea = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName);
                            }

                            if (lblFTTextArea != null)
                            {
                                // A number field tied to the Sum action shows a total gathered
                                // from another surface instead of its own stored value.
                                lblFTTextArea.Text = "";
                                //4  = 'Number'
                                if (oSurfaceField.actionType == (int)pNums.ActionType.calc_section && oSurfaceField.action == surfaceSumAction.recId)
                                {
                                    int surfaceID = 0;
                                    // actionValue holds the id of the surface to aggregate. If it
                                    // does not parse as an integer, the label stays blank.
                                    if (Int32.TryParse(oSurfaceField.actionValue, out surfaceID))
                                    {
                                        // actionSource selects the field to sum, and the current
                                        // item's recId scopes the aggregation.
                                        decimal decSum = xData.GetSurfaceAggregationSum(surfaceID, oSurfaceField.actionSource, _surfaceItem.recId);
                                        // The total is floored, not rounded. For example, 12.7
                                        // shows as "12" and -3.2 shows as "-4".
                                        lblFTTextArea.Text = Math.Floor(decSum).ToString();
                                    }
                                }
                                else
                                {
                                    foreach (oSurfaceFieldData oSurfaceFieldData in arrSurfaceFieldData)
                                    {
                                        if (oSurfaceField.recId == oSurfaceFieldData.surfaceFieldID)
                                        {
                                            // Without a Sum action the stored numeric value is
                                            // shown through its default ToString, with no extra
                                            // formatting.
                                            lblFTTextArea.Text = oSurfaceFieldData.surfaceFieldValueNum.ToString();
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        case (pNums.FieldType.dropDown): //dropdown
                            Label lblFTDropDown = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    lblFTDropDown = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName) != null)
                                    lblFTDropDown = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName);
                            }

                            if (lblFTDropDown != null)
                            {
                                lblFTDropDown.Text = "";
                                // Drop-downs use the same Sum rule as numbers, but the total
                                // passes through utils.returnFormattedDecimal instead of being
                                // floored.
                                if (oSurfaceField.actionType == (int)pNums.ActionType.calc_section && oSurfaceField.action == surfaceSumAction.recId)
                                {
                                    int surfaceID = 0;
                                    if (Int32.TryParse(oSurfaceField.actionValue, out surfaceID))
                                    {
                                        decimal decSum = xData.GetSurfaceAggregationSum(surfaceID, oSurfaceField.actionSource, _surfaceItem.recId);
                                        lblFTDropDown.Text = utils.returnFormattedDecimal(Convert.ToString(decSum));
                                    }
                                }
                                else
                                {
                                    foreach (oSurfaceFieldData oSurfaceFieldData in arrSurfaceFieldData)
                                    {
                                        if (oSurfaceField.recId == oSurfaceFieldData.surfaceFieldID)
                                        {
                                            // A drop-down's stored value is read from the decimal
                                            // column, not from the text column.
                                            lblFTDropDown.Text = utils.returnFormattedDecimal(Convert.ToString(oSurfaceFieldData.surfaceFieldValueDecimal));
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        case (pNums.FieldType.dropDownTypeAhead):
                            Label lblFTLookupSurfaceField = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    lblFTLookupSurfaceField = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName) != null)
                                    lblFTLookupSurfaceField = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName);
                            }


                            if (lblFTLookupSurfaceField != null)
                            {
                                lblFTLookupSurfaceField.Text = "";
                                // A type-ahead stores a single lookup id. That id is queried and
                                // the lookup's text is appended to the label, which was cleared
                                // above.
                                foreach (oSurfaceFieldData oSurfaceFieldData in arrSurfaceFieldData)
                                {
                                    if (oSurfaceField.recId == oSurfaceFieldData.surfaceFieldID)
                                    {
                                        foreach (oSurfaceLookup oSurfaceLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", oSurfaceFieldData.surfaceFieldLookupID.ToString()))
                                        {
                                            /// do we have a matching alternative lookup display based on the surface lookup just added...   
                                            /// 
                                            if (oSurfaceField.alternateView && oSurfaceLookup.customCode != "")
                                                lblFTLookupSurfaceField.Text += oSurfaceLookup.customCode;
                                            else
                                                lblFTLookupSurfaceField.Text += oSurfaceLookup.display;
                                            // Only the first lookup returned for the id is used.
                                            break;
                                        }

                                        // Only the first data row matching the field is read.
                                        break;
                                    }
                                }
                            }
                            break;
                        case (pNums.FieldType.dropDownMulti):
                            Label lblFTLookupMulti = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    lblFTLookupMulti = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName) != null)
                                    lblFTLookupMulti = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName);
                            }


                            if (lblFTLookupMulti != null)
                            {
                                lblFTLookupMulti.Text = "";
                                foreach (oSurfaceFieldData oSurfaceFieldData in arrSurfaceFieldData)
                                {
                                    if (oSurfaceField.recId == oSurfaceFieldData.surfaceFieldID)
                                    {
                                        // A multi-select stores comma-separated lookup ids. For
                                        // example, "3,7" queries lookups 3 and 7 and can show
                                        // "Red, Blue".
                                        foreach (string strLookup in oSurfaceFieldData.surfaceFieldValueChar.ToString().Split(','))
                                        {
                                            // Every lookup returned for each id is appended. A
                                            // separator is added only once the label already has
                                            // text, so no comma leads the result.
                                            foreach (oSurfaceLookup oSurfaceLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", strLookup))
                                            {
                                                if (lblFTLookupMulti.Text != "") lblFTLookupMulti.Text += ", ";
                                                /// do we have a matching alternative lookup display based on the surface lookup just added...   
                                                /// 
                                                if (oSurfaceField.alternateView && oSurfaceLookup.customCode != "")
                                                    lblFTLookupMulti.Text += oSurfaceLookup.customCode;
                                                else
                                                    lblFTLookupMulti.Text += oSurfaceLookup.display;
                                            }

                                        }

                                        break;
                                    }
                                }
                            }
                            break;
                        case (pNums.FieldType.date): //date
                            Label lblFTDate = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    lblFTDate = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName) != null)
                                    lblFTDate = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName);
                            }

                            if (lblFTDate != null)
                            {
                                lblFTDate.Text = "";
                                foreach (oSurfaceFieldData oSurfaceFieldData in arrSurfaceFieldData)
                                {
                                    if (oSurfaceField.recId == oSurfaceFieldData.surfaceFieldID)
                                    {
                                        // Dates are shown as two-digit day, two-digit month and
                                        // four-digit year, separated by slashes, with no time
                                        // part.
                                        lblFTDate.Text = oSurfaceFieldData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                        break;
                                    }
                                }
                            }
                            break;
                        case (pNums.FieldType.tickBox): //check box
                            Label lblFTCheckBox = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    lblFTCheckBox = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName) != null)
                                    lblFTCheckBox = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName);
                            }

                            if (lblFTCheckBox != null)
                            {
                                // The default is "No", so a field with no stored row reads the
                                // same as one stored as false.
                                lblFTCheckBox.Text = "No";
                                foreach (oSurfaceFieldData oSurfaceFieldData in arrSurfaceFieldData)
                                {
                                    if (oSurfaceField.recId == oSurfaceFieldData.surfaceFieldID)
                                    {
                                        // Only a matching row whose flag is true changes the label
                                        // to "Yes".
                                        if (oSurfaceFieldData.surfaceFieldValueBool)
                                        {
                                            lblFTCheckBox.Text = "Yes";
                                        }
                                        break;
                                    }
                                }
                            }


                            break;
                        case (pNums.FieldType.radioButton): //radio button
                            Label lblFTRadioButton = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    lblFTRadioButton = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName) != null)
                                    lblFTRadioButton = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName);
                            }

                            if (lblFTRadioButton != null)
                            {
                                lblFTRadioButton.Text = "";
                                foreach (oSurfaceFieldData oSurfaceFieldData in arrSurfaceFieldData)
                                {
                                    if (oSurfaceField.recId == oSurfaceFieldData.surfaceFieldID)
                                    {
                                        // Radio buttons show the lookup's display text only.
                                        // Unlike the drop-down cases, alternateView and customCode
                                        // play no part here.
                                        foreach (oSurfaceLookup oSurfaceLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", oSurfaceFieldData.surfaceFieldLookupID.ToString()))
                                        {
                                            lblFTRadioButton.Text = oSurfaceLookup.display;
                                            break;
                                        }

                                        break;

                                    }
                                }
                            }
                            break;

                        case (pNums.FieldType.calculatedText):
                            Label lblFTCalc_Text = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    lblFTCalc_Text = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName) != null)
                                    lblFTCalc_Text = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName);
                            }
                            if (lblFTCalc_Text != null)
                            {
                                lblFTCalc_Text.Text = "";
                                foreach (oSurfaceFieldData oSurfaceFieldData in arrSurfaceFieldData)
                                {
                                    if (oSurfaceField.recId == oSurfaceFieldData.surfaceFieldID)
                                    {
                                        // Calculated text is shown as stored and HTML-encoded, the
                                        // same way as plain text.
                                        lblFTCalc_Text.Text = HttpUtility.HtmlEncode(oSurfaceFieldData.surfaceFieldValueChar);
                                        break;
                                    }
                                }
                            }
                            break;

                        case (pNums.FieldType.calculatedLookupSection)://calculated section lookup
                            Label lblFTCalc_SLookup = null;

                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    lblFTCalc_SLookup = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName) != null)
                                    lblFTCalc_SLookup = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName);
                            }

                            if (lblFTCalc_SLookup != null)
                            {
                                lblFTCalc_SLookup.Text = "";

                                // There are three branches, tested in this order: the Lookup
                                // action maps another field's value through CalculateLookup, the
                                // Sum action aggregates another surface, and anything else shows
                                // this field's own stored row.
                                if (oSurfaceField.actionType == (int)pNums.ActionType.tab_or_section_in_surface && oSurfaceField.action == surfaceLookupAction.recId)
                                {
                                    decimal number;
                                    number = 0;
                                    bool isNumber = false;

                                    // The source field named by actionSource is searched for only
                                    // among this surface's active fields. A source that is
                                    // inactive or on another surface is never found, and the label
                                    // stays blank.
                                    foreach (oSurfaceField oTempSurfaceField in arrSurfaceFields)
                                    {
                                        if (oTempSurfaceField.recId == oSurfaceField.actionSource)
                                        {
                                            foreach (oSurfaceFieldData oSurfaceFieldData in arrSurfaceFieldData)
                                            {
                                                if (oTempSurfaceField.recId == oSurfaceFieldData.surfaceFieldID)
                                                {
                                                    if (oTempSurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.number)
                                                    {
                                                        // The number column is turned back into a decimal
                                                        // through its string form. isNumber reports whether
                                                        // that parse succeeded.
                                                        isNumber = decimal.TryParse(oSurfaceFieldData.surfaceFieldValueNum.ToString(), out number);
                                                    }
                                                    else if (oTempSurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.dropDown)
                                                    {
                                                        isNumber = true;
                                                        // A drop-down's decimal value is used directly and
                                                        // always counts as a number.
                                                        number = oSurfaceFieldData.surfaceFieldValueDecimal;
                                                    }
                                                    else
                                                    {
                                                        // Any other source type is read from its text value.
                                                        // Text that is not numeric leaves isNumber false.
                                                        isNumber = decimal.TryParse(oSurfaceFieldData.surfaceFieldValueChar, out number);
                                                    }
                                                    break;
                                                }
                                            }
                                            // The search stops at the first field with the source
                                            // recId, whether or not it had a data row.
                                            break;
                                        }
                                    }
                                    // When the source has no value or no numeric value,
                                    // CalculateLookup is not called, and the label keeps the blank
                                    // set above.
                                    if (isNumber) lblFTCalc_SLookup.Text = CalculateLookup(oSurfaceField, number);
                                }
                                else if (oSurfaceField.actionType == (int)pNums.ActionType.calc_section && oSurfaceField.action == surfaceSumAction.recId)
                                {
                                    int surfaceID = 0;
                                    if (Int32.TryParse(oSurfaceField.actionValue, out surfaceID))
                                    {
                                        // Same aggregation as the number case, but the result is
                                        // formatted as a decimal instead of being floored.
                                        decimal decSum = xData.GetSurfaceAggregationSum(surfaceID, oSurfaceField.actionSource, _surfaceItem.recId);
                                        lblFTCalc_SLookup.Text = utils.returnFormattedDecimal(decSum.ToString());
                                    }
                                }
                                else
                                {
                                    foreach (oSurfaceFieldData oSurfaceFieldData in arrSurfaceFieldData)
                                    {
                                        if (oSurfaceField.recId == oSurfaceFieldData.surfaceFieldID)
                                        {
                                            //we calc this in actionSourced caclulated text
                                            if (oSurfaceField.actionType == (int)pNums.ActionType.tab_or_section_in_surface && oSurfaceField.action == surfaceDivideAction.recId)
                                            {
                                                // For the Divide action the result is already
                                                // computed and stored as text, so it is shown
                                                // HTML-encoded as it stands.
                                                lblFTCalc_SLookup.Text = HttpUtility.HtmlEncode(oSurfaceFieldData.surfaceFieldValueChar);
                                            }
                                            else
                                            {
                                                // Otherwise the stored decimal column is shown,
                                                // formatted by utils.returnFormattedDecimal.
                                                lblFTCalc_SLookup.Text = utils.returnFormattedDecimal(Convert.ToString(oSurfaceFieldData.surfaceFieldValueDecimal));
                                            }
                                            break;

                                        }
                                    }
                                }
                            }
                            break;
                        case (pNums.FieldType.calculatedLookupMutli):
                            Label lblFTCalc_SLookupMulti = null;

                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    lblFTCalc_SLookupMulti = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName) != null)
                                    lblFTCalc_SLookupMulti = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName);
                            }

                            if (lblFTCalc_SLookupMulti != null)
                            {
                                lblFTCalc_SLookupMulti.Text = "";

                                foreach (oSurfaceFieldData oSurfaceFieldData in arrSurfaceFieldData)
                                {
                                    // This loop has no break. Every matching row with non-empty
                                    // text rewrites the label, so the last such row by recId wins.
                                    // If there are only empty rows, the label stays blank.
                                    if (oSurfaceField.recId == oSurfaceFieldData.surfaceFieldID && oSurfaceFieldData.surfaceFieldValueChar.ToString() != "")
                                    {
                                        string strDisplay = "";
                                        // Entries are separated by "~|~", and each may carry extra
                                        // data after "~R~". For example, "12~R~x~|~15" yields the
                                        // lookup ids "12" and "15".
                                        foreach (string strEntry in oSurfaceFieldData.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None))
                                        {
                                            string strLookupId = "";
                                            // Only the part before the first "~R~" is used as the
                                            // lookup id. An entry without the marker is used
                                            // whole.
                                            if (strEntry.IndexOf("~R~") >= 0) strLookupId = strEntry.Substring(0, strEntry.IndexOf("~R~"));
                                            else strLookupId = strEntry;

                                            foreach (oSurfaceLookup oSurfaceLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", strLookupId))
                                            {
                                                if (strDisplay == "") strDisplay = oSurfaceLookup.display;
                                                else strDisplay = strDisplay + ", " + oSurfaceLookup.display;
                                                // One display name is taken per entry. An id that
                                                // returns no lookup adds nothing, and no empty slot
                                                // appears between commas.
                                                break;
                                            }
                                        }
                                        // The joined names are assigned in one step, replacing any
                                        // text from an earlier matching row.
                                        lblFTCalc_SLookupMulti.Text = strDisplay;
                                    }
                                }
                            }
                            break;
                        case (pNums.FieldType.uploadImage): //uplaod image... for this, we'll do a special hifdden control in the template, called imgC + top parent surfce column_surface field name.
                            Label lblFTUploadImage = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    lblFTUploadImage = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName) != null)
                                    lblFTUploadImage = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + oSurfaceField.surfaceFieldName);
                            }

                            if (lblFTUploadImage != null)
                            {
                                lblFTUploadImage.Text = "";
                                foreach (oSurfaceFieldData oSurfaceFieldData in arrSurfaceFieldData)
                                {
                                    if (oSurfaceField.recId == oSurfaceFieldData.surfaceFieldID)
                                    {
                                        // The image is rendered as raw markup inside the label, in
                                        // a box 350 pixels high, and the image itself is capped to
                                        // that height.
                                        lblFTUploadImage.Text = "<div style=\"height:350px;\">";
                                        // The stored text is the file name under /upload/surface/
                                        // and is attribute-encoded for the src attribute. The
                                        // image id carries the column number and field name but
                                        // not the parent suffix.
                                        lblFTUploadImage.Text += "<img ID=\"imgC" + colNum + oSurfaceField.surfaceFieldName + "\" src=\"/upload/surface/" + HttpUtility.HtmlAttributeEncode(oSurfaceFieldData.surfaceFieldValueChar) + "\" class=\"img-responsive img-center\" style=\"max-height:350px;\">";
                                        lblFTUploadImage.Text += "</div>";

                                        // Only the first matching row produces an image.
                                        break;

                                    }
                                }
                            }
                            break;
                    }
                }
            }
        }
        catch (Exception exc)
        {
            // The error is logged together with the method name and whatever user object is held
            // in the session.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, exc, Session["user"]);
            // Passing false lets the request continue to the end of the page lifecycle instead of
            // aborting the thread at this point.
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Places the HTML of each linked content record into the form view's "lblv" label for every
    /// active content-type field of the given surface. This is separate from the compare view's
    /// numbered "lblC_" labels.
    /// </summary>
    private void PopulateSurfaceFormContentType(int _surfaceId)
    {
        try
        {
            // The query already filters to active content-type fields in sequence order, so the
            // upload and type checks below repeat that filter for each row returned.
            ArrayList arrSurfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", _surfaceId + ",1," + ((int)pNums.FieldType.contentType).ToString(), "sequence");
            foreach (oSurfaceField oSurfaceField in arrSurfaceFields)
            {
                if (oSurfaceField.surfaceFieldTypeId != (int)pNums.FieldType.upload)
                {
                    pNums.FieldType fieldType = ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), oSurfaceField.surfaceFieldTypeId));
                    if (fieldType == pNums.FieldType.contentType)
                    {
                        Label lblText = null;

                        // The label is looked up by its plain field name with no column number or
                        // parent suffix. If a control with that id exists but is not a Label, the
                        // cast throws and the catch below handles it.
                        lblText = (Label)pnlSurfaceView.FindControl("lblv" + oSurfaceField.surfaceFieldName); //don't need to worry about teh subsurface parent at this stage... 
                        if (lblText != null)
                        {
                            // Every returned content record is written in turn, so the last one
                            // wins. If none is returned, the label is not cleared and keeps its
                            // template text.
                            foreach (oContent oContent in xData.GetTypedByCriteriaSpecific("recId", typeof(oContent), "recId", oSurfaceField.contentId.ToString(), ""))
                            {

                                // contentHTML is assigned without encoding, so its markup renders
                                // on the page.
                                lblText.Text = oContent.contentHTML;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception exc)
        {
            // Failures are handled the same way as in the compare view: they are logged, and the
            // user is redirected to the error page.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, exc, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
