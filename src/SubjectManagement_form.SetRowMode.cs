/*
 * Switches one repeater row of a surface grid between edit mode and display mode, and collects
 * that row's field values. It first sets the header captions and the row's own buttons through the
 * noShow CSS class, then hides or restores the Edit, Remove and View buttons on the repeater's
 * other rows. It then loads the surface's field definitions and this item's stored values. In edit
 * mode each field's input controls are filled from the first stored value; in display mode the
 * inputs are read back into a value object and the display labels are written. Each field adds at
 * most one value object to the caller's surfaceData list, and any exception is logged before the
 * response redirects to the error page.
 */
using System;
using System.Collections;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Collections.Generic;
using System.Reflection;
using System.Globalization;
using System.Web;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;

using framework_library;
using framework_business;

public partial class controls_surface_custom_SubjectManagement_form : ISurfaceBase
{
    /// <summary>
    /// editMode true shows the row's inputs, loaded from stored data; false reads the inputs back
    /// and shows labels. surfaceData gets one oSurfaceFieldData for each field that has stored data
    /// or is grid-active. In edit mode those objects keep their stored values; in display mode the
    /// handled field types carry the values read from the controls.
    /// </summary>
    private void SetRowMode(RepeaterItem repeaterItem, oSurfaceItem surfaceItem, bool editMode, ref ArrayList surfaceData)
    {
        // Every step runs inside this try, so any exception jumps straight to the catch, which
        // logs it and redirects. This includes a control cast to the wrong type or a lookup that
        // returns null and is then used. Work already done on the controls or on surfaceData stays
        // as it was.
        try
        {
            string surfaceItemId = surfaceItem.recId.ToString();
            // Field definitions for the item's surface. Each one drives one pass of the field loop
            // below, in the order this query returns them.
            ArrayList fieldList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceItem.surfaceId.ToString(), "sequence");
            // Stored values for this surface and item. The criteria names and values are paired by
            // position in two comma-joined strings, so surfaceId 4 and recId 17 give
            // "surfaceId,surfaceItemId" with "4,17".
            DataTable fieldData = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", surfaceItem.surfaceId + "," + surfaceItem.recId, "recId");
            oSetup setup = handler.ReturnSetup();
            DataTable source = new DataTable();
            // Clone copies the column schema with no rows. This gives source the same columns as
            // fieldData, so rows can be copied into it one field at a time.
            source = fieldData.Clone();

            // Reassigned for every field value to the row's "lbl" + field name label. It is the
            // same control later fetched as lblToSortData.
            Label lblData = null;

            // Row buttons: Edit, Save, Remove, Cancel, View
            LinkButton lnkEditButton = (LinkButton)repeaterItem.FindControl("lnkEdit");
            LinkButton lnkSaveRow = (LinkButton)repeaterItem.FindControl("lnkSaveRow");
            LinkButton lnkRemove = (LinkButton)repeaterItem.FindControl("lnkRemove");
            LinkButton lnkCancel = (LinkButton)repeaterItem.FindControl("lnkCancel");
            LinkButton lnkView = (LinkButton)repeaterItem.FindControl("lnkView");

            // The header cells are searched for inside the first child of the repeater's first
            // control. Either lookup can return null, so both are guarded before use.
            HtmlTableCell thEdit = (HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thEdit");
            HtmlTableCell thDelete = (HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thDelete");

            // Edit mode: the header captions and this row's buttons change to Save and Cancel. In
            // the else branch they return to Edit and Delete.
            if (editMode)
            {
                // The captions follow the buttons, because Save and Cancel take the place of Edit
                // and Delete in those columns.
                if (thEdit != null) thEdit.InnerText = "Save";
                if (thDelete != null) thDelete.InnerText = "Cancel";

                // Turn Off Edit Button, Remove Button, View Button
                if (lnkEditButton != null) lnkEditButton.AddCssClass("noShow");

                // Turn On Save Row Button and Cancel Row Button
                if (lnkSaveRow != null) lnkSaveRow.RemoveCssClass("noShow");
                // Remove is hidden and Cancel shown in its place, so the row offers only Save and
                // Cancel while editing.
                if (lnkRemove != null) lnkRemove.AddCssClass("noShow");
                if (lnkCancel != null) lnkCancel.RemoveCssClass("noShow");

                // View is hidden as well, so no other action can start from the row being edited.
                if(lnkView != null) lnkView.AddCssClass("noShow");
                
                // Only for setup code "STUD-1", the form-level buttons panel is hidden while a row
                // is edited. Calling Update on upButtons makes that update panel re-render, so the
                // change reaches the page during a partial postback.
                if (setup.code == "STUD-1")
                {
                    pnlFormButtons.Visible = false;
                    upButtons.Update();
                }
            }
            else
            {
                // Leaving edit mode restores the header captions that edit mode replaced.
                if (thEdit != null) thEdit.InnerText = "Edit";
                if (thDelete != null) thDelete.InnerText = "Delete";

                // Turn On Edit Button, Remove Button, View Button
                if (lnkEditButton != null) lnkEditButton.RemoveCssClass("noShow");

                // Turn Off Save Row Button and Cancel Row Button
                if (lnkSaveRow != null) lnkSaveRow.AddCssClass("noShow");
                // Remove and View come back and Save and Cancel go away, the exact reverse of the
                // edit branch.
                if (lnkRemove != null) lnkRemove.RemoveCssClass("noShow");
                if (lnkCancel != null) lnkCancel.AddCssClass("noShow");

                if (lnkView != null) lnkView.RemoveCssClass("noShow");

                // For the same setup code, the form buttons panel is shown again and its update
                // panel refreshed.
                if (setup.code == "STUD-1")
                {
                    pnlFormButtons.Visible = true;
                    upButtons.Update();
                }
            }
            //** Hide all other FORM buttons on EDIT
            foreach (RepeaterItem row in ((Repeater)repeaterItem.Parent).Items)
            {
                // Every other row in the same repeater loses its Edit, Remove and View buttons
                // while this row is in edit mode, so no second row can be opened or removed from
                // there. Leaving edit mode restores them. Those rows' Save and Cancel buttons are
                // not touched.
                if (row != repeaterItem)
                {
                    LinkButton otherRowEditBtn = (LinkButton)row.FindControl("lnkEdit");
                    LinkButton otherRowRemoveBtn = (LinkButton)row.FindControl("lnkRemove");
                    LinkButton otherRowViewBtn = (LinkButton)row.FindControl("lnkView");

                    if (editMode)
                    {
                        // Turn Off Edit Button, Remove Button, View Button
                        if (otherRowEditBtn != null) otherRowEditBtn.AddCssClass("noShow");
                        if (otherRowRemoveBtn != null) otherRowRemoveBtn.AddCssClass("noShow");
                        if (otherRowViewBtn != null) otherRowViewBtn.AddCssClass("noShow");
                    }
                    else
                    {
                        // Turn On Edit Button, Remove Button, View Button
                        if (otherRowEditBtn != null) otherRowEditBtn.RemoveCssClass("noShow");
                        if (otherRowRemoveBtn != null) otherRowRemoveBtn.RemoveCssClass("noShow");
                        if (otherRowViewBtn != null) otherRowViewBtn.RemoveCssClass("noShow");
                    }
                }
            }

            // One pass per field definition. The field's stored values are narrowed into source,
            // then at most one value object is processed and appended.
            foreach (oSurfaceField field in fieldList)
            {
                // Clear removes the previous field's rows, so source holds only this field's
                // values and Rows[0] below refers to this field.
                source.Clear();
                // The filter expression compares the stored field id with the definition's recId,
                // for example "surfaceFieldID=12". The matching rows are loaded into the cleared
                // source table.
                fieldData.Select("surfaceFieldID=" + field.recId).CopyToDataTable(source, LoadOption.OverwriteChanges);
                // Each row of source becomes an oSurfaceFieldData in row order, so fieldItems[0]
                // corresponds to source.Rows[0].
                List<oSurfaceFieldData> fieldItems = source.ConvertDataTableToList(typeof(oSurfaceFieldData)).Cast<oSurfaceFieldData>().ToList();
                // A grid-active field with no stored data gets one blank value object, so its
                // controls are still handled and a value is still appended. A field that is not
                // grid-active and has no data adds nothing to surfaceData.
                if (fieldItems.Count == 0 && field.isGrid && field.isActive)
                    fieldItems.Add(new oSurfaceFieldData());
                // Only the first item is handled, because of the break at the end of this loop.
                // Edit mode reads source.Rows[0], which is the row that first item came from.
                foreach (oSurfaceFieldData fieldValue in fieldItems)
                {
                    // The ids are stamped on every object, including the blank one, so the
                    // appended value always names its field, surface and item.
                    fieldValue.surfaceFieldID = field.recId;
                    fieldValue.surfaceId = surfaceItem.surfaceId;
                    fieldValue.surfaceItemId = surfaceItem.recId;

                    //Set Label
                    lblData = ((Label)repeaterItem.FindControl("lbl" + field.surfaceFieldName));
                    // The plain display label is hidden in edit mode and shown in display mode,
                    // whether or not the field type is handled below.
                    if (editMode)
                    {
                        if (lblData != null) lblData.AddCssClass("noShow");
                    }
                    else
                    {
                        if (lblData != null) lblData.RemoveCssClass("noShow");
                    }

                    //** Set Value
                    if ((field.isGrid && field.isActive &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.CurrencyAUD &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.DateTime &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.DisplayAUD &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.DisplayCurrency &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.DisplayDate &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.DisplayDateTime &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.DisplayDecimal &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.DisplayImage &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.DisplayNumber &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.DisplayPoints &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.DisplayText &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.ExchangeRate &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.Image &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.JSON &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.JSONPivot &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.Paragraph &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.Points) || (field.surfaceFieldName == "ParentSurfaceItemId"))
                    {
                        // This point is reached for grid-active fields whose type is not in the
                        // excluded list, and for the field named ParentSurfaceItemId whatever its
                        // settings. In the branches below, lblToSort usually gets the same text as
                        // the display label; checkboxes instead give it Yes or No.
                        Label lblToSort = (Label)repeaterItem.FindControl("lblToSort" + field.surfaceFieldName);
                        Label lblToSortData = (Label)repeaterItem.FindControl("lbl" + field.surfaceFieldName);
                        // The stored type id is converted to the enum. An id with no matching
                        // case, including an excluded type that reaches here through the
                        // ParentSurfaceItemId test, runs no branch, and the value is appended
                        // unchanged.
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                        {
                            case pNums.FieldType.Text:
                                // The input control's ID is the field name itself; the labels use
                                // the "lbl" and "lblToSort" prefixes.
                                TextBox txtboxToShow = ((TextBox)repeaterItem.FindControl(field.surfaceFieldName));
                                if (txtboxToShow != null)
                                {
                                    if (editMode)
                                    {
                                        txtboxToShow.RemoveCssClass("noShow");
                                        string txt = string.Empty, clearTxt = string.Empty;

                                        // Only the first stored value is used; a field with no
                                        // stored rows shows an empty box. The labels get
                                        // HtmlEncode'd text, so markup in the value appears
                                        // literally, for example "<b>" renders as "&lt;b&gt;".
                                        if (source.Rows.Count > 0) txt = source.Rows[0]["surfaceFieldValueChar"].ToString();
                                        clearTxt = txt;

                                        txtboxToShow.Text = clearTxt;
                                        lblToSortData.Text = HttpUtility.HtmlEncode(clearTxt);
                                        lblToSort.Text = HttpUtility.HtmlEncode(clearTxt);
                                    }
                                    else
                                    {
                                        txtboxToShow.AddCssClass("noShow");

                                        // Display mode takes the text posted back into the textbox
                                        // as the new value, then shows it encoded in both labels.
                                        fieldValue.surfaceFieldValueChar = txtboxToShow.Text;

                                        lblToSortData.Text = HttpUtility.HtmlEncode(fieldValue.surfaceFieldValueChar);
                                        lblToSort.Text = HttpUtility.HtmlEncode(fieldValue.surfaceFieldValueChar);
                                    }
                                }
                                break;
                            case pNums.FieldType.Number:
                                TextBox numberToShow = ((TextBox)repeaterItem.FindControl(field.surfaceFieldName));
                                if (numberToShow != null)
                                {
                                    if (editMode)
                                    {
                                        numberToShow.RemoveCssClass("noShow");
                                        string number = string.Empty;
                                        // A stored number becomes its text; a DBNull column
                                        // becomes an empty string, so the box starts blank.
                                        if (source.Rows.Count > 0) number = source.Rows[0]["surfaceFieldValueNum"].ToString();
                                        numberToShow.Text = number;
                                        lblToSortData.Text = number;
                                        lblToSort.Text = number;
                                    }
                                    else
                                    {
                                        numberToShow.AddCssClass("noShow");

                                        int intVal = 0;
                                        // NumberStyles.Number with the current culture accepts
                                        // signs and group separators; under a culture that groups
                                        // with commas, "1,234" gives 1234. Text that does not
                                        // parse, such as "abc" or an empty box, makes TryParse set
                                        // intVal to 0, and 0 is stored.
                                        int.TryParse(numberToShow.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out intVal);

                                        fieldValue.surfaceFieldValueNum = intVal;
                                        lblToSortData.Text = fieldValue.surfaceFieldValueNum.ToString();
                                        lblToSort.Text = fieldValue.surfaceFieldValueNum.ToString();
                                    }
                                }
                                break;
                            case pNums.FieldType.Decimal:
                                TextBox decimalboxToShow = ((TextBox)repeaterItem.FindControl(field.surfaceFieldName));
                                if (decimalboxToShow != null)
                                {
                                    // The currency layout applies only when the textbox's parent
                                    // is exactly HtmlGenericControl, since the type comparison is
                                    // exact. That layout shows and hides whole wrapper divs
                                    // instead of putting noShow on the textbox.
                                    if (field.isCurrency && decimalboxToShow.Parent.GetType() == typeof(HtmlGenericControl))
                                    {
                                        HtmlGenericControl divPay = (HtmlGenericControl)decimalboxToShow.Parent;
                                        // The display wrapper is the label's parent. The cast
                                        // requires it to be an HtmlGenericControl as well.
                                        HtmlGenericControl divPayDisp = (HtmlGenericControl)lblToSortData.Parent;

                                        if (divPay != null && divPayDisp != null)
                                        {
                                            if (editMode)
                                            {
                                                // Removing and re-adding "class" replaces the whole
                                                // attribute, so the input wrapper becomes
                                                // "input-group" (shown) and the display wrapper
                                                // "input-group noShow" (hidden). Display mode swaps
                                                // the two values.
                                                divPay.Attributes.Remove("class");
                                                divPay.Attributes.Add("class", "input-group");
                                                divPayDisp.Attributes.Remove("class");
                                                divPayDisp.Attributes.Add("class", "input-group noShow");

                                                string txtHere = string.Empty, txtHereClean = string.Empty;
                                                // The first stored decimal is shown as its text,
                                                // with an empty box when nothing is stored.
                                                if (source.Rows.Count > 0) txtHere = source.Rows[0]["surfaceFieldValueDecimal"].ToString();
                                                txtHereClean = txtHere;

                                                string txt = txtHereClean;
                                                decimalboxToShow.Text = txt;
                                                lblToSortData.Text = txt;
                                                lblToSort.Text = txt;
                                            }
                                            else
                                            {
                                                divPay.Attributes.Remove("class");
                                                divPay.Attributes.Add("class", "input-group noShow");
                                                divPayDisp.Attributes.Remove("class");
                                                divPayDisp.Attributes.Add("class", "input-group");

                                                decimal decVal = 0;
                                                // A value that fails to parse leaves decVal at 0,
                                                // and 0 is stored. Convert.ToString formats the
                                                // decimal in the current culture before
                                                // returnFormattedDecimal receives it.
                                                decimal.TryParse(decimalboxToShow.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out decVal);
                                                fieldValue.surfaceFieldValueDecimal = decVal;
                                                lblToSortData.Text = utils.returnFormattedDecimal(Convert.ToString(fieldValue.surfaceFieldValueDecimal), false);
                                                lblToSort.Text = utils.returnFormattedDecimal(Convert.ToString(fieldValue.surfaceFieldValueDecimal), false);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (editMode)
                                        {
                                            decimalboxToShow.RemoveCssClass("noShow");
                                            string txt = string.Empty;
                                            // The non-currency decimal box is shown and hidden
                                            // with noShow on the textbox itself, and is filled
                                            // from the first stored value.
                                            if (source.Rows.Count > 0) txt = source.Rows[0]["surfaceFieldValueDecimal"].ToString();
                                            decimalboxToShow.Text = txt;
                                            lblToSortData.Text = txt;
                                            lblToSort.Text = txt;
                                        }
                                        else
                                        {
                                            decimalboxToShow.AddCssClass("noShow");

                                            decimal decVal = 0;
                                            // This overload also parses with NumberStyles.Number
                                            // and the current culture, so it accepts the same
                                            // input as the currency path; on failure 0 is stored.
                                            decimal.TryParse(decimalboxToShow.Text, out decVal);
                                            fieldValue.surfaceFieldValueDecimal = decVal;
                                            lblToSortData.Text = utils.returnFormattedDecimal(Convert.ToString(fieldValue.surfaceFieldValueDecimal), false);
                                            lblToSort.Text = utils.returnFormattedDecimal(Convert.ToString(fieldValue.surfaceFieldValueDecimal), false);
                                        }
                                    }
                                }
                                break;
                            case pNums.FieldType.Lookup:
                                // A lookup uses four controls: the wrapper div, the dropdown, an
                                // optional reason textbox and the "sel" textbox that holds a
                                // selection as text. Nothing happens unless the first, second and
                                // fourth are found.
                                HtmlGenericControl divLookup = (HtmlGenericControl)repeaterItem.FindControl("div" + field.surfaceFieldName);
                                DropDownList lookupToShow = ((DropDownList)repeaterItem.FindControl(field.surfaceFieldName));
                                TextBox reason = (TextBox)repeaterItem.FindControl("reason" + field.surfaceFieldName);
                                TextBox lookupToSelect = (TextBox)repeaterItem.FindControl("sel" + field.surfaceFieldName);

                                if (lookupToShow != null && divLookup != null && lookupToSelect != null)
                                {
                                    if (editMode)
                                    {
                                        string txt = string.Empty, clearTxt = string.Empty;
                                        // The stored lookup text is split on commas and reversed,
                                        // and the first distinct piece is taken, which is the last
                                        // segment. For example "3,7,7" reverses to ["7","7","3"],
                                        // becomes ["7","3"] and yields "7"; "12" yields "12", and
                                        // an empty value yields "".
                                        if (source.Rows.Count > 0) txt = source.Rows[0]["surfaceFieldLookupID"].ToString();
                                        var txtS = txt.Split(',').Reverse();
                                        var distinct = txtS.Distinct().ToList();

                                        if (distinct.Count > 0) clearTxt = distinct[0].Replace(",,,,", "").Replace(",,,,,", "");
                                        // The dropdown is reselected only when it contains that
                                        // value. Otherwise its current selection and the reason
                                        // box are left as they are.
                                        if (lookupToShow.Items.FindByValue(clearTxt) != null)
                                        {
                                            lookupToShow.ClearSelection();
                                            lookupToShow.Items.FindByValue(clearTxt).Selected = true;

                                            // The reason box is enabled and filled only when the
                                            // stored text value is non-empty; otherwise it is
                                            // disabled and emptied. Display mode stores the reason
                                            // text in that same surfaceFieldValueChar.
                                            if (reason != null) if (fieldValue.surfaceFieldValueChar != string.Empty)
                                                {
                                                    string sfVCR = fieldValue.surfaceFieldValueChar;
                                                    string clearSFVCR = string.Empty;
                                                    clearSFVCR = sfVCR;

                                                    reason.Enabled = true;
                                                    reason.Text = clearSFVCR;
                                                }
                                                else
                                                {
                                                    reason.Enabled = false;
                                                    reason.Text = string.Empty;
                                                }
                                        }
                                        // Removing the class attribute shows the lookup wrapper.
                                        // Display mode sets the class to noShow.
                                        divLookup.Attributes.Remove("class");
                                    }
                                    else
                                    {
                                        divLookup.Attributes.Add("class", "noShow");

                                        int intVal = 0;
                                        int.TryParse(lookupToShow.SelectedValue, out intVal);
                                        // The "sel" textbox is used when the dropdown has no
                                        // positive value or still shows the stored id. For
                                        // example, stored 7, dropdown 7 and sel text "7,9" give 9;
                                        // a dropdown of 5 with stored 7 uses 5 directly.
                                        if (!(intVal > 0) || intVal == fieldValue.surfaceFieldLookupID)
                                        {
                                            string textVal = string.Empty;
                                            var txtS = lookupToSelect.Text.Split(',').Reverse();
                                            var distinct = txtS.Distinct().ToList();
                                            if (distinct.Count > 0) textVal = distinct[0].Replace(",,,,", "").Replace(",,,,,", "");
                                            else textVal = string.Empty;

                                            // If the chosen segment does not parse, TryParse
                                            // resets intVal to 0. For example, stored 7, dropdown
                                            // 7 and an empty sel box give 0, which clears the
                                            // lookup below.
                                            int.TryParse(textVal, out intVal);
                                        }

                                        // With a positive id, a non-empty reason takes over both
                                        // the label and the stored text. Otherwise the label shows
                                        // the dropdown item's text for that id, or nothing if the
                                        // id is not in the list, and the stored text is cleared.
                                        if (intVal > 0)
                                        {
                                            fieldValue.surfaceFieldLookupID = intVal;
                                            if (reason != null && reason.Text != string.Empty)
                                            {
                                                fieldValue.surfaceFieldValueChar = reason.Text;

                                                lblToSortData.Text = HttpUtility.HtmlEncode(reason.Text);
                                                lblToSort.Text = HttpUtility.HtmlEncode(reason.Text);
                                            }
                                            else
                                            {
                                                lblToSortData.Text = lookupToShow.Items.FindByValue(intVal.ToString()) != null ? HttpUtility.HtmlEncode(lookupToShow.Items.FindByValue(intVal.ToString()).Text) : string.Empty;
                                                lblToSort.Text = lookupToShow.Items.FindByValue(intVal.ToString()) != null ? HttpUtility.HtmlEncode(lookupToShow.Items.FindByValue(intVal.ToString()).Text) : string.Empty;
                                                fieldValue.surfaceFieldValueChar = string.Empty;
                                            }
                                        }
                                        else
                                        {
                                            // With no positive id, the lookup id, both labels and
                                            // the stored text are all reset.
                                            fieldValue.surfaceFieldLookupID = 0;
                                            lblToSortData.Text = string.Empty;
                                            lblToSort.Text = string.Empty;
                                            fieldValue.surfaceFieldValueChar = string.Empty;
                                        }
                                    }
                                }
                                break;
                            case pNums.FieldType.LookupList:
                                // Works like Lookup, with one difference: edit mode also writes
                                // the chosen segment into the "sel" textbox. The display-mode
                                // fallback then reads that segment back.
                                HtmlGenericControl divLookupList = (HtmlGenericControl)repeaterItem.FindControl("div" + field.surfaceFieldName);
                                DropDownList lookupListDropDown = ((DropDownList)repeaterItem.FindControl(field.surfaceFieldName));
                                TextBox reasonList = (TextBox)repeaterItem.FindControl("reason" + field.surfaceFieldName);
                                TextBox lookupListToSelect = (TextBox)repeaterItem.FindControl("sel" + field.surfaceFieldName);

                                if (lookupListDropDown != null && divLookupList != null && lookupListToSelect != null)
                                {
                                    if (editMode)
                                    {
                                        string txt = string.Empty, clearTxt = string.Empty;
                                        // The stored id text is reduced to its last comma segment
                                        // in the same way as for Lookup; for example "4,10" gives
                                        // "10".
                                        if (source.Rows.Count > 0) txt = source.Rows[0]["surfaceFieldLookupID"].ToString();
                                        var txtS = txt.Split(',').Reverse();
                                        var distinct = txtS.Distinct().ToList();

                                        if (distinct.Count > 0) clearTxt = distinct[0].Replace(",,,,", "").Replace(",,,,,", "");
                                        if (lookupListDropDown.Items.FindByValue(clearTxt) != null)
                                        {
                                            lookupListDropDown.ClearSelection();
                                            lookupListDropDown.Items.FindByValue(clearTxt).Selected = true;

                                            // The reason box is filled from the stored text only
                                            // when the stored value matched an item in the
                                            // dropdown, and is disabled when that text is empty.
                                            if (reasonList != null) if (fieldValue.surfaceFieldValueChar != string.Empty)
                                                {
                                                    string sfVCR = fieldValue.surfaceFieldValueChar;
                                                    string clearSFVCR = string.Empty;
                                                    clearSFVCR = sfVCR;

                                                    reasonList.Enabled = true;
                                                    reasonList.Text = clearSFVCR;
                                                }
                                                else
                                                {
                                                    reasonList.Enabled = false;
                                                    reasonList.Text = string.Empty;
                                                }
                                        }
                                        // The chosen segment is written to the "sel" box even when
                                        // the dropdown has no such item. The value therefore
                                        // survives into display mode.
                                        lookupListToSelect.Text = clearTxt;
                                        divLookupList.Attributes.Remove("class");
                                    }
                                    else
                                    {
                                        divLookupList.Attributes.Add("class", "noShow");

                                        int intVal = 0;
                                        int.TryParse(lookupListDropDown.SelectedValue, out intVal);
                                        // The fallback to the "sel" box is the same as for Lookup.
                                        // The box holds what edit mode wrote at the line above,
                                        // unless the page changed it before posting.
                                        if (!(intVal > 0) || intVal == fieldValue.surfaceFieldLookupID)
                                        {
                                            string textVal = string.Empty;
                                            var txtS = lookupListToSelect.Text.Split(',').Reverse();
                                            var distinct = txtS.Distinct().ToList();
                                            if (distinct.Count > 0) textVal = distinct[0].Replace(",,,,", "").Replace(",,,,,", "");
                                            else textVal = string.Empty;

                                            int.TryParse(textVal, out intVal);
                                        }

                                        // A positive id is stored. The reason text, if any,
                                        // becomes both the label and the stored text; otherwise
                                        // the dropdown item's text, or an empty string, is shown.
                                        if (intVal > 0)
                                        {
                                            fieldValue.surfaceFieldLookupID = intVal;
                                            if (reasonList != null && reasonList.Text != string.Empty)
                                            {
                                                fieldValue.surfaceFieldValueChar = reasonList.Text;

                                                lblToSortData.Text = HttpUtility.HtmlEncode(fieldValue.surfaceFieldValueChar);
                                                lblToSort.Text = HttpUtility.HtmlEncode(fieldValue.surfaceFieldValueChar);
                                            }
                                            else
                                            {
                                                lblToSortData.Text = lookupListDropDown.Items.FindByValue(intVal.ToString()) != null ? HttpUtility.HtmlEncode(lookupListDropDown.Items.FindByValue(intVal.ToString()).Text) : string.Empty;
                                                lblToSort.Text = lookupListDropDown.Items.FindByValue(intVal.ToString()) != null ? HttpUtility.HtmlEncode(lookupListDropDown.Items.FindByValue(intVal.ToString()).Text) : string.Empty;
                                                fieldValue.surfaceFieldValueChar = string.Empty;
                                            }
                                        }
                                        else
                                        {
                                            // No usable id: the selection, both labels and the
                                            // stored text are cleared.
                                            fieldValue.surfaceFieldLookupID = 0;
                                            lblToSortData.Text = string.Empty;
                                            lblToSort.Text = string.Empty;
                                            fieldValue.surfaceFieldValueChar = string.Empty;
                                        }
                                    }
                                }
                                break;
                            case pNums.FieldType.LookupListMultiple:
                                ListBox lookupListToShow = ((ListBox)repeaterItem.FindControl(field.surfaceFieldName));
                                if (lookupListToShow != null)
                                {
                                    if (editMode)
                                    {
                                        // Edit mode rebuilds the selection from the current label
                                        // text, not from stored data. Each ';' piece is trimmed
                                        // and compared with each item's trimmed text, so "Red;
                                        // Blue" selects every item whose text is "Red" or "Blue".
                                        string val = lblToSortData.Text;
                                        lookupListToShow.ClearSelection();
                                        foreach (string str in val.Split(';'))
                                        {
                                            foreach (ListItem li in lookupListToShow.Items)
                                            {
                                                if (li.Text.Trim() == str.Trim()) li.Selected = true;
                                            }
                                        }
                                        // Visible is used instead of noShow, so the list box is
                                        // not rendered at all in display mode.
                                        lookupListToShow.Visible = true;
                                    }
                                    else
                                    {
                                        lookupListToShow.Visible = false;
                                        // Selected values are stored joined with "," and their
                                        // texts shown joined with "; ", which edit mode reads back.
                                        List<string> selectedValues = new List<string>();
                                        List<string> selectedTexts = new List<string>();
                                        foreach (ListItem li in lookupListToShow.Items)
                                        {
                                            if (li.Selected)
                                            {
                                                selectedValues.Add(li.Value);
                                                selectedTexts.Add(li.Text.Trim());
                                            }
                                        }
                                        // For example, selecting items with values 1 and 3 and
                                        // texts "Red" and "Blue" stores "1,3" and shows "Red;
                                        // Blue". With nothing selected, both are empty.
                                        fieldValue.surfaceFieldValueChar = string.Join(",", selectedValues);
                                        lblToSortData.Text = string.Join("; ", selectedTexts);
                                        lblToSort.Text = lblToSortData.Text;
                                    }
                                }
                                break;
                            case pNums.FieldType.Date:
                                // The date textbox sits inside a "dvdt"-prefixed wrapper div,
                                // whose class is set wholesale on each mode switch.
                                HtmlGenericControl dateDivToShow = ((HtmlGenericControl)repeaterItem.FindControl("dvdt" + field.surfaceFieldName));
                                TextBox dateboxToShow = ((TextBox)repeaterItem.FindControl(field.surfaceFieldName));
                                if (dateboxToShow != null)
                                {
                                    string dateFormat = "";
                                    // The shown format depends on the date type: "yyyy" for Year,
                                    // "MMMM yyyy" (month name in the current culture) for
                                    // MonthYear, and "dd/MM/yyyy" for anything else. The same
                                    // format is used both to fill the box and to write the labels.
                                    if (field.surfaceDateTypeId == pNums.SurfaceDateType.Year)
                                        dateFormat = "yyyy";
                                    else if (field.surfaceDateTypeId == pNums.SurfaceDateType.MonthYear)
                                        dateFormat = "MMMM yyyy";
                                    else
                                        dateFormat = "dd/MM/yyyy";

                                    if (editMode)
                                    {
                                        dateDivToShow.Attributes.Remove("class");
                                        dateDivToShow.Attributes.Add("class", "input-group date ");
                                        dateboxToShow.RemoveCssClass("noShow");
                                        // The startup script that sets up the date pickers is
                                        // registered under one fixed key and type. Registering it
                                        // again for another date field in the same request adds
                                        // nothing.
                                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myGridDatePicker", "SetDatePicker();", true);

                                        string dateText = string.Empty;
                                        // The starting text is the current date when
                                        // defaultToCurrent is set, otherwise the field's default
                                        // text. A non-empty stored date overrides both, after
                                        // Convert.ToDateTime parses it with the current culture
                                        // and it is reformatted.
                                        if (field.defaultToCurrent) dateText = DateTime.Now.ToString(dateFormat);
                                        else if (field.defaultValue != "") dateText = field.defaultValue;
                                        else dateText = "";

                                        if (source.Rows.Count > 0 && source.Rows[0]["surfaceFieldValueDate"].ToString() != string.Empty) dateText = Convert.ToDateTime(source.Rows[0]["surfaceFieldValueDate"].ToString()).ToString(dateFormat);
                                        dateboxToShow.Text = dateText;
                                        lblToSortData.Text = HttpUtility.HtmlEncode(dateText);
                                        lblToSort.Text = HttpUtility.HtmlEncode(dateText);
                                    }
                                    else
                                    {
                                        dateDivToShow.Attributes.Remove("class");
                                        dateDivToShow.Attributes.Add("class", "input-group date noShow");
                                        dateboxToShow.AddCssClass("noShow");

                                        // An empty box leaves the stored date and both labels
                                        // unchanged, so the appended value keeps whatever date was
                                        // loaded.
                                        if (dateboxToShow.Text != string.Empty)
                                        {
                                            // The last comma segment of the box text is parsed by
                                            // formatStringToDate. For Year fields "/01/01" is
                                            // appended first, so a bare year is read as the first
                                            // of January of that year.
                                            var txtS = dateboxToShow.Text.Split(',').Reverse();
                                            var distinct = txtS.Distinct().ToList();
                                            if (distinct.Count > 0)
                                                if (field.surfaceDateTypeId == pNums.SurfaceDateType.Year)
                                                    fieldValue.surfaceFieldValueDate = (distinct[0].Replace(",,,,", "").Replace(",,,,,", "") + "/01/01").formatStringToDate();
                                                else
                                                    fieldValue.surfaceFieldValueDate = distinct[0].Replace(",,,,", "").Replace(",,,,,", "").formatStringToDate();

                                            // Both labels are rewritten from the parsed date using
                                            // the field's format, not from the raw text that was
                                            // typed.
                                            lblToSortData.Text = fieldValue.surfaceFieldValueDate.ToString(dateFormat);
                                            lblToSort.Text = fieldValue.surfaceFieldValueDate.ToString(dateFormat);
                                        }
                                    }
                                }
                                break;
                            case pNums.FieldType.Checkbox:
                                // With no control of that name the field is skipped, though its
                                // value is still appended below.
                                if (repeaterItem.FindControl(field.surfaceFieldName) == null)
                                    break;
                                // The code branches on the control's runtime type name: a server
                                // CheckBox here, an HtmlInputCheckBox below. Any other control
                                // type does nothing.
                                if (repeaterItem.FindControl(field.surfaceFieldName).GetType().Name == "CheckBox")
                                {
                                    CheckBox chkSelectType = (CheckBox)repeaterItem.FindControl(field.surfaceFieldName);
                                    CheckBox lblchkrepeater = (CheckBox)repeaterItem.FindControl("lblchk" + field.surfaceFieldName);

                                    if (chkSelectType != null && lblchkrepeater != null)
                                    {
                                        // The input checkbox is rendered only in edit mode. The
                                        // "lblchk" checkbox mirrors the value for display, and
                                        // lblToSort gets Yes or No; lblToSortData is not written
                                        // for checkboxes.
                                        chkSelectType.Visible = editMode;
                                        if (editMode)
                                        {
                                            lblchkrepeater.AddCssClass("noShow");
                                            chkSelectType.RemoveCssClass("noShow");
                                            bool val = false;
                                            // A non-empty stored value must be text that
                                            // Convert.ToBoolean accepts. Any other text throws, and
                                            // the exception is handled by the catch below.
                                            if (source.Rows.Count > 0 && source.Rows[0]["surfaceFieldValueBool"].ToString() != string.Empty) val = Convert.ToBoolean(source.Rows[0]["surfaceFieldValueBool"].ToString());
                                            chkSelectType.Checked = val;
                                            lblchkrepeater.Checked = val;
                                            if (val) lblToSort.Text = "Yes";
                                            else lblToSort.Text = "No";
                                        }
                                        else
                                        {
                                            lblchkrepeater.RemoveCssClass("noShow");
                                            chkSelectType.AddCssClass("noShow");
                                            // Display mode stores the posted Checked state and
                                            // copies it to the display checkbox.
                                            fieldValue.surfaceFieldValueBool = chkSelectType.Checked;
                                            lblchkrepeater.Checked = chkSelectType.Checked;
                                            if (fieldValue.surfaceFieldValueBool) lblToSort.Text = "Yes";
                                            else lblToSort.Text = "No";
                                        }
                                    }
                                }
                                else if (repeaterItem.FindControl(field.surfaceFieldName).GetType().Name == "HtmlInputCheckBox")
                                {
                                    // Same flow for HTML input checkboxes, but visibility is set
                                    // through the raw class attribute. Removing it also drops any
                                    // other class the control had.
                                    HtmlInputCheckBox chkSelectType = (HtmlInputCheckBox)repeaterItem.FindControl(field.surfaceFieldName);
                                    HtmlInputCheckBox lblchkrepeater = (HtmlInputCheckBox)repeaterItem.FindControl("lblchk" + field.surfaceFieldName);

                                    if (chkSelectType != null && lblchkrepeater != null)
                                    {
                                        chkSelectType.Visible = editMode;
                                        if (editMode)
                                        {
                                            // Setting class to noShow replaces any existing class
                                            // on the display checkbox.
                                            lblchkrepeater.Attributes.Add("class", "noShow");
                                            chkSelectType.Attributes.Remove("class");
                                            bool val = false;
                                            // Convert.ToBoolean on the stored text accepts "True"
                                            // or "False" in any letter case. An empty stored value
                                            // leaves the box unchecked.
                                            if (source.Rows.Count > 0 && source.Rows[0]["surfaceFieldValueBool"].ToString() != string.Empty) val = Convert.ToBoolean(source.Rows[0]["surfaceFieldValueBool"].ToString());
                                            chkSelectType.Checked = val;
                                            lblchkrepeater.Checked = val;
                                            if (val) lblToSort.Text = "Yes";
                                            else lblToSort.Text = "No";
                                        }
                                        else
                                        {
                                            lblchkrepeater.Attributes.Remove("class");
                                            chkSelectType.Attributes.Add("class", "noShow");
                                            fieldValue.surfaceFieldValueBool = chkSelectType.Checked;
                                            lblchkrepeater.Checked = chkSelectType.Checked;
                                            if (fieldValue.surfaceFieldValueBool) lblToSort.Text = "Yes";
                                            else lblToSort.Text = "No";
                                        }
                                    }
                                }
                                break;
                            case pNums.FieldType.TextReadOnly:
                                TextBox roReadOnlyShow = ((TextBox)repeaterItem.FindControl(field.surfaceFieldName));
                                if (roReadOnlyShow != null)
                                {
                                    if (editMode)
                                    {
                                        roReadOnlyShow.RemoveCssClass("noShow");
                                        // In edit mode the box is shown, but it can be changed
                                        // only when the field is not marked isReadOnly.
                                        roReadOnlyShow.Enabled = !field.isReadOnly;
                                        string txt = string.Empty, clearTxt = string.Empty;
                                        if (source.Rows.Count > 0) txt = source.Rows[0]["surfaceFieldValueChar"].ToString();
                                        clearTxt = txt;

                                        roReadOnlyShow.Text = clearTxt;
                                        lblToSortData.Text = HttpUtility.HtmlEncode(clearTxt);
                                        lblToSort.Text = HttpUtility.HtmlEncode(clearTxt);
                                    }
                                    else
                                    {
                                        roReadOnlyShow.AddCssClass("noShow");

                                        // As with Text, display mode takes the textbox's current
                                        // text as the value and shows it encoded.
                                        fieldValue.surfaceFieldValueChar = roReadOnlyShow.Text;

                                        lblToSortData.Text = HttpUtility.HtmlEncode(fieldValue.surfaceFieldValueChar);
                                        lblToSort.Text = HttpUtility.HtmlEncode(fieldValue.surfaceFieldValueChar);
                                    }
                                }
                                break;
                        }
                    }
                    
                    // The value is appended whether or not a switch case ran. Unhandled fields
                    // therefore contribute their loaded or blank values with the ids stamped
                    // above.
                    surfaceData.Add(fieldValue);
                    // Ends the inner loop after the first item, so each field adds at most one
                    // entry to surfaceData.
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            // The failure is logged with this method's name and the session's user object before
            // the redirect.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            // Passing false to Redirect means the response is not ended with a thread abort. The
            // return then ensures nothing more in this method runs.
            Response.Redirect("/error", false);
            return;
        }
    }
}
