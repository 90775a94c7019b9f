/*
 * Fills the read-only labels of one comparison column on a surface form with the stored values of
 * a single surface item. It loads the surface's active field definitions in sequence order and
 * every stored value for the item, then picks out the action records used for lookup-field,
 * lookup, divide and sum behaviour. Each field is then handled by its field type: a Label is
 * located by an ID built from "lblC_", the column number, the field name and, when given, "__"
 * plus a parent field name. A found label is cleared and then filled from a stored value, a stored
 * procedure, an aggregation sum, lookup records or a computed lookup result. Any exception goes to
 * the shared exception handler, and the response is redirected to the error page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Telerik.Web.UI;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;


using framework_business;
using framework_library;


public partial class controls_surface_custom_ExaminationDocumentPack_form : framework_business.ISurfaceBase
{
    /// <summary>
    /// colNum and parentSurfaceField only shape the label IDs that are searched for. For example,
    /// colNum 2, field "Weight" and parent "Arm" look for "lblC_2Weight__Arm", while an empty
    /// parent looks for "lblC_2Weight". A field whose label is not on the panel is passed over
    /// without any error.
    /// </summary>
    private void PopulateSurfaceCompareView(oSurfaceItem _surfaceItem, int colNum, string parentSurfaceField = "")
    {
        // Loading and filling share one try block, so an exception on any field stops every field
        // after it; labels already filled keep their new text.
        try
        {

            // Criteria names and values are passed as matching comma-separated lists, so surfaceId
            // 7 becomes the value string "7,1" for "surfaceId,isActive". Only active fields are
            // returned, in sequence order, and the Lookup branch below also searches this same
            // list for its source field.
            ArrayList _surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                "surfaceId,isActive", _surfaceItem.surfaceId + ",1", "sequence", "pal_", false);

            // Every stored value for this item is loaded once, ordered by recId. The cases below
            // scan this list for the entry whose surfaceFieldID equals the field's recId, and most
            // of them stop at the first match.
            ArrayList _surfaceFieldsData = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData),
                "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId, "recId", "pal_", false);

            // Each action starts as a blank object rather than null, so the later comparisons
            // against .recId never dereference null. When no matching action record exists, a
            // field's action is compared against the recId of this blank object.
            oSurfaceAction _surfaceActionCalculation = new oSurfaceAction();
            oSurfaceAction _surfaceActionLookup = new oSurfaceAction();
            oSurfaceAction _surfaceActionLookupField = new oSurfaceAction();
            oSurfaceAction _surfaceActionSum = new oSurfaceAction();
            // Every action record is read, and each match overwrites the held value. When several
            // records share the same type and name, the last one in recId order is the one that is
            // kept.
            foreach (oSurfaceAction r in xData.GetTypedCollection("recId", typeof(oSurfaceAction), "", "pal_", false))
            {
                if (r.actionType == (int)pNums.ActionType.Calculation)
                {
                    // The "Divide" calculation is used only in the Calculated case, where it
                    // decides whether the stored character value is shown as text instead of a
                    // formatted decimal.
                    if (r.action == "Divide") { _surfaceActionCalculation = r; }

                    // "Lookup" drives the computed lookup in the Calculated case, and "Lookup
                    // Field" drives the stored-procedure lookup in the single-line text case.
                    if (r.action == "Lookup") { _surfaceActionLookup = r; }
                    if (r.action == "Lookup Field") { _surfaceActionLookupField = r; }
                }

                // The Sum aggregation is checked by the Numeric, Decimal and Calculated cases,
                // which then ask the data layer for a total instead of reading a stored value.
                if (r.actionType == (int)pNums.ActionType.Aggregation
                        && r.action == "Sum") { _surfaceActionSum = r; }
            }

            // Fields are handled in sequence order, and each one only writes to its own label.
            foreach (oSurfaceField fUI in _surfaceFields)
            {
                if (((pNums.FieldType)(System.Enum.ToObject(typeof(pNums.FieldType), fUI.surfaceFieldTypeId))) !=
                        pNums.FieldType.EnableLookup || ((pNums.FieldType)(System.Enum.ToObject(typeof(pNums.FieldType), fUI.surfaceFieldTypeId))) !=
                        pNums.FieldType.EnableMultipleChoice)
                {
                    // Enum.ToObject turns any integer into the enum type, even one the enum does
                    // not define. Such a value matches no case, so that field is left untouched.
                    switch ((pNums.FieldType)(System.Enum.ToObject(typeof(pNums.FieldType), fUI.surfaceFieldTypeId)))
                    {
                        // Lookup actions and all dynamic-lookup or dependency field types get no
                        // content in the compare view, so their labels, if any exist, are not
                        // touched.
                        case pNums.FieldType.LookupAction:
                            break;
                        case pNums.FieldType.DynamicLookupWithProc:
                        case pNums.FieldType.DynamicLookupWithFormGroupAndCriteria:
                        case pNums.FieldType.DynamicLookupWithFormGroupAndControl:
                        case pNums.FieldType.DynamicLookupWithFormGroupCriteriaAndControl:
                        case pNums.FieldType.DynamicLookupWithProcAndControl:
                        case pNums.FieldType.DependencyAction:
                        case pNums.FieldType.DynamicLookupWithProcAndTable:
                        case pNums.FieldType.DynamicLookupWithProcNoControl:
                            break;
                        #region FieldType.TextSingleLine
                        case pNums.FieldType.TextSingleLine:
                            Label _lblTextSingle = null;
                            if (parentSurfaceField != "")
                            {
                                // FindControl runs twice: once to test for the label and once to
                                // cast it. The cast is a direct cast, so a control with this ID
                                // that is not a Label throws InvalidCastException, which the outer
                                // catch handles. Every case below uses the same lookup pattern.
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName + "__" + parentSurfaceField) != null)
                                { _lblTextSingle = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName + "__" + parentSurfaceField); }
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName) != null)
                                { _lblTextSingle = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName); }
                            }
                            if (_lblTextSingle != null)
                            {
                                // The label is cleared first, so text left by an earlier fill
                                // stays blank when this item has no stored value.
                                _lblTextSingle.Text = "";
                                // A text field tied to the Lookup Field action gets its text from
                                // a stored procedure, called with the field's recId and the item's
                                // recId. Its own stored value is not read.
                                if (fUI.actionType == (int)pNums.ActionType.Calculation
                                        && fUI.action == _surfaceActionLookupField.recId)
                                {
                                    List<oDynamicParam> _params = new List<oDynamicParam>();
                                    oDynamicParam _paramPSurfaceFieldId = new oDynamicParam();
                                    _paramPSurfaceFieldId.paramDisplayName = "surfaceFieldId";
                                    _paramPSurfaceFieldId.paramObject = fUI.recId;
                                    _params.Add(_paramPSurfaceFieldId);

                                    oDynamicParam _paramSurfaceItemId = new oDynamicParam();
                                    _paramSurfaceItemId.paramDisplayName = "surfaceItemId";
                                    _paramSurfaceItemId.paramObject = _surfaceItem.recId;
                                    _params.Add(_paramSurfaceItemId);

                                    // Only the first column of the first returned row is shown. A
                                    // null table or an empty table leaves the label blank.
                                    DataTable _dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", _params, "pal_", false);
                                    // Label.Text is written to the page as markup, so the value is
                                    // HTML-encoded first. The other text cases follow the same
                                    // rule.
                                    if (_dt != null && _dt.Rows.Count > 0) { _lblTextSingle.Text = HttpUtility.HtmlEncode(_dt.Rows[0][0].ToString()); }
                                    else { _lblTextSingle.Text = ""; }
                                }
                                else
                                {
                                    // Without the action, the first stored value for this field
                                    // supplies the text, and the loop stops there.
                                    foreach (oSurfaceFieldData r in _surfaceFieldsData)
                                    {
                                        if (fUI.recId == r.surfaceFieldID)
                                        {
                                            _lblTextSingle.Text = HttpUtility.HtmlEncode(r.surfaceFieldValueChar);
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        #endregion
                        #region FieldType.TextMultiLine
                        case pNums.FieldType.TextMultiLine:
                            Label _lblTextMulti = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName + "__" + parentSurfaceField) != null)
                                { _lblTextMulti = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName + "__" + parentSurfaceField); }
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName) != null)
                                { _lblTextMulti = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName); }
                            }

                            if (_lblTextMulti != null)
                            {
                                _lblTextMulti.Text = "";
                                // Multi-line text has no action handling and simply shows the
                                // first stored character value for the field, HTML-encoded.
                                foreach (oSurfaceFieldData r in _surfaceFieldsData)
                                {
                                    if (fUI.recId == r.surfaceFieldID)
                                    {
                                        _lblTextMulti.Text = HttpUtility.HtmlEncode(r.surfaceFieldValueChar);
                                        break;
                                    }
                                }
                            }
                            break;
                        #endregion
                        #region FieldType.Numeric
                        // NUMERIC RETURNS AS INT
                        case pNums.FieldType.Numeric:
                            Label _lblNumeric = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName + "__" + parentSurfaceField) != null)
                                { _lblNumeric = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName + "__" + parentSurfaceField); }
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName) != null)
                                { _lblNumeric = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName); }
                            }
                            if (_lblNumeric != null)
                            {
                                _lblNumeric.Text = "";
                                // A Sum field takes its total from the data layer instead of from
                                // its own stored value. actionValue must parse as an integer, and
                                // it is passed along with actionSource and the item's recId.
                                if (fUI.actionType == (int)pNums.ActionType.Aggregation
                                        && fUI.action == _surfaceActionSum.recId)
                                {
                                    int surfaceActionSource = 0;
                                    // When actionValue is not an integer, the label stays blank
                                    // and no query runs.
                                    if (int.TryParse(fUI.actionValue, out surfaceActionSource))
                                    {
                                        decimal aggTotal = xData.GetSurfaceAggregationSum(surfaceActionSource,
                                                fUI.actionSource, _surfaceItem.recId);

                                        // Math.Floor rounds toward negative infinity before the
                                        // total is turned into text, so 12.7 shows "12" and -3.2
                                        // shows "-4".
                                        _lblNumeric.Text = Math.Floor(aggTotal).ToString();
                                    }
                                }
                                else
                                {
                                    foreach (oSurfaceFieldData r in _surfaceFieldsData)
                                    {
                                        if (fUI.recId == r.surfaceFieldID)
                                        {
                                            // A plain Numeric field shows its stored number
                                            // through ToString, which uses the current culture and
                                            // applies no extra formatting.
                                            _lblNumeric.Text = r.surfaceFieldValueNum.ToString();
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        #endregion
                        #region Decimal
                        // DECIMAL RETURNS AS DECIMAL
                        case pNums.FieldType.Decimal:
                            Label _lblDecimal = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName + "__" + parentSurfaceField) != null)
                                { _lblDecimal = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName + "__" + parentSurfaceField); }
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName) != null)
                                { _lblDecimal = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName); }
                            }

                            if (_lblDecimal != null)
                            {
                                _lblDecimal.Text = "";
                                // The Decimal case uses the same Sum rule as Numeric but does not
                                // round. The total goes through returnFormattedDecimal as a
                                // string.
                                if (fUI.actionType == (int)pNums.ActionType.Aggregation
                                        && fUI.action == _surfaceActionSum.recId)
                                {
                                    int surfaceActionSource = 0;
                                    if (int.TryParse(fUI.actionValue, out surfaceActionSource))
                                    {
                                        decimal aggTotal = xData.GetSurfaceAggregationSum(surfaceActionSource,
                                                fUI.actionSource, _surfaceItem.recId);
                                        _lblDecimal.Text = utils.returnFormattedDecimal(Convert.ToString(aggTotal));
                                    }
                                }
                                else
                                {
                                    foreach (oSurfaceFieldData r in _surfaceFieldsData)
                                    {
                                        if (fUI.recId == r.surfaceFieldID)
                                        {
                                            // A stored decimal is converted to a string with
                                            // Convert.ToString under the current culture and then
                                            // passed to the shared decimal formatter.
                                            _lblDecimal.Text = utils.returnFormattedDecimal(Convert.ToString(r.surfaceFieldValueDecimal));
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        #endregion
                        #region FieldType.Calculated
                        case pNums.FieldType.Calculated:
                            Label _lblCalculated = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName + "__" + parentSurfaceField) != null)
                                { _lblCalculated = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName + "__" + parentSurfaceField); }
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName) != null)
                                { _lblCalculated = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName); }
                            }

                            if (_lblCalculated != null)
                            {
                                _lblCalculated.Text = "";
                                // For the Lookup action, actionSource names another field on the
                                // same surface. That field's stored value becomes the input to
                                // CalculateLookup.
                                if (fUI.actionType == (int)pNums.ActionType.Calculation
                                        && fUI.action == _surfaceActionLookup.recId)
                                {
                                    decimal lookupValue = 0;
                                    bool hasLookupValue = false;
                                    // The source field is searched for only among the active
                                    // fields loaded above. An inactive or missing source leaves
                                    // hasLookupValue false, so the label stays blank.
                                    foreach (oSurfaceField sourceField in _surfaceFields)
                                    {
                                        if (sourceField.recId == fUI.actionSource)
                                        {
                                            foreach (oSurfaceFieldData r in _surfaceFieldsData)
                                            {
                                                if (sourceField.recId == r.surfaceFieldID)
                                                {
                                                    // How the input is read depends on the source
                                                    // field's type. A Numeric value round-trips through
                                                    // a string, a Decimal value is used as stored, and
                                                    // any other type parses its character value. For
                                                    // example, text "12.5" gives 12.5, while "abc" fails
                                                    // the parse and leaves the label blank.
                                                    if (sourceField.surfaceFieldTypeId == (int)pNums.FieldType.Numeric)
                                                    {
                                                        hasLookupValue = decimal.TryParse(r.surfaceFieldValueNum.ToString(), out lookupValue);
                                                    }
                                                    else if (sourceField.surfaceFieldTypeId == (int)pNums.FieldType.Decimal)
                                                    {
                                                        hasLookupValue = true;
                                                        lookupValue = r.surfaceFieldValueDecimal;
                                                    }
                                                    else
                                                    {
                                                        hasLookupValue = decimal.TryParse(r.surfaceFieldValueChar, out lookupValue);
                                                    }
                                                    // Only the first stored value of the source field is
                                                    // used. The outer break then ends the search once
                                                    // the source field has been handled.
                                                    break;
                                                }
                                            }
                                            break;
                                        }
                                    }

                                    // The text from CalculateLookup is assigned as returned, so it
                                    // is placed on the page without further encoding here.
                                    if (hasLookupValue) { _lblCalculated.Text = CalculateLookup(fUI, lookupValue); }
                                }
                                else if (fUI.actionType == (int)pNums.ActionType.Aggregation
                                        && fUI.action == _surfaceActionSum.recId)
                                {
                                    int surfaceActionSource = 0;
                                    if (int.TryParse(fUI.actionValue, out surfaceActionSource))
                                    {
                                        decimal aggTotal = xData.GetSurfaceAggregationSum(surfaceActionSource,
                                                fUI.actionSource, _surfaceItem.recId);
                                        _lblCalculated.Text = utils.returnFormattedDecimal(aggTotal.ToString());
                                    }
                                }
                                else
                                {
                                    foreach (oSurfaceFieldData r in _surfaceFieldsData)
                                    {
                                        if (fUI.recId == r.surfaceFieldID)
                                        {
                                            // Without lookup or sum, the stored value is shown. A
                                            // Divide calculation shows the stored character value
                                            // as encoded text, while every other calculated field
                                            // shows the stored decimal formatted.
                                            if (fUI.actionType == (int)pNums.ActionType.Calculation
                                                    && fUI.action == _surfaceActionCalculation.recId)
                                            {
                                                _lblCalculated.Text = HttpUtility.HtmlEncode(r.surfaceFieldValueChar);
                                            }
                                            else
                                            {
                                                _lblCalculated.Text = utils.returnFormattedDecimal(Convert.ToString(r.surfaceFieldValueDecimal));
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        #endregion
                        #region FieldType.ListOfValues
                        case pNums.FieldType.ListOfValues:
                            Label _lblLookUp = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName + "__" + parentSurfaceField) != null)
                                { _lblLookUp = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName + "__" + parentSurfaceField); }
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName) != null)
                                { _lblLookUp = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName); }
                            }

                            if (_lblLookUp != null)
                            {
                                _lblLookUp.Text = "";
                                // A single-choice field stores a lookup record's recId. That
                                // record is fetched, and only its first result is used.
                                foreach (oSurfaceFieldData r in _surfaceFieldsData)
                                {
                                    if (fUI.recId == r.surfaceFieldID)
                                    {
                                        foreach (oSurfaceLookup s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup),
                                            "recId", r.surfaceFieldLookupID.ToString(), "", "pal_", false))
                                        {
                                            // With alternateView on and a non-empty customCode,
                                            // the code is shown. Otherwise the display text is
                                            // shown. The text is appended to the label, which was
                                            // just cleared, so it holds only this one value.
                                            if (fUI.alternateView && s.customCode != "")
                                            {
                                                _lblLookUp.Text = _lblLookUp.Text + HttpUtility.HtmlEncode(s.customCode);
                                            }
                                            else
                                            {
                                                _lblLookUp.Text = _lblLookUp.Text + HttpUtility.HtmlEncode(s.display);
                                            }

                                            break;
                                        }
                                        // Only the first stored value for the field is used. A
                                        // lookup ID with no matching record leaves the label
                                        // blank.
                                        break;
                                    }
                                }
                            }
                            break;
                        #endregion
                        #region FieldType.ListOfValuesMultiple
                        case pNums.FieldType.ListOfValuesMultiple:
                            Label _lblLookUpMul = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName + "__" + parentSurfaceField) != null)
                                { _lblLookUpMul = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName + "__" + parentSurfaceField); }
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName) != null)
                                { _lblLookUpMul = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName); }
                            }

                            if (_lblLookUpMul != null)
                            {
                                _lblLookUpMul.Text = "";
                                foreach (oSurfaceFieldData r in _surfaceFieldsData)
                                {
                                    if (fUI.recId == r.surfaceFieldID)
                                    {
                                        // A multiple-choice field stores lookup recIds as a
                                        // comma-separated string. Each ID runs its own query, and
                                        // the matches are joined in stored order. For example,
                                        // "4,9" with displays "Red" and "Blue" gives "Red, Blue",
                                        // and an ID with no record adds nothing.
                                        foreach (string s in r.surfaceFieldValueChar.ToString().Split(','))
                                        {
                                            foreach (oSurfaceLookup ss in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup),
                                                "recId", s, "", "pal_", false))
                                            {
                                                // The separator is added only when the label already
                                                // has text, so no leading comma appears and skipped
                                                // IDs leave no empty slots.
                                                if (_lblLookUpMul.Text != "")
                                                { _lblLookUpMul.Text = _lblLookUpMul.Text + ", "; }

                                                // The same alternateView rule as the single-choice
                                                // case applies to each item: a non-empty customCode
                                                // wins over the display text.
                                                if (fUI.alternateView && ss.customCode != "")
                                                {
                                                    _lblLookUpMul.Text = _lblLookUpMul.Text + HttpUtility.HtmlEncode(ss.customCode);
                                                }
                                                else
                                                {
                                                    _lblLookUpMul.Text = _lblLookUpMul.Text + HttpUtility.HtmlEncode(ss.display);
                                                }
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                            break;
                        #endregion
                        #region FieldType.MultipleChoiceWithRemarks
                        case pNums.FieldType.MultipleChoiceWithRemarks:
                            Label _lblMultipleChoice = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName + "__" + parentSurfaceField) != null)
                                { _lblMultipleChoice = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName + "__" + parentSurfaceField); }
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName) != null)
                                { _lblMultipleChoice = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName); }
                            }

                            if (_lblMultipleChoice != null)
                            {
                                _lblMultipleChoice.Text = "";
                                foreach (oSurfaceFieldData r in _surfaceFieldsData)
                                {
                                    // Empty stored values are skipped, so the label stays blank
                                    // for them. There is no break after a match, so when a field
                                    // has several stored values, the last non-empty one decides
                                    // the text.
                                    if (fUI.recId == r.surfaceFieldID && r.surfaceFieldValueChar.ToString() != "")
                                    {
                                        string _choiceDisplay = "";
                                        // Entries are separated by "~|~". Each entry may carry
                                        // "~R~" followed by a remark, and only the part before
                                        // "~R~" is used as the lookup ID. For example,
                                        // "5~R~note~|~8" looks up IDs "5" and "8", and the remark
                                        // is not shown.
                                        foreach (string s in r.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None))
                                        {
                                            string _lookupId = "";
                                            if (s.IndexOf("~R~") >= 0) { _lookupId = s.Substring(0, s.IndexOf("~R~")); }
                                            else { _lookupId = s; }

                                            foreach (oSurfaceLookup ss in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup),
                                                "recId", _lookupId, "", "pal_", false))
                                            {
                                                // Only the display text is used here, even when
                                                // alternateView is set. Names are joined with ", ",
                                                // and the whole string is HTML-encoded once when it
                                                // is assigned.
                                                if (_choiceDisplay == "") { _choiceDisplay = ss.display; }
                                                else { _choiceDisplay = _choiceDisplay + ", " + ss.display; }
                                                break;
                                            }
                                        }
                                        _lblMultipleChoice.Text = HttpUtility.HtmlEncode(_choiceDisplay);
                                    }
                                }
                            }
                            break;
                        #endregion
                        #region FieldType.Date
                        case pNums.FieldType.Date:
                            Label _lblDate = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName + "__" + parentSurfaceField) != null)
                                { _lblDate = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName + "__" + parentSurfaceField); }
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName) != null)
                                { _lblDate = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName); }
                            }
                            if (_lblDate != null)
                            {
                                _lblDate.Text = "";
                                foreach (oSurfaceFieldData r in _surfaceFieldsData)
                                {
                                    if (fUI.recId == r.surfaceFieldID)
                                    {
                                        // The stored date is shown as a two-digit day, a two-digit
                                        // month and a four-digit year. In a .NET custom format,
                                        // the "/" is replaced by the current culture's date
                                        // separator.
                                        _lblDate.Text = r.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                        break;
                                    }
                                }
                            }
                            break;
                        #endregion
                        #region  FieldType.YesNo:
                        case pNums.FieldType.YesNo:
                            Label _lblYN = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName + "__" + parentSurfaceField) != null)
                                { _lblYN = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName + "__" + parentSurfaceField); }
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName) != null)
                                { _lblYN = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName); }
                            }
                            if (_lblYN != null)
                            {
                                // The label defaults to "No", so a field with no stored value
                                // shows "No", and only a stored value equal to true shows "Yes".
                                _lblYN.Text = "No";
                                foreach (oSurfaceFieldData r in _surfaceFieldsData)
                                {
                                    if (fUI.recId == r.surfaceFieldID)
                                    {
                                        if (r.surfaceFieldValueBool == true)
                                        { _lblYN.Text = "Yes"; }
                                        break;
                                    }
                                }
                            }
                            break;
                        #endregion
                        #region  FieldType.YesNoWithLookup
                        case pNums.FieldType.YesNoWithLookup:
                            Label _lblYNWithLookup = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName + "__" + parentSurfaceField) != null)
                                { _lblYNWithLookup = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName + "__" + parentSurfaceField); }
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName) != null)
                                { _lblYNWithLookup = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName); }
                            }

                            if (_lblYNWithLookup != null)
                            {
                                _lblYNWithLookup.Text = "";
                                foreach (oSurfaceFieldData r in _surfaceFieldsData)
                                {
                                    if (fUI.recId == r.surfaceFieldID)
                                    {
                                        // A yes/no-with-lookup field shows the display text of the
                                        // lookup record named by its stored lookup ID. Only the
                                        // first record is used, and a missing record leaves the
                                        // label blank.
                                        foreach (oSurfaceLookup s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup),
                                            "recId", Convert.ToString(r.surfaceFieldLookupID), "", "pal_", false))
                                        {
                                            _lblYNWithLookup.Text = HttpUtility.HtmlEncode(s.display);
                                            break;
                                        }
                                        break;
                                    }
                                }
                            }
                            break;
                        #endregion
                        #region  FieldType.Image
                        case pNums.FieldType.Image:
                            Label _lblImage = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName + "__" + parentSurfaceField) != null)
                                { _lblImage = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName + "__" + parentSurfaceField); }
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName) != null)
                                { _lblImage = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + fUI.surfaceFieldName); }
                            }
                            if (_lblImage != null)
                            {
                                _lblImage.Text = "";
                                foreach (oSurfaceFieldData r in _surfaceFieldsData)
                                {
                                    if (fUI.recId == r.surfaceFieldID)
                                    {
                                        // An image field stores a file name, which is placed under
                                        // /upload/surface/ after attribute encoding. The resulting
                                        // markup is written into the label so that the page
                                        // renders the image inside a box 550 pixels high.
                                        if (r.surfaceFieldValueChar != string.Empty)
                                        {
                                            _lblImage.Text = "<div style=\"height:550px;\"><img ID=\"imgC" + colNum + fUI.surfaceFieldName +
                                            "\" src=\"/upload/surface/" + HttpUtility.HtmlAttributeEncode(r.surfaceFieldValueChar) +
                                            "\" class=\"img-responsive img-rounded img-center\" style=\"max-height:550px;\"></div>";
                                        }
                                        else
                                        {
                                            // An empty file name shows the placeholder image in
                                            // the same box instead. A field with no stored value
                                            // at all leaves the label blank.
                                            _lblImage.Text = "<div style=\"height:550px;\"><img ID=\"imgC" + colNum + fUI.surfaceFieldName +
                                            "\" src=\"/images/placeholder.png\" class=\"img-responsive img-rounded img-center\" style=\"max-height:550px;\"></div>";
                                        }
                                        break;
                                    }
                                }
                            }
                            break;
                        #endregion
                    }
                }
            }
        }
        catch (Exception err)
        {
            // The exception is passed to the shared handler together with the method name and the
            // session's user object.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, err,
                HttpContext.Current.Session["user"], true);

            // Passing false keeps the current request running rather than ending it at once, so
            // the redirect happens once the page finishes its processing.
            Response.Redirect("/error", false);
        }
    }
}
