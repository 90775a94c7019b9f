/*
 * Switches one repeater row of a grid form between edit mode and display mode, and builds an
 * oSurfaceFieldData record for each field that has stored values or is an active grid field.
 * SetRowMode loads the surface's field definitions and the row's stored values. It flips the row's
 * action links, the header captions and the other rows' links by adding or removing the "noShow"
 * CSS class. It then walks each field and handles it according to its field type. In edit mode,
 * stored values are copied into the input controls. Leaving edit mode reads the inputs back into
 * the records, rewrites the display and sort labels, and appends the records to the caller's list.
 * Any exception is logged and the browser is sent to the error page.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Globalization;
using Telerik.Web.UI;
using framework_library;
using framework_business;
using pNums = framework_business.pNums;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_form : ISurfaceBase
{
    /// <summary>
    /// Pass editMode true to open the row for editing, or false to close it and collect its values.
    /// Records are appended to surfaceData in both modes. The caller owns that list and reads it
    /// after the call; the method adds to it and never clears it. surfaceItem supplies the surface
    /// id and the record id that select which stored values belong to this row.
    /// </summary>
    private void SetRowMode(RepeaterItem repeaterItem, oSurfaceItem surfaceItem, Boolean editMode, ref ArrayList surfaceData)
    {
        try
        {
            // Loads the field definitions that belong to this item's surface. Each definition
            // drives one pass of the field loop below.
            ArrayList fieldList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceItem.surfaceId.ToString(), "sequence", "pal_", false);
            // Loads, as one DataTable, the stored values that match both the surface id and this
            // item's record id. The two criteria values are joined with a comma so that they line
            // up with the comma-separated column list "surfaceId,surfaceItemId".
            DataTable currentRow = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", surfaceItem.surfaceId + "," + surfaceItem.recId, "recId", "pal_", false);
            // The setup code is checked in both branches below to decide whether the form-level
            // button panel is hidden while a row is being edited.
            oSetup handlerSetup = handler.ReturnSetup(false);

            // create a table for filtering
            DataTable filteredTable = new DataTable();
            // Clone copies only the schema, so filteredTable starts empty and can be refilled per
            // field with the same columns.
            filteredTable = currentRow.Clone();

            Label lb = null;
            LinkButton lbRowEdit = null;
            LinkButton lbRowSave = null;
            LinkButton lbRowCancel = null;
            LinkButton lbRowRemove = null;
            LinkButton lbRowView = null;

            // Looks up the row's own action links by their fixed ids. A link that is not present
            // stays null, and every use below checks for null first.
            lbRowEdit = (LinkButton)repeaterItem.FindControl("lnkEdit");
            lbRowSave = (LinkButton)repeaterItem.FindControl("lnkSaveRow");
            lbRowRemove = (LinkButton)repeaterItem.FindControl("lnkRemove");
            lbRowCancel = (LinkButton)repeaterItem.FindControl("lnkCancel");
            lbRowView = (LinkButton)repeaterItem.FindControl("lnkView");

            // Looks for the header cells under the first control of the repeater's first child. If
            // they are not found there, the variables stay null and the header captions are left
            // unchanged.
            HtmlTableCell thEdit = (HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thEdit");
            HtmlTableCell thRemove = (HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thDelete");

            // Edit mode shows Save and Cancel and hides Edit, Delete and View. Display mode does
            // the reverse. Visibility is switched through the "noShow" CSS class, so the hidden
            // controls are still rendered and still post back.
            if (editMode)
            {
                if (thEdit != null) thEdit.InnerText = "Save";
                if (thRemove != null) thRemove.InnerText = "Cancel";
                if (lb != null) lb.AddCssClass("noShow");
                if (lbRowEdit != null) lbRowEdit.AddCssClass("noShow");
                if (lbRowSave != null) lbRowSave.RemoveCssClass("noShow");
                if (lbRowRemove != null) lbRowRemove.AddCssClass("noShow");
                if (lbRowCancel != null) lbRowCancel.RemoveCssClass("noShow");
                if (lbRowView != null) lbRowView.AddCssClass("noShow");
                // Only when the setup code equals "STUD-1" is the form button panel hidden during
                // editing. Update is called so that the update panel holding the buttons is
                // refreshed in a partial postback.
                if (handlerSetup.code == "STUD-1")
                {
                    this.pnlFormButtons.Visible = false;
                    this.upButtons.Update();
                }
            }
            else
            {
                if (thEdit != null) thEdit.InnerText = "Edit";
                if (thRemove != null) thRemove.InnerText = "Delete";
                if (lb != null) lb.RemoveCssClass("noShow");
                if (lbRowEdit != null) lbRowEdit.RemoveCssClass("noShow");
                if (lbRowSave != null) lbRowSave.AddCssClass("noShow");
                if (lbRowRemove != null) lbRowRemove.RemoveCssClass("noShow");
                if (lbRowCancel != null) lbRowCancel.AddCssClass("noShow");
                if (lbRowView != null) lbRowView.RemoveCssClass("noShow");
                if (handlerSetup.code == "STUD-1")
                {
                    this.pnlFormButtons.Visible = true;
                    this.upButtons.Update();
                }
            }

            // Goes through every row of the same repeater. Rows other than the current one lose
            // their Edit, Remove and View links while this row is in edit mode, and get them back
            // afterwards, so that only one row can be edited at a time.
            foreach (RepeaterItem otherRepeaterItem in ((Repeater)repeaterItem.Parent).Items)
            {
                // The current row is skipped because its links were already set above.
                if (otherRepeaterItem != repeaterItem)
                {
                    LinkButton lbEdit, lbRemove, lbView;
                    lbEdit = (LinkButton)otherRepeaterItem.FindControl("lnkEdit");
                    lbRemove = (LinkButton)otherRepeaterItem.FindControl("lnkRemove");
                    lbView = (LinkButton)otherRepeaterItem.FindControl("lnkView");

                    if (editMode)
                    {
                        if (lbEdit != null) lbEdit.AddCssClass("noShow");
                        if (lbRemove != null) lbRemove.AddCssClass("noShow");
                        if (lbView != null) lbView.AddCssClass("noShow");
                    }
                    else
                    {
                        if (lbEdit != null) lbEdit.RemoveCssClass("noShow");
                        if (lbRemove != null) lbRemove.RemoveCssClass("noShow");
                        if (lbView != null) lbView.RemoveCssClass("noShow");
                    }
                }
            }

            // Processes the fields in the order the field query returned them. Each field may add
            // a record to surfaceData.
            foreach (oSurfaceField field in fieldList)
            {
                // filteredTable is reused for every field, so it must be cleared first, or rows of
                // earlier fields would remain. OverwriteChanges then loads only the rows for the
                // current field.
                filteredTable.Clear();
                // CopyToDataTable with a target table adds nothing when no row matches. An active
                // grid field then gets a new record below, so its entered value is still collected.
                currentRow.AsEnumerable().Where(row => row.Field<int>("surfaceFieldId").Equals(field.recId)).CopyToDataTable<DataRow>(filteredTable, LoadOption.OverwriteChanges);

                // Turns the filtered rows for this field into typed records. When the field has no
                // stored row, the list is empty.
                List<oSurfaceFieldData> fieldItems = framework_library.utils.ConvertDataTableToList(filteredTable, typeof(oSurfaceFieldData)).Cast<oSurfaceFieldData>().ToList();
                // An active grid field with no stored value gets a fresh record, so a new row
                // still yields a record to save. A field that is inactive or not a grid field, and
                // that has no stored row, produces nothing.
                if (fieldItems.Count == 0 && field.isGrid && field.isActive)
                    fieldItems.Add(new oSurfaceFieldData());
                // The break at the end of this loop's body means only the first record of each
                // field is processed and added to surfaceData.
                foreach (oSurfaceFieldData fieldData in fieldItems)
                {
                    // Stamps the field, surface and item ids onto the record. A freshly created
                    // record has no other source for them, and a loaded record is tied back to
                    // this row.
                    fieldData.surfaceFieldID = field.recId;
                    fieldData.surfaceId = surfaceItem.surfaceId;
                    fieldData.surfaceItemId = surfaceItem.recId;

                    // The display label for this field is found by the "lbl" prefix plus the field
                    // name. Its visibility is the opposite of the input: hidden while editing,
                    // shown otherwise.
                    lb = (Label)repeaterItem.FindControl("lbl" + field.surfaceFieldName);

                    if (editMode)
                    {
                        if (lb != null) lb.AddCssClass("noShow");
                    }
                    else
                    {
                        if (lb != null) lb.RemoveCssClass("noShow");
                    }

                    // Because && binds tighter than ||, this reads as "an active grid field whose
                    // type id is not in the listed set, or any field named ParentSurfaceItemId".
                    // The named field is therefore handled even when it is not an active grid
                    // field. Field types in the listed set skip the control handling, but their
                    // record is still added below.
                    if (field.isGrid && field.isActive
                        && field.surfaceFieldTypeId != 1 && field.surfaceFieldTypeId != 2 && field.surfaceFieldTypeId != 16
                        && field.surfaceFieldTypeId != 12 && field.surfaceFieldTypeId != 10 && field.surfaceFieldTypeId != 24
                        && field.surfaceFieldTypeId != 18 && field.surfaceFieldTypeId != 28 && field.surfaceFieldTypeId != 22
                        && field.surfaceFieldTypeId != 14 && field.surfaceFieldTypeId != 11 && field.surfaceFieldTypeId != 29
                        && field.surfaceFieldTypeId != 23 && field.surfaceFieldTypeId != 21 && field.surfaceFieldTypeId != 19
                        && field.surfaceFieldTypeId != 13 && field.surfaceFieldTypeId != 27
                        || field.surfaceFieldName == "ParentSurfaceItemId")
                    {
                        // The "lblToSort" label carries a plain copy of the displayed value. Every
                        // branch below writes it alongside the visible label.
                        Label lbToSort = (Label)repeaterItem.FindControl("lblToSort" + field.surfaceFieldName);

                        // The numeric type id is converted to the FieldType enum. Ids that match
                        // no case below fall to the default branch, which changes no control.
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                        {
                            // Free text: edit mode fills the textbox from the stored character
                            // value, and display mode saves the textbox text. Both labels get the
                            // HTML-encoded text.
                            case pNums.FieldType.Text:

                                TextBox txtField = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (txtField != null)
                                {
                                    if (editMode)
                                    {
                                        txtField.RemoveCssClass("noShow");

                                        string inputCharacter = string.Empty;
                                        string inputFilteredCharacter = string.Empty;
                                        // The first filtered row is used as the stored value. With
                                        // no stored row, the box and labels are set to an empty
                                        // string.
                                        if (filteredTable.Rows.Count > 0) inputCharacter = filteredTable.Rows[0]["surfaceFieldValueChar"].ToString();
                                        inputFilteredCharacter = inputCharacter;
                                        txtField.Text = inputFilteredCharacter;
                                        lb.Text = HttpUtility.HtmlEncode(inputFilteredCharacter);
                                        lbToSort.Text = HttpUtility.HtmlEncode(inputFilteredCharacter);
                                    }
                                    else
                                    {
                                        // The input is hidden again before its value is read into
                                        // the record.
                                        txtField.AddCssClass("noShow");

                                        // The whole typed text is stored.
                                        fieldData.surfaceFieldValueChar = txtField.Text;
                                        lb.Text = HttpUtility.HtmlEncode(fieldData.surfaceFieldValueChar);
                                        lbToSort.Text = HttpUtility.HtmlEncode(fieldData.surfaceFieldValueChar);
                                    }
                                }

                                break;
                            // Integer values: the stored numeric column is shown as text in edit
                            // mode and parsed back on save.
                            case pNums.FieldType.Number:

                                TextBox txtNumber = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (txtNumber != null)
                                {
                                    if (editMode)
                                    {
                                        txtNumber.RemoveCssClass("noShow");

                                        string inputCharacter = string.Empty;

                                        // ToString on the stored number gives its current-culture
                                        // text. A DBNull value becomes an empty string.
                                        if (filteredTable.Rows.Count > 0) inputCharacter = filteredTable.Rows[0]["surfaceFieldValueNum"].ToString();
                                        txtNumber.Text = inputCharacter;
                                        lb.Text = inputCharacter;
                                        lbToSort.Text = inputCharacter;
                                    }
                                    else
                                    {
                                        txtNumber.AddCssClass("noShow");

                                        int inputValue = 0;
                                        // If the text does not parse as an integer,
                                        // TryParse leaves inputValue at 0, so the number is saved
                                        // as 0. For example, "12.5" becomes 0.
                                        int.TryParse(txtNumber.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out inputValue);
                                        // NumberStyles.Number allows group separators, so under an
                                        // English culture the text "1,234" is saved as 1234.
                                        fieldData.surfaceFieldValueNum = inputValue;
                                        lb.Text = fieldData.surfaceFieldValueNum.ToString();
                                        lbToSort.Text = fieldData.surfaceFieldValueNum.ToString();
                                    }

                                }

                                break;
                            // Decimal values have two layouts. One is used when the field is
                            // flagged as currency and the textbox sits inside an HTML element; the
                            // other is plain show and hide of the textbox.
                            case pNums.FieldType.Currency:

                                TextBox txtCurrency = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (txtCurrency != null)
                                {
                                    // In the currency layout, visibility is switched on the
                                    // wrapper elements around the textbox and around the label,
                                    // not on the controls themselves.
                                    if (field.isCurrency && txtCurrency.Parent.GetType() == typeof(HtmlGenericControl))
                                    {
                                        // divChild wraps the input and divParent wraps the display
                                        // label. Each mode replaces the class attribute of both so
                                        // that exactly one of the two wrappers carries "noShow".
                                        HtmlGenericControl divChild = (HtmlGenericControl)txtCurrency.Parent;
                                        HtmlGenericControl divParent = (HtmlGenericControl)lb.Parent;

                                        if (divChild != null && divParent != null)
                                        {
                                            // Removing the class before adding it again replaces
                                            // the whole attribute value, so "noShow" never builds
                                            // up across repeated mode switches.
                                            if (editMode)
                                            {
                                                divChild.Attributes.Remove("class");
                                                divChild.Attributes.Add("class", "input-group");
                                                divParent.Attributes.Remove("class");
                                                divParent.Attributes.Add("class", "input-group noShow");

                                                string inputCharacter = string.Empty;
                                                string inputCharacterOutput = string.Empty;
                                                if (filteredTable.Rows.Count > 0) inputCharacter = filteredTable.Rows[0]["surfaceFieldValueDecimal"].ToString();
                                                inputCharacterOutput = inputCharacter;

                                                txtCurrency.Text = inputCharacterOutput;
                                                lb.Text = inputCharacterOutput;
                                                lbToSort.Text = inputCharacterOutput;
                                            }
                                            else
                                            {
                                                divChild.Attributes.Remove("class");
                                                divChild.Attributes.Add("class", "input-group noShow");
                                                divParent.Attributes.Remove("class");
                                                divParent.Attributes.Add("class", "input-group");

                                                decimal inputValue = 0;
                                                // Parsing uses the current culture. Text that cannot
                                                // be parsed leaves the value at 0, which is saved
                                                // and then shown through the formatting helper.
                                                decimal.TryParse(txtCurrency.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out inputValue);
                                                fieldData.surfaceFieldValueDecimal = inputValue;
                                                lb.Text = utils.returnFormattedDecimal(Convert.ToString(fieldData.surfaceFieldValueDecimal), false);
                                                lbToSort.Text = utils.returnFormattedDecimal(Convert.ToString(fieldData.surfaceFieldValueDecimal), false);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (editMode)
                                        {
                                            txtCurrency.RemoveCssClass("noShow");

                                            string inputCharacter = string.Empty;

                                            if (filteredTable.Rows.Count > 0) inputCharacter = filteredTable.Rows[0]["surfaceFieldValueDecimal"].ToString();
                                            txtCurrency.Text = inputCharacter;
                                            lb.Text = inputCharacter;
                                            lbToSort.Text = inputCharacter;
                                        }
                                        else
                                        {
                                            // This is the plain layout: the textbox itself is
                                            // hidden with the CSS class.
                                            txtCurrency.AddCssClass("noShow");

                                            decimal inputValue = 0;
                                            // In this path the raw text is parsed; text that
                                            // does not parse is stored as 0.
                                            decimal.TryParse(txtCurrency.Text, out inputValue);
                                            fieldData.surfaceFieldValueDecimal = inputValue;
                                            lb.Text = utils.returnFormattedDecimal(Convert.ToString(fieldData.surfaceFieldValueDecimal), false);
                                            lbToSort.Text = utils.returnFormattedDecimal(Convert.ToString(fieldData.surfaceFieldValueDecimal), false);
                                        }
                                    }
                                }

                                break;
                            // Lookup fields use a dropdown of ids, a wrapper element, an optional
                            // reason textbox and a "sel" textbox that can hold the selected id.
                            // The dropdown, the wrapper and the "sel" box must all exist, or the
                            // field is left untouched.
                            case pNums.FieldType.Lookup:

                                HtmlGenericControl divLK = (HtmlGenericControl)repeaterItem.FindControl("div" + field.surfaceFieldName);
                                DropDownList drpLookup = (DropDownList)repeaterItem.FindControl(field.surfaceFieldName);
                                TextBox reasonLK = (TextBox)repeaterItem.FindControl("reason" + field.surfaceFieldName);
                                TextBox selLk = (TextBox)repeaterItem.FindControl("sel" + field.surfaceFieldName);
                                if (drpLookup != null && divLK != null && selLk != null)
                                {
                                    if (editMode)
                                    {
                                        string inputCharacter = string.Empty;
                                        string inputCharacterOutput = string.Empty;


                                        // The stored lookup id is read as text, so a DBNull value
                                        // becomes an empty string.
                                        if (filteredTable.Rows.Count > 0) inputCharacter = filteredTable.Rows[0]["surfaceFieldLookupID"].ToString();
                                        // Only the last comma-separated piece is used. Splitting
                                        // "3,7" gives 7 after Reverse. An empty string splits into
                                        // one empty piece, so the list always has at least one
                                        // entry.
                                        List<String> inputCharacterFiltered = inputCharacter.Split(',').Reverse().Distinct().ToList();
                                        if (inputCharacterFiltered.Count > 0) inputCharacterOutput = inputCharacterFiltered[0].Replace(",,,,", "").Replace(",,,,,", "");

                                        // The stored id is selected only when the dropdown offers
                                        // it. Otherwise the current selection is kept and the
                                        // reason box is not touched.
                                        if (drpLookup.Items.FindByValue(inputCharacterOutput) != null)
                                        {
                                            drpLookup.ClearSelection();
                                            drpLookup.Items.FindByValue(inputCharacterOutput).Selected = true;

                                            // The reason box is enabled, and filled from the
                                            // record's text value, only when that value is not an
                                            // empty string. Otherwise it is disabled and cleared.
                                            if (reasonLK != null)
                                                if (fieldData.surfaceFieldValueChar != string.Empty)
                                                {
                                                    string input = fieldData.surfaceFieldValueChar;
                                                    string inputCharacterOut = string.Empty;
                                                    inputCharacterOut = input;

                                                    reasonLK.Enabled = true; reasonLK.Text = inputCharacterOut;
                                                }
                                                else { reasonLK.Enabled = false; reasonLK.Text = string.Empty; }
                                        }
                                        // Removing the class shows the lookup wrapper during
                                        // editing. Display mode hides it again with "noShow".
                                        divLK.Attributes.Remove("class");
                                    }
                                    else
                                    {
                                        divLK.Attributes.Add("class", "noShow");

                                        int inputLookupID = 0;
                                        // A selected value that is not numeric, or is empty,
                                        // leaves inputLookupID at 0.
                                        int.TryParse(drpLookup.SelectedValue, out inputLookupID);

                                        // When the dropdown gives no positive id, or the same id
                                        // the record already has, the id is taken from the last
                                        // comma piece of the "sel" textbox. For example, with the
                                        // dropdown at 0 and "sel" holding "4,9", the id becomes 9.
                                        if (inputLookupID <= 0 || inputLookupID == fieldData.surfaceFieldLookupID)
                                        {
                                            string inputCharacter = string.Empty;
                                            var inputCharacterFiltered = selLk.Text.Split(',').Reverse().Distinct().ToList();
                                            if (inputCharacterFiltered.Count > 0) inputCharacter = inputCharacterFiltered[0].Replace(",,,,", "").Replace(",,,,,", "");
                                            else inputCharacter = string.Empty;

                                            int.TryParse(inputCharacter, out inputLookupID);
                                        }

                                        // A positive id is stored. Otherwise the lookup and its
                                        // text are reset to empty so that no stale reason remains.
                                        if (inputLookupID > 0)
                                        {
                                            fieldData.surfaceFieldLookupID = inputLookupID;
                                            // A non-empty reason takes priority for display and is
                                            // saved as the value text. The label shows the reason
                                            // text, HTML-encoded.
                                            if (reasonLK != null && reasonLK.Text != string.Empty)
                                            {
                                                fieldData.surfaceFieldValueChar = reasonLK.Text;

                                                lb.Text = HttpUtility.HtmlEncode(reasonLK.Text);
                                                lbToSort.Text = HttpUtility.HtmlEncode(reasonLK.Text);
                                            }
                                            else
                                            {
                                                // With no reason text, the label shows the dropdown
                                                // text for the chosen id, or an empty string if the
                                                // dropdown does not offer that id. The record's text
                                                // value is cleared.
                                                lb.Text = (drpLookup.Items.FindByValue(inputLookupID.ToString()) != null ? drpLookup.Items.FindByValue(inputLookupID.ToString()).Text : string.Empty);
                                                lbToSort.Text = (drpLookup.Items.FindByValue(inputLookupID.ToString()) != null ? drpLookup.Items.FindByValue(inputLookupID.ToString()).Text : string.Empty);
                                                fieldData.surfaceFieldValueChar = string.Empty;
                                            }
                                        }
                                        else
                                        {
                                            // No usable id was found, so the record and both
                                            // labels are reset.
                                            fieldData.surfaceFieldLookupID = 0;
                                            lb.Text = string.Empty;
                                            lbToSort.Text = string.Empty;
                                            fieldData.surfaceFieldValueChar = string.Empty;
                                        }
                                    }

                                }

                                break;
                            // Works like Lookup, with one difference in edit mode: the loaded id
                            // is also written into the "sel" textbox, so the display-mode fallback
                            // can recover it when the dropdown is unchanged.
                            case pNums.FieldType.LookupMandatory:

                                HtmlGenericControl divLookup = (HtmlGenericControl)repeaterItem.FindControl("div" + field.surfaceFieldName);
                                DropDownList drpLookupMandatory = (DropDownList)repeaterItem.FindControl(field.surfaceFieldName);
                                TextBox reasonLookup = (TextBox)repeaterItem.FindControl("reason" + field.surfaceFieldName);
                                TextBox selLookup = (TextBox)repeaterItem.FindControl("sel" + field.surfaceFieldName);
                                // All three controls are required. If any one is missing, the
                                // field is skipped in both modes.
                                if (drpLookupMandatory != null && divLookup != null && selLookup != null)
                                {
                                    if (editMode)
                                    {
                                        string lookupCharacter = string.Empty;
                                        string lookupCharacterOutput = string.Empty;

                                        if (filteredTable.Rows.Count > 0) lookupCharacter = filteredTable.Rows[0]["surfaceFieldLookupID"].ToString();
                                        List<String> lookupCharacterFiltered = lookupCharacter.Split(',').Reverse().Distinct().ToList();
                                        if (lookupCharacterFiltered.Count > 0) lookupCharacterOutput = lookupCharacterFiltered[0].Replace(",,,,", "").Replace(",,,,,", "");

                                        if (drpLookupMandatory.Items.FindByValue(lookupCharacterOutput) != null)
                                        {
                                            drpLookupMandatory.ClearSelection();
                                            drpLookupMandatory.Items.FindByValue(lookupCharacterOutput).Selected = true;

                                            if (reasonLookup != null)
                                                if (fieldData.surfaceFieldValueChar != string.Empty)
                                                {
                                                    string reasonInput = fieldData.surfaceFieldValueChar;
                                                    string reasonOut = string.Empty;
                                                    reasonOut = reasonInput;

                                                    reasonLookup.Enabled = true; reasonLookup.Text = reasonOut;
                                                }
                                                else { reasonLookup.Enabled = false; reasonLookup.Text = string.Empty; }
                                        }
                                        // The loaded id is kept in the "sel" box even when the
                                        // dropdown does not offer it.
                                        selLookup.Text = lookupCharacterOutput;
                                        divLookup.Attributes.Remove("class");
                                    }
                                    else
                                    {
                                        // Adds "noShow" to hide the wrapper while the value is
                                        // being saved and shown in the labels.
                                        divLookup.Attributes.Add("class", "noShow");

                                        int selectedLookupID = 0;
                                        int.TryParse(drpLookupMandatory.SelectedValue, out selectedLookupID);

                                        // Same fallback as Lookup: an id of 0 or less, or an
                                        // unchanged id, is replaced by the last comma piece of the
                                        // "sel" box, parsed as an integer.
                                        if (selectedLookupID <= 0 || selectedLookupID == fieldData.surfaceFieldLookupID)
                                        {
                                            string lookupCharacter = string.Empty;
                                            var lookupCharacterFiltered = selLookup.Text.Split(',').Reverse().Distinct().ToList();
                                            if (lookupCharacterFiltered.Count > 0) lookupCharacter = lookupCharacterFiltered[0].Replace(",,,,", "").Replace(",,,,,", "");
                                            else lookupCharacter = string.Empty;

                                            int.TryParse(lookupCharacter, out selectedLookupID);
                                        }

                                        // The lookup id is saved only when it is positive.
                                        // Otherwise the lookup, its text and both labels are
                                        // cleared.
                                        if (selectedLookupID > 0)
                                        {
                                            fieldData.surfaceFieldLookupID = selectedLookupID;
                                            if (reasonLookup != null && reasonLookup.Text != string.Empty)
                                            {
                                                fieldData.surfaceFieldValueChar = reasonLookup.Text;

                                                // This differs from Lookup: the label shows the
                                                // stored reason text, HTML-encoded.
                                                lb.Text = HttpUtility.HtmlEncode(fieldData.surfaceFieldValueChar);
                                                lbToSort.Text = HttpUtility.HtmlEncode(fieldData.surfaceFieldValueChar);
                                            }
                                            else
                                            {
                                                lb.Text = (drpLookupMandatory.Items.FindByValue(selectedLookupID.ToString()) != null ? drpLookupMandatory.Items.FindByValue(selectedLookupID.ToString()).Text : string.Empty);
                                                lbToSort.Text = (drpLookupMandatory.Items.FindByValue(selectedLookupID.ToString()) != null ? drpLookupMandatory.Items.FindByValue(selectedLookupID.ToString()).Text : string.Empty);
                                                fieldData.surfaceFieldValueChar = string.Empty;
                                            }
                                        }
                                        else
                                        {
                                            fieldData.surfaceFieldLookupID = 0;
                                            lb.Text = string.Empty;
                                            lbToSort.Text = string.Empty;
                                            fieldData.surfaceFieldValueChar = string.Empty;
                                        }
                                    }
                                }

                                break;
                            // Date fields use a textbox, plus a wrapper whose class turns a date
                            // picker on and off. The same format string is used to show values in
                            // edit mode and to display them after saving.
                            case pNums.FieldType.DateTime:

                                HtmlGenericControl divDT = (HtmlGenericControl)repeaterItem.FindControl("dvdt" + field.surfaceFieldName);
                                TextBox dpDateTime = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (dpDateTime != null)
                                {
                                    string dateFormat = "";
                                    // The date type chooses the format: year only ("yyyy"), month
                                    // name and year ("MMMM yyyy"), or otherwise day/month/year.
                                    if (field.surfaceDateTypeId == pNums.SurfaceDateType.yyyyOnly)
                                        dateFormat = "yyyy";
                                    else if (field.surfaceDateTypeId == pNums.SurfaceDateType.mmyyOnly)
                                        dateFormat = "MMMM yyyy";
                                    else
                                        dateFormat = "dd/MM/yyyy";

                                    if (editMode)
                                    {
                                        divDT.Attributes.Remove("class");
                                        divDT.Attributes.Add("class", "input-group date ");
                                        dpDateTime.RemoveCssClass("noShow");

                                        // The startup script runs SetDatePicker in the browser
                                        // after this response, so the picker is attached to the
                                        // date box that was just shown. The fixed key means
                                        // repeated calls in one request register it once.
                                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myGridDatePicker", "SetDatePicker();", true);

                                        string inputDate = string.Empty;
                                        // The value shown starts from the field's default: the
                                        // current time in the chosen format, else the configured
                                        // default text, else empty.
                                        if (field.defaultToCurrent) inputDate = DateTime.Now.ToString(dateFormat);
                                        else if (field.defaultValue != "") inputDate = field.defaultValue;
                                        else inputDate = "";

                                        // A non-empty stored date overrides the default. It is
                                        // parsed with Convert.ToDateTime and reformatted with the
                                        // field's date format.
                                        if (filteredTable.Rows.Count > 0 && filteredTable.Rows[0]["surfaceFieldValueDate"].ToString() != string.Empty) inputDate = Convert.ToDateTime(filteredTable.Rows[0]["surfaceFieldValueDate"].ToString()).ToString(dateFormat);

                                        dpDateTime.Text = inputDate;
                                        lb.Text = inputDate;
                                        lbToSort.Text = inputDate;
                                    }
                                    else
                                    {
                                        // The class is replaced in full, so the wrapper gets
                                        // "noShow" no matter what it held before.
                                        divDT.Attributes.Remove("class");
                                        divDT.Attributes.Add("class", "input-group date noShow");
                                        dpDateTime.AddCssClass("noShow");

                                        // An empty date box leaves the record's date and both
                                        // labels unchanged.
                                        if (dpDateTime.Text != string.Empty)
                                        {
                                            // As with lookups, only the last comma-separated piece
                                            // of the text is used as the date.
                                            List<String> inputCharacterFiltered = dpDateTime.Text.Split(',').Reverse().Distinct().ToList();
                                            if (inputCharacterFiltered.Count > 0)
                                                if (field.surfaceDateTypeId == pNums.SurfaceDateType.yyyyOnly)
                                                    fieldData.surfaceFieldValueDate = utils.formatStringToDate(inputCharacterFiltered[0].Replace(",,,,", "").Replace(",,,,,", "") + "/01/01");
                                                else
                                                    fieldData.surfaceFieldValueDate = utils.formatStringToDate(inputCharacterFiltered[0].Replace(",,,,", "").Replace(",,,,,", ""));

                                            // Both labels are rebuilt from the parsed date, in the
                                            // field's display format.
                                            lb.Text = fieldData.surfaceFieldValueDate.ToString(dateFormat);
                                            lbToSort.Text = fieldData.surfaceFieldValueDate.ToString(dateFormat);
                                        }
                                    }
                                }

                                break;
                            case pNums.FieldType.CheckBox:

                                // A missing control is skipped. The type name decides between the
                                // server and HTML checkbox variants. Any other control type does
                                // nothing.
                                if (repeaterItem.FindControl(field.surfaceFieldName) == null)
                                    break;
                                // The control's runtime type name decides the path. A control
                                // whose type name is neither of the two checked names is left
                                // unchanged.
                                if (repeaterItem.FindControl(field.surfaceFieldName).GetType().Name == "CheckBox")
                                {
                                    CheckBox checkBox = (CheckBox)repeaterItem.FindControl(field.surfaceFieldName);
                                    CheckBox lblCheckBox = (CheckBox)repeaterItem.FindControl("lblchk" + field.surfaceFieldName);
                                    if (checkBox != null && lblCheckBox != null)
                                    {
                                        // Besides the CSS switch, the editable box is not rendered
                                        // at all outside edit mode. The "lblchk" box shows the
                                        // value in display mode.
                                        checkBox.Visible = editMode;

                                        if (editMode)
                                        {
                                            lblCheckBox.AddCssClass("noShow");
                                            checkBox.RemoveCssClass("noShow");

                                            bool inputValue = false;
                                            // A stored value is used only when its text is not
                                            // empty. Convert.ToBoolean then needs "True" or
                                            // "False" in any letter case, and any other text
                                            // throws an exception, which is handled by the catch
                                            // below.
                                            if (filteredTable.Rows.Count > 0 && filteredTable.Rows[0]["surfaceFieldValueBool"].ToString() != string.Empty) inputValue = Convert.ToBoolean(filteredTable.Rows[0]["surfaceFieldValueBool"].ToString());
                                            checkBox.Checked = inputValue;
                                            lblCheckBox.Checked = inputValue;

                                            // The sort label holds "Yes" or "No", so the column
                                            // sorts on text rather than on the checkbox.
                                            if (inputValue) lbToSort.Text = "Yes"; else lbToSort.Text = "No";
                                        }
                                        else
                                        {
                                            lblCheckBox.RemoveCssClass("noShow");
                                            checkBox.AddCssClass("noShow");

                                            fieldData.surfaceFieldValueBool = checkBox.Checked;
                                            lblCheckBox.Checked = checkBox.Checked;

                                            if (fieldData.surfaceFieldValueBool) lbToSort.Text = "Yes"; else lbToSort.Text = "No";
                                        }
                                    }
                                }
                                else if (repeaterItem.FindControl(field.surfaceFieldName).GetType().Name == "HtmlInputCheckBox")
                                {
                                    // The HTML variant has no CssClass property, so visibility is
                                    // switched through the raw class attribute instead.
                                    HtmlInputCheckBox checkBox = (HtmlInputCheckBox)repeaterItem.FindControl(field.surfaceFieldName);
                                    HtmlInputCheckBox lblCheckBox = (HtmlInputCheckBox)repeaterItem.FindControl("lblchk" + field.surfaceFieldName);
                                    if (checkBox != null && lblCheckBox != null)
                                    {
                                        checkBox.Visible = editMode;

                                        if (editMode)
                                        {
                                            // Adding "class" replaces any class the display box
                                            // had before.
                                            lblCheckBox.Attributes.Add("class", "noShow");
                                            checkBox.Attributes.Remove("class");

                                            bool inputValue = false;
                                            if (filteredTable.Rows.Count > 0 && filteredTable.Rows[0]["surfaceFieldValueBool"].ToString() != string.Empty) inputValue = Convert.ToBoolean(filteredTable.Rows[0]["surfaceFieldValueBool"].ToString());
                                            checkBox.Checked = inputValue;
                                            lblCheckBox.Checked = inputValue;

                                            if (inputValue) lbToSort.Text = "Yes"; else lbToSort.Text = "No";
                                        }
                                        else
                                        {
                                            lblCheckBox.Attributes.Remove("class");
                                            checkBox.Attributes.Add("class", "noShow");

                                            fieldData.surfaceFieldValueBool = checkBox.Checked;
                                            lblCheckBox.Checked = checkBox.Checked;

                                            if (fieldData.surfaceFieldValueBool) lbToSort.Text = "Yes"; else lbToSort.Text = "No";
                                        }
                                    }
                                }

                                break;
                            // Text editor fields work like Text fields, but the input is disabled
                            // in edit mode when the field is read-only, and the labels receive the
                            // text exactly as entered.
                            case pNums.FieldType.TextEditor:

                                TextBox txtEditorText = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (txtEditorText != null)
                                {
                                    if (editMode)
                                    {
                                        txtEditorText.RemoveCssClass("noShow");
                                        // A disabled textbox still shows the stored value, but it
                                        // cannot be changed in the browser.
                                        txtEditorText.Enabled = !field.isReadOnly;


                                        string inputCharacter = string.Empty;
                                        string inputCharacterOutput = string.Empty;
                                        if (filteredTable.Rows.Count > 0) inputCharacter = filteredTable.Rows[0]["surfaceFieldValueChar"].ToString();
                                        inputCharacterOutput = inputCharacter;


                                        txtEditorText.Text = inputCharacterOutput;
                                        lb.Text = inputCharacterOutput;
                                        lbToSort.Text = inputCharacterOutput;
                                    }
                                    else
                                    {
                                        txtEditorText.AddCssClass("noShow");


                                        // The editor's text is saved as the record's character
                                        // value.
                                        fieldData.surfaceFieldValueChar = txtEditorText.Text;

                                        lb.Text = fieldData.surfaceFieldValueChar;
                                        lbToSort.Text = fieldData.surfaceFieldValueChar;
                                    }

                                }
                                break;
                            // Multi-select list: the selection is saved as values and displayed as
                            // texts.
                            case pNums.FieldType.ListBox:

                                ListBox ddlLookup = (ListBox)repeaterItem.FindControl(field.surfaceFieldName);

                                if (ddlLookup != null)
                                {
                                    if (editMode)
                                    {
                                        // The selection is rebuilt from the label text of the
                                        // previous save. Splitting "Red; Blue" on ';' and trimming
                                        // each piece selects the items whose text is "Red" and
                                        // "Blue".
                                        ddlLookup.ClearSelection();
                                        // An item whose text is not in the label stays unselected.
                                        // Duplicate item texts are all selected.
                                        foreach (string selectedText in lb.Text.Split(';'))
                                        {
                                            foreach (ListItem li in ddlLookup.Items)
                                            {
                                                if (li.Text.Trim() == selectedText.Trim()) li.Selected = true;
                                            }
                                        }
                                        ddlLookup.Visible = true;
                                    }
                                    else
                                    {
                                        // Outside edit mode the list box is not rendered, and only
                                        // the label shows the chosen texts.
                                        ddlLookup.Visible = false;
                                        // Selected values are stored joined with "," and their
                                        // texts shown joined with "; ", which edit mode reads back.
                                        List<string> selectedValues = new List<string>();
                                        List<string> selectedTexts = new List<string>();
                                        foreach (ListItem li in ddlLookup.Items)
                                        {
                                            if (li.Selected)
                                            {
                                                selectedValues.Add(li.Value);
                                                selectedTexts.Add(li.Text.Trim());
                                            }
                                        }
                                        // Values are saved in list order. With nothing selected,
                                        // an empty string is saved and the label is emptied.
                                        fieldData.surfaceFieldValueChar = string.Join(",", selectedValues);
                                        lb.Text = string.Join("; ", selectedTexts);
                                        lbToSort.Text = lb.Text;
                                    }

                                }

                                break;
                            // Other field types change no control and save no value here, but
                            // their record is still added below.
                            default:

                                break;
                        }
                    }

                    // The record is added in both modes. In edit mode it holds the stored values;
                    // in display mode it holds what was just read from the inputs.
                    surfaceData.Add(fieldData);
                    // Leaves the record loop after its first pass, so each field adds at most one
                    // record even when several stored rows match it.
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure while setting up the row is logged with the method name and the session
            // user.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            // Passing false skips ending the response at once, so the redirect is sent without the
            // method throwing a ThreadAbortException from inside the catch.
            Response.Redirect("/error", false);
        }
    }
}
