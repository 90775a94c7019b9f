/*
 * Fills read-only labels in a surface view with the saved answers of one surface item, so that
 * several items can be shown side by side in numbered columns, and fills content-type labels with
 * stored HTML. PopulateSurfaceCompareView loads the surface's active field definitions, the item's
 * saved value rows and the action records once. It then walks the fields in sequence order and,
 * for each value-bearing field type, finds the label whose ID is built from the column number, the
 * field name and an optional parent field name, and writes a formatted value into it. The labels
 * must already exist in pnlSurfaceView when these methods run, and a field whose label is not
 * found is skipped. Both methods send any exception to the shared handler and redirect to the
 * error page instead of rethrowing.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Web;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>
///    Surface user control class - handles all surface viewing
///    for ExaminationAuthoringandModeration
/// </summary>
public partial class controls_surface_custom_ExaminationAuthoringandModeration_view : ISurfaceBase
{
    /// <summary>
    /// Writes one surface item's values into column colNum of the compare view. A label ID is
    /// "lblC_" + colNum + the field name, with "__" + parentSurfaceField appended when a parent is
    /// given: colNum 2, field "mark" and parent "q1" give "lblC_2mark__q1", while an empty parent
    /// gives "lblC_2mark". Calling it once per column with a different item and colNum fills each
    /// column separately, because each call only looks up labels that carry its own column number.
    /// </summary>
    private void PopulateSurfaceCompareView(oSurfaceItem _surfaceItem, int colNum, string parentSurfaceField = "")
    {
        try
        {
            // Active fields of this surface, ordered by sequence. The criteria are passed as
            // matching comma-separated lists of column names and values, so "surfaceId,isActive"
            // pairs with the surface ID and 1. This list is also the only one searched when a
            // Lookup calculation looks for its source field.
            var surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
            "surfaceId,isActive", _surfaceItem.surfaceId + ",1", "sequence", "pal_");

            // Every saved value row of this item. A field finds its own row by comparing its recId
            // with surfaceFieldID; most cases below stop at the first matching row.
            var surfaceFieldValues = xData.GetTypedByCriteriaSpecific("recId",
                typeof(oSurfaceFieldData),
                "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId, "recId", "pal_");

            // The three actions start as fresh objects, so the recId comparisons further down have
            // an object to read even when the action table holds no action of that kind.
            var actionDivide = new oSurfaceAction();
            var actionLookup = new oSurfaceAction();
            var actionSum = new oSurfaceAction();

            // Reads the whole action table and keeps the record for each of Divide, Lookup and
            // Sum. If a name appears more than once, the last record read wins.
            foreach (oSurfaceAction actionItem in
            xData.GetTypedCollection("recId", typeof(oSurfaceAction), "", "pal_"))
            {
                // Actions are told apart by type and name together, so a record named "Sum" under
                // the Calculation type is not picked up as the Sum action.
                if (actionItem.actionType == (int)pNums.ActionType.Calculation)
                {
                    // Name comparison is exact and case-sensitive: "divide" would not match.
                    if (actionItem.action == "Divide")
                        actionDivide = actionItem;
                    else if (actionItem.action == "Lookup") actionLookup = actionItem;
                }
                else if (actionItem.actionType == (int)pNums.ActionType.Aggregation)
                {
                    if (actionItem.action == "Sum") actionSum = actionItem;
                }
            }

            // Each field writes only its own label, so the order of fields matters only when two
            // of them resolve to the same label ID.
            foreach (oSurfaceField surfaceField in surfaceFields)
            {
                if (surfaceField.surfaceFieldTypeId != (int) pNums.FieldType.Heading ||
                    surfaceField.surfaceFieldTypeId != (int) pNums.FieldType.FreeText)
                switch ((pNums.FieldType) Enum.ToObject(typeof(pNums.FieldType), surfaceField.surfaceFieldTypeId))
                {
                    // Block, fieldset, grid, content-type and dynamic option box fields are passed
                    // over here and their labels are left as they are; content-type labels are
                    // filled by PopulateSurfaceFormContentType.
                    case pNums.FieldType.BlockContents:
                        break;
                    case pNums.FieldType.FieldSetStart:
                        break;
                    case pNums.FieldType.FieldSetEnd:
                        break;
                    case pNums.FieldType.GridHeader:
                        break;
                    case pNums.FieldType.GridRow:
                        break;
                    case pNums.FieldType.GridRowItem:
                        break;
                    case pNums.FieldType.ContentType:
                        break;
                    case pNums.FieldType.DynamicOptionBox:
                        break;
                    case pNums.FieldType.Capture:
                        // Every value case repeats the same label search. With a parent name only
                        // the suffixed ID is tried, and without one only the plain ID, so a field
                        // under a parent never falls back to its unsuffixed label.
                        Label lblCapture = null;
                        if (parentSurfaceField != "")
                        {
                            // FindControl runs twice, once to test and once to fetch. The cast to
                            // Label throws if the control with that ID is of another type, and
                            // that ends in the catch block.
                            if (pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" +
                                                           parentSurfaceField) != null)
                                lblCapture =
                                    (Label)
                                        pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName +
                                                                   "__" + parentSurfaceField);
                        }
                        else if (pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName) !=
                                 null)
                            lblCapture = (Label) pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName);

                        // A missing label means this column has no place for the field, so its
                        // value is neither read nor written.
                        if (lblCapture != null)
                        {
                            // Cleared before the search so a field with no saved row shows blank
                            // rather than whatever the label held before.
                            lblCapture.Text = "";
                            foreach (oSurfaceFieldData surfaceFieldValue in surfaceFieldValues)
                                if (surfaceField.recId == surfaceFieldValue.surfaceFieldID)
                                {
                                    // The captured text is HTML-encoded, so a value such as "<b>"
                                    // is shown as typed rather than read as markup.
                                    lblCapture.Text = HttpUtility.HtmlEncode(surfaceFieldValue.surfaceFieldValueChar);
                                    break;
                                }
                        }
                        break;
                    case pNums.FieldType.CaptureNumeric:
                        Label lblCaptureNum = null;

                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" +
                                                           parentSurfaceField) != null)
                                lblCaptureNum =
                                    (Label)
                                        pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName +
                                                                   "__" + parentSurfaceField);
                        }
                        else if (pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName) !=
                                 null)
                            lblCaptureNum =
                                (Label) pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName);

                        if (lblCaptureNum != null)
                        {
                            // Cleared first for the same reason as the capture label: no saved row
                            // or no sum means an empty label.
                            lblCaptureNum.Text = "";
                            // For a Sum aggregation the value is not read from this item's saved
                            // row. actionValue must parse as an integer, and that number,
                            // actionSource and the item's recId are passed to
                            // GetSurfaceAggregationSum.
                            if (surfaceField.actionType == (int)pNums.ActionType.Aggregation && surfaceField.action == actionSum.recId)
                            {
                                int sourceId;
                                sourceId = 0;
                                // If actionValue is empty or not an integer, no sum is fetched and
                                // the label stays blank.
                                if (int.TryParse(surfaceField.actionValue, out sourceId))
                                {
                                    var sum = xData.GetSurfaceAggregationSum(sourceId,
                                        surfaceField.actionSource, _surfaceItem.recId);
                                    // Math.Floor rounds toward negative infinity before printing:
                                    // a sum of 12.7 shows as "12" and -2.3 as "-3".
                                    lblCaptureNum.Text = Math.Floor(sum).ToString();
                                }
                            }
                            else
                            {
                                // Without a Sum action the stored whole-number value is shown
                                // through its plain ToString, with no extra formatting.
                                foreach (oSurfaceFieldData surfaceFieldValue in surfaceFieldValues)
                                    if (surfaceField.recId == surfaceFieldValue.surfaceFieldID)
                                    {
                                        lblCaptureNum.Text = surfaceFieldValue.surfaceFieldValueNum.ToString();
                                        break;
                                    }
                            }
                        }
                        break;
                    case pNums.FieldType.CaptureDecimal:
                        Label lblCaptureDecimal = null;
                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" +
                                                           parentSurfaceField) != null)
                                lblCaptureDecimal =
                                    (Label)
                                        pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName +
                                                                   "__" + parentSurfaceField);
                        }
                        else if (pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName) !=
                                 null)
                            lblCaptureDecimal =
                                (Label) pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName);

                        if (lblCaptureDecimal != null)
                        {
                            lblCaptureDecimal.Text = "";
                            // Same Sum rule as for numeric fields, but here the total keeps its
                            // fraction and is passed as text through utils.returnFormattedDecimal
                            // with false as its second argument.
                            if (surfaceField.actionType == (int)pNums.ActionType.Aggregation && surfaceField.action == actionSum.recId) //SUM normal
                            {
                                int sourceId;
                                sourceId = 0;
                                if (int.TryParse(surfaceField.actionValue, out sourceId))
                                {
                                    var sum = xData.GetSurfaceAggregationSum(sourceId,
                                        surfaceField.actionSource, _surfaceItem.recId);
                                    lblCaptureDecimal.Text = utils.returnFormattedDecimal(Convert.ToString(sum), false);
                                }
                            }
                            else
                            {
                                // The stored decimal column is formatted the same way as a summed
                                // total, so both branches produce the same style of text.
                                foreach (oSurfaceFieldData surfaceFieldValue in surfaceFieldValues)
                                    if (surfaceField.recId == surfaceFieldValue.surfaceFieldID)
                                    {
                                        lblCaptureDecimal.Text =
                                            utils.returnFormattedDecimal(Convert.ToString(surfaceFieldValue
                                                .surfaceFieldValueDecimal), false);
                                        break;
                                    }
                            }
                        }
                        break;
                    case pNums.FieldType.DropDown:
                        Label lblDropDown = null;

                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" +
                                                           parentSurfaceField) != null)
                                lblDropDown =
                                    (Label)
                                        pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName +
                                                                   "__" + parentSurfaceField);
                        }
                        else if (pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName) != null)
                            lblDropDown =
                                (Label) pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName);

                        if (lblDropDown != null)
                        {
                            lblDropDown.Text = "";
                            // The saved row of a drop-down holds a lookup ID, not text; the lookup
                            // record with that recId supplies what is shown.
                            foreach (oSurfaceFieldData surfaceFieldValue in surfaceFieldValues)
                                if (surfaceField.recId == surfaceFieldValue.surfaceFieldID)
                                {
                                    // One query per field. Only the first lookup record returned
                                    // is used, and an ID that matches no record leaves the label
                                    // blank.
                                    foreach (oSurfaceLookup lookupItem in
                                    xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup),
                                        "recId",
                                        (surfaceFieldValue.surfaceFieldLookupID.ToString()), "", "pal_"))
                                    {
                                        // With alternateView set and a non-empty customCode the
                                        // code is shown in place of the display text. The append
                                        // acts as a plain assignment, since the label was just
                                        // cleared and the loop breaks after one record.
                                        if (surfaceField.alternateView && lookupItem.customCode != "")
                                            lblDropDown.Text += lookupItem.customCode;
                                        else
                                            lblDropDown.Text += lookupItem.display;
                                        break;
                                    }
                                    break;
                                }
                        }
                        break;
                    case pNums.FieldType.MultiSelect:
                        Label lblMultiSelect = null;

                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" +
                                                           parentSurfaceField) != null)
                                lblMultiSelect =
                                    (Label)
                                        pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName +
                                                                   "__" + parentSurfaceField);
                        }
                        else if (pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName) != null)
                            lblMultiSelect =
                                (Label) pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName);

                        if (lblMultiSelect != null)
                        {
                            lblMultiSelect.Text = "";
                            // The outer break after the inner loops means only the first saved row
                            // of the field is used.
                            foreach (oSurfaceFieldData surfaceFieldValue in surfaceFieldValues)
                                if (surfaceField.recId == surfaceFieldValue.surfaceFieldID)
                                {
                                    // A multi-select stores its chosen lookup IDs as
                                    // comma-separated text, and each piece is queried on its own.
                                    // For "4,9" whose lookups display "Red" and "Blue" the label
                                    // reads "Red, Blue". An ID with no matching lookup adds
                                    // nothing, not even a separator.
                                    foreach (
                                        string
                                        lookUpSelect in surfaceFieldValue.surfaceFieldValueChar.ToString().Split(','))
                                        foreach (oSurfaceLookup lookupItem in
                                        xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId",
                                            lookUpSelect, "", "pal_"))
                                        {
                                            // A separator is added only once the label already
                                            // holds text, so the first item gets no leading comma.
                                            if (lblMultiSelect.Text != "")
                                                lblMultiSelect.Text += ", ";
                                            // Same alternateView rule as the drop-down, applied to
                                            // each selected item in turn.
                                            if (surfaceField.alternateView && lookupItem.customCode != "")
                                                lblMultiSelect.Text += lookupItem.customCode;
                                            else
                                                lblMultiSelect.Text += lookupItem.display;
                                        }

                                    break;
                                }
                        }
                        break;
                    case pNums.FieldType.CaptureDate:
                        Label lblCaptureDate = null;
                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" +
                                                           parentSurfaceField) != null)
                                lblCaptureDate =
                                    (Label)
                                        pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName +
                                                                   "__" + parentSurfaceField);
                        }
                        else if (pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName) !=
                                 null)
                            lblCaptureDate =
                                (Label) pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName);

                        if (lblCaptureDate != null)
                        {
                            lblCaptureDate.Text = "";
                            foreach (oSurfaceFieldData surfaceFieldValue in surfaceFieldValues)
                                if (surfaceField.recId == surfaceFieldValue.surfaceFieldID)
                                {
                                    // The custom format puts the zero-padded day first, then the
                                    // month, then a four-digit year; in .NET the "/" in a custom
                                    // format is replaced by the current culture's date separator.
                                    lblCaptureDate.Text = surfaceFieldValue.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                    break;
                                }
                        }
                        break;
                    case pNums.FieldType.TrueFalse:
                        Label lblTrueFalse = null;

                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" +
                                                           parentSurfaceField) != null)
                                lblTrueFalse =
                                    (Label)
                                        pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName +
                                                                   "__" + parentSurfaceField);
                        }
                        else if (pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName) != null)
                            lblTrueFalse =
                                (Label) pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName);

                        if (lblTrueFalse != null)
                        {
                            // Defaults to "No", so a field with no saved row and a saved false
                            // both read "No"; only a saved true gives "Yes".
                            lblTrueFalse.Text = "No";
                            foreach (oSurfaceFieldData surfaceFieldValue in surfaceFieldValues)
                                if (surfaceField.recId == surfaceFieldValue.surfaceFieldID)
                                {
                                    if (surfaceFieldValue.surfaceFieldValueBool)
                                        lblTrueFalse.Text = "Yes";
                                    break;
                                }
                        }
                        break;
                    case pNums.FieldType.SingleCheckbox:
                        Label lblCheckbox = null;
                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" +
                                                           parentSurfaceField) != null)
                                lblCheckbox =
                                    (Label)
                                        pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName +
                                                                   "__" + parentSurfaceField);
                        }
                        else if (pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName) !=
                                 null)
                            lblCheckbox = (Label) pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName);

                        if (lblCheckbox != null)
                        {
                            lblCheckbox.Text = "";
                            foreach (oSurfaceFieldData surfaceFieldValue in surfaceFieldValues)
                                if (surfaceField.recId == surfaceFieldValue.surfaceFieldID)
                                {
                                    // The saved lookup ID is turned into its display text. Unlike
                                    // the drop-down, alternateView and customCode are not
                                    // consulted, and only the first lookup record is used.
                                    foreach (oSurfaceLookup lookupItem in
                                    xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup),
                                        "recId",
                                        (surfaceFieldValue.surfaceFieldLookupID.ToString()), "", "pal_"))
                                    {
                                        lblCheckbox.Text = lookupItem.display;
                                        break;
                                    }

                                    break;
                                }
                        }
                        break;
                    case pNums.FieldType.MultiCheckbox:
                        Label lblMultiCheckbox = null;

                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" +
                                                           parentSurfaceField) != null)
                                lblMultiCheckbox =
                                    (Label)
                                        pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName +
                                                                   "__" + parentSurfaceField);
                        }
                        else if (pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName) !=
                                 null)
                            lblMultiCheckbox =
                                (Label) pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName);

                        if (lblMultiCheckbox != null)
                        {
                            lblMultiCheckbox.Text = "";
                            // Rows with empty text are skipped. This loop has no break, so if
                            // several non-empty rows match, each one overwrites the label and the
                            // last one read is shown.
                            foreach (oSurfaceFieldData surfaceFieldValue in surfaceFieldValues)
                                if (surfaceField.recId == surfaceFieldValue.surfaceFieldID &&
                                    surfaceFieldValue.surfaceFieldValueChar.ToString() != "")
                                {
                                    string resultLabel = "";
                                    // Items are separated by "~|~", and each may carry a "~R~"
                                    // part after its lookup ID. For example "12~R~extra~|~15"
                                    // splits into "12~R~extra" and "15", which give lookup IDs
                                    // "12" and "15".
                                    string[] checkedItems =
                                        surfaceFieldValue.surfaceFieldValueChar.Split(
                                            new[] {"~|~"},
                                            StringSplitOptions.None);

                                    for (int i = 0; i < checkedItems.Length; i++)
                                    {
                                        string _lookUpId = "";
                                        // Only the text before the first "~R~" is used as the ID;
                                        // whatever follows it is not shown.
                                        if (checkedItems[i].IndexOf("~R~") >= 0)
                                        {
                                            _lookUpId = checkedItems[i].Substring(0, checkedItems[i].IndexOf("~R~"));
                                        }
                                        else
                                            _lookUpId = checkedItems[i];

                                        // One query per checked item, using only the first lookup
                                        // returned and only its display text. An ID with no lookup
                                        // record is skipped without adding a separator.
                                        foreach (oSurfaceLookup lookupItem in
                                        xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup),
                                            "recId", _lookUpId, "", "pal_"))
                                        {
                                            if (resultLabel != "")
                                                resultLabel += ", " + lookupItem.display;
                                            else
                                                resultLabel = lookupItem.display;
                                            break;
                                        }
                                    }

                                    // The collected list is written in one assignment, replacing
                                    // the cleared text.
                                    lblMultiCheckbox.Text = resultLabel;
                                }
                        }
                        break;
                    case pNums.FieldType.Calculated:
                        Label lblCalculated = null;

                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" +
                                                           parentSurfaceField) != null)
                                lblCalculated =
                                    (Label)
                                        pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName +
                                                                   "__" + parentSurfaceField);
                        }
                        else if (pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName) !=
                                 null)
                            lblCalculated =
                                (Label) pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName);

                        if (lblCalculated != null)
                        {
                            lblCalculated.Text = "";
                            // A Lookup calculation takes its input from another field of this
                            // surface, named by actionSource, and hands that value to
                            // CalculateLookup; the string it returns becomes the label text.
                            if (surfaceField.actionType == (int)pNums.ActionType.Calculation && surfaceField.action == actionLookup.recId)
                            {
                                decimal sourceValue;
                                sourceValue = 0;
                                bool valueFound = false;

                                // Only fields of this surface are searched. If the source field is
                                // not among them, or has no saved row, valueFound stays false and
                                // the label stays blank.
                                foreach (oSurfaceField lkupSurfaceField in surfaceFields)
                                {
                                    if (lkupSurfaceField.recId == surfaceField.actionSource)
                                    {
                                        foreach (oSurfaceFieldData surfaceFieldValue in surfaceFieldValues)
                                            if (lkupSurfaceField.recId == surfaceFieldValue.surfaceFieldID)
                                            {
                                                // A numeric source is turned into text and parsed
                                                // back into a decimal.
                                                if (lkupSurfaceField.surfaceFieldTypeId == (int) pNums.FieldType.CaptureNumeric)
                                                {
                                                    valueFound = decimal.TryParse(surfaceFieldValue.surfaceFieldValueNum.ToString(), out sourceValue);
                                                    break;
                                                }
                                                if (lkupSurfaceField.surfaceFieldTypeId == (int) pNums.FieldType.CaptureDecimal)
                                                {
                                                    // A decimal source is used as stored, with no
                                                    // parsing, and always counts as found.
                                                    valueFound = true;
                                                    sourceValue = surfaceFieldValue.surfaceFieldValueDecimal;
                                                    break;
                                                }
                                                // Any other source type is parsed from its character
                                                // value. Text that does not parse as a decimal
                                                // leaves valueFound false, and nothing is shown.
                                                valueFound =
                                                    decimal.TryParse(surfaceFieldValue.surfaceFieldValueChar,
                                                        out sourceValue);
                                                break;
                                            }

                                        // Stops after the source field is reached, whether or not
                                        // a saved value was found for it.
                                        break;
                                    }
                                }
                                // valueFound only records whether a usable input was found. The
                                // label stays empty unless it is true.
                                if (valueFound)
                                    lblCalculated.Text = CalculateLookup(surfaceField, sourceValue);
                            }
                            else if (surfaceField.actionType == (int)pNums.ActionType.Aggregation && surfaceField.action == actionSum.recId)
                            {
                                // A Sum on a calculated field works as it does for decimal capture
                                // fields, with the total formatted through
                                // utils.returnFormattedDecimal.
                                int sourceId = 0;
                                if (int.TryParse(surfaceField.actionValue, out sourceId))
                                {
                                    var sum = xData.GetSurfaceAggregationSum(sourceId,
                                        surfaceField.actionSource, _surfaceItem.recId);
                                    lblCalculated.Text = utils.returnFormattedDecimal(sum.ToString(), false);
                                }
                            }
                            else
                            {
                                // When the field has neither a Lookup nor a Sum action, its own
                                // saved row is shown, and only the first matching row is used.
                                foreach (oSurfaceFieldData surfaceFieldValue in surfaceFieldValues)
                                    if (surfaceField.recId == surfaceFieldValue.surfaceFieldID)
                                    {
                                        // A Divide result is shown as the encoded character value;
                                        // any other calculated field shows its decimal column
                                        // formatted like a decimal capture.
                                        if (surfaceField.actionType == (int)pNums.ActionType.Calculation && surfaceField.action == actionDivide.recId)
                                            lblCalculated.Text = HttpUtility.HtmlEncode(surfaceFieldValue.surfaceFieldValueChar);
                                        else
                                            lblCalculated.Text =
                                                utils.returnFormattedDecimal(Convert.ToString(surfaceFieldValue
                                                    .surfaceFieldValueDecimal), false);
                                        break;
                                    }
                            }
                        }
                        break;
                    case pNums.FieldType.SortOrder:
                        Label lblSortOrder = null;

                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" +
                                                           parentSurfaceField) != null)
                                lblSortOrder =
                                    (Label)
                                        pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName +
                                                                   "__" + parentSurfaceField);
                        }
                        else if (pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName) !=
                                 null)
                            lblSortOrder =
                                (Label) pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName);

                        if (lblSortOrder != null)
                        {
                            lblSortOrder.Text = "";
                            foreach (oSurfaceFieldData surfaceFieldValue in surfaceFieldValues)
                                if (surfaceField.recId == surfaceFieldValue.surfaceFieldID)
                                {
                                    // The sort order is shown as encoded text from the character
                                    // column.
                                    lblSortOrder.Text = HttpUtility.HtmlEncode(surfaceFieldValue.surfaceFieldValueChar);
                                    break;
                                }
                        }
                        break;
                    case pNums.FieldType.Image:
                        Label lblImage = null;

                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" +
                                                           parentSurfaceField) != null)
                                lblImage =
                                    (Label)
                                        pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName +
                                                                   "__" + parentSurfaceField);
                        }
                        else if (pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName) !=
                                 null)
                            lblImage = (Label) pnlSurfaceView.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName);

                        if (lblImage != null)
                        {
                            lblImage.Text = "";
                            foreach (oSurfaceFieldData surfaceFieldValue in surfaceFieldValues)
                                if (surfaceField.recId == surfaceFieldValue.surfaceFieldID)
                                {
                                    // The label receives raw HTML: a 350-pixel-high box holding an
                                    // img whose src is "/upload/surface/" plus the encoded stored
                                    // file name, so a stored "a.png" gives src
                                    // "/upload/surface/a.png". The img ID is "imgC" + colNum + the
                                    // field name.
                                    lblImage.Text = "<div style=\"height:350px;\"><img ID=\"imgC" + colNum +
                                                    surfaceField.surfaceFieldName + "\" src=\"/upload/surface/" +
                                                    HttpUtility.HtmlEncode(surfaceFieldValue.surfaceFieldValueChar) +
                                                    "\" class=\"img-responsive img-center\" style=\"max-height:350px;\"></div>";
                                    break;
                                }
                        }
                        break;
                }
            }
        }
        catch (Exception err)
        {
            // Any failure, including a failed Label cast, goes to the exception handler with the
            // session's user. Labels written before the failure keep their new text.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
            // Passing false does not end the response at once, so the redirect is queued and the
            // rest of the request still runs instead of the thread being aborted.
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Fills the label of each content-type field with the HTML of the content record named by that
    /// field's contentId.
    /// </summary>
    private void PopulateSurfaceFormContentType(int _surfaceId)
    {
        try
        {
            // The query filters on three columns, surfaceId, isActive and surfaceFieldTypeId, so
            // only active content-type fields of this surface are returned, ordered by sequence.
            foreach (oSurfaceField field in
            xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                "surfaceId,isActive,surfaceFieldTypeId",
                _surfaceId + ",1," + (int) pNums.FieldType.ContentType, "sequence", "pal_"))
                if (field.surfaceFieldTypeId != (int) pNums.FieldType.Heading ||
                    field.surfaceFieldTypeId != (int) pNums.FieldType.FreeText)
                {
                    var fieldType = (pNums.FieldType) Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId);

                    // The type ID is checked again after being turned into the enum, and only
                    // ContentType fields are handled.
                    if (fieldType == pNums.FieldType.ContentType)
                    {
                        // These labels use the "lblv" prefix with no column number or parent
                        // suffix, so there is one label per field name.
                        var fldControl =
                            (Label) pnlSurfaceView.FindControl("lblv" + field.surfaceFieldName);
                        if (fldControl != null)
                        {
                            // contentHTML is assigned without encoding, so stored markup renders
                            // as HTML. If several records match, the last one read wins; if none
                            // match, the label keeps its existing text.
                            foreach (
                            oContent content in
                            xData.GetTypedByCriteriaSpecific("recId", typeof(oContent), "recId",
                                field.contentId.ToString(), "", "pal_"))
                                fldControl.Text = content.contentHTML;
                        }
                    }
                }
        }
        catch (Exception err)
        {
            // Failures are handled as in the compare view: reported with the session's user, then
            // a redirect that does not end the response at once.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
