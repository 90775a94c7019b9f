/*
 * Fills the read-only comparison labels for one surface item in one column of the form. It loads
 * the surface's active field definitions in sequence order and every stored value for the item,
 * and picks out the calculation and aggregation actions by their names. Then, for each field, it
 * looks up a label whose id is "lblC_" plus the column number, the field name and an optional "__"
 * parent suffix, and writes a display string chosen by the field's type. Lookup-backed types turn
 * stored ids into lookup rows, numbers, decimals and dates are formatted, and text is
 * HTML-encoded. A field with no matching label is left alone, and any exception goes to the shared
 * handler followed by a redirect to /error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using framework_business;
using framework_library;
using System.Drawing;
using System.Net.Mail;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_form : framework_business.ISurfaceBase
{
   
    /// <summary>
    /// colNum picks which comparison column's labels are written. parentSurfaceField, when
    /// non-empty, adds a "__" suffix so the same field name can be shown under different parents
    /// without clashing ids.
    /// </summary>
    private void PopulateSurfaceCompareView(oSurfaceItem _surfaceItem, int colNum, string parentSurfaceField = "")
    {
        try
        {
            // The criteria names and values are both comma-joined and pair up by position. For
            // example, surfaceId 7 gives the value string "7,1", which means surfaceId=7 and
            // isActive=1. Results are ordered by sequence.
            ArrayList FieldList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId + ",1", "sequence", "pal_", false);
            // Every stored value row for this item. Each field below scans this list for the first
            // row whose surfaceFieldID equals the field's recId.
            ArrayList FieldDataList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId, "recId", "pal_", false);

            //Determine Actions on the Form
            oSurfaceAction divideAction = new oSurfaceAction();
            oSurfaceAction lookupAction = new oSurfaceAction();
            oSurfaceAction lookupFieldAction = new oSurfaceAction();
            oSurfaceAction sumAction = new oSurfaceAction();
            // Each action record is checked by type and name. A later record with the same name
            // replaces an earlier one. If no record matches, the freshly constructed object stays,
            // and the recId comparisons below run against whatever a new oSurfaceAction holds.
            foreach (oSurfaceAction sa in xData.GetTypedCollection("recId", typeof(oSurfaceAction), "", "pal_", false))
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

            foreach (oSurfaceField sf in FieldList)
            {
                // Button-typed fields are skipped, so no label is touched for them.
                if ((pNums.FieldType)sf.surfaceFieldTypeId == pNums.FieldType.Button || (pNums.FieldType)sf.surfaceFieldTypeId == pNums.FieldType.Button)
                    continue;

                //Custom labels
                Label dataLabel = null;
                // Label id example: colNum 2, field "score" and parent "sec" give
                // "lblC_2score__sec"; with no parent it is "lblC_2score". A null label makes most
                // cases below do nothing.
                if (parentSurfaceField != "")
                {
                    if (pnlSurfaceForm.FindControl("lblC_" + colNum + sf.surfaceFieldName + "__" + parentSurfaceField) != null)
                        dataLabel = ((Label)pnlSurfaceForm.FindControl("lblC_" + colNum + sf.surfaceFieldName + "__" + parentSurfaceField));
                }
                else
                {
                    if (pnlSurfaceForm.FindControl("lblC_" + colNum + sf.surfaceFieldName) != null)
                        dataLabel = ((Label)pnlSurfaceForm.FindControl("lblC_" + colNum + sf.surfaceFieldName));
                }
                
                // Field types with no case here are ignored, and their labels are not changed.
                switch ((pNums.FieldType)sf.surfaceFieldTypeId)
                {
                    #region Text
                    case pNums.FieldType.Text:
                        {
                            if (dataLabel != null)
                            {
                                // The label is cleared first, so a field with no stored value or
                                // no successful lookup shows blank rather than keeping its earlier
                                // text.
                                dataLabel.Text = "";
                                // A "Lookup Field" calculation does not use the stored value list.
                                // It gets its text from a stored procedure keyed by this field's
                                // id and the item id.
                                if (sf.actionType == (int)pNums.ActionType.Calculation && sf.action == lookupFieldAction.recId)
                                {
                                    List<oDynamicParam> parameters = new List<oDynamicParam>();

                                    oDynamicParam fieldIdParam = new oDynamicParam();
                                    fieldIdParam.paramDisplayName = "surfaceFieldId";
                                    fieldIdParam.paramObject = sf.recId;
                                    parameters.Add(fieldIdParam);

                                    oDynamicParam itemIdParam = new oDynamicParam();
                                    itemIdParam.paramDisplayName = "surfaceItemId";
                                    itemIdParam.paramObject = _surfaceItem.recId;
                                    parameters.Add(itemIdParam);

                                    // Only the first column of the first returned row is shown. A
                                    // null or empty table leaves the label blank.
                                    DataTable dtLookupFieldValue = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", parameters, "pal_", false);
                                    if (dtLookupFieldValue != null && dtLookupFieldValue.Rows.Count > 0)
                                        dataLabel.Text = HttpUtility.HtmlEncode(dtLookupFieldValue.Rows[0][0].ToString());
                                    else
                                        dataLabel.Text = "";
                                }
                                else
                                {
                                    // For plain text, the first stored row for the field wins, and
                                    // its character value is HTML-encoded.
                                    foreach (oSurfaceFieldData d in FieldDataList)
                                    {
                                        if (sf.recId == d.surfaceFieldID)
                                        {
                                            dataLabel.Text = HttpUtility.HtmlEncode(d.surfaceFieldValueChar);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    #endregion
                    #region Number Input
                    case pNums.FieldType.Number:
                        {
                            if (dataLabel != null)
                            {
                                dataLabel.Text = "";
                                // A Sum aggregation computes its value instead of reading a stored
                                // one. actionValue must parse as an int, and it is passed together
                                // with actionSource and the item id. A non-integer actionValue
                                // leaves the label blank.
                                if (sf.actionType == (int)pNums.ActionType.Aggregation && sf.action == sumAction.recId)
                                {
                                    int NumValue = 0;
                                    if (int.TryParse(sf.actionValue, out NumValue))
                                    {
                                        decimal sum = xData.GetSurfaceAggregationSum(NumValue, sf.actionSource, _surfaceItem.recId);
                                        // Math.Floor rounds toward negative infinity before
                                        // display, so a sum of 12.7 shows as "12" and -1.5 shows
                                        // as "-2".
                                        dataLabel.Text = Math.Floor(sum).ToString();
                                    }
                                }
                                else
                                {
                                    foreach (oSurfaceFieldData d in FieldDataList)
                                    {
                                        if (sf.recId == d.surfaceFieldID)
                                        {
                                            dataLabel.Text = d.surfaceFieldValueNum.ToString();
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    #endregion
                    #region Decimal Input
                    case pNums.FieldType.Decimal:
                        {
                            if (dataLabel != null)
                            {
                                dataLabel.Text = "";
                                // The same Sum path as for Number fields, except the decimal
                                // result goes through utils.returnFormattedDecimal untruncated.
                                if (sf.actionType == (int)pNums.ActionType.Aggregation && sf.action == sumAction.recId)
                                {
                                    int NumValue = 0;
                                    if (int.TryParse(sf.actionValue, out NumValue))
                                    {
                                        decimal sum = xData.GetSurfaceAggregationSum(NumValue, sf.actionSource, _surfaceItem.recId);
                                        dataLabel.Text = utils.returnFormattedDecimal(Convert.ToString(sum));
                                    }
                                }
                                else
                                {
                                    foreach (oSurfaceFieldData d in FieldDataList)
                                    {
                                        if (sf.recId == d.surfaceFieldID)
                                        {
                                            dataLabel.Text = utils.returnFormattedDecimal(Convert.ToString(d.surfaceFieldValueDecimal));
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    #endregion
                    #region Lookup Table
                    // A lookup-table value is a single lookup id in surfaceFieldLookupID. Only the
                    // first returned lookup row is used. When alternateView is set and that row's
                    // customCode is non-empty, the code is shown instead of the display text.
                    case pNums.FieldType.LookupTable:
                        {
                            if (dataLabel != null)
                            {
                                dataLabel.Text = "";
                                foreach (oSurfaceFieldData d in FieldDataList)
                                {
                                    if (sf.recId == d.surfaceFieldID)
                                    {
                                        foreach (oSurfaceLookup l in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", d.surfaceFieldLookupID.ToString(), "", "pal_", false))
                                        {
                                            if (sf.alternateView && l.customCode != "")
                                                dataLabel.Text += HttpUtility.HtmlEncode(l.customCode);
                                            else
                                                dataLabel.Text += HttpUtility.HtmlEncode(l.display);
                                            break;
                                        }
                                        // Only the first stored row for the field is considered.
                                        break;
                                    }
                                }
                            }
                        }
                        break;
                    #endregion
                    #region Lookup Table Multi
                    case pNums.FieldType.LookupTableMulti:
                        {
                            // This case, like the checkbox-group and image cases, finds its own
                            // label by the same id rules as dataLabel.
                            Label dataLabelMulti = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + sf.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    dataLabelMulti = ((Label)pnlSurfaceForm.FindControl("lblC_" + colNum + sf.surfaceFieldName + "__" + parentSurfaceField));
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + sf.surfaceFieldName) != null)
                                    dataLabelMulti = ((Label)pnlSurfaceForm.FindControl("lblC_" + colNum + sf.surfaceFieldName));
                            }

                            if (dataLabelMulti != null)
                            {
                                dataLabelMulti.Text = "";
                                foreach (oSurfaceFieldData d in FieldDataList)
                                    if (sf.recId == d.surfaceFieldID)
                                    {
                                        // The stored text is a comma-separated list of lookup ids.
                                        // Each id is queried separately, and the results are
                                        // joined with ", " in stored order, so "4,9" becomes "A,
                                        // B". An id with no lookup row adds nothing. An empty
                                        // stored string splits into one empty id.
                                        foreach (string v in d.surfaceFieldValueChar.ToString().Split(','))
                                            foreach (oSurfaceLookup l in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", v.ToString(), "", "pal_", false))
                                            {
                                                // A separator is added only once the label already
                                                // has text, so the first name has no leading comma.
                                                if (dataLabelMulti.Text != "")
                                                    dataLabelMulti.Text += ", ";

                                                if (sf.alternateView && l.customCode != "")
                                                    dataLabelMulti.Text += HttpUtility.HtmlEncode(l.customCode);
                                                else
                                                    dataLabelMulti.Text += HttpUtility.HtmlEncode(l.display);
                                            }
                                        break;
                                    }
                            }
                        }
                        break;
                    #endregion
                    #region Date Time
                    case pNums.FieldType.DateTime:
                        {
                            if (dataLabel != null)
                            {
                                dataLabel.Text = "";
                                foreach (oSurfaceFieldData d in FieldDataList)
                                    if (sf.recId == d.surfaceFieldID)
                                    {
                                        // The custom format gives a zero-padded day, a zero-padded
                                        // month and a four-digit year. In .NET custom formats, "/"
                                        // is the current culture's date separator.
                                        dataLabel.Text = d.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                        break;
                                    }
                            }
                        }
                        break;
                    #endregion
                    #region Checkbox
                    case pNums.FieldType.Checkbox:
                        {
                            if (dataLabel != null)
                            {
                                // The default is "No". "Yes" appears only when a stored row exists
                                // and its bool is true, so a missing row also reads "No".
                                dataLabel.Text = "No";
                                foreach (oSurfaceFieldData d in FieldDataList)
                                    if (sf.recId == d.surfaceFieldID)
                                    {
                                        if (d.surfaceFieldValueBool)
                                            dataLabel.Text = "Yes";

                                        break;
                                    }
                            }
                        }
                        break;
                    #endregion
                    #region Dropdown
                    // Dropdowns resolve their single lookup id like lookup tables, but they always
                    // show the display text and ignore alternateView.
                    case pNums.FieldType.Dropdown:
                        {
                            if (dataLabel != null)
                            {
                                dataLabel.Text = "";
                                foreach (oSurfaceFieldData d in FieldDataList)
                                    if (sf.recId == d.surfaceFieldID)
                                    {
                                        foreach (oSurfaceLookup l in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", d.surfaceFieldLookupID.ToString(), "", "pal_", false))
                                        {
                                            dataLabel.Text = HttpUtility.HtmlEncode(l.display);
                                            break;
                                        }
                                        break;
                                    }
                            }
                        }
                        break;
                    #endregion
                    #region Textarea
                    // Text areas show the first matching stored character value, HTML-encoded,
                    // with no lookup or action handling.
                    case pNums.FieldType.TextArea:
                        {
                            if (dataLabel != null)
                            {
                                dataLabel.Text = "";
                                foreach (oSurfaceFieldData d in FieldDataList)
                                    if (sf.recId == d.surfaceFieldID)
                                    {
                                        dataLabel.Text = HttpUtility.HtmlEncode(d.surfaceFieldValueChar);
                                        break;
                                    }
                            }
                        }
                        break;
                    #endregion
                    #region Auto Complete Number
                    case pNums.FieldType.AutoCompDecimal:
                        {
                            if (dataLabel != null)
                            {
                                dataLabel.Text = "";
                                // A lookup calculation reads the amount from the field named by
                                // actionSource, not from this field's own stored value. If the
                                // source field or its stored row is missing, or the value does not
                                // parse, the label stays blank.
                                if (sf.actionType == (int)pNums.ActionType.Calculation && sf.action == lookupAction.recId)
                                {
                                    decimal AutoNumAmount = 0;
                                    bool isActionAmountDecimal = false;
                                    foreach (oSurfaceField sourceField in FieldList)
                                        if (sourceField.recId == sf.actionSource)
                                        {
                                            foreach (oSurfaceFieldData d in FieldDataList)
                                                if (sourceField.recId == d.surfaceFieldID)
                                                {
                                                    // How the amount is read depends on the source
                                                    // field's type. Number values are rendered to a
                                                    // string and parsed back. Decimal values are used
                                                    // directly and always count as valid. Any other type
                                                    // has its text value parsed, so "abc" leaves
                                                    // isActionAmountDecimal false.
                                                    if ((pNums.FieldType)sourceField.surfaceFieldTypeId == pNums.FieldType.Number)
                                                        isActionAmountDecimal = Decimal.TryParse(d.surfaceFieldValueNum.ToString(), out AutoNumAmount);
                                                    else if ((pNums.FieldType)sourceField.surfaceFieldTypeId == pNums.FieldType.Decimal)
                                                    {
                                                        isActionAmountDecimal = true;
                                                        AutoNumAmount = d.surfaceFieldValueDecimal;
                                                    }
                                                    else
                                                        isActionAmountDecimal = Decimal.TryParse(d.surfaceFieldValueChar, out AutoNumAmount);
                                                    break;
                                                }
                                            break;
                                        }

                                    // CalculateLookup receives the field definition and the
                                    // amount, and its returned string is shown as-is.
                                    if (isActionAmountDecimal)
                                        dataLabel.Text = CalculateLookup(sf, AutoNumAmount);
                                }
                                else if (sf.actionType == (int)pNums.ActionType.Aggregation && sf.action == sumAction.recId)
                                {
                                    // The Sum aggregation is the same as for Decimal fields: the
                                    // int-parsed actionValue, actionSource and item id feed the
                                    // sum, which is then formatted.
                                    int NumValue = 0;
                                    if (int.TryParse(sf.actionValue, out NumValue))
                                    {
                                        decimal sum = xData.GetSurfaceAggregationSum(NumValue, sf.actionSource, _surfaceItem.recId);
                                        dataLabel.Text = utils.returnFormattedDecimal(sum.ToString());
                                    }
                                }
                                else
                                {
                                    foreach (oSurfaceFieldData d in FieldDataList)
                                    {
                                        if (sf.recId == d.surfaceFieldID)
                                        {
                                            // A field carrying the Divide calculation shows its
                                            // stored character value, encoded. Every other field
                                            // of this type shows its stored decimal, formatted.
                                            if (sf.actionType == (int)pNums.ActionType.Calculation && sf.action == divideAction.recId)
                                                dataLabel.Text = HttpUtility.HtmlEncode(d.surfaceFieldValueChar);
                                            else
                                                dataLabel.Text = utils.returnFormattedDecimal(Convert.ToString(d.surfaceFieldValueDecimal));
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    #endregion
                    #region Lookup Checkbox Group
                    case pNums.FieldType.LookupCheckBoxGrp:
                        {
                            Label dataLabelGrp = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + sf.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    dataLabelGrp = ((Label)pnlSurfaceForm.FindControl("lblC_" + colNum + sf.surfaceFieldName + "__" + parentSurfaceField));
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + sf.surfaceFieldName) != null)
                                    dataLabelGrp = ((Label)pnlSurfaceForm.FindControl("lblC_" + colNum + sf.surfaceFieldName));
                            }
                            if (dataLabelGrp != null)
                            {
                                dataLabelGrp.Text = "";
                                // Rows with blank text are skipped. This loop has no break, so if
                                // several stored rows match, the last non-blank one decides the
                                // label.
                                foreach (oSurfaceFieldData d in FieldDataList)
                                    if (sf.recId == d.surfaceFieldID && d.surfaceFieldValueChar.ToString() != "")
                                    {
                                        string lookups = "";
                                        // The stored value holds entries separated by "~|~", and
                                        // each entry is either "id" or "id~R~rank". For example,
                                        // "12~R~1~|~15~R~2" yields ids 12 and 15, shown as
                                        // "Name12, Name15" in stored order. The rank part is
                                        // dropped.
                                        foreach (string valueRanking in d.surfaceFieldValueChar.Split(new[] { "~|~" }, StringSplitOptions.None))
                                        {
                                            string lookupId = "";
                                            if (valueRanking.IndexOf("~R~") >= 0)
                                                lookupId = valueRanking.Substring(0, valueRanking.IndexOf("~R~"));
                                            else
                                                lookupId = valueRanking;

                                            foreach (oSurfaceLookup l in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", lookupId, "", "pal_", false))
                                            {
                                                if (lookups == "")
                                                    lookups = HttpUtility.HtmlEncode(l.display);
                                                else
                                                    lookups += ", " + HttpUtility.HtmlEncode(l.display);
                                                // Only the first lookup row per id is used, and an
                                                // id with no row adds no name and no separator.
                                                break;
                                            }
                                        }
                                        dataLabelGrp.Text = lookups;
                                    }
                            }
                        }
                        break;
                    #endregion
                    #region Image
                    // Image fields get raw HTML in the label rather than encoded text. The img id
                    // joins "imgC", the column number and the field name, so column 2 and field
                    // "photo" give "imgC2photo".
                    case pNums.FieldType.Image:
                        {
                            Label dataLabelImage = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + sf.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    dataLabelImage = ((Label)pnlSurfaceForm.FindControl("lblC_" + colNum + sf.surfaceFieldName + "__" + parentSurfaceField));
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + sf.surfaceFieldName) != null)
                                    dataLabelImage = ((Label)pnlSurfaceForm.FindControl("lblC_" + colNum + sf.surfaceFieldName));
                            }
                            if (dataLabelImage != null)
                            {
                                dataLabelImage.Text = "";
                                foreach (oSurfaceFieldData d in FieldDataList)
                                    if (sf.recId == d.surfaceFieldID)
                                    {
                                        // A non-empty stored value is taken as a file name under
                                        // /upload/surface/ and is attribute-encoded before it is
                                        // placed in src. An empty stored value shows the
                                        // placeholder image instead. A field with no stored row at
                                        // all leaves the label empty.
                                        if (d.surfaceFieldValueChar != string.Empty)
                                            dataLabelImage.Text = "<div style=\"height:550px;\"><img ID=\"imgC" + colNum + sf.surfaceFieldName + "\" src=\"/upload/surface/" + HttpUtility.HtmlAttributeEncode(d.surfaceFieldValueChar) + "\" class=\"img-responsive img-rounded img-center\" style=\"max-height:550px;\"></div>";
                                        else
                                            dataLabelImage.Text = "<div style=\"height:550px;\"><img ID=\"imgC" + colNum + sf.surfaceFieldName + "\" src=\"/images/placeholder.png\" class=\"img-responsive img-rounded img-center\" style=\"max-height:550px;\"></div>";
                                        break;
                                    }
                            }
                        }
                        break;
                    #endregion
                }
            }
        }
        catch (Exception ex)
        {
            // The method name, the session's user object and the exception go to the handler.
            // Passing false to Redirect sends the redirect without ending the request on the spot,
            // so page processing after this method still runs.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
