/*
 * Switches one repeater row of a surface grid between edit mode and display mode, and collects
 * that row's field values. SetRowMode loads the surface's field definitions and the item's stored
 * field data. It toggles the row's action links and the header captions, and hides the action
 * links on the other rows while this row is edited. For each field it filters the stored data to
 * that field. By field type it then either fills the input controls from stored values (edit mode)
 * or reads the inputs into an oSurfaceFieldData and shows formatted label text (display mode).
 * Each record goes into the caller's surfaceData list, and any exception goes to the exception
 * handler and a redirect to the error page.
 */
#region " REFERENCE NAMESPACES "

	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI;
	using System.Collections.Generic;
	using System.Linq;
	using System.Collections;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using System.Data.SqlClient;
	using System.Globalization;
	using framework_library;
	using framework_business;
	using Telerik.Web.UI;
    using System.Reflection;


#endregion

public partial class controls_surface_custom_ExaminationDocumentPack_form : framework_business.ISurfaceBase {
#region " METHODS "

/// <summary>
/// editMode true opens the row for editing and loads its controls from the database; false closes
/// it and takes the values the user typed into new oSurfaceFieldData records. surfaceData is passed
/// by ref and only appended to, so the caller owns the list and sees every record added here,
/// including ones added before an exception stopped the loop.
/// </summary>
private void SetRowMode(RepeaterItem repeaterItem, oSurfaceItem surfaceItem, Boolean editMode, ref ArrayList surfaceData) {
    try {
        // Field definitions of the item's surface, selected by surfaceId. The loop further down
        // handles them in the order this call returns them.
        ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceItem.surfaceId.ToString(), "sequence", "pal_", false);
        // Stored values for this single item, matched on both surfaceId and surfaceItemId.
        // Criteria names and values are passed as parallel comma-joined strings, e.g. names
        // "surfaceId,surfaceItemId" with values "5,42" for surface 5, item 42.
        System.Data.DataTable surfaceFieldData = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId" + "," + "surfaceItemId", surfaceItem.surfaceId + "," + surfaceItem.recId, "recId", "pal_", false);
        oSetup setup = handler.ReturnSetup(false);

        System.Data.DataTable FilteredFieldData = new System.Data.DataTable();
        // Clone copies only the column schema, so this table starts empty with the same columns as
        // surfaceFieldData. The field loop clears and refills it for each field, and the edit-mode
        // branches read Rows[0] from it.
        FilteredFieldData = surfaceFieldData.Clone();

        Label lbl = null;
        LinkButton lnkEdit = null;
        LinkButton lnkSave = null;
        LinkButton lnkDelete = null;
        LinkButton lnkCancel = null;
        LinkButton lnkView = null;

        // Per-row action links. Any that the item template lacks come back null and are skipped by
        // the null checks below.
        lnkEdit = (LinkButton)repeaterItem.FindControl("lnkEdit");
        lnkSave = (LinkButton)repeaterItem.FindControl("lnkSaveRow");
        lnkDelete = (LinkButton)repeaterItem.FindControl("lnkRemove");
        lnkCancel = (LinkButton)repeaterItem.FindControl("lnkCancel");
        lnkView = (LinkButton)repeaterItem.FindControl("lnkView");

        // Header cells are looked up under the first child of the repeater's first control, where
        // thEdit and thDelete sit. A missing header leaves these null, and their captions are then
        // left alone.
        HtmlTableCell tableEdit = (HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thEdit");
        HtmlTableCell tableDel = (HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thDelete");

        // In edit mode the Edit, Delete and View links give way to Save and Cancel, and the header
        // captions change to match. Display mode reverses every one of these class changes.
        if (editMode) {
            if (tableEdit != null) tableEdit.InnerText = "Save";
            if (tableDel != null) tableDel.InnerText = "Cancel";

            // lbl is still null here. It is assigned per field inside the loop further down, where
            // the label toggling actually takes effect.
            if (lbl != null) lbl.AddCssClass("noShow");

            if (lnkEdit != null) lnkEdit.AddCssClass("noShow");
            if (lnkSave != null) lnkSave.RemoveCssClass("noShow");
            if (lnkDelete != null) lnkDelete.AddCssClass("noShow");
            if (lnkCancel != null) lnkCancel.RemoveCssClass("noShow");
            if (lnkView != null) lnkView.AddCssClass("noShow");

            // Under setup code "STUD-1" the form's button panel is hidden while a row is edited.
            // Update() is called so the partial-postback panel upButtons re-renders with the
            // change.
            if (setup.code == "STUD-1") {
                pnlFormButtons.Visible = false;
                upButtons.Update();
            }
        }
        else {
            if (tableEdit != null) tableEdit.InnerText = "Edit";
            if (tableDel != null) tableDel.InnerText = "Delete";

            if (lbl != null) lbl.RemoveCssClass("noShow");

            if (lnkEdit != null) lnkEdit.RemoveCssClass("noShow");
            if (lnkSave != null) lnkSave.AddCssClass("noShow");
            if (lnkDelete != null) lnkDelete.RemoveCssClass("noShow");
            if (lnkCancel != null) lnkCancel.AddCssClass("noShow");
            if (lnkView != null) lnkView.RemoveCssClass("noShow");

            // Restores the form buttons hidden when editing began, again refreshing upButtons so
            // the client sees them.
            if (setup.code == "STUD-1") {
                pnlFormButtons.Visible = true;
                upButtons.Update();

            }
        }

        // Walks every other row of the same repeater. During an edit their Edit, Delete and View
        // links are hidden, so only one row can be in edit mode at a time. Leaving edit mode shows
        // them again.
        foreach (RepeaterItem ri in ((Repeater)repeaterItem.Parent).Items) {
            if (ri != repeaterItem) {

                LinkButton lnkE = (LinkButton)ri.FindControl("lnkEdit");
                LinkButton lnkD = (LinkButton)ri.FindControl("lnkRemove");
                LinkButton lnkV = (LinkButton)ri.FindControl("lnkView");

                if (editMode) {
                    if (lnkE != null) lnkE.AddCssClass("noShow");
                    if (lnkD != null) lnkD.AddCssClass("noShow");
                    if (lnkV != null) lnkV.AddCssClass("noShow");
                }
                else {
                    if (lnkE != null) lnkE.RemoveCssClass("noShow");
                    if (lnkD != null) lnkD.RemoveCssClass("noShow");
                    if (lnkV != null) lnkV.RemoveCssClass("noShow");
                }
            }
        }

        // Each field definition is paired with its own stored rows. The result is one
        // oSurfaceFieldData per field that reaches the Add call at the end of the inner loop.
        foreach (oSurfaceField surfaceField in surfaceFields) {
            FilteredFieldData.Clear();
            // Copies into FilteredFieldData only the stored rows whose surfaceFieldID equals this
            // field's recId. With OverwriteChanges the copied rows load as unchanged. Clear()
            // above keeps rows of the previous field from leaking into this one.
            surfaceFieldData.AsEnumerable().Where(r => r.Field<int>("surfaceFieldID") == surfaceField.recId).CopyToDataTable(FilteredFieldData, LoadOption.OverwriteChanges);

            // The filtered rows become typed records. These are what get stamped with ids and sent
            // back in surfaceData, while the edit-mode branches read raw columns from
            // FilteredFieldData.Rows[0].
            List<oSurfaceFieldData> fieldItems = utils.ConvertDataTableToList(FilteredFieldData, typeof(oSurfaceFieldData)).Cast<oSurfaceFieldData>().ToList();
            // An item with no stored value for an active grid field still gets one blank record. A
            // newly added row can then have its inputs read and saved. Fields that are not in the
            // grid or not active, and have no data, yield no record.
            if (fieldItems.Count == 0 && surfaceField.isGrid && surfaceField.isActive)
                fieldItems.Add(new oSurfaceFieldData());
            // Each record is re-stamped with field, surface and item ids, so a blank record
            // created above is tied to this item before it is added.
            foreach (oSurfaceFieldData row in fieldItems) {
                row.surfaceFieldID = surfaceField.recId;
                row.surfaceId = surfaceItem.surfaceId;
                row.surfaceItemId = surfaceItem.recId;
                // The display label for a field is named "lbl" plus the field name, e.g.
                // "lblScore" for a field named Score. It is hidden while editing and shown
                // otherwise.
                lbl = (Label)repeaterItem.FindControl("lbl" + surfaceField.surfaceFieldName);

                if (editMode) {
                    if (lbl != null) lbl.AddCssClass("noShow");
                }
                else {
                    if (lbl != null) lbl.RemoveCssClass("noShow");
                }

				//Row wasn't being saved if the field wasn't being shown in the grid 
				if ((surfaceField.isGrid == true && surfaceField.isActive == true &&
				     surfaceField.surfaceFieldTypeId != (int) pNums.FieldType.CustomField && 
				     surfaceField.surfaceFieldTypeId != (int) pNums.FieldType.RangeMinimumDecimal && 
				     surfaceField.surfaceFieldTypeId != (int) pNums.FieldType.RangeMaximumDecimal && 
				     surfaceField.surfaceFieldTypeId != (int) pNums.FieldType.RangeMaximumInteger && 
				     surfaceField.surfaceFieldTypeId != (int) pNums.FieldType.RangeMinimumInteger && 
				     surfaceField.surfaceFieldTypeId != (int) pNums.FieldType.SearchButton && 
				     surfaceField.surfaceFieldTypeId != (int) pNums.FieldType.RangeMaximumDate && 
				     surfaceField.surfaceFieldTypeId != (int) pNums.FieldType.RangeMinimumDate && 
				     surfaceField.surfaceFieldTypeId != (int) pNums.FieldType.HeaderImage && 
				     surfaceField.surfaceFieldTypeId != (int) pNums.FieldType.GenericRangeMinimum && 
				     surfaceField.surfaceFieldTypeId != (int) pNums.FieldType.GenericRangeMaximum && 
				     surfaceField.surfaceFieldTypeId != (int) pNums.FieldType.GenericRangeMinimumLookUp && 
				     surfaceField.surfaceFieldTypeId != (int) pNums.FieldType.GenericRangeMaximumLookUp && 
				     surfaceField.surfaceFieldTypeId != (int) pNums.FieldType.GenericRangeMaximumLookUpDD && 
				     surfaceField.surfaceFieldTypeId != (int) pNums.FieldType.GenericRangeMinimumLookUpDD && 
				     surfaceField.surfaceFieldTypeId != (int) pNums.FieldType.RangeMaximumChar && 
				     surfaceField.surfaceFieldTypeId != (int) pNums.FieldType.RangeMinimumChar )
				    || surfaceField.surfaceFieldName == "ParentSurfaceItemId") {
                    // lblToSort holds a copy of the shown text and fieldLabel the visible text.
                    // The cases below write to both without null checks, so the template is
                    // expected to supply them for every field type handled here.
                    Label lblToSort = (Label)repeaterItem.FindControl("lblToSort" + surfaceField.surfaceFieldName);
                    Label fieldLabel = (Label)repeaterItem.FindControl("lbl" + surfaceField.surfaceFieldName);
                    // The stored integer type id is turned into the FieldType enum to pick a case.
                    // A type with no case leaves the record unchanged, and it is still added.
                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), surfaceField.surfaceFieldTypeId)) {
                        // Plain text: edit mode puts the stored char value into the textbox.
                        // Display mode copies the textbox text into the record and shows it
                        // HTML-encoded, so markup typed by the user is shown as text.
                        case pNums.FieldType.TextInput: {
                            TextBox txt = (TextBox)repeaterItem.FindControl(surfaceField.surfaceFieldName);
                            if (txt == null) break;
                            if (editMode) {
                                txt.RemoveCssClass("noShow");
                                string valueChar = string.Empty; string comment = string.Empty;
                                if (FilteredFieldData.Rows.Count > 0) valueChar = FilteredFieldData.Rows[0]["surfaceFieldValueChar"].ToString();
                                comment = valueChar;
                                txt.Text = comment;
                                fieldLabel.Text = HttpUtility.HtmlEncode(comment);
                                lblToSort.Text = HttpUtility.HtmlEncode(comment);
                            }
                            else {
                                txt.AddCssClass("noShow");
                                row.surfaceFieldValueChar = txt.Text;
                                fieldLabel.Text = HttpUtility.HtmlEncode(row.surfaceFieldValueChar);
                                lblToSort.Text = HttpUtility.HtmlEncode(row.surfaceFieldValueChar);
                            }
                            break;
                        }
                        // Integer fields are stored in surfaceFieldValueNum. In display mode the
                        // text is parsed with NumberStyles.Number in the current culture, e.g.
                        // "1,234" gives 1234 where "," is the group separator. Unparseable text
                        // such as "abc" leaves 0.
                        case pNums.FieldType.IntegerInput: {
                            TextBox txt = (TextBox)repeaterItem.FindControl(surfaceField.surfaceFieldName);
                            if (txt == null) break;
                            if (editMode) {
                                txt.RemoveCssClass("noShow");
                                string valueNum = string.Empty;
                                if (FilteredFieldData.Rows.Count > 0) valueNum = FilteredFieldData.Rows[0]["surfaceFieldValueNum"].ToString();
                                txt.Text = valueNum;
                                fieldLabel.Text = valueNum;
                                lblToSort.Text = valueNum;
                            }
                            else {
                                txt.AddCssClass("noShow");
                                int valueNum = 0;
                                int.TryParse(txt.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out valueNum);
                                row.surfaceFieldValueNum = valueNum;
                                fieldLabel.Text = row.surfaceFieldValueNum.ToString();
                                lblToSort.Text = row.surfaceFieldValueNum.ToString();
                            }
                            break;
                        }
                        case pNums.FieldType.DecimalInput: {
                            TextBox txt = (TextBox)repeaterItem.FindControl(surfaceField.surfaceFieldName);
                            if (txt == null) break;
                            // Currency fields sit inside HtmlGenericControl wrappers, typically an
                            // input group. The whole wrapper is shown or hidden by replacing its
                            // class attribute rather than toggling classes on the textbox itself.
                            // The label's parent is cast without a type check, so it must also be
                            // such a wrapper.
                            if (surfaceField.isCurrency == true && txt.Parent.GetType() == typeof(HtmlGenericControl)) {
                                HtmlGenericControl divtxt = (HtmlGenericControl)txt.Parent;
                                HtmlGenericControl divlbl = (HtmlGenericControl)fieldLabel.Parent;
                                if (divtxt != null && divlbl != null) {
                                    if (editMode) {
                                        divtxt.Attributes.Remove("class");
                                        divtxt.Attributes.Add("class", "input-group");
                                        divlbl.Attributes.Remove("class");
                                        divlbl.Attributes.Add("class", "input-group noShow");

                                        string valueNum = string.Empty; string comment = string.Empty;
                                        if (FilteredFieldData.Rows.Count > 0) valueNum = FilteredFieldData.Rows[0]["surfaceFieldValueDecimal"].ToString();
                                        comment = valueNum;
                                        string s = comment;
                                        txt.Text = s;
                                        fieldLabel.Text = s;
                                        lblToSort.Text = s;
                                    }
                                    else {
                                        divtxt.Attributes.Remove("class");
                                        divtxt.Attributes.Add("class", "input-group noShow");
                                        divlbl.Attributes.Remove("class");
                                        divlbl.Attributes.Add("class", "input-group");
                                        Decimal decVal = 0;
                                        // Failed parsing leaves decVal at 0, so empty or invalid
                                        // input saves as zero. The label shows the value through
                                        // utils.returnFormattedDecimal rather than the raw text.
                                        Decimal.TryParse(txt.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out decVal);
                                        row.surfaceFieldValueDecimal = decVal;
                                        fieldLabel.Text = utils.returnFormattedDecimal(Convert.ToString(row.surfaceFieldValueDecimal), false);
                                        lblToSort.Text = utils.returnFormattedDecimal(Convert.ToString(row.surfaceFieldValueDecimal), false);
                                    }
                                }
                                // This break is inside the currency branch, so a currency textbox
                                // whose wrappers are missing changes nothing and the record keeps
                                // its loaded value.
                                break;
                            }
                            else {
                                // Non-currency decimals toggle the textbox directly. In edit mode
                                // they load surfaceFieldValueDecimal as its default string form.
                                if (editMode) {
                                    txt.RemoveCssClass("noShow");
                                    string valueNum = string.Empty;
                                    if (FilteredFieldData.Rows.Count > 0) valueNum = FilteredFieldData.Rows[0]["surfaceFieldValueDecimal"].ToString();
                                    txt.Text = (valueNum);
                                    fieldLabel.Text = valueNum;
                                    lblToSort.Text = valueNum;
                                }
                                else {
                                    txt.AddCssClass("noShow");

                                    Decimal decVal = 0;
                                    Decimal.TryParse(txt.Text, out decVal);
                                    row.surfaceFieldValueDecimal = decVal;
                                    fieldLabel.Text = utils.returnFormattedDecimal(Convert.ToString(row.surfaceFieldValueDecimal), false);
                                    lblToSort.Text = utils.returnFormattedDecimal(Convert.ToString(row.surfaceFieldValueDecimal), false);
                                }
                                break;
                            }
                        }
                        // Lookup fields use four controls: a wrapper div, the drop-down, an
                        // optional "reason" textbox for free text, and a "sel" textbox holding a
                        // selected id. Missing drop-down, wrapper or sel box skips the field.
                        case pNums.FieldType.Lookup: {
                            HtmlGenericControl divObj = (HtmlGenericControl)repeaterItem.FindControl("div" + surfaceField.surfaceFieldName);
                            DropDownList ddl = (DropDownList)repeaterItem.FindControl(surfaceField.surfaceFieldName);
                            TextBox txt = (TextBox)repeaterItem.FindControl("reason" + surfaceField.surfaceFieldName);
                            TextBox selValue = (TextBox)repeaterItem.FindControl("sel" + surfaceField.surfaceFieldName);

                            if (ddl == null || divObj == null || selValue == null) break;
                            if (editMode) {
                                List<char> separator = new List<char> { ',' };
                                string id = string.Empty; string value = string.Empty;
                                if (FilteredFieldData.Rows.Count > 0) id = FilteredFieldData.Rows[0]["surfaceFieldLookupID"].ToString();
                                // The stored lookup id is split on commas and reversed, and only
                                // the first element is kept, which is the last segment. E.g. "3,8"
                                // gives value "8", and a plain "8" stays "8".
                                List<string> parts = id.Split(separator.ToArray()).Reverse().Distinct().ToList();
                                if (parts.Count > 0) value = parts[0].Replace(",,,,", "").Replace(",,,,,", "");

                                // The drop-down is preselected only when the stored id exists
                                // among its items. Otherwise its current selection is left as it
                                // is.
                                if (ddl.Items.FindByValue(value) != null) {
                                    ddl.ClearSelection();
                                    ddl.Items.FindByValue(value).Selected = true;
                                    // The reason textbox is enabled only when the record already
                                    // carries char text, and it shows that text.
                                    if (txt != null) {
                                        // The reason textbox is enabled only when the record
                                        // already carries char text, and it shows that text.
                                        if (row.surfaceFieldValueChar != string.Empty) {
                                            string valueChar = row.surfaceFieldValueChar;
                                            string comment = string.Empty;
                                            comment = valueChar;

                                            txt.Enabled = true;
                                            txt.Text = comment;
                                        }
                                        else {
                                            txt.Enabled = false;
                                            txt.Text = string.Empty;
                                        }
                                    }
                                }

                                // Removing the class attribute clears any "noShow" added in
                                // display mode, so the lookup wrapper becomes visible.
                                divObj.Attributes.Remove("class");
                            }
                            else {
                                divObj.Attributes.Add("class", "noShow");
                                int value = 0;
                                // The drop-down's selected value is the first candidate id. A
                                // missing, non-numeric or blank selection parses to 0.
                                int.TryParse(ddl.SelectedValue, out value);

                                // When the drop-down gives no positive id, or only repeats the id
                                // already on the record, the last comma segment of the "sel"
                                // textbox is used instead. E.g. drop-down "0" with sel text "4,7"
                                // gives 7.
                                if (value <= 0 || (value == row.surfaceFieldLookupID)) {
                                    string id = string.Empty;
                                    List<char> separator = new List<char> { ',' };
                                    List<string> parts2 = selValue.Text.Split(separator.ToArray()).Reverse().Distinct().ToList();
                                    if (parts2.Count > 0) id = parts2[0].Replace(",,,,", "").Replace(",,,,,", "");
                                    else id = string.Empty;

                                    int.TryParse(id, out value);
                                }

                                // A positive id is saved. Reason text, when present, is saved and
                                // shown in place of the drop-down text. Otherwise the label shows
                                // the item text for that id, or empty if the drop-down lacks it.
                                // An id of 0 or less clears the lookup and its text.
                                if (value > 0) {
                                    row.surfaceFieldLookupID = value;
                                    if (txt != null && txt.Text != string.Empty) {
                                        row.surfaceFieldValueChar = txt.Text;
                                        fieldLabel.Text = HttpUtility.HtmlEncode(txt.Text);
                                        lblToSort.Text = HttpUtility.HtmlEncode(txt.Text);
                                    }
                                    else {
                                        fieldLabel.Text = ddl.Items.FindByValue(value.ToString()) != null ? HttpUtility.HtmlEncode(ddl.Items.FindByValue(value.ToString()).Text) : string.Empty;
                                        lblToSort.Text = ddl.Items.FindByValue(value.ToString()) != null ? HttpUtility.HtmlEncode(ddl.Items.FindByValue(value.ToString()).Text) : string.Empty;
                                        row.surfaceFieldValueChar = string.Empty;
                                    }
                                }
                                else {
                                    row.surfaceFieldLookupID = 0;
                                    fieldLabel.Text = string.Empty;
                                    lblToSort.Text = string.Empty;
                                    row.surfaceFieldValueChar = string.Empty;
                                }
                            }
                            break;
                        }
                        // Works like Lookup, with one difference. In edit mode the resolved stored
                        // id is also written into the "sel" textbox, so the display-mode fallback
                        // below finds it when the drop-down gives nothing new.
                        case pNums.FieldType.LookupDropDown: {
                            HtmlGenericControl divObj = (HtmlGenericControl)repeaterItem.FindControl("div" + surfaceField.surfaceFieldName);
                            DropDownList ddl = (DropDownList)repeaterItem.FindControl(surfaceField.surfaceFieldName);
                            TextBox txt = (TextBox)repeaterItem.FindControl("reason" + surfaceField.surfaceFieldName);
                            TextBox selValue = (TextBox)repeaterItem.FindControl("sel" + surfaceField.surfaceFieldName);

                            if (ddl == null || divObj == null || selValue == null) break;
                            if (editMode) {
                                string id = string.Empty; string value = string.Empty;
                                if (FilteredFieldData.Rows.Count > 0) id = FilteredFieldData.Rows[0]["surfaceFieldLookupID"].ToString();
                                List<string> parts = id.Split(',').Reverse().Distinct().ToList();
                                if (parts.Count > 0) value = parts[0].Replace(",,,,", "").Replace(",,,,,", "");

                                if (ddl.Items.FindByValue(value) != null) {
                                    ddl.ClearSelection();
                                    ddl.Items.FindByValue(value).Selected = true;
                                    if (txt != null) {
                                        if (row.surfaceFieldValueChar != string.Empty) {
                                            string comment = string.Empty;
                                            comment = row.surfaceFieldValueChar;

                                            txt.Enabled = true;
                                            txt.Text = comment;
                                        }
                                        else {
                                            txt.Enabled = false;
                                            txt.Text = string.Empty;
                                        }
                                    }
                                }

                                selValue.Text = value;
                                divObj.Attributes.Remove("class");
                            }
                            else {
                                divObj.Attributes.Add("class", "noShow");
                                int value = 0;
                                int.TryParse(ddl.SelectedValue, out value);

                                // Same fallback as Lookup: a non-positive or unchanged drop-down
                                // value defers to the last comma segment of the sel textbox.
                                if (value <= 0 || (value == row.surfaceFieldLookupID)) {
                                    string id = string.Empty;
                                    List<string> selParts = selValue.Text.Split(',').Reverse().Distinct().ToList();
                                    if (selParts.Count > 0) id = selParts[0].Replace(",,,,", "").Replace(",,,,,", "");
                                    else id = string.Empty;

                                    int.TryParse(id, out value);
                                }

                                if (value > 0) {
                                    row.surfaceFieldLookupID = value;
                                    if (txt != null && txt.Text != string.Empty) {
                                        row.surfaceFieldValueChar = txt.Text;
                                        fieldLabel.Text = HttpUtility.HtmlEncode(row.surfaceFieldValueChar);
                                        lblToSort.Text = HttpUtility.HtmlEncode(row.surfaceFieldValueChar);
                                    }
                                    else {
                                        fieldLabel.Text = ddl.Items.FindByValue(value.ToString()) != null ? HttpUtility.HtmlEncode(ddl.Items.FindByValue(value.ToString()).Text) : string.Empty;
                                        lblToSort.Text = ddl.Items.FindByValue(value.ToString()) != null ? HttpUtility.HtmlEncode(ddl.Items.FindByValue(value.ToString()).Text) : string.Empty;
                                        row.surfaceFieldValueChar = string.Empty;
                                    }
                                }
                                else {
                                    row.surfaceFieldLookupID = 0;
                                    fieldLabel.Text = string.Empty;
                                    lblToSort.Text = string.Empty;
                                    row.surfaceFieldValueChar = string.Empty;
                                }
                            }
                            break;
                        }
                        // Multi-select lookups keep no stored value lookup here. Edit mode
                        // reselects list items by matching trimmed item texts against the
                        // ";"-separated label text that display mode produced.
                        case pNums.FieldType.MultiLookUp: {
                            ListBox lst = (ListBox)repeaterItem.FindControl(surfaceField.surfaceFieldName);
                            if (lst == null) break;

                            if (editMode) {
                                string str = fieldLabel.Text;
                                lst.ClearSelection();

                                // Matching is by text, not value. E.g. label "Red; Blue" splits
                                // into "Red" and " Blue", and after trimming both select the items
                                // whose text is exactly "Red" or "Blue".
                                foreach (string res in str.Split(';')) {
                                    foreach (ListItem li in lst.Items) {
                                        if (li.Text.Trim() == res.Trim()) li.Selected = true;
                                    }
                                }

                                lst.Visible = true;

                            }
                            else {
                                lst.Visible = false;
                                // Selected values are stored joined with "," and their
                                // texts shown joined with "; ", which edit mode reads back.
                                List<string> selectedValues = new List<string>();
                                List<string> selectedTexts = new List<string>();
                                foreach (ListItem li in lst.Items) {
                                    if (li.Selected) {
                                        selectedValues.Add(li.Value);
                                        selectedTexts.Add(li.Text.Trim());
                                    }
                                }
                                row.surfaceFieldValueChar = string.Join(",", selectedValues);
                                fieldLabel.Text = string.Join("; ", selectedTexts);
                                lblToSort.Text = fieldLabel.Text;
                            }

                            break;
                        }
                        case pNums.FieldType.Date: {
                            // Date fields are wrapped in a "dvdt"-prefixed div, which must exist
                            // once the textbox is found, since its class is set without a null
                            // check.
                            HtmlGenericControl datediv = (HtmlGenericControl)repeaterItem.FindControl("dvdt" + surfaceField.surfaceFieldName);

                            TextBox Date = (TextBox)repeaterItem.FindControl(surfaceField.surfaceFieldName);
                            if (Date == null) {
                                break;
                            }
                            String mask;
                            // The display mask follows the field's date type: a 4-digit year, full
                            // month name plus year, or day/month/year as the default.
                            if ((surfaceField.surfaceDateTypeId == pNums.SurfaceDateType.Year))
                                mask = "yyyy";
                            else if (surfaceField.surfaceDateTypeId == pNums.SurfaceDateType.MonthAndYear)
                                mask = "MMMM yyyy";
                            else
                                mask = "dd/MM/yyyy";

                            if (editMode) {
                                datediv.Attributes.Remove("class");
                                datediv.Attributes.Add("class", "input-group date ");

                                Date.RemoveCssClass("noShow");
                                // Asks the client to run SetDatePicker() after the postback so the
                                // picker attaches to the newly shown input. The fixed key means
                                // repeated registrations in one request add the script once.
                                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myGridDatePicker", "SetDatePicker();", true);
                                String dateString = "";
                                // Start value: today's date when the field defaults to current,
                                // else the configured default text, else empty. Any stored date
                                // overrides all of these and is reformatted with the mask.
                                if (surfaceField.defaultToCurrent) dateString = DateTime.Now.ToString(mask);
                                else if (surfaceField.defaultValue != "") dateString = surfaceField.defaultValue;
                                else
                                    dateString = "";
                                if (FilteredFieldData.Rows.Count > 0 && FilteredFieldData.Rows[0]["surfaceFieldValueDate"].ToString() != string.Empty)
                                    dateString = Convert.ToDateTime(FilteredFieldData.Rows[0]["surfaceFieldValueDate"].ToString()).ToString(mask);


                                Date.Text = dateString;
                                fieldLabel.Text = HttpUtility.HtmlEncode(dateString);
                                lblToSort.Text = HttpUtility.HtmlEncode(dateString);
                            }
                            else {
                                datediv.Attributes.Remove("class");
                                datediv.Attributes.Add("class", "input-group date noShow");

                                Date.AddCssClass("noShow");
                                // An empty textbox leaves the record's date and the label
                                // unchanged. Otherwise the last comma segment of the text is
                                // parsed with utils.formatStringToDate.
                                if (Date.Text != string.Empty) {
                                    List<char> separator = new List<char> { ',' };
                                    List<string> parts = Date.Text.Split(separator.ToArray()).Reverse().Distinct().ToList();
                                    if (parts.Count > 0)
                                        if ((surfaceField.surfaceDateTypeId == pNums.SurfaceDateType.Year))
                                            row.surfaceFieldValueDate = utils.formatStringToDate(parts[0].Replace(",,,,", "").Replace(",,,,,", "") + "/01/01");
                                        else
                                            row.surfaceFieldValueDate = utils.formatStringToDate(parts[0].Replace(",,,,", "").Replace(",,,,,", ""));
                                    fieldLabel.Text = row.surfaceFieldValueDate.ToString(mask);
                                    lblToSort.Text = row.surfaceFieldValueDate.ToString(mask);
                                }
                            }
                            break;
                        }
                        // A custom checkbox can be a server CheckBox or an HtmlInputCheckBox. The
                        // runtime type name picks the branch, and any other control type is
                        // skipped.
                        case pNums.FieldType.CustomCheckBox: {
                            if (repeaterItem.FindControl(surfaceField.surfaceFieldName) == null) break;
                            if (repeaterItem.FindControl(surfaceField.surfaceFieldName).GetType().Name == "CheckBox") {
                                CheckBox chk = (CheckBox)repeaterItem.FindControl(surfaceField.surfaceFieldName);
                                CheckBox chkLabel = (CheckBox)repeaterItem.FindControl("lblchk" + surfaceField.surfaceFieldName);
                                if (chk == null || chkLabel == null) break;

                                // The editable checkbox is rendered only in edit mode. A read-only
                                // twin named "lblchk" plus the field name mirrors its checked
                                // state for display.
                                chk.Visible = editMode;

                                if (editMode) {
                                    chkLabel.AddCssClass("noShow");
                                    chk.RemoveCssClass("noShow");

                                    Boolean boolValue = false;
                                    // A stored value parses with Convert.ToBoolean, so text such
                                    // as "True" or "False" is expected. An empty value leaves the
                                    // box unchecked, and lblToSort gets "Yes" or "No" so the
                                    // column sorts as text.
                                    if (FilteredFieldData.Rows.Count > 0 && FilteredFieldData.Rows[0]["surfaceFieldValueBool"].ToString() != string.Empty)
                                        boolValue = Convert.ToBoolean(FilteredFieldData.Rows[0]["surfaceFieldValueBool"].ToString());
                                    chk.Checked = boolValue;
                                    chkLabel.Checked = boolValue;
                                    if (boolValue == true) {
                                        lblToSort.Text = "Yes";
                                    }
                                    else {
                                        lblToSort.Text = "No";
                                    }
                                }
                                else {
                                    chkLabel.RemoveCssClass("noShow");
                                    chk.AddCssClass("noShow");

                                    // The checkbox state, as posted back, becomes the saved
                                    // boolean and is copied to the display twin.
                                    row.surfaceFieldValueBool = chk.Checked;
                                    chkLabel.Checked = chk.Checked;
                                    if (row.surfaceFieldValueBool) {
                                        lblToSort.Text = "Yes";
                                    }
                                    else {
                                        lblToSort.Text = "No";
                                    }
                                }
                                break;
                            }
                            else if (repeaterItem.FindControl(surfaceField.surfaceFieldName).GetType().Name == "HtmlInputCheckBox") {
                                // Same logic for plain HTML checkboxes. Since they lack the
                                // CssClass helpers, the "noShow" class is set or removed through
                                // the raw class attribute, which replaces any other classes on
                                // them.
                                HtmlInputCheckBox chk = (HtmlInputCheckBox)repeaterItem.FindControl(surfaceField.surfaceFieldName);
                                HtmlInputCheckBox chkLabel = (HtmlInputCheckBox)repeaterItem.FindControl("lblchk" + surfaceField.surfaceFieldName);
                                if (chk == null || chkLabel == null) break;

                                chk.Visible = editMode;

                                if (editMode) {
                                    chkLabel.Attributes.Add("class", "noShow");
                                    chk.Attributes.Remove("class");

                                    Boolean boolValue = false;
                                    if (FilteredFieldData.Rows.Count > 0 && FilteredFieldData.Rows[0]["surfaceFieldValueBool"].ToString() != string.Empty)
                                        boolValue = Convert.ToBoolean(FilteredFieldData.Rows[0]["surfaceFieldValueBool"].ToString());
                                    chk.Checked = boolValue;
                                    chkLabel.Checked = boolValue;
                                    if (boolValue == true) {
                                        lblToSort.Text = "Yes";
                                    }
                                    else {
                                        lblToSort.Text = "No";
                                    }
                                }
                                else {
                                    chkLabel.Attributes.Remove("class");
                                    chk.Attributes.Add("class", "noShow");

                                    row.surfaceFieldValueBool = chk.Checked;
                                    chkLabel.Checked = chk.Checked;
                                    if (row.surfaceFieldValueBool) {
                                        lblToSort.Text = "Yes";
                                    }
                                    else {
                                        lblToSort.Text = "No";
                                    }
                                }
                            }
                            break;
                        }
                        // URL fields behave like text inputs. In edit mode the textbox is also
                        // disabled when the field is marked read-only.
                        case pNums.FieldType.UrlLink: {
                            TextBox txt = (TextBox)repeaterItem.FindControl(surfaceField.surfaceFieldName);
                            if (txt == null) break;
                            if (editMode) {
                                txt.RemoveCssClass("noShow");
                                txt.Enabled = !surfaceField.isReadOnly;
                                string valueCharProgress = string.Empty; string commentProgress = string.Empty;
                                if (FilteredFieldData.Rows.Count > 0) valueCharProgress = FilteredFieldData.Rows[0]["surfaceFieldValueChar"].ToString();
                                commentProgress = valueCharProgress;
                                txt.Text = commentProgress;
                                fieldLabel.Text = HttpUtility.HtmlEncode(commentProgress);
                                lblToSort.Text = HttpUtility.HtmlEncode(commentProgress);
                            }
                            else {
                                txt.AddCssClass("noShow");
                                row.surfaceFieldValueChar = txt.Text;
                                fieldLabel.Text = HttpUtility.HtmlEncode(row.surfaceFieldValueChar);
                                lblToSort.Text = HttpUtility.HtmlEncode(row.surfaceFieldValueChar);
                            }
                            break;
                        }
                    }
                }

                // The record is added whether or not its field passed the filter above, so hidden
                // or excluded fields are still sent with their loaded values.
                surfaceData.Add(row);
                // This break leaves the inner loop after the first record, so each field
                // contributes at most one record to surfaceData even when several stored rows
                // matched it.
                break;
            }
        }
    }
    catch (Exception sEx) {
        // Errors are logged with the method name and the session user. The redirect passes false,
        // so the response is not ended at once and the rest of the request still runs.
        exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, sEx, Session["user"], true);
        Response.Redirect("/error", false);
    }
}

#endregion
}
