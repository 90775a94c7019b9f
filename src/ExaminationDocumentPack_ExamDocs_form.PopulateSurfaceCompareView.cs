/*
 * Fills one read-only comparison column of the examination document form with the stored values of
 * a single surface item. The method loads the surface's active fields in sequence order and every
 * stored value row for the item. It then walks the fields, finds a Label already placed in
 * pnlSurfaceForm whose id is built from "lblC_", the column number, the field name and an optional
 * parent suffix, and writes a display string into it. A value comes from the field's own stored
 * row, from lookup records, or from an action tied to the field: a stored-procedure lookup, an
 * aggregate sum over a child surface, or CalculateLookup. Any exception goes to the shared
 * exception handler and the response is redirected to the error page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;
using framework_business;
using framework_library;

public partial class controls_surface_custom_ExaminationDocumentPack_ExamDocs_form : ISurfaceBase
{
    /// <summary>
    /// colNum picks which comparison column's labels get written, so the same kind of data can fill
    /// several side-by-side columns. A non-empty parentSurfaceField is appended after "__" to reach
    /// labels of a nested block. For example, colNum 2, field "Score" and parent "Exam" give
    /// "lblC_2Score__Exam", and with no parent they give "lblC_2Score". The labels must exist
    /// before this runs, and any field without one is skipped silently.
    /// </summary>
    private void PopulateSurfaceCompareView(oSurfaceItem _surfaceItem, int colNum, string parentSurfaceField = "")
    {
        try
        {
            // The empty list is only a placeholder and is replaced by the query result on the next
            // line.
            ArrayList alSurfaceFields = new ArrayList();
            // Criteria are passed as parallel comma-separated lists, so "surfaceId,isActive" is
            // matched against "<surfaceId>,1". Only active fields come back, ordered by sequence,
            // and that order is the order the labels are filled in.
            alSurfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId + ",1", "sequence", "pal_", false);
            ArrayList alSurfaceFieldData = new ArrayList();
            // Loads every stored value row for this item on this surface, ordered by recId. Each
            // field's case below uses the first row whose surfaceFieldID matches, except
            // Multi_Select, which walks all matching rows.
            alSurfaceFieldData = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId, "recId", "pal_", false);

            // The four action slots start as fresh objects rather than null. Their recId can then
            // be compared below even when the action table has no row with the expected name.
            oSurfaceAction actionDivide = new oSurfaceAction();
            oSurfaceAction actionLookup = new oSurfaceAction();
            oSurfaceAction actionLookupField = new oSurfaceAction();
            oSurfaceAction actionSum = new oSurfaceAction();
            // Reads the whole action table without a filter. Each row is sorted into a slot by the
            // pair of actionType and action name. If two rows share the same pair, the later one
            // in the result wins.
            foreach (oSurfaceAction item in xData.GetTypedCollection("recId", typeof(oSurfaceAction), "", "pal_", false))
            {
                // Type 1 holds the Divide, Lookup and Lookup Field actions that fields refer to by
                // recId. Any other name under this type is ignored.
                if (item.actionType == 1)
                {
                    if (item.action == "Divide")
                    {
                        actionDivide = item;
                    }
                    else if (item.action == "Lookup")
                    {
                        actionLookup = item;
                    }
                    else if (item.action == "Lookup Field")
                    {
                        actionLookupField = item;
                    }
                }
                else if (item.actionType == 6)
                {
                    if (item.action == "Sum")
                    {
                        actionSum = item;
                    }
                }
            }

            // A field is tied to an action when its own actionType matches the slot's type and its
            // action value equals that slot's recId. Both checks appear in each case that supports
            // actions.
            foreach (oSurfaceField lsurfaceField in alSurfaceFields)
            {
                // Tab fields only group the layout and have no comparison label, so they are
                // skipped before the switch.
                if (lsurfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Tab)
                {
                    // The stored integer type id is converted to the enum. An id with no matching
                    // case below simply leaves the switch with no effect.
                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), lsurfaceField.surfaceFieldTypeId))
                    {
                        // Label, Header, Paragraph, Notification, Multi_Checkbox, Radio_Boxes,
                        // Supporting_Documents and User_List fall through to break, so their
                        // comparison labels are never written here.
                        case pNums.FieldType.Label:
                            break;
                        case pNums.FieldType.Header:
                            break;
                        case pNums.FieldType.Paragraph:
                            break;
                        case pNums.FieldType.Notification:
                            break;
                        case pNums.FieldType.Multi_Checkbox:
                            break;
                        case pNums.FieldType.Radio_Boxes:
                            break;
                        case pNums.FieldType.Supporting_Documents:
                            break;
                        case pNums.FieldType.User_List:
                            break;
                        // List fields show text, taken either from the Lookup Field stored
                        // procedure or from the stored character value.
                        case pNums.FieldType.List:
                            // The label lookup below repeats in every case. FindControl is called
                            // once as an existence test and again to fetch the control. If a
                            // control with that id is not a Label, the cast throws and the outer
                            // catch handles it.
                            Label lblTextCompare = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                {
                                    lblTextCompare = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName + "__" + parentSurfaceField);
                                }
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName) != null)
                                {
                                    lblTextCompare = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName);
                                }

                            }

                            #region List Calculate

                            // Without a matching label nothing is queried or written for this
                            // field.
                            if (lblTextCompare != null)
                            {
                                // The text is cleared first, so a field with no stored row, or an
                                // action that yields nothing, shows blank rather than whatever the
                                // label held before.
                                lblTextCompare.Text = string.Empty;

                                #region Lookup Field calculate
                                // A field tied to the Lookup Field action gets its value from a
                                // stored procedure rather than from its own stored row.
                                if (lsurfaceField.actionType == 1 && lsurfaceField.action == actionLookupField.recId)
                                {

                                    // The procedure receives the field's recId as surfaceFieldId
                                    // and the item's recId as surfaceItemId.
                                    List<oDynamicParam> lstParams = new List<oDynamicParam>();
                                    oDynamicParam surFieldIdParam = new oDynamicParam();
                                    surFieldIdParam.paramDisplayName = "surfaceFieldId";
                                    surFieldIdParam.paramObject = lsurfaceField.recId;
                                    lstParams.Add(surFieldIdParam);

                                    oDynamicParam surFieldItemIdParam = new oDynamicParam();
                                    surFieldItemIdParam.paramDisplayName = "surfaceItemId";
                                    surFieldItemIdParam.paramObject = _surfaceItem.recId;
                                    lstParams.Add(surFieldItemIdParam);
                                    DataTable dtLookupFieldValue = new DataTable();
                                    // Only the first column of the first row is used from the
                                    // returned table.
                                    dtLookupFieldValue = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", lstParams, "pal_", false);
                                    if (dtLookupFieldValue != null && dtLookupFieldValue.Rows.Count > 0)
                                    {
                                        // The value is HTML-encoded because a Label writes its
                                        // Text into the page as raw markup.
                                        lblTextCompare.Text = HttpUtility.HtmlEncode(dtLookupFieldValue.Rows[0][0].ToString());
                                    }
                                    else
                                    {
                                        // A null or empty result leaves the label blank.
                                        lblTextCompare.Text = "";
                                    }
                                }
                                else
                                {
                                    // Without that action, the label shows the character value of
                                    // the first stored row for this field, encoded. If there is no
                                    // row, it stays blank.
                                    foreach (oSurfaceFieldData lsurfaceFieldData in alSurfaceFieldData)
                                    {
                                        if (lsurfaceField.recId == lsurfaceFieldData.surfaceFieldID)
                                        {
                                            lblTextCompare.Text = HttpUtility.HtmlEncode(lsurfaceFieldData.surfaceFieldValueChar);
                                            break;
                                        }

                                    }
                                }


                                #endregion
                            }
                            #endregion
                            break;
                        // Numeric fields show either an aggregate sum over a child surface or the
                        // field's stored numeric value.
                        case pNums.FieldType.Numeric:
                            Label lblNumericCompare = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                {
                                    lblNumericCompare = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName + "__" + parentSurfaceField);
                                }
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName) != null)
                                {
                                    lblNumericCompare = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName);
                                }

                            }
                            if (lblNumericCompare != null)
                            {
                                lblNumericCompare.Text = string.Empty;



                                #region Sum Aggregate calculate
                                // For the Sum action, actionValue holds the child surface id as
                                // text and actionSource is passed along with it. The total is
                                // aggregated over the child surface for the current item's recId.
                                if (lsurfaceField.actionType == 6 && lsurfaceField.action == actionSum.recId)
                                {
                                    int childSurfaceId = 0;
                                    // If actionValue does not parse as an integer, no sum is
                                    // requested and the label stays blank.
                                    if (int.TryParse(lsurfaceField.actionValue, out childSurfaceId))
                                    {
                                        decimal totalAggregationSum = xData.GetSurfaceAggregationSum(childSurfaceId, lsurfaceField.actionSource, _surfaceItem.recId, false);
                                        // Math.Floor drops any fraction toward negative infinity,
                                        // so 12.75 shows as "12" and -1.5 shows as "-2".
                                        lblNumericCompare.Text = Math.Floor(totalAggregationSum).ToString();
                                    }
                                }
                                else
                                {
                                    foreach (oSurfaceFieldData lsurfaceFieldData in alSurfaceFieldData)
                                    {
                                        if (lsurfaceField.recId == lsurfaceFieldData.surfaceFieldID)
                                        {
                                            // The stored numeric value is written with its default
                                            // ToString and without HTML encoding.
                                            lblNumericCompare.Text = lsurfaceFieldData.surfaceFieldValueNum.ToString();
                                            break;
                                        }

                                    }
                                }

                                #endregion

                            }
                            break;
                        // Currency fields follow the same steps as Numeric but keep the fraction
                        // and pass values through utils.returnFormattedDecimal.
                        case pNums.FieldType.Currency:
                            Label lblCurrencyCompare = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                {
                                    lblCurrencyCompare = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName + "__" + parentSurfaceField);
                                }
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName) != null)
                                {
                                    lblCurrencyCompare = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName);
                                }

                            }
                            if (lblCurrencyCompare != null)
                            {
                                lblCurrencyCompare.Text = string.Empty;



                                #region Sum Aggregate calculate
                                // A Sum action total is shown formatted by
                                // utils.returnFormattedDecimal rather than floored.
                                if (lsurfaceField.actionType == 6 && lsurfaceField.action == actionSum.recId)
                                {
                                    int childSurfaceId = 0;
                                    if (int.TryParse(lsurfaceField.actionValue, out childSurfaceId))
                                    {
                                        decimal totalAggregationSum = xData.GetSurfaceAggregationSum(childSurfaceId, lsurfaceField.actionSource, _surfaceItem.recId, false);
                                        lblCurrencyCompare.Text = utils.returnFormattedDecimal(Convert.ToString(totalAggregationSum), false);
                                    }
                                }
                                else
                                {
                                    foreach (oSurfaceFieldData lsurfaceFieldData in alSurfaceFieldData)
                                    {
                                        if (lsurfaceField.recId == lsurfaceFieldData.surfaceFieldID)
                                        {
                                            // Otherwise the stored decimal is converted to a
                                            // string and formatted the same way. With no stored
                                            // row, the label stays blank.
                                            lblCurrencyCompare.Text = utils.returnFormattedDecimal(Convert.ToString(lsurfaceFieldData.surfaceFieldValueDecimal), false);
                                            break;
                                        }

                                    }
                                }

                                #endregion
                            }
                            break;
                        // Lookup fields store the recId of one lookup record and show that
                        // record's text.
                        case pNums.FieldType.Lookup:
                            Label lblLookupCompare = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                {
                                    lblLookupCompare = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName + "__" + parentSurfaceField);
                                }
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName) != null)
                                {
                                    lblLookupCompare = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName);
                                }

                            }
                            if (lblLookupCompare != null)
                            {
                                lblLookupCompare.Text = string.Empty;


                                // Only the first stored row for the field is used, and only the
                                // first lookup record returned for its surfaceFieldLookupID.
                                foreach (oSurfaceFieldData lsurfaceFieldData in alSurfaceFieldData)
                                {
                                    if (lsurfaceField.recId == lsurfaceFieldData.surfaceFieldID)
                                    {
                                        foreach (oSurfaceLookup lsurfaceLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", lsurfaceFieldData.surfaceFieldLookupID.ToString(), "", "pal_", false))
                                        {
                                            // With alternateView set, a non-empty customCode is
                                            // shown in place of display. An empty customCode falls
                                            // back to display.
                                            if (lsurfaceField.alternateView && lsurfaceLookup.customCode != "")
                                            {
                                                lblLookupCompare.Text = lblLookupCompare.Text + HttpUtility.HtmlEncode(lsurfaceLookup.customCode);
                                                break;
                                            }
                                            else
                                            {
                                                lblLookupCompare.Text = lblLookupCompare.Text + HttpUtility.HtmlEncode(lsurfaceLookup.display);
                                                break;
                                            }
                                        }
                                        // The outer loop stops after the first matching row even
                                        // when no lookup record was found, leaving the label
                                        // blank.
                                        break;
                                    }

                                }
                            }
                            break;
                        // Multi_Lookup fields store several lookup recIds in one character value.
                        case pNums.FieldType.Multi_Lookup:
                            Label lblMultiLookupCompare = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                {
                                    lblMultiLookupCompare = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName + "__" + parentSurfaceField);
                                }
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName) != null)
                                {
                                    lblMultiLookupCompare = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName);
                                }

                            }
                            if (lblMultiLookupCompare != null)
                            {
                                lblMultiLookupCompare.Text = string.Empty;
                                foreach (oSurfaceFieldData lsurfaceFieldData in alSurfaceFieldData)
                                {
                                    if (lsurfaceField.recId == lsurfaceFieldData.surfaceFieldID)
                                    {
                                        // The value is split on commas and each part is used as a
                                        // lookup recId. Each record found is appended in stored
                                        // order, so "4,9" with displays "A" and "B" gives "A, B".
                                        foreach (string splitText in lsurfaceFieldData.surfaceFieldValueChar.ToString().Split(','))
                                        {
                                            foreach (oSurfaceLookup lsurfaceLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", splitText, "", "pal_", false))
                                            {
                                                // A separator is added only once the label already
                                                // holds text, so parts with no lookup record add
                                                // neither text nor a stray comma.
                                                if (lblMultiLookupCompare.Text != "")
                                                {
                                                    lblMultiLookupCompare.Text = lblMultiLookupCompare.Text + ", ";
                                                }
                                                // The same alternateView rule as Lookup applies per
                                                // entry: a non-empty customCode is shown, otherwise
                                                // display.
                                                if (lsurfaceField.alternateView && lsurfaceLookup.customCode != "")
                                                {
                                                    lblMultiLookupCompare.Text = lblMultiLookupCompare.Text + HttpUtility.HtmlEncode(lsurfaceLookup.customCode);
                                                }
                                                else
                                                {
                                                    lblMultiLookupCompare.Text = lblMultiLookupCompare.Text + HttpUtility.HtmlEncode(lsurfaceLookup.display);
                                                }
                                            }
                                        }
                                        // Only the first stored row for the field is expanded.
                                        break;
                                    }

                                }
                            }
                            break;
                        // Date fields show the first stored date for the field.
                        case pNums.FieldType.Date:
                            Label lblDateCompare = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                {
                                    lblDateCompare = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName + "__" + parentSurfaceField);
                                }
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName) != null)
                                {
                                    lblDateCompare = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName);
                                }

                            }
                            if (lblDateCompare != null)
                            {
                                lblDateCompare.Text = string.Empty;
                                foreach (oSurfaceFieldData lsurfaceFieldData in alSurfaceFieldData)
                                {
                                    if (lsurfaceField.recId == lsurfaceFieldData.surfaceFieldID)
                                    {
                                        // In a .NET custom format the "/" is replaced by the
                                        // current culture's date separator. A date of 5 March 2024
                                        // shows as "05/03/2024" under a culture that uses "/".
                                        lblDateCompare.Text = lsurfaceFieldData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                        break;
                                    }
                                }
                            }

                            break;
                        // Check fields show "Yes" or "No" instead of a raw boolean.
                        case pNums.FieldType.Check:
                            Label lblCheckCompare = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                {
                                    lblCheckCompare = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName + "__" + parentSurfaceField);
                                }
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName) != null)
                                {
                                    lblCheckCompare = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName);
                                }

                            }
                            if (lblCheckCompare != null)
                            {
                                // The label starts at "No", so a missing stored row and a false
                                // value both show "No". Only a true value in the first matching
                                // row turns it to "Yes".
                                lblCheckCompare.Text = "No";
                                foreach (oSurfaceFieldData lsurfaceFieldData in alSurfaceFieldData)
                                {
                                    if (lsurfaceField.recId == lsurfaceFieldData.surfaceFieldID)
                                    {
                                        if (lsurfaceFieldData.surfaceFieldValueBool)
                                        {
                                            lblCheckCompare.Text = "Yes";
                                        }


                                        break;
                                    }

                                }
                            }


                            break;
                        // Dropdown fields resolve their stored lookup recId like Lookup, but
                        // always show display and ignore alternateView.
                        case pNums.FieldType.Dropdown:
                            Label lblDropdownCompare = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                {
                                    lblDropdownCompare = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName + "__" + parentSurfaceField);
                                }
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName) != null)
                                {
                                    lblDropdownCompare = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName);
                                }

                            }
                            if (lblDropdownCompare != null)
                            {
                                lblDropdownCompare.Text = string.Empty;

                                foreach (oSurfaceFieldData lsurfaceFieldData in alSurfaceFieldData)
                                {
                                    if (lsurfaceField.recId == lsurfaceFieldData.surfaceFieldID)
                                    {
                                        // Only the first lookup record returned is used. If none
                                        // is found, the label stays blank.
                                        foreach (oSurfaceLookup lsurfaceLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", lsurfaceFieldData.surfaceFieldLookupID.ToString(), "", "pal_", false))
                                        {
                                            lblDropdownCompare.Text = HttpUtility.HtmlEncode(lsurfaceLookup.display);
                                            break;
                                        }
                                        break;
                                    }

                                }
                            }


                            break;
                        // Text_Area fields show the first stored character value, HTML-encoded.
                        case pNums.FieldType.Text_Area:
                            Label lblTextAreaCompare = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                {
                                    lblTextAreaCompare = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName + "__" + parentSurfaceField);
                                }
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName) != null)
                                {
                                    lblTextAreaCompare = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName);
                                }

                            }
                            if (lblTextAreaCompare != null)
                            {
                                lblTextAreaCompare.Text = string.Empty;
                                foreach (oSurfaceFieldData lsurfaceFieldData in alSurfaceFieldData)
                                {
                                    if (lsurfaceField.recId == lsurfaceFieldData.surfaceFieldID)
                                    {
                                        lblTextAreaCompare.Text = HttpUtility.HtmlEncode(lsurfaceFieldData.surfaceFieldValueChar);
                                        break;
                                    }
                                }
                            }
                            break;
                        // Calculated fields try the Lookup action first, then the Sum action, and
                        // otherwise use the stored value.
                        case pNums.FieldType.Calculated:
                            Label lblCalculatedCompare = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                {
                                    lblCalculatedCompare = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName + "__" + parentSurfaceField);
                                }
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName) != null)
                                {
                                    lblCalculatedCompare = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName);
                                }

                            }
                            if (lblCalculatedCompare != null)
                            {
                                lblCalculatedCompare.Text = string.Empty;

                                #region Lookup calculate
                                // For the Lookup action, the input value comes from another field
                                // on the same surface, the one whose recId equals actionSource.
                                // That source field must be among the active fields loaded above.
                                if (lsurfaceField.actionType == 1 && lsurfaceField.action == actionLookup.recId)
                                {
                                    decimal sourceValue = 0;
                                    bool hasSourceValue = false;
                                    // If the source field is missing or inactive, or has no stored
                                    // row for this item, hasSourceValue stays false and the label
                                    // stays blank.
                                    foreach (oSurfaceField sourceField in alSurfaceFields)
                                    {
                                        if (sourceField.recId == lsurfaceField.actionSource)
                                        {
                                            foreach (oSurfaceFieldData sourceFieldData in alSurfaceFieldData)
                                            {
                                                if (sourceField.recId == sourceFieldData.surfaceFieldID)
                                                {
                                                    // How the source value is read depends on the source
                                                    // field's type. Numeric values go through their
                                                    // string form, Currency decimals are taken directly,
                                                    // and every other type has its character value
                                                    // parsed.
                                                    if (sourceField.surfaceFieldTypeId == (int)pNums.FieldType.Numeric)
                                                    {
                                                        // The numeric value is turned into text and parsed
                                                        // back into a decimal. hasSourceValue records
                                                        // whether that parse succeeded.
                                                        hasSourceValue = decimal.TryParse(sourceFieldData.surfaceFieldValueNum.ToString(), out sourceValue);
                                                    }
                                                    else if (sourceField.surfaceFieldTypeId == (int)pNums.FieldType.Currency)
                                                    {
                                                        hasSourceValue = true;
                                                        sourceValue = sourceFieldData.surfaceFieldValueDecimal;
                                                    }
                                                    else
                                                    {
                                                        // Text that does not parse as a decimal, such as
                                                        // "abc" or an empty string, leaves hasSourceValue
                                                        // false, so nothing is calculated.
                                                        hasSourceValue = decimal.TryParse(sourceFieldData.surfaceFieldValueChar, out sourceValue);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;
                                        }
                                    }
                                    if (hasSourceValue)
                                    {
                                        // CalculateLookup maps the source value to the text shown
                                        // for this field. Its result is assigned without HTML
                                        // encoding.
                                        lblCalculatedCompare.Text = CalculateLookup(lsurfaceField, sourceValue);
                                    }
                                }
                                #endregion
                                #region Sum Aggregate calculate
                                else if (lsurfaceField.actionType == 6 && lsurfaceField.action == actionSum.recId)
                                {
                                    int childSurfaceId = 0;
                                    // This Sum branch matches the one under Numeric and Currency.
                                    // A total of 1234.5 is shown through
                                    // utils.returnFormattedDecimal.
                                    if (int.TryParse(lsurfaceField.actionValue, out childSurfaceId))
                                    {
                                        decimal totalAggregationSum = xData.GetSurfaceAggregationSum(childSurfaceId, lsurfaceField.actionSource, _surfaceItem.recId, false);
                                        lblCalculatedCompare.Text = utils.returnFormattedDecimal(totalAggregationSum.ToString(), false);
                                    }
                                }
                                #endregion
                                else
                                {
                                    // Without either action, the field's own stored row supplies
                                    // the value.
                                    foreach (oSurfaceFieldData lsurfaceFieldData in alSurfaceFieldData)
                                    {
                                        if (lsurfaceField.recId == lsurfaceFieldData.surfaceFieldID)
                                        {
                                            // Fields tied to the Divide action have their result
                                            // shown as encoded text from the character column. All
                                            // other calculated fields show the stored decimal,
                                            // formatted.
                                            if (lsurfaceField.actionType == 1 && lsurfaceField.action == actionDivide.recId)
                                            {
                                                lblCalculatedCompare.Text = HttpUtility.HtmlEncode(lsurfaceFieldData.surfaceFieldValueChar);
                                            }
                                            else
                                            {
                                                lblCalculatedCompare.Text = utils.returnFormattedDecimal(Convert.ToString(lsurfaceFieldData.surfaceFieldValueDecimal), false);
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                            break;

                        // Multi_Select fields store several entries in one character value,
                        // separated by "~|~".
                        case pNums.FieldType.Multi_Select:
                            Label lblMultiSelectCompare = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                {
                                    lblMultiSelectCompare = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName + "__" + parentSurfaceField);
                                }
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName) != null)
                                {
                                    lblMultiSelectCompare = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName);
                                }

                            }
                            if (lblMultiSelectCompare != null)
                            {
                                lblMultiSelectCompare.Text = string.Empty;
                                foreach (oSurfaceFieldData lsurfaceFieldData in alSurfaceFieldData)
                                {
                                    // Rows with an empty character value are skipped. The loop has
                                    // no break, so when several rows match, the last non-empty one
                                    // sets the label.
                                    if (lsurfaceField.recId == lsurfaceFieldData.surfaceFieldID && lsurfaceFieldData.surfaceFieldValueChar.ToString() != "")
                                    {

                                        string lsurfaceFieldMultiSelect = "";
                                        // StringSplitOptions.None keeps empty entries. An empty
                                        // entry finds no lookup record and so adds nothing.
                                        foreach (string multiSelectEntry in lsurfaceFieldData.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None))
                                        {

                                            string surfaceLookup = "";
                                            // An entry may carry extra data after a "~R~" marker,
                                            // and only the part before it is used as the lookup
                                            // recId. For example, "12~R~note~|~15" yields the ids
                                            // "12" and "15", which give "Red, Blue" if those are
                                            // their displays.
                                            if (multiSelectEntry.IndexOf("~R~") >= 0)
                                            {
                                                surfaceLookup = multiSelectEntry.Substring(0, multiSelectEntry.IndexOf("~R~"));
                                            }
                                            else
                                            {
                                                surfaceLookup = multiSelectEntry;
                                            }
                                            foreach (oSurfaceLookup lsurfaceLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", surfaceLookup, "", "pal_", false))
                                            {
                                                // The first found entry is written without a leading
                                                // separator and every later one is prefixed with ",
                                                // ". Only the first lookup record per id is used.
                                                if (lsurfaceFieldMultiSelect == "")
                                                {
                                                    lsurfaceFieldMultiSelect = HttpUtility.HtmlEncode(lsurfaceLookup.display);
                                                    break;
                                                }
                                                else
                                                {
                                                    lsurfaceFieldMultiSelect = lsurfaceFieldMultiSelect + ", " + HttpUtility.HtmlEncode(lsurfaceLookup.display);
                                                    break;
                                                }

                                            }
                                        }
                                        // The joined text is already HTML-encoded piece by piece,
                                        // so it is assigned as it stands.
                                        lblMultiSelectCompare.Text = lsurfaceFieldMultiSelect;
                                    }
                                }
                            }
                            break;
                        // Image fields show an img tag inside a fixed-height block instead of
                        // plain text.
                        case pNums.FieldType.Image:
                            Label lblImageCompare = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                {
                                    lblImageCompare = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName + "__" + parentSurfaceField);
                                }
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName) != null)
                                {
                                    lblImageCompare = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + lsurfaceField.surfaceFieldName);
                                }

                            }
                            if (lblImageCompare != null)
                            {
                                lblImageCompare.Text = string.Empty;
                                foreach (oSurfaceFieldData lsurfaceFieldData in alSurfaceFieldData)
                                {
                                    if (lsurfaceField.recId == lsurfaceFieldData.surfaceFieldID)
                                    {

                                        // A non-empty stored value is treated as a file name under
                                        // /upload/surface/ and attribute-encoded for the src. An
                                        // empty value shows the placeholder image instead.
                                        if (lsurfaceFieldData.surfaceFieldValueChar != String.Empty)
                                        {
                                            // The img id is "imgC" plus the column number and
                                            // field name, so images in different columns get
                                            // different ids, as in "imgC2Photo".
                                            lblImageCompare.Text = @"<div style=""height:550px;""><img ID=""imgC" + colNum + lsurfaceField.surfaceFieldName + @""" src=""/upload/surface/" + HttpUtility.HtmlAttributeEncode(lsurfaceFieldData.surfaceFieldValueChar) +
                                               @""" class=""img-responsive img-rounded img-center"" style=""max-height:550px;""></div>";
                                        }
                                        else
                                        {
                                            // The placeholder keeps the same 550px container and
                                            // id, so the column keeps its layout when no image is
                                            // stored.
                                            lblImageCompare.Text = @"<div style=""height:550px;""><img ID=""imgC" + colNum + lsurfaceField.surfaceFieldName + @""" src=""/images/placeholder.png"" class=""img-responsive img-rounded img-center"" style=""max-height:550px;""></div>";
                                        }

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
            // The handler receives a "surface:" prefix, this method's name obtained through
            // reflection, the exception, the session's user object and a true flag.
            exception.HandleException("surface:",
                System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            // Passing false to Response.Redirect does not end the response at once, so no
            // ThreadAbortException is raised and the rest of the page lifecycle still runs after
            // this method returns.
            Response.Redirect("/error", false);
        }

    }
}
