/*
 * Fills the read-only labels of a side-by-side compare view with the stored values of one surface
 * item. It loads the item's active field definitions in sequence order and every stored field
 * value for that item. It then picks out the configured Divide, Lookup, Lookup Field and Sum
 * actions. For each field it finds the label for the given column and writes a formatted value
 * into it. Depending on the field's configured action, that value is the stored one, a lookup
 * display text, a stored-procedure result or an aggregated sum. Labels are only located by ID and
 * filled, never created, so they must already exist in pnlSurfaceForm before this runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Telerik.Web.UI;
using System.Reflection;
using pNums = framework_business.pNums;
using fLib = framework_library;
using fBus = framework_business;

public partial class controls_surface_custom_ExaminationDocumentPack_InternalMod_form : fBus.ISurfaceBase
{
    /// <summary>
    /// Writes one item's values into the labels of column colNum. Each label ID is "lblC_" + colNum
    /// + field name, with "__" + parentSurfaceField appended when a parent is given. For example,
    /// colNum 2, field "Weight" and parent "Group" give "lblC_2Weight__Group", and with no parent
    /// they give "lblC_2Weight". Fields whose label is not found are skipped without error, so
    /// calling this for a column that has no labels changes nothing.
    /// </summary>
    private void PopulateSurfaceCompareView(oSurfaceItem _surfaceItem, int colNum, string parentSurfaceField = "")
    {
        // Any exception while loading data or filling labels goes to the catch block below. Labels
        // filled before the failure keep their new text and later ones keep their old text.
        try
        {
            // get list of surface field
            ArrayList surfaceFieldCol = fBus.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId + ",1", "sequence");

            // get list of surface field data
            ArrayList surfaceFieldDataCol = fBus.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId, "recId");

            // get action list
            oSurfaceAction divideAction = new oSurfaceAction();
            // Empty action objects stand in when a matching action is not configured. This keeps
            // the later recId comparisons from dereferencing null. Whether such a comparison then
            // matches depends on that object's default recId.
            oSurfaceAction lookupAction = new oSurfaceAction();
            oSurfaceAction lookupFieldAction = new oSurfaceAction();
            oSurfaceAction sumAction = new oSurfaceAction();

            // Scans every surface action. If two actions share a type and name, the later one in
            // the collection overwrites the earlier, so only one of each kind is used.
            foreach (oSurfaceAction action in fBus.xData.GetTypedCollection("recId", typeof(oSurfaceAction), ""))
            {
                // Divide, Lookup and Lookup Field are looked for only among Calculate actions, and
                // Sum only among Aggregate actions. An action with the right name but the other
                // type is ignored.
                if (action.actionType == (int)pNums.SurfaceActionType.Calculate)
                {
                    if (action.action == "Divide") divideAction = action;
                    else if (action.action == "Lookup") lookupAction = action;
                    else if (action.action == "Lookup Field") lookupFieldAction = action;
                }
                else if (action.actionType == (int)pNums.SurfaceActionType.Aggregate)
                {
                    if (action.action == "Sum") sumAction = action;
                }
            }

            // Fields come in the order of the "sequence" argument passed to the query, and each
            // one is handled independently of the others.
            foreach (oSurfaceField surfaceField in surfaceFieldCol)
            {
                // Tab fields are only layout groupings here and have no value label, so they are
                // passed over before the type switch.
                if (surfaceField.surfaceFieldTypeId == (int)pNums.FieldType.Tab) continue;

                // populate the fields based on columns

                switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), surfaceField.surfaceFieldTypeId))
                {
                    // These field types are left untouched in the compare view: no label is looked
                    // up and no text is written for them.
                    case pNums.FieldType.Address:
                    case pNums.FieldType.AddressCompany:
                    case pNums.FieldType.AddressPerson:
                    case pNums.FieldType.AddressPersonOverseas:
                    case pNums.FieldType.ApprovedAddressList:
                    case pNums.FieldType.ApprovedIndividualDCList:
                    case pNums.FieldType.InputGauge:
                    case pNums.FieldType.Lookup:
                    case pNums.FieldType.LookupCrossSurface:
                    case pNums.FieldType.Signature:
                        // no neeed to setup for these
                        break;

                    // Char fields show either a value computed by the Lookup Field action or the
                    // stored text value of the item.
                    case pNums.FieldType.Char:
                        // render label
                        Label lblChar = null;
                        // A non-empty parentSurfaceField selects the suffixed label ID, used when
                        // the same field name appears under more than one parent in the column.
                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                lblChar = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                        }
                        else
                        {
                            if (pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName) != null)
                                lblChar = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName);
                        }

                        // The FindControl result is null when the label does not exist, so the
                        // whole case is skipped for this field.
                        if (lblChar != null)
                        {
                            // Cleared first so a stale value from an earlier fill never survives
                            // when no data or lookup result is found.
                            lblChar.Text = "";

                            // Both the action type and the action recId must match. A field
                            // pointing at the Lookup Field action id under another action type
                            // falls through to the stored value.
                            if (surfaceField.actionType == (int)pNums.SurfaceActionType.Calculate && surfaceField.action == lookupFieldAction.recId)
                            {
                                List<fLib.oDynamicParam> dynamicParams = new List<fLib.oDynamicParam>();

                                // The procedure receives the field id and the item id as named
                                // parameters, built as a list in this order.
                                fLib.oDynamicParam paramSurfaceField = new fLib.oDynamicParam();
                                paramSurfaceField.paramDisplayName = "surfaceFieldId";
                                paramSurfaceField.paramObject = surfaceField.recId;
                                dynamicParams.Add(paramSurfaceField);

                                fLib.oDynamicParam paramSurfaceItem = new fLib.oDynamicParam();
                                paramSurfaceItem.paramDisplayName = "surfaceItemId";
                                paramSurfaceItem.paramObject = _surfaceItem.recId;
                                dynamicParams.Add(paramSurfaceItem);

                                // Runs sp_GetSurfaceActionLookupFieldValue for this field and
                                // item. Only the first column of the first returned row is used
                                // below.
                                DataTable dataTableLookupFieldValue = fBus.xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", dynamicParams);

                                // A null table or one with no rows leaves the label empty instead
                                // of throwing.
                                if (dataTableLookupFieldValue != null && dataTableLookupFieldValue.Rows.Count > 0)
                                {
                                    lblChar.Text = HttpUtility.HtmlEncode(dataTableLookupFieldValue.Rows[0][0].ToString());
                                }
                                else
                                {
                                    lblChar.Text = ""; ;
                                }
                            }
                            else
                            {
                                // Takes the first stored value record whose surfaceFieldID equals
                                // this field's recId. If no record matches, the label stays empty.
                                foreach (oSurfaceFieldData surfaceFieldData in surfaceFieldDataCol)
                                {
                                    if (surfaceField.recId == surfaceFieldData.surfaceFieldID)
                                    {
                                        // Label.Text is written to the page without encoding, so
                                        // stored text is HTML-encoded here to display literally.
                                        lblChar.Text = HttpUtility.HtmlEncode(surfaceFieldData.surfaceFieldValueChar);
                                        break;
                                    }
                                }
                            }
                        }
                        break;

                    // DCDetail fields show their stored text value, encoded the same way as Char,
                    // with no action handling.
                    case pNums.FieldType.DCDetail:
                        // render label
                        Label lblText = null;
                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                lblText = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                        }
                        else
                        {
                            if (pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName) != null)
                                lblText = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName);
                        }

                        if (lblText != null)
                        {
                            lblText.Text = "";

                            foreach (oSurfaceFieldData surfaceFieldData in surfaceFieldDataCol)
                            {
                                if (surfaceField.recId == surfaceFieldData.surfaceFieldID)
                                {
                                    lblText.Text = HttpUtility.HtmlEncode(surfaceFieldData.surfaceFieldValueChar);
                                    break;
                                }
                            }
                        }
                        break;

                    // Number fields show either a Sum aggregate or the stored integer value.
                    case pNums.FieldType.Number:
                        // render label
                        Label lblNumber = null;
                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                lblNumber = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                        }
                        else
                        {
                            if (pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName) != null)
                                lblNumber = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName);
                        }

                        if (lblNumber != null)
                        {
                            lblNumber.Text = "";

                            // A Sum aggregate replaces the stored value entirely, so any value
                            // saved on this item for the field is not shown.
                            if (surfaceField.actionType == (int)pNums.SurfaceActionType.Aggregate && surfaceField.action == sumAction.recId)
                            {
                                int aggregationSurfaceId = 0;
                                // actionValue holds the id of the surface to aggregate over. If it
                                // does not parse as an int, for example when it is empty, the
                                // label stays empty.
                                if (int.TryParse(surfaceField.actionValue, out aggregationSurfaceId))
                                {
                                    decimal sum = fBus.xData.GetSurfaceAggregationSum(aggregationSurfaceId, surfaceField.actionSource, _surfaceItem.recId, false);

                                    // Math.Floor rounds the sum toward negative infinity before
                                    // display. A sum of 12.7 shows "12" and a sum of -1.5 shows
                                    // "-2".
                                    lblNumber.Text = System.Math.Floor(sum).ToString();
                                }
                            }
                            else
                            {
                                foreach (oSurfaceFieldData surfaceFieldData in surfaceFieldDataCol)
                                {
                                    if (surfaceField.recId == surfaceFieldData.surfaceFieldID)
                                    {
                                        // The stored numeric value is shown through plain
                                        // ToString, with no decimal formatting.
                                        lblNumber.Text = surfaceFieldData.surfaceFieldValueNum.ToString();
                                        break;
                                    }
                                }
                            }
                        }
                        break;

                    // Decimal fields follow the same Sum-or-stored choice as Number, but both
                    // paths go through returnFormattedDecimal instead of flooring.
                    case pNums.FieldType.Decimal:
                        // render label
                        Label lblDecimal = null;
                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                lblDecimal = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                        }
                        else
                        {
                            if (pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName) != null)
                                lblDecimal = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName);
                        }

                        if (lblDecimal != null)
                        {
                            lblDecimal.Text = "";
                            if (surfaceField.actionType == (int)pNums.SurfaceActionType.Aggregate && surfaceField.action == sumAction.recId)
                            {
                                int aggregationSurfaceId = 0;
                                if (int.TryParse(surfaceField.actionValue, out aggregationSurfaceId))
                                {
                                    decimal sum = fBus.xData.GetSurfaceAggregationSum(aggregationSurfaceId, surfaceField.actionSource, _surfaceItem.recId, false);
                                    // The sum is turned into a string first because
                                    // returnFormattedDecimal takes a string argument.
                                    lblDecimal.Text = fLib.utils.returnFormattedDecimal(Convert.ToString(sum), false);
                                }
                            }
                            else
                            {
                                foreach (oSurfaceFieldData surfaceFieldData in surfaceFieldDataCol)
                                {
                                    if (surfaceField.recId == surfaceFieldData.surfaceFieldID)
                                    {
                                        lblDecimal.Text = fLib.utils.returnFormattedDecimal(Convert.ToString(surfaceFieldData.surfaceFieldValueDecimal), false);
                                        break;
                                    }
                                }
                            }
                        }
                        break;

                    // Money fields have four paths. A Lookup action computes from another field's
                    // value, and a Sum action aggregates. A Divide action shows the stored text.
                    // Any other field shows the stored decimal, formatted.
                    case pNums.FieldType.Money:
                        // render label
                        Label lblMoney = null;
                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                lblMoney = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                        }
                        else
                        {
                            if (pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName) != null)
                                lblMoney = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName);
                        }

                        if (lblMoney != null)
                        {
                            lblMoney.Text = "";

                            // For the Lookup action, actionSource holds the recId of another field
                            // on the same surface, whose value for this item feeds
                            // CalculateLookup.
                            if (surfaceField.actionType == (int)pNums.SurfaceActionType.Calculate && surfaceField.action == lookupAction.recId)
                            {
                                decimal lookupSourceValue = 0;
                                bool hasLookupSourceValue = false;

                                // Searches the already-loaded field definitions for the source
                                // field instead of querying again. If no definition matches,
                                // nothing is computed and the label stays empty.
                                foreach (oSurfaceField sourceField in surfaceFieldCol)
                                {
                                    if (sourceField.recId == surfaceField.actionSource)
                                    {
                                        foreach (oSurfaceFieldData surfaceFieldData in surfaceFieldDataCol)
                                        {
                                            if (sourceField.recId == surfaceFieldData.surfaceFieldID)
                                            {
                                                // A Number source is converted through its string
                                                // form and parsed as decimal. The parse's result
                                                // decides whether a value is available.
                                                if (sourceField.surfaceFieldTypeId == (int)pNums.FieldType.Number)
                                                {
                                                    hasLookupSourceValue = decimal.TryParse(surfaceFieldData.surfaceFieldValueNum.ToString(), out lookupSourceValue);
                                                }
                                                else if (sourceField.surfaceFieldTypeId == (int)pNums.FieldType.Decimal)
                                                {
                                                    // A Decimal source is used directly and always
                                                    // counts as having a value once its data record is
                                                    // found.
                                                    hasLookupSourceValue = true;
                                                    lookupSourceValue = surfaceFieldData.surfaceFieldValueDecimal;
                                                }
                                                else
                                                {
                                                    // Any other source type is parsed from its text
                                                    // value. Text such as "abc" or an empty string makes
                                                    // TryParse return false, so no lookup is done.
                                                    hasLookupSourceValue = decimal.TryParse(surfaceFieldData.surfaceFieldValueChar, out lookupSourceValue);
                                                }
                                                // Stops at the first data record of the source
                                                // field, so later records for the same field are
                                                // never read.
                                                break;
                                            }
                                        }
                                        // Leaves the field search once the source field is found,
                                        // whether or not it had a data record.
                                        break;
                                    }
                                }

                                // CalculateLookup's string result is used only when a source value
                                // was obtained. Otherwise the label keeps the empty text set
                                // above.
                                if (hasLookupSourceValue)
                                    lblMoney.Text = CalculateLookup(surfaceField, lookupSourceValue);
                            }
                            else if (surfaceField.actionType == (int)pNums.SurfaceActionType.Aggregate && surfaceField.action == sumAction.recId)
                            {
                                // Same Sum handling as the Decimal case. An actionValue that does
                                // not parse leaves the label empty.
                                int aggregationSurfaceId = 0;
                                if (int.TryParse(surfaceField.actionValue, out aggregationSurfaceId))
                                {
                                    decimal sum = fBus.xData.GetSurfaceAggregationSum(aggregationSurfaceId, surfaceField.actionSource, _surfaceItem.recId, false);
                                    lblMoney.Text = fLib.utils.returnFormattedDecimal(sum.ToString(), false);
                                }
                            }
                            else
                            {
                                foreach (oSurfaceFieldData surfaceFieldData in surfaceFieldDataCol)
                                {
                                    if (surfaceField.recId == surfaceFieldData.surfaceFieldID)
                                    {
                                        // A Divide field's result is shown from the stored text
                                        // value, HTML-encoded, instead of from the decimal column
                                        // used by other Money fields.
                                        if (surfaceField.actionType == (int)pNums.SurfaceActionType.Calculate && surfaceField.action == divideAction.recId)
                                            lblMoney.Text = HttpUtility.HtmlEncode(surfaceFieldData.surfaceFieldValueChar);
                                        else
                                            lblMoney.Text = fLib.utils.returnFormattedDecimal(Convert.ToString(surfaceFieldData.surfaceFieldValueDecimal), false);
                                        break;
                                    }
                                }
                            }
                        }
                        break;

                    // Picklist fields store a lookup id, and the label shows the matching lookup
                    // entry's display text or custom code.
                    case pNums.FieldType.Picklist:
                        // render label
                        Label lblPicklist = null;
                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                lblPicklist = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                        }
                        else
                        {
                            if (pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName) != null)
                                lblPicklist = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName);
                        }

                        if (lblPicklist != null)
                        {
                            lblPicklist.Text = "";

                            foreach (oSurfaceFieldData surfaceFieldData in surfaceFieldDataCol)
                            {
                                if (surfaceField.recId == surfaceFieldData.surfaceFieldID)
                                {
                                    // Queries lookups whose recId equals the stored lookup id.
                                    // Only the first returned entry is used, because of the break
                                    // below.
                                    foreach (oSurfaceLookup lookup in
                                        fBus.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", surfaceFieldData.surfaceFieldLookupID.ToString(), ""))
                                    {
                                        // With alternateView on, the custom code is shown, but
                                        // only when it is non-empty. Otherwise the display text is
                                        // used as a fallback.
                                        if (surfaceField.alternateView == true && lookup.customCode != "")
                                            lblPicklist.Text += lookup.customCode;
                                        else
                                            lblPicklist.Text += lookup.display;
                                        break;
                                    }
                                    break;
                                }
                            }
                        }
                        break;

                    // Multi-select picklists store several lookup ids in the text value, and the
                    // label joins their texts with ", ".
                    case pNums.FieldType.MultiSelectPicklist:
                        // render label
                        Label lblMultiPicklist = null;
                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                lblMultiPicklist = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                        }
                        else
                        {
                            if (pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName) != null)
                                lblMultiPicklist = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName);
                        }

                        if (lblMultiPicklist != null)
                        {
                            lblMultiPicklist.Text = "";

                            foreach (oSurfaceFieldData surfaceFieldData in surfaceFieldDataCol)
                            {
                                if (surfaceField.recId == surfaceFieldData.surfaceFieldID)
                                {
                                    // The stored text is split on commas. For example, "3,7"
                                    // becomes the ids "3" and "7", each looked up separately.
                                    string[] multiIdRecord = surfaceFieldData.surfaceFieldValueChar.ToString().Split(',');
                                    foreach (string recId in multiIdRecord)
                                    {
                                        // Runs one query per id. Every entry it returns is
                                        // appended, and an id that matches nothing adds nothing.
                                        foreach (oSurfaceLookup lookup in
                                            fBus.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", recId, ""))
                                        {
                                            // A separator goes in only once the label has text, so
                                            // "3,7" with displays A and B gives "A, B" with no
                                            // leading comma.
                                            if (lblMultiPicklist.Text != "")
                                                lblMultiPicklist.Text += ", ";

                                            // The same customCode-or-display choice as the single
                                            // Picklist applies to each selected entry.
                                            if (surfaceField.alternateView == true && lookup.customCode != "")
                                                lblMultiPicklist.Text += lookup.customCode;
                                            else
                                                lblMultiPicklist.Text += lookup.display;
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                        break;

                    // Checkbox lists store the checked entries in one text value, and the label
                    // shows their display texts joined with ", ".
                    case pNums.FieldType.CheckboxList:
                        // render label
                        Label lblCheckboxList = null;
                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                lblCheckboxList = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                        }
                        else
                        {
                            if (pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName) != null)
                                lblCheckboxList = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName);
                        }

                        if (lblCheckboxList != null)
                        {
                            lblCheckboxList.Text = "";

                            foreach (oSurfaceFieldData surfaceFieldData in surfaceFieldDataCol)
                            {
                                // Records with an empty text value are skipped, so an unchecked
                                // list leaves the label empty.
                                if (surfaceField.recId == surfaceFieldData.surfaceFieldID && surfaceFieldData.surfaceFieldValueChar.ToString() != "")
                                {
                                    string checkedItems = "";
                                    // Entries are separated by "~|~". For example, "12~R~x~|~15"
                                    // splits into "12~R~x" and "15".
                                    foreach (string checkedItem in surfaceFieldData.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None))
                                    {
                                        string lookupId = "";
                                        // When an entry contains "~R~", only the part before it is
                                        // the lookup id, so "12~R~x" yields "12" and the remainder
                                        // is ignored here.
                                        if (checkedItem.IndexOf("~R~") >= 0)
                                            lookupId = checkedItem.Substring(0, checkedItem.IndexOf("~R~"));
                                        else
                                            lookupId = checkedItem;

                                        foreach (oSurfaceLookup lookup in
                                            fBus.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", lookupId, ""))
                                        {
                                            // The first found display starts the list and later
                                            // ones are appended after ", ". Ids with no matching
                                            // lookup are skipped.
                                            if (checkedItems == "")
                                                checkedItems = lookup.display;
                                            else
                                                checkedItems = checkedItems + ", " + lookup.display;
                                            break;
                                        }
                                    }
                                    // There is no break after this assignment, so if several
                                    // records match the field, the last non-empty one decides the
                                    // label.
                                    lblCheckboxList.Text = checkedItems;
                                }
                            }
                        }
                        break;

                    // Date fields show the stored date of the first matching record.
                    case pNums.FieldType.Date:
                        // render label
                        Label lblDate = null;
                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                lblDate = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                        }
                        else
                        {
                            if (pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName) != null)
                                lblDate = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName);
                        }

                        if (lblDate != null)
                        {
                            lblDate.Text = "";
                            foreach (oSurfaceFieldData surfaceFieldData in surfaceFieldDataCol)
                            {
                                if (surfaceField.recId == surfaceFieldData.surfaceFieldID)
                                {
                                    // The custom format gives a two-digit day, a two-digit month
                                    // and a four-digit year. In .NET the "/" in a custom format is
                                    // replaced by the current culture's date separator.
                                    lblDate.Text = surfaceFieldData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                    break;
                                }
                            }
                        }
                        break;

                    // Checkbox fields show "Yes" or "No" instead of the raw boolean.
                    case pNums.FieldType.Checkbox:
                        // render label
                        Label lblCheckbox = null;
                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                lblCheckbox = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                        }
                        else
                        {
                            if (pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName) != null)
                                lblCheckbox = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName);
                        }

                        if (lblCheckbox != null)
                        {
                            // "No" is the default, so a field with no stored record also shows
                            // "No".
                            lblCheckbox.Text = "No";

                            foreach (oSurfaceFieldData surfaceFieldData in surfaceFieldDataCol)
                            {
                                if (surfaceField.recId == surfaceFieldData.surfaceFieldID)
                                {
                                    // Only the first matching record is checked, and only a true
                                    // value changes the label to "Yes".
                                    if (surfaceFieldData.surfaceFieldValueBool == true)
                                        lblCheckbox.Text = "Yes";
                                    break;
                                }
                            }
                        }
                        break;

                    // Yes/No radio fields store a lookup id like Picklist, but always show the
                    // lookup's display text and ignore alternateView.
                    case pNums.FieldType.RadioYesNo:
                        // render label
                        Label lblPicklistYesNo = null;
                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                lblPicklistYesNo = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                        }
                        else
                        {
                            if (pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName) != null)
                                lblPicklistYesNo = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName);
                        }

                        if (lblPicklistYesNo != null)
                        {
                            lblPicklistYesNo.Text = "";

                            foreach (oSurfaceFieldData surfaceFieldData in surfaceFieldDataCol)
                            {
                                if (surfaceField.recId == surfaceFieldData.surfaceFieldID)
                                {
                                    foreach (oSurfaceLookup lookup in
                                        fBus.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", surfaceFieldData.surfaceFieldLookupID.ToString(), ""))
                                    {
                                        // Takes the first returned lookup entry. If the id matches
                                        // nothing, the label stays empty.
                                        lblPicklistYesNo.Text = lookup.display;
                                        break;
                                    }
                                    break;
                                }
                            }
                        }
                        break;

                    // Image fields put raw HTML into the label, which renders it as markup,
                    // showing an image inside a container 550 pixels high.
                    case pNums.FieldType.ImageLink:
                        // render label
                        Label lblImgUrl = null;
                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" + parentSurfaceField) != null)
                                lblImgUrl = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName + "__" + parentSurfaceField);
                        }
                        else
                        {
                            if (pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName) != null)
                                lblImgUrl = (Label)pnlSurfaceForm.FindControl("lblC_" + colNum + surfaceField.surfaceFieldName);
                        }

                        if (lblImgUrl != null)
                        {
                            lblImgUrl.Text = "";

                            foreach (oSurfaceFieldData surfaceFieldData in surfaceFieldDataCol)
                            {
                                if (surfaceField.recId == surfaceFieldData.surfaceFieldID)
                                {
                                    // An empty stored value shows the placeholder image instead of
                                    // an upload path.
                                    if (surfaceFieldData.surfaceFieldValueChar != string.Empty)
                                    {    
                                        // The stored file name is attribute-encoded and appended
                                        // to "/upload/surface/". The img id is "imgC" + colNum +
                                        // field name, with no parent suffix.
                                        lblImgUrl.Text = "<div style=\"height:550px;\"><img ID=\"imgC" + colNum + surfaceField.surfaceFieldName + "\" src=\"/upload/surface/" + HttpUtility.HtmlAttributeEncode(surfaceFieldData.surfaceFieldValueChar) + "\" class=\"img-responsive img-rounded img-center\" style=\"max-height:550px;\"></div>";
                                    }
                                    else
                                    {
                                        // The same container and id are used with the placeholder
                                        // image, so the layout height does not change when no
                                        // image is stored.
                                        lblImgUrl.Text = "<div style=\"height:550px;\"><img ID=\"imgC" + colNum + surfaceField.surfaceFieldName + "\" src=\"/images/placeholder.png\" class=\"img-responsive img-rounded img-center\" style=\"max-height:550px;\"></div>"; 
                                    }
                                    break;
                                }
                            }
                        }
                        break;

                    // Field types not named in any case above are ignored and their labels, if
                    // any, keep their current text.
                    default:
                        break;
                }
            }
        }
        catch (Exception ex)
        {
            // Logs the failure with this method's name and the current session user before
            // redirecting.
            fLib.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            // Passing false to Response.Redirect does not end the response with a thread abort, so
            // the rest of the page lifecycle still runs after the redirect is set.
            Response.Redirect("/error", false);
        }
    }
}
