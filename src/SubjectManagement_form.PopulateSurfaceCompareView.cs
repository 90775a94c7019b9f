/*
 * Fills the read-only comparison labels for one surface item in one compare column. It loads the
 * surface's active fields in sequence order and every stored value for that item, and picks the
 * Divide, Lookup, Lookup Field and Sum action records out of all actions. For each field it finds
 * a Label in pnlSurfaceForm whose ID is built from the column number, the field name and an
 * optional parent suffix, and writes a display string chosen by the field's type and action.
 * Labels must already exist with those IDs, because a field whose label is not found is skipped
 * without error. Any exception goes to the shared exception handler, and the response is then
 * redirected to the error page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

public partial class controls_surface_custom_SubjectManagement_form : framework_business.ISurfaceBase
{
    /// <summary>
    /// Writes values into labels that already exist. The label ID is "lblC_" + colNum + field name,
    /// with "__" + parentSurfaceField appended when a parent is given. For example, colNum 2, field
    /// "Weight" and parent "Visit" give "lblC_2Weight__Visit", while an empty parent gives
    /// "lblC_2Weight". Each case below repeats this same lookup before it fills the label.
    /// </summary>
    private void PopulateSurfaceCompareView(oSurfaceItem _surfaceItem, int colNum, string parentSurfaceField = "")
    {
        try
        {
            // The criteria names and their values are passed as two parallel comma-separated
            // strings. Here they select the fields of this item's surface whose isActive value is
            // 1, ordered by sequence, so labels are filled in display order.
            ArrayList _surveyFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId + ",1", "sequence");
            // Loads every stored value for this item on this surface. Each case below finds a
            // field's value by scanning this list for the first record whose surfaceFieldID equals
            // the field's recId.
            ArrayList _surveyFieldData = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId, "recId");

            // Each action slot starts as a fresh instance rather than null. If no matching action
            // record exists, the recId comparisons below then test against that instance's recId
            // and do not throw.
            oSurfaceAction _surfaceDivideAction = new oSurfaceAction();
            oSurfaceAction _surfaceLookupAction = new oSurfaceAction();
            oSurfaceAction _surfaceLookupFieldAction = new oSurfaceAction();
            oSurfaceAction _surfaceSumAction = new oSurfaceAction();
            // Reads every action with empty criteria. If two actions share a type and a name, the
            // one read last overwrites the earlier one.
            foreach (oSurfaceAction _action in xData.GetTypedCollection("recId", typeof(oSurfaceAction), ""))
            {
                // Action names are matched by exact, case-sensitive string equality. An action
                // whose name differs in case or spelling leaves its slot at the default instance.
                if (_action.actionType == (int)pNums.ActionType.Math)
                {
                    if (_action.action == "Divide")
                        _surfaceDivideAction = _action;
                    else if (_action.action == "Lookup")
                        _surfaceLookupAction = _action;
                    else if (_action.action == "Lookup Field")
                        _surfaceLookupFieldAction = _action;
                }
                else if (_action.actionType == (int)pNums.ActionType.Aggregation)
                {
                    if (_action.action == "Sum")
                        _surfaceSumAction = _action;
                }
            }
            // Handles each active field on its own. A field with no stored record still has its
            // label cleared, or set to "No" for yes/no fields, so a value from an earlier call
            // does not remain.
            foreach (oSurfaceField _surveyField in _surveyFields)
            {
                // Header and background-lookup fields have no comparison label, so they are
                // filtered out before the switch.
                if (_surveyField.surfaceFieldTypeId != (int)pNums.FieldType.Header && _surveyField.surfaceFieldTypeId != (int)pNums.FieldType.Lookup_Background)
                {
                    Label _lblCfield;
                    // Converts the stored integer type to the enum. A number that matches none of
                    // the cases below falls through the switch, and nothing is written.
                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), _surveyField.surfaceFieldTypeId))
                    {
                        // These input-style types have nothing shown in the compare view, so their
                        // labels, if any exist, keep whatever text they already had.
                        case pNums.FieldType.CheckBox:
                        case pNums.FieldType.DropDownList:
                        case pNums.FieldType.FileUpload:
                        case pNums.FieldType.Header:
                        case pNums.FieldType.ImageBrowser:
                        case pNums.FieldType.ListBox:
                        case pNums.FieldType.Lookup_Background:
                        case pNums.FieldType.MuliMediaVideo:
                        case pNums.FieldType.TreeList:
                            break;

                        // A plain text field, or a text value computed by the Lookup Field action.
                        case pNums.FieldType.Label:
                            _lblCfield = null;
                            if (parentSurfaceField != "")
                            {
                                // FindControl runs twice, once as a test and once to fetch. A null
                                // result leaves the label variable null, and the case then does
                                // nothing.
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _lblCfield = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName) != null)
                                _lblCfield = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName);

                            if (_lblCfield != null)
                            {
                                // Cleared first so that an empty query result or a missing data
                                // record shows blank instead of stale text.
                                _lblCfield.Text = "";
                                // When the field uses the Lookup Field math action, its value
                                // comes from a stored procedure and not from the stored record.
                                if (_surveyField.actionType == (int)pNums.ActionType.Math && _surveyField.action == _surfaceLookupFieldAction.recId)
                                {
                                    // The procedure receives the field's recId and this item's
                                    // recId as named parameters.
                                    List<oDynamicParam> _params = new List<oDynamicParam>();
                                    oDynamicParam _param = new oDynamicParam();
                                    _param.paramDisplayName = "surfaceFieldId";
                                    _param.paramObject = _surveyField.recId;
                                    _params.Add(_param);

                                    oDynamicParam _param2 = new oDynamicParam();
                                    _param2.paramDisplayName = "surfaceItemId";
                                    _param2.paramObject = _surfaceItem.recId;
                                    _params.Add(_param2);

                                    DataTable _lookupFieldResults = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", _params);
                                    // Only the first column of the first row is shown. A null
                                    // table or an empty table leaves the label blank.
                                    if (_lookupFieldResults != null && _lookupFieldResults.Rows.Count > 0)
                                        _lblCfield.Text = HttpUtility.HtmlEncode(_lookupFieldResults.Rows[0][0].ToString());
                                    else
                                        _lblCfield.Text = "";
                                }
                                else
                                {
                                    foreach (oSurfaceFieldData _fieldData in _surveyFieldData)
                                    {
                                        if (_surveyField.recId == _fieldData.surfaceFieldID)
                                        {
                                            // Label text is written out as markup, so free text is
                                            // HTML-encoded before it is shown.
                                            _lblCfield.Text = HttpUtility.HtmlEncode(_fieldData.surfaceFieldValueChar);
                                            break;
                                        }
                                    }
                                }
                            }
                            break;

                        // An integer field. It shows either a Sum aggregation over another surface
                        // or its own stored number.
                        case pNums.FieldType.LabelInt:
                            Label _lblCfieldInt = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _lblCfieldInt = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName) != null)
                                _lblCfieldInt = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName);

                            if (_lblCfieldInt != null)
                            {
                                _lblCfieldInt.Text = "";

                                // For a Sum aggregation, actionValue holds the source surface id,
                                // and actionSource is passed as the field to sum over this item.
                                if (_surveyField.actionType == (int)pNums.ActionType.Aggregation && _surveyField.action == _surfaceSumAction.recId)
                                {
                                    int _sourceSurfaceId = 0;
                                    // If actionValue is not a valid integer, no sum is requested
                                    // and the label stays blank.
                                    if (int.TryParse(_surveyField.actionValue, out _sourceSurfaceId))
                                    {
                                        Decimal _intAgg = xData.GetSurfaceAggregationSum(_sourceSurfaceId, _surveyField.actionSource, _surfaceItem.recId);
                                        // Math.Floor rounds toward negative infinity, so a sum of
                                        // 12.7 shows "12" and -3.2 shows "-4".
                                        _lblCfieldInt.Text = Math.Floor(_intAgg).ToString();
                                    }
                                }
                                else
                                {
                                    foreach (oSurfaceFieldData _fieldData in _surveyFieldData)
                                    {
                                        if (_surveyField.recId == _fieldData.surfaceFieldID)
                                        {
                                            // Shows the stored numeric value with its default
                                            // ToString form. It is not encoded, because it is a
                                            // number and not free text.
                                            _lblCfieldInt.Text = _fieldData.surfaceFieldValueNum.ToString();
                                            break;
                                        }
                                    }
                                }
                            }
                            break;

                        // A decimal field, handled like the integer case, except that values go
                        // through the shared decimal formatter instead of being floored.
                        case pNums.FieldType.LabelDecimal:
                            Label _lblCfieldDec = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _lblCfieldDec = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName) != null)
                                _lblCfieldDec = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName);

                            if (_lblCfieldDec != null)
                            {
                                _lblCfieldDec.Text = "";

                                if (_surveyField.actionType == (int)pNums.ActionType.Aggregation && _surveyField.action == _surfaceSumAction.recId)
                                {
                                    int _sourceSurfaceId = 0;
                                    if (int.TryParse(_surveyField.actionValue, out _sourceSurfaceId))
                                    {
                                        Decimal _decAgg = xData.GetSurfaceAggregationSum(_sourceSurfaceId, _surveyField.actionSource, _surfaceItem.recId);
                                        // Convert.ToString uses the current culture. The resulting
                                        // string is then passed to utils.returnFormattedDecimal
                                        // with false.
                                        _lblCfieldDec.Text = utils.returnFormattedDecimal(System.Convert.ToString(_decAgg), false);
                                    }
                                }
                                else
                                {
                                    foreach (oSurfaceFieldData _fieldData in _surveyFieldData)
                                    {
                                        if (_surveyField.recId == _fieldData.surfaceFieldID)
                                        {
                                            // A stored decimal that is not the result of a Sum
                                            // aggregation is formatted in the same way as the
                                            // aggregated value.
                                            _lblCfieldDec.Text = utils.returnFormattedDecimal(System.Convert.ToString(_fieldData.surfaceFieldValueDecimal), false);
                                            break;
                                        }
                                    }
                                }
                            }
                            break;

                        // A single-choice lookup. The data record holds a lookup id, and the label
                        // shows that lookup's text.
                        case pNums.FieldType.Lookup:
                            Label _lblCfieldStr = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _lblCfieldStr = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName) != null)
                                _lblCfieldStr = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName);

                            if (_lblCfieldStr != null)
                            {
                                // Cleared first so that the += below starts from an empty string
                                // and effectively assigns.
                                _lblCfieldStr.Text = "";

                                foreach (oSurfaceFieldData _fieldData in _surveyFieldData)
                                { 
                                    if (_surveyField.recId == _fieldData.surfaceFieldID)
                                    {
                                        // Fetches the lookup record by its recId and uses only the
                                        // first record returned.
                                        foreach (oSurfaceLookup _fieldLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _fieldData.surfaceFieldLookupID.ToString(),""))
                                        {
                                            // With alternateView on and a non-empty customCode,
                                            // the code is shown in place of the display text.
                                            // Neither value is HTML-encoded.
                                            if (_surveyField.alternateView && _fieldLookup.customCode != "")
                                                _lblCfieldStr.Text += _fieldLookup.customCode;
                                            else
                                                _lblCfieldStr.Text += _fieldLookup.display;

                                            break;
                                        }
                                        // Stops at the first data record for this field, so later
                                        // duplicate records are ignored.
                                        break;
                                    }
                                }
                            }
                            break;

                        // A multi-choice lookup. The stored text value is a comma-separated list
                        // of lookup ids.
                        case pNums.FieldType.MultipleLookup:
                            Label _lblCfieldLookup = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _lblCfieldLookup = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName) != null)
                                _lblCfieldLookup = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName);

                            if (_lblCfieldLookup != null)
                            {
                                _lblCfieldLookup.Text = "";

                                foreach (oSurfaceFieldData _fieldData in _surveyFieldData)
                                {
                                    if (_surveyField.recId == _fieldData.surfaceFieldID)
                                    {
                                        // Each id is looked up on its own, in stored order. For
                                        // example, "4,9" shows lookup 4's text, then ", ", then
                                        // lookup 9's text.
                                        foreach (string _lookupId in _fieldData.surfaceFieldValueChar.ToString().Split(','))
                                        {
                                            foreach (oSurfaceLookup _fieldLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _lookupId,""))
                                            {
                                                // The separator is added only when the label already
                                                // has text, so the joined list has no leading comma.
                                                if (_lblCfieldLookup.Text != "")
                                                    _lblCfieldLookup.Text += ", ";
                                                // Uses the same rule as the single lookup:
                                                // customCode when alternateView is on and the code
                                                // is not empty, otherwise the display text.
                                                if (_surveyField.alternateView && _fieldLookup.customCode != "")
                                                    _lblCfieldLookup.Text += _fieldLookup.customCode;
                                                else
                                                    _lblCfieldLookup.Text += _fieldLookup.display;
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                            break;

                        // A date field, shown as two-digit day, two-digit month and four-digit
                        // year.
                        case pNums.FieldType.Date:
                            Label _lblCfieldDate = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _lblCfieldDate = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName) != null)
                                _lblCfieldDate = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName);

                            if (_lblCfieldDate != null)
                            {
                                _lblCfieldDate.Text = "";

                                foreach (oSurfaceFieldData _fieldData in _surveyFieldData)
                                {
                                    if (_surveyField.recId == _fieldData.surfaceFieldID)
                                    {
                                        // In a .NET custom format string, "/" is replaced by the
                                        // current culture's date separator, so the separator can
                                        // differ from a slash.
                                        _lblCfieldDate.Text = _fieldData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                        break;
                                    }
                                }
                            }
                            break;

                        // A yes/no field. Its label always gets a value: "No" by default, and
                        // "Yes" only when the stored flag is true.
                        case pNums.FieldType.CheckBoxYN:
                            Label _lblCfieldBool = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _lblCfieldBool = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName) != null)
                                _lblCfieldBool = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName);

                            if (_lblCfieldBool != null)
                            {
                                // A missing data record or a false flag both leave "No" in place.
                                _lblCfieldBool.Text = "No";
                                foreach (oSurfaceFieldData _fieldData in _surveyFieldData)
                                {
                                    if (_surveyField.recId == _fieldData.surfaceFieldID)
                                    {
                                        if (_fieldData.surfaceFieldValueBool == true)
                                            _lblCfieldBool.Text = "Yes";

                                        break;
                                    }
                                }
                            }
                            break;

                        // A linked lookup. It shows only the lookup's display text and ignores
                        // alternateView and customCode.
                        case pNums.FieldType.LookupLink:
                            Label _lblCfieldLookupLink = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _lblCfieldLookupLink = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName) != null)
                                _lblCfieldLookupLink = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName);

                            if (_lblCfieldLookupLink != null)
                            {
                                _lblCfieldLookupLink.Text = "";
                                foreach (oSurfaceFieldData _fieldData in _surveyFieldData)
                                {
                                    if (_surveyField.recId == _fieldData.surfaceFieldID)
                                    {
                                        foreach (oSurfaceLookup _fieldLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _fieldData.surfaceFieldLookupID.ToString(),""))
                                        {
                                            // Assigns rather than appends. The first matching
                                            // lookup record is used, and the text is not encoded.
                                            _lblCfieldLookupLink.Text = _fieldLookup.display;
                                            break;
                                        }
                                        break;
                                    }
                                }
                            }
                            break;

                        // A multi-line text field, shown like a plain label but with no action
                        // handling.
                        case pNums.FieldType.TextArea:
                            Label _lblCfieldText = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _lblCfieldText = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName) != null)
                                _lblCfieldText = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName);

                            if (_lblCfieldText != null)
                            {
                                _lblCfieldText.Text = "";
                                foreach (oSurfaceFieldData _fieldData in _surveyFieldData)
                                {
                                    if (_surveyField.recId == _fieldData.surfaceFieldID)
                                    {
                                        // Encoded for the same reason as plain labels, because the
                                        // text is rendered as markup.
                                        _lblCfieldText.Text = HttpUtility.HtmlEncode(_fieldData.surfaceFieldValueChar);
                                        break;
                                    }
                                }
                            }
                            break;

                        // A calculated decimal field. It has three paths: a Lookup math action, a
                        // Sum aggregation, or the stored value, shown as raw text when the Divide
                        // action is set.
                        case pNums.FieldType.LabelDecimalCalc:
                            Label _lblCfieldCalc = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _lblCfieldCalc = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName) != null)
                                _lblCfieldCalc = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName);

                            if (_lblCfieldCalc != null)
                            {
                                _lblCfieldCalc.Text = "";
                                // For the Lookup math action, the input value is read from another
                                // field on this surface, whose recId is the field's actionSource.
                                if (_surveyField.actionType == (int)pNums.ActionType.Math && _surveyField.action == _surfaceLookupAction.recId)
                                {
                                    Decimal _decimalAction = 0;
                                    bool _decimalActionParsed = false;
                                    //Find source field
                                    foreach (oSurfaceField checkSourceField in _surveyFields)
                                    {
                                        // The source field must be among this surface's active
                                        // fields. If it is not, nothing is parsed and the label
                                        // stays blank.
                                        if (checkSourceField.recId == _surveyField.actionSource)
                                        {
                                            foreach (oSurfaceFieldData _fieldData in _surveyFieldData)
                                            {
                                                if (checkSourceField.recId == _fieldData.surfaceFieldID)
                                                {
                                                    // An integer source is converted to decimal by way
                                                    // of its string form.
                                                    if (checkSourceField.surfaceFieldTypeId == (int)pNums.FieldType.LabelInt)
                                                        _decimalActionParsed = Decimal.TryParse(_fieldData.surfaceFieldValueNum.ToString(), out _decimalAction);
                                                    else if (checkSourceField.surfaceFieldTypeId == (int)pNums.FieldType.LabelDecimal)
                                                    {
                                                        _decimalActionParsed = true;
                                                        // A decimal source is used directly, with no parse
                                                        // step.
                                                        _decimalAction = _fieldData.surfaceFieldValueDecimal;
                                                    }
                                                    else
                                                        _decimalActionParsed = Decimal.TryParse(_fieldData.surfaceFieldValueChar, out _decimalAction);
                                                    break;
                                                }
                                            }
                                            // Stops scanning fields once the source is found,
                                            // whether or not it had a data record.
                                            break;
                                        }
                                    }
                                    if (_decimalActionParsed == true)
                                        _lblCfieldCalc.Text = this.CalculateLookup(_surveyField, _decimalAction);
                                }
                                else if (_surveyField.actionType == (int)pNums.ActionType.Aggregation && _surveyField.action == _surfaceSumAction.recId)
                                {
                                    // Same Sum path as the decimal field: actionValue must parse
                                    // as the source surface id, or the label stays blank.
                                    int _sourceSurfaceId = 0;
                                    if (int.TryParse(_surveyField.actionValue, out _sourceSurfaceId))
                                    {
                                        Decimal _decAgg = xData.GetSurfaceAggregationSum(_sourceSurfaceId, _surveyField.actionSource, _surfaceItem.recId);
                                        _lblCfieldCalc.Text = utils.returnFormattedDecimal(System.Convert.ToString(_decAgg), false);
                                    }
                                }
                                else
                                {
                                    foreach (oSurfaceFieldData _fieldData in _surveyFieldData)
                                    {
                                        if (_surveyField.recId == _fieldData.surfaceFieldID)
                                        {
                                            // With the Divide action, the stored text value is
                                            // shown HTML-encoded. Otherwise the stored decimal
                                            // goes through the shared formatter.
                                            if (_surveyField.actionType == (int)pNums.ActionType.Math && _surveyField.action == _surfaceDivideAction.recId)
                                                _lblCfieldCalc.Text = HttpUtility.HtmlEncode(_fieldData.surfaceFieldValueChar);
                                            else
                                                _lblCfieldCalc.Text = utils.returnFormattedDecimal(System.Convert.ToString(_fieldData.surfaceFieldValueDecimal), false);
                                            break;
                                        }
                                    }
                                }
                            }
                            break;

                        // A ranked lookup. The stored text holds entries separated by "~|~", and
                        // the label shows their lookup display texts in stored order.
                        case pNums.FieldType.RankedLookup:
                            Label _lblCfieldRanked = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _lblCfieldRanked = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName) != null)
                                _lblCfieldRanked = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName);

                            if (_lblCfieldRanked != null)
                            {
                                _lblCfieldRanked.Text = "";
                                foreach (oSurfaceFieldData _fieldData in _surveyFieldData)
                                {
                                    // Records with an empty stored text are skipped, so such a
                                    // field keeps the blank label.
                                    if (_surveyField.recId == _fieldData.surfaceFieldID && _fieldData.surfaceFieldValueChar.ToString() != "")
                                    {
                                        string _rankedDisplay = "";
                                        foreach (string _rankedEntry in _fieldData.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None))
                                        {
                                            string _rankedLookupId = "";
                                            // The lookup id is the text before the first "~R~" in
                                            // an entry, or the whole entry when there is no
                                            // marker. For example, "12~R~1~|~7~R~2" yields ids 12
                                            // and 7.
                                            if (_rankedEntry.IndexOf("~R~") >= 0)
                                                _rankedLookupId = _rankedEntry.Substring(0, _rankedEntry.IndexOf("~R~"));
                                            else
                                                _rankedLookupId = _rankedEntry;

                                            foreach (oSurfaceLookup _fieldLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _rankedLookupId, ""))
                                            {
                                                // Joins the display texts with ", ", with no leading
                                                // separator, so ids 12 then 7 give lookup 12's text,
                                                // then ", ", then lookup 7's text.
                                                if (_rankedDisplay == "")
                                                    _rankedDisplay = _fieldLookup.display;
                                                else
                                                    _rankedDisplay = _rankedDisplay + ", " + _fieldLookup.display;
                                                // Only the first lookup record returned for an id is
                                                // used.
                                                break;
                                            }
                                        }
                                        // Assigned once, after every entry of the record has been
                                        // processed.
                                        _lblCfieldRanked.Text = _rankedDisplay;
                                    }
                                }
                            }
                            break;

                        // An image field. The label receives raw HTML for an image inside a
                        // fixed-height box, because Label text is rendered as markup.
                        case pNums.FieldType.ImageDisplay:
                            Label _lblImage = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _lblImage = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName) != null)
                                _lblImage = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surveyField.surfaceFieldName);

                            if (_lblImage != null)
                            {
                                _lblImage.Text = "";
                                foreach (oSurfaceFieldData _fieldData in _surveyFieldData)
                                {
                                    if (_surveyField.recId == _fieldData.surfaceFieldID)
                                    {
                                        // A non-empty stored value is the uploaded file name. It
                                        // is attribute-encoded and placed under the surface upload
                                        // folder.
                                        if (_fieldData.surfaceFieldValueChar != String.Empty)
                                        {
                                            _lblImage.Text =
                                               "<div style=\"height:550px;\"><img ID=\"imgC" + colNum + _surveyField.surfaceFieldName + "\" src=\"/upload/surface/" + HttpUtility.HtmlAttributeEncode(_fieldData.surfaceFieldValueChar) +
                                               "\" class=\"img-responsive img-rounded img-center\" style=\"max-height:550px;\"></div>";
                                        }
                                        else
                                        {
                                            // An empty stored value shows the placeholder image in
                                            // the same box, so the column keeps its height.
                                            _lblImage.Text =
                                               "<div style=\"height:550px;\"><img ID=\"imgC" + colNum + _surveyField.surfaceFieldName + "\" src=\"/images/placeholder.png\" class=\"img-responsive img-rounded img-center\" style=\"max-height:550px;\"></div>";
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
            // Logs the error with the method name, found through reflection, and the session user.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            // Redirect with false does not end the response at once, so processing continues.
            // Labels filled before the failure keep their text.
            Response.Redirect("/error", false);
        }
    }
}
