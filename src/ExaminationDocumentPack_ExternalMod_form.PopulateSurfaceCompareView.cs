/*
 * Fills the read-only labels of a side-by-side comparison view with the stored values of one
 * surface item, writing into a single numbered column. The method loads the item's active fields
 * in sequence order, its saved field data and the whole catalogue of surface actions. It then
 * walks the fields and switches on each field's type. For each type it handles, it finds a label
 * in pnlSurfaceForm by an ID built from the column number, the field name and an optional parent
 * field name, clears it, and writes a value. That value comes from saved data, lookup records, a
 * stored procedure, an aggregation sum or CalculateLookup. Any exception is logged and ends in a
 * redirect to the error page.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;


public partial class controls_surface_custom_ExaminationDocumentPack_ExternalMod_form : ISurfaceBase
{
    /// <summary>
    /// colNum and parentSurfaceField only shape the label IDs that are searched for. The method
    /// reads nothing else from the page and writes only label Text, so the labels must already
    /// exist in pnlSurfaceForm before it runs. An empty parentSurfaceField selects the plain ID
    /// form; any other value selects the form with a double-underscore suffix.
    /// </summary>
    private void PopulateSurfaceCompareView(oSurfaceItem _surfaceItem, int colNum, string parentSurfaceField = "")
    {
        // Every step below, including each data query, sits inside this try. A failure anywhere
        // therefore ends in the logging and redirect of the catch block rather than an unhandled
        // page error.
        try
        {
            //1. retrieve the surface fields
            var _surfaceFieldList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId + ",1", "sequence");
            //1.1 retrieve the surface field data
            var _surfaceFieldDataList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId, "recId");
            // Fresh placeholder actions stand in for any action the catalogue lacks. The later
            // recId comparisons then read an object rather than null.
            oSurfaceAction _actionDivide = new oSurfaceAction();
            oSurfaceAction _actionLookup = new oSurfaceAction();
            oSurfaceAction _actionLookupField = new oSurfaceAction();
            // Sum is the one aggregation action this method recognises; Divide, Lookup and Lookup
            // Field are matched as validation actions.
            oSurfaceAction _actionSum = new oSurfaceAction();

            // The whole action catalogue is fetched with an empty criteria string on each call,
            // then narrowed in memory below by action type and name.
            var _surfaceActionList = xData.GetTypedCollection("recId", typeof(oSurfaceAction), "");
            // If several actions share a type and name, a later one in the collection overwrites
            // an earlier one. The last match is therefore the one whose recId the fields are
            // compared against.
            foreach (oSurfaceAction _tempSurfaceAction in _surfaceActionList)
            {
                //retrieve the relevant action items
                if (_tempSurfaceAction.actionType == (int)pNums.ActionType.Validation)
                {
                    // Names are compared with exact, case-sensitive string equality. An action
                    // whose name differs in casing or spacing is not picked up, and its
                    // placeholder stays.
                    if (_tempSurfaceAction.action == "Divide")
                        _actionDivide = _tempSurfaceAction;
                    else if (_tempSurfaceAction.action == "Lookup")
                        _actionLookup = _tempSurfaceAction;
                    else if (_tempSurfaceAction.action == "Lookup Field")
                        _actionLookupField = _tempSurfaceAction;
                }
                else if (_tempSurfaceAction.actionType == (int)pNums.ActionType.Aggregation)
                {
                    // An aggregation action with any name other than Sum is ignored here.
                    if (_tempSurfaceAction.action == "Sum")
                        _actionSum = _tempSurfaceAction;
                }

            }             

            // Fields are visited in the sequence order the query asked for. Each field is handled
            // on its own and writes into at most one label.
            foreach (oSurfaceField _surfaceField in _surfaceFieldList)
            {
                // Only password-type fields are excluded, so their stored values are never written
                // into a comparison label.
                if (_surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Password || _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Password)
                {
                    // The stored integer type id is turned back into the FieldType enum. An id
                    // with no matching member still converts and falls through to the default
                    // branch.
                    switch (((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), _surfaceField.surfaceFieldTypeId)))
                    {
                        // These types have no display logic in the comparison view. Their cases do
                        // nothing, so any label for them keeps whatever text it already had.
                        case pNums.FieldType.boolean:
                            break;
                        case pNums.FieldType.day:
                            break;
                        case pNums.FieldType.displayText:
                            break;
                        case pNums.FieldType.documentView:
                            break;
                        case pNums.FieldType.format_filename:
                            break;
                        case pNums.FieldType.hyperlink:
                            break;
                        case pNums.FieldType.lookup:
                            break;
                        case pNums.FieldType.lookup_cascade:
                            break;
                        case pNums.FieldType.lookupText:
                            // Stays null unless a matching label is found, which lets the whole
                            // case be skipped when the page has no label for this field and
                            // column.
                            Label _lookupTextDisplay = null;

                            // Label IDs follow lblC_ + column number + field name, plus __ +
                            // parent field name when one is given. For example, column 2, field
                            // weight and parent exam give lblC_2weight__exam; without a parent the
                            // ID is lblC_2weight. Every case below builds its ID the same way.
                            if (parentSurfaceField != "")
                            {
                                // FindControl is called once to test and once more to fetch. The
                                // cast to Label throws if a control of another type carries this
                                // ID, and the catch block then takes over.
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _lookupTextDisplay = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName) != null)
                                    _lookupTextDisplay = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName);
                            }
                                


                            // A missing label means this column shows nothing for the field, and
                            // no data is read for it.
                            if (_lookupTextDisplay != null)
                            {
                                // The label is cleared first, so a field with no saved row, or a
                                // procedure that returns no rows, shows blank rather than stale
                                // text.
                                _lookupTextDisplay.Text = "";
                                //special calculation
                                if(_surfaceField.actionType == (int)pNums.ActionType.Validation && _surfaceField.action == _actionLookupField.recId)
                                {
                                    // The stored procedure gets two named parameters: the field's
                                    // own recId and the item's recId. The value is therefore
                                    // resolved per field and per item, not from the preloaded data
                                    // list.
                                    List<oDynamicParam> parameters = new List<oDynamicParam>();
                                    oDynamicParam _dynamicParamSurfaceFieldId = new oDynamicParam();
                                    _dynamicParamSurfaceFieldId.paramDisplayName = "surfaceFieldId";
                                    _dynamicParamSurfaceFieldId.paramObject = _surfaceField.recId;
                                    parameters.Add(_dynamicParamSurfaceFieldId);

                                    oDynamicParam _dynamicParamSurfaceItemId = new oDynamicParam();
                                    _dynamicParamSurfaceItemId.paramDisplayName = "surfaceItemId";
                                    _dynamicParamSurfaceItemId.paramObject = _surfaceItem.recId;
                                    parameters.Add(_dynamicParamSurfaceItemId);

                                    // The procedure runs only for a field whose validation action
                                    // is the Lookup Field action found above.
                                    var _tempResults = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", parameters);

                                    // Only the first column of the first returned row is used. A
                                    // null or empty table leaves the label blank.
                                    if (_tempResults != null && _tempResults.Rows.Count > 0)
                                        _lookupTextDisplay.Text = HttpUtility.HtmlEncode(_tempResults.Rows[0][0].ToString());
                                    else
                                        _lookupTextDisplay.Text = "";

                                }
                                else
                                {
                                    // Without the lookup-field action, the label shows the text
                                    // value of the first data row whose surfaceFieldID matches
                                    // this field.
                                    foreach (oSurfaceFieldData _tempSurfaceFieldData in _surfaceFieldDataList)
                                    {
                                        if (_surfaceField.recId == _tempSurfaceFieldData.surfaceFieldID)
                                        {
                                            // HtmlEncode is applied because Label.Text is rendered
                                            // as raw markup. User-entered text such as <b>
                                            // therefore appears literally instead of being
                                            // interpreted.
                                            _lookupTextDisplay.Text = HttpUtility.HtmlEncode(_tempSurfaceFieldData.surfaceFieldValueChar);
                                            break;
                                        }
                                    }
                                }
                            }

                            break;
                        // Shows the display text of the lookup record referenced by the saved
                        // surfaceFieldLookupID, not the saved text itself.
                        case pNums.FieldType.lookupText_cascade:
                            Label _lookupTextDisplayCascade = null;

                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _lookupTextDisplayCascade = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName) != null)
                                    _lookupTextDisplayCascade = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName);
                            }


                            if (_lookupTextDisplayCascade != null)
                            {
                                // Blank until a matching data row and an existing lookup record
                                // are both found.
                                _lookupTextDisplayCascade.Text = "";
                                foreach (oSurfaceFieldData _tempSurfaceFieldData in _surfaceFieldDataList)
                                {
                                    if (_surfaceField.recId == _tempSurfaceFieldData.surfaceFieldID)
                                    {
                                        // The saved lookup id is turned into a string and queried
                                        // by recId. Only the first returned record is used,
                                        // because of the inner break.
                                        foreach (oSurfaceLookup _tempSurfaceFieldLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _tempSurfaceFieldData.surfaceFieldLookupID.ToString(), ""))
                                        {
                                            // With alternateView set and a non-empty customCode,
                                            // the code is shown. Otherwise display is used, which
                                            // also covers the case where customCode is empty.
                                            if (_surfaceField.alternateView && _tempSurfaceFieldLookup.customCode != "")
                                                _lookupTextDisplayCascade.Text += HttpUtility.HtmlEncode(_tempSurfaceFieldLookup.customCode);
                                            else
                                                _lookupTextDisplayCascade.Text += HttpUtility.HtmlEncode(_tempSurfaceFieldLookup.display);
                                            break;
                                        }



                                        // This break stops after the first matching data row, so a
                                        // second row for the same field is never shown.
                                        break;
                                    }
                                }
                            }

                            break;
                        // The saved text holds lookup ids separated by commas. Each id is looked
                        // up, and the display values found are joined with a comma and a space.
                        case pNums.FieldType.lookupText_multiSelect:
                            Label _lookupTextMutliSelect = null;

                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _lookupTextMutliSelect = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName) != null)
                                    _lookupTextMutliSelect = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName);
                            }


                            if (_lookupTextMutliSelect != null)
                            {
                                _lookupTextMutliSelect.Text = "";
                                foreach (oSurfaceFieldData _tempSurfaceFieldData in _surfaceFieldDataList)
                                {
                                    if (_surfaceField.recId == _tempSurfaceFieldData.surfaceFieldID)
                                    {
                                        // Example: saved text 12,15, with lookup displays Red and
                                        // Blue, produces Red, Blue. Each piece goes to the query
                                        // exactly as split, without trimming.
                                        foreach (string _tempSelection in _tempSurfaceFieldData.surfaceFieldValueChar.Split(','))
                                        {
                                            // Unlike the cascade case, this loop has no break, so
                                            // every record the query returns for an id is
                                            // appended.
                                            foreach (oSurfaceLookup _tempSurfaceFieldLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _tempSelection, ""))
                                            {
                                                // The separator is added only when the label already
                                                // has text, so the first item has no leading comma.
                                                // An id that finds no record adds nothing, not even
                                                // a separator.
                                                if (_lookupTextMutliSelect.Text != "")
                                                    _lookupTextMutliSelect.Text += ", ";

                                                // The same alternateView and customCode rule as the
                                                // cascade case applies to each item separately.
                                                if (_surfaceField.alternateView && _tempSurfaceFieldLookup.customCode != "")
                                                    _lookupTextMutliSelect.Text += HttpUtility.HtmlEncode(_tempSurfaceFieldLookup.customCode);
                                                else
                                                    _lookupTextMutliSelect.Text += HttpUtility.HtmlEncode(_tempSurfaceFieldLookup.display);


                                            }
                                        }



                                        // Only the first data row matching the field is expanded.
                                        break;
                                    }
                                }
                            }

                            break;
                        // Braces give this case its own scope for its local label variable.
                        case pNums.FieldType.year:
                            {
                                Label _lblDateShow = null;
                                if (parentSurfaceField != "")
                                {
                                    if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                        _lblDateShow = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                                }
                                else
                                {
                                    if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName) != null)
                                        _lblDateShow = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName);
                                }


                                if (_lblDateShow != null)
                                {
                                    // Cleared so a field without a saved row shows blank.
                                    _lblDateShow.Text = "";
                                    foreach (oSurfaceFieldData _tempSurfaceFieldData in _surfaceFieldDataList)
                                    {
                                        if (_surfaceField.recId == _tempSurfaceFieldData.surfaceFieldID)
                                        {
                                            // The format gives a two-digit day, a two-digit month
                                            // and a four-digit year, day first. The / in a custom
                                            // format stands for the current culture's date
                                            // separator, so the separator follows the thread's
                                            // culture. No HTML encoding is applied here.
                                            _lblDateShow.Text = _tempSurfaceFieldData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                            break;
                                        }
                                    }
                                }


                                break;
                            }
                        case pNums.FieldType.yes_no:
                            {
                                Label _lblYesNoShow = null;
                                if (parentSurfaceField != "")
                                {
                                    if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                        _lblYesNoShow = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                                }
                                else
                                {
                                    if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName) != null)
                                        _lblYesNoShow = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName);
                                }


                                if (_lblYesNoShow != null)
                                {
                                    // The label starts at No, so a field with no saved row, or
                                    // with a false value, reads No. Only a matching row whose
                                    // surfaceFieldValueBool is true turns it to Yes.
                                    _lblYesNoShow.Text = "No";
                                    foreach (oSurfaceFieldData _tempSurfaceFieldData in _surfaceFieldDataList)
                                    {
                                        if (_surfaceField.recId == _tempSurfaceFieldData.surfaceFieldID)
                                        {
                                            if (_tempSurfaceFieldData.surfaceFieldValueBool)
                                                _lblYesNoShow.Text = "Yes";
                                            break;
                                        }
                                    }
                                }

                                break;
                            }
                        // Unlike plain yes_no, this shows the display text of the referenced
                        // lookup record. It stays blank when there is no saved row or no such
                        // record.
                        case pNums.FieldType.yes_no_cascade:
                            {
                                Label _lblYesNoCascadeShow = null;
                                if (parentSurfaceField != "")
                                {
                                    if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                        _lblYesNoCascadeShow = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                                }
                                else
                                {
                                    if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName) != null)
                                        _lblYesNoCascadeShow = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName);
                                }


                                if (_lblYesNoCascadeShow != null)
                                {
                                    _lblYesNoCascadeShow.Text = "";
                                    foreach (oSurfaceFieldData _tempSurfaceFieldData in _surfaceFieldDataList)
                                    {
                                        if (_surfaceField.recId == _tempSurfaceFieldData.surfaceFieldID)
                                        {
                                            // Only the first lookup record returned is used.
                                            foreach (oSurfaceLookup _tempSurfaceFieldLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _tempSurfaceFieldData.surfaceFieldLookupID.ToString(), ""))
                                            {
                                                _lblYesNoCascadeShow.Text = HttpUtility.HtmlEncode(_tempSurfaceFieldLookup.display);
                                                break;
                                            }
                                            break;
                                        }
                                    }
                                }                                

                                break;
                            }
                        // Free text is shown as saved, HTML-encoded, taken from the first matching
                        // data row.
                        case pNums.FieldType.free_text:
                            Label _lbl = null;

                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _lbl = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName) != null)
                                    _lbl = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName);
                            }


                            if (_lbl != null)
                            {
                                _lbl.Text = "";

                                foreach (oSurfaceFieldData _tempSurfaceFieldData in _surfaceFieldDataList)
                                {
                                    if (_surfaceField.recId == _tempSurfaceFieldData.surfaceFieldID)
                                    {
                                        _lbl.Text = HttpUtility.HtmlEncode(_tempSurfaceFieldData.surfaceFieldValueChar);
                                        break;
                                    }
                                }
                            }


                            break;
                        // Integer auto-calculated fields show either a live sum or their saved
                        // number.
                        case pNums.FieldType.number_autocalculation:
                            Label _lblAutoCalculate = null;

                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _lblAutoCalculate = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName) != null)
                                    _lblAutoCalculate = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName);
                            }


                            if (_lblAutoCalculate != null)
                            {
                                _lblAutoCalculate.Text = "";
                                //special calculation
                                if (_surfaceField.actionType == (int)pNums.ActionType.Aggregation && _surfaceField.action == _actionSum.recId)
                                {
                                    // When the field carries the Sum aggregation action, the value
                                    // is computed live rather than read from saved data.
                                    // actionValue must parse as an integer, and that integer is
                                    // passed to GetSurfaceAggregationSum along with actionSource
                                    // and the item recId.
                                    int calIntData = 0;
                                    // If actionValue is not a valid integer, no sum is requested
                                    // and the label stays blank.
                                    if (Int32.TryParse(_surfaceField.actionValue, out calIntData))
                                    {
                                        decimal sumValue = xData.GetSurfaceAggregationSum(calIntData, _surfaceField.actionSource, _surfaceItem.recId);
                                        // Math.Floor rounds toward negative infinity, so a sum of
                                        // 12.7 shows 12 and a sum of -1.2 shows -2.
                                        _lblAutoCalculate.Text = Math.Floor(sumValue).ToString();
                                    }
                                }
                                else
                                {
                                    foreach (oSurfaceFieldData _tempSurfaceFieldData in _surfaceFieldDataList)
                                    {
                                        if (_surfaceField.recId == _tempSurfaceFieldData.surfaceFieldID)
                                        {
                                            // Otherwise the saved numeric value of the first
                                            // matching row is shown through its default ToString,
                                            // with no further formatting.
                                            _lblAutoCalculate.Text = _tempSurfaceFieldData.surfaceFieldValueNum.ToString();
                                            break;
                                        }
                                    }
                                }
                            }


                            break;
                        // Uses the same choice between a live Sum and the saved value as the
                        // integer case. Both values are turned into text and passed through
                        // utils.returnFormattedDecimal with false instead of being floored.
                        case pNums.FieldType.number_decimal_autocalculation:
                            Label _lblDecimalCalculation = null;

                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _lblDecimalCalculation = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName) != null)
                                    _lblDecimalCalculation = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName);
                            }


                            if (_lblDecimalCalculation != null)
                            {
                                _lblDecimalCalculation.Text = "";
                                //special calculation
                                if (_surfaceField.actionType == (int)pNums.ActionType.Aggregation && _surfaceField.action == _actionSum.recId)
                                {
                                    int calIntData = 0;
                                    // A non-integer actionValue leaves the label blank, as in the
                                    // integer case.
                                    if (Int32.TryParse(_surfaceField.actionValue, out calIntData))
                                    {
                                        decimal sumValue = xData.GetSurfaceAggregationSum(calIntData, _surfaceField.actionSource, _surfaceItem.recId);
                                        _lblDecimalCalculation.Text = utils.returnFormattedDecimal(sumValue.ToString(), false);
                                    }
                                }
                                else
                                {
                                    foreach (oSurfaceFieldData _tempSurfaceFieldData in _surfaceFieldDataList)
                                    {
                                        if (_surfaceField.recId == _tempSurfaceFieldData.surfaceFieldID)
                                        {
                                            // Convert.ToString turns the saved decimal into text
                                            // using the current culture before it is formatted.
                                            _lblDecimalCalculation.Text = utils.returnFormattedDecimal(Convert.ToString(_tempSurfaceFieldData.surfaceFieldValueDecimal), false);
                                            break;
                                        }
                                    }
                                }
                            }

                            break;
                        // Manual decimal fields try three branches in priority order: the Lookup
                        // validation action, then the Sum aggregation, then the saved value.
                        case pNums.FieldType.number_decimal_manual:
                            Label _lblDecimalManual = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _lblDecimalManual = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName) != null)
                                    _lblDecimalManual = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName);
                            }


                            if (_lblDecimalManual != null)
                            {
                                _lblDecimalManual.Text = "";
                                //special calculation
                                if (_surfaceField.actionType == (int)pNums.ActionType.Validation && _surfaceField.action == _actionLookup.recId)
                                {
                                    // Holds the numeric value of the source field named by
                                    // actionSource. The flag records whether such a value was
                                    // found and parsed.
                                    decimal _lookupSourceValue = 0;
                                    bool _hasLookupSourceValue = false;
                                    // The source is searched among this surface's active fields.
                                    // An inactive or foreign source field is not found, and the
                                    // label stays blank.
                                    foreach (oSurfaceField _sourceSurfaceField in _surfaceFieldList)
                                    {
                                        if (_sourceSurfaceField.recId == _surfaceField.actionSource)
                                        {
                                            foreach (oSurfaceFieldData _tempSurfaceFieldData in _surfaceFieldDataList)
                                            {
                                                if (_sourceSurfaceField.recId == _tempSurfaceFieldData.surfaceFieldID)
                                                {
                                                    // How the source value is read depends on the source
                                                    // field's own type. Integer auto-calculated fields
                                                    // go through their number as text, which always
                                                    // parses. Decimal auto-calculated fields are taken
                                                    // directly. Any other type has its saved text
                                                    // parsed, which fails for non-numeric text.
                                                    if (_sourceSurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.number_autocalculation)
                                                        _hasLookupSourceValue = decimal.TryParse(_tempSurfaceFieldData.surfaceFieldValueNum.ToString(), out _lookupSourceValue);
                                                    else if (_sourceSurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.number_decimal_autocalculation)
                                                    {
                                                        _hasLookupSourceValue = true;
                                                        _lookupSourceValue = _tempSurfaceFieldData.surfaceFieldValueDecimal;
                                                    }
                                                    else
                                                        _hasLookupSourceValue = decimal.TryParse(_tempSurfaceFieldData.surfaceFieldValueChar, out _lookupSourceValue);
                                                    break;
                                                }
                                            }
                                            // Both loops stop at their first match, so at most one
                                            // source field and one of its data rows are used.
                                            break;
                                        }
                                    }

                                    // CalculateLookup receives this field and the source value,
                                    // and its string result goes into the label without encoding.
                                    // If no value was found, the label stays blank.
                                    if (_hasLookupSourceValue)
                                        _lblDecimalManual.Text = CalculateLookup(_surfaceField, _lookupSourceValue);
                                }
                                else if (_surfaceField.actionType == (int)pNums.ActionType.Aggregation && _surfaceField.action == _actionSum.recId)
                                {
                                    // Same live-sum rule as the other numeric types; a non-integer
                                    // actionValue leaves the label blank.
                                    int calIntData = 0;
                                    if (Int32.TryParse(_surfaceField.actionValue, out calIntData))
                                    {
                                        decimal sumValue = xData.GetSurfaceAggregationSum(calIntData, _surfaceField.actionSource, _surfaceItem.recId);
                                        _lblDecimalManual.Text = utils.returnFormattedDecimal(sumValue.ToString(), false);
                                    }
                                }
                                else
                                {
                                    foreach (oSurfaceFieldData _tempSurfaceFieldData in _surfaceFieldDataList)
                                    {
                                        if (_surfaceField.recId == _tempSurfaceFieldData.surfaceFieldID)
                                        {
                                            // For a field carrying the Divide action, the saved
                                            // text is shown as stored, HTML-encoded. Other fields
                                            // show their saved decimal formatted through
                                            // returnFormattedDecimal.
                                            if (_surfaceField.actionType == (int)pNums.ActionType.Validation && _surfaceField.action == _actionDivide.recId)
                                                _lblDecimalManual.Text = HttpUtility.HtmlEncode(_tempSurfaceFieldData.surfaceFieldValueChar);
                                            else
                                                _lblDecimalManual.Text = utils.returnFormattedDecimal(Convert.ToString(_tempSurfaceFieldData.surfaceFieldValueDecimal), false);
                                            break;
                                        }
                                    }
                                }
                            }

                            break;
                        // Multi-select entries with remarks show only the display names of the
                        // selected lookups, never the remarks.
                        case pNums.FieldType.lookupText_multiSelectRemarks:
                            Label _lblMultiSelectRemarks = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _lblMultiSelectRemarks = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName) != null)
                                    _lblMultiSelectRemarks = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName);
                            }


                            if (_lblMultiSelectRemarks != null)
                            {
                                _lblMultiSelectRemarks.Text = "";
                                foreach (oSurfaceFieldData _tempSurfaceFieldData in _surfaceFieldDataList)
                                {
                                    // Rows with empty saved text are skipped. The loop does not
                                    // break, so if several rows match, the last non-empty one sets
                                    // the label.
                                    if (_surfaceField.recId == _tempSurfaceFieldData.surfaceFieldID && _tempSurfaceFieldData.surfaceFieldValueChar != "")
                                    {
                                        string _selectionDisplay = "";
                                        // Entries are separated by ~|~, and each may carry a
                                        // remark after ~R~. Only the part before ~R~ is used as
                                        // the lookup id. For example, 12~R~worn~|~15 yields ids 12
                                        // and 15, giving a label such as Red, Blue.
                                        foreach (string _tempSelection in _tempSurfaceFieldData.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None))
                                        {
                                            string _selectionLookupId = "";
                                            if (_tempSelection.IndexOf("~R~") >= 0)
                                                _selectionLookupId = _tempSelection.Substring(0, _tempSelection.IndexOf("~R~"));
                                            else
                                                _selectionLookupId = _tempSelection;

                                            // Only the first record per id is used. An id with no
                                            // record adds nothing to the joined text.
                                            foreach (oSurfaceLookup _tempSurfaceFieldLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _selectionLookupId, ""))
                                            {
                                                if (_selectionDisplay == "")
                                                    _selectionDisplay = HttpUtility.HtmlEncode(_tempSurfaceFieldLookup.display);
                                                else
                                                    _selectionDisplay = _selectionDisplay + ", " + HttpUtility.HtmlEncode(_tempSurfaceFieldLookup.display);
                                                break;
                                            }
                                        }

                                        // The joined text is already encoded piece by piece, so it
                                        // is assigned as is.
                                        _lblMultiSelectRemarks.Text = _selectionDisplay;
                                    }
                                }
                            }

                            break;
                        // Image fields are rendered as markup placed directly into the label's
                        // Text.
                        case pNums.FieldType.image:
                            Label _lblPicture = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _lblPicture = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                            }
                            else
                            {
                                if (pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName) != null)
                                    _lblPicture = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + _surfaceField.surfaceFieldName);
                            }


                            if (_lblPicture != null)
                            {
                                _lblPicture.Text = "";
                                foreach (oSurfaceFieldData _tempSurfaceFieldData in _surfaceFieldDataList)
                                {
                                    if (_surfaceField.recId == _tempSurfaceFieldData.surfaceFieldID)
                                    {
                                        // A non-empty saved text is treated as a file name under
                                        // /upload/surface/ and attribute-encoded before it goes
                                        // into src; an empty one shows the placeholder image
                                        // instead. Either way the output is a 550-pixel-high div
                                        // wrapping an img whose id is imgC + column + field name,
                                        // for example imgC2photo.
                                        if (_tempSurfaceFieldData.surfaceFieldValueChar != String.Empty)
                                            _lblPicture.Text = "<div style=\"height:550px;\"><img ID=\"imgC" + colNum + _surfaceField.surfaceFieldName + "\" src=\"/upload/surface/" + HttpUtility.HtmlAttributeEncode(_tempSurfaceFieldData.surfaceFieldValueChar) + "\" class=\"img-responsive img-rounded img-center\" style=\"max-height:550px;\"></div>";
                                        else
                                            _lblPicture.Text = "<div style=\"height:550px;\"><img ID=\"imgC" + colNum + _surfaceField.surfaceFieldName + "\" src=\"/images/placeholder.png\" class=\"img-responsive img-rounded img-center\" style=\"max-height:550px;\"></div>";
                                        // Only the first matching data row is rendered; with no
                                        // matching row the label stays blank.
                                        break;
                                    }
                                }
                            }
                            break;
                        // Any other type, including an id that matches no enum member, leaves its
                        // label untouched.
                        default:
                            break;
                    }
                }
            }

        }
        catch (Exception ex)
        {
            // The failure is logged with a surface: prefix, the name of this method obtained
            // through reflection, and the user object from session.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            // Passing false to Redirect lets the current request finish instead of ending it with
            // a thread abort. Labels filled before the failure keep their text.
            Response.Redirect("/error", false);
        }
    }
}
