/*
 * Switches one repeater row of a custom surface grid between an editable form and a read-only
 * display, and gathers one field-data record per field for the caller. SetRowMode loads the
 * surface's field definitions and this item's stored values, flips the row's action links and the
 * header captions, and in edit mode also hides the action links on every other row. It then walks
 * the fields in turn. In edit mode it copies the stored value into the field's input control; in
 * view mode it reads the control back into the record and refreshes the display and sort labels.
 * Each record is appended to the caller's surfaceData list, and any exception is logged before the
 * response is sent to the error page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using framework_library;
using framework_business;

public partial class controls_surface_custom_SubjectManagement_view : ISurfaceBase
{

    /// <summary>
    /// With editMode true, inputs are filled from stored data; with editMode false, they are hidden
    /// and their current values are read into records. Records are appended, never replaced, so
    /// each call adds at most one entry per field to the caller's list.
    /// </summary>
    private void SetRowMode(RepeaterItem repeaterItem, oSurfaceItem surfaceItem, bool editMode, ref ArrayList surfaceData)
    {
        try
        {
            // These field definitions, selected by the item's surfaceId, drive the loop below,
            // which makes one pass per definition.
            ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceItem.surfaceId.ToString(), "sequence", "pal_", false);
            // The column list and the value list are both comma-joined and paired by position. For
            // example, surfaceId 5 and item recId 12 give columns "surfaceId,surfaceItemId" with
            // values "5,12", which selects every stored value of this one item across all its
            // fields.
            DataTable surfaceFieldData = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", surfaceItem.surfaceId + "," + surfaceItem.recId, "recId", "pal_", false);
            DataTable surfaceFieldDataItem = new DataTable();
            // Clone copies only the schema, giving an empty table with the same columns. It is
            // refilled for each field below, and its Rows[0] is what edit mode reads.
            surfaceFieldDataItem = surfaceFieldData.Clone();
            Label label = null;
            LinkButton lnkEdit = null;
            LinkButton lnkSave = null;
            LinkButton lnkRemove = null;
            LinkButton lnkCancel = null;
            LinkButton lnkView = null;
            // These are the row's own action links. Any that are absent from the template come
            // back null and are skipped by the checks below.
            lnkEdit = (LinkButton)repeaterItem.FindControl("lnkEdit");
            lnkSave = (LinkButton)repeaterItem.FindControl("lnkSaveRow");
            lnkRemove = (LinkButton)repeaterItem.FindControl("lnkRemove");
            lnkCancel = (LinkButton)repeaterItem.FindControl("lnkCancel");
            lnkView = (LinkButton)repeaterItem.FindControl("lnkView");

            // The repeater's first child is taken as the header item, and its first control is
            // searched for the header cells. Their captions follow the mode, so the Edit and
            // Delete columns read Save and Cancel while a row is being edited.
            HtmlTableCell thEdit = (HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thEdit");
            HtmlTableCell thDelete = (HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thDelete");
            // Edit mode shows Save and Cancel and hides Edit, Remove and View; view mode does the
            // exact reverse. Visibility is set through the noShow class, so the links are still
            // rendered.
            if (editMode)
            {
                if (thEdit != null)
                    thEdit.InnerText = "Save";
                if (thDelete != null)
                    thDelete.InnerText = "Cancel";
                if (label != null)
                    label.AddCssClass("noShow");
                if (lnkEdit != null)
                    lnkEdit.AddCssClass("noShow");
                if (lnkSave != null)
                    lnkSave.RemoveCssClass("noShow");
                if (lnkRemove != null)
                    lnkRemove.AddCssClass("noShow");
                if (lnkCancel != null)
                    lnkCancel.RemoveCssClass("noShow");
                if (lnkView != null)
                    lnkView.AddCssClass("noShow");
            }
            else
            {
                if (thEdit != null)
                    thEdit.InnerText = "Edit";
                if (thDelete != null)
                    thDelete.InnerText = "Delete";
                if (label != null)
                    label.RemoveCssClass("noShow");
                if (lnkEdit != null)
                    lnkEdit.RemoveCssClass("noShow");
                if (lnkSave != null)
                    lnkSave.AddCssClass("noShow");
                if (lnkRemove != null)
                    lnkRemove.RemoveCssClass("noShow");
                if (lnkCancel != null)
                    lnkCancel.AddCssClass("noShow");
                if (lnkView != null)
                    lnkView.RemoveCssClass("noShow");
            }
            // Every other row's Edit, Remove and View links follow the mode too. They are hidden
            // while this row is in edit mode and shown again when it leaves, so no second edit or
            // delete can start elsewhere in the meantime.
            foreach (RepeaterItem item in ((Repeater)repeaterItem.Parent).Items)
            {
                if (item != repeaterItem)
                {
                    LinkButton otherEdit = (LinkButton)item.FindControl("lnkEdit");
                    LinkButton otherRemove = (LinkButton)item.FindControl("lnkRemove");
                    LinkButton otherView = (LinkButton)item.FindControl("lnkView");
                    if (editMode)
                    {
                        if (otherEdit != null)
                            otherEdit.AddCssClass("noShow");
                        if (otherRemove != null)
                            otherRemove.AddCssClass("noShow");
                        if (otherView != null)
                            otherView.AddCssClass("noShow");
                    }
                    else
                    {
                        if (otherEdit != null)
                            otherEdit.RemoveCssClass("noShow");
                        if (otherRemove != null)
                            otherRemove.RemoveCssClass("noShow");
                        if (otherView != null)
                            otherView.RemoveCssClass("noShow");
                    }
                }
            }
            // Each pass handles one field definition and contributes at most one record to
            // surfaceData.
            foreach (oSurfaceField field in surfaceFields)
            {
                // Clearing first keeps the previous field's rows out of the table. CopyToDataTable
                // with OverwriteChanges then loads only the rows whose surfaceFieldID matches this
                // field.
                surfaceFieldDataItem.Clear();
                surfaceFieldData.AsEnumerable().Where(x => x.Field<int>("surfaceFieldID") == field.recId).CopyToDataTable(surfaceFieldDataItem, LoadOption.OverwriteChanges);
                // The filtered rows become typed records. A field with no stored row yields an
                // empty list here.
                List<oSurfaceFieldData> fieldItems = utils.ConvertDataTableToList(surfaceFieldDataItem, typeof(oSurfaceFieldData)).Cast<oSurfaceFieldData>().ToList();
                // An active grid field with nothing saved still gets a blank record, so its value
                // can be captured on first save. Inactive or non-grid fields with no data produce
                // no record at all.
                if (fieldItems.Count == 0 && field.isGrid && field.isActive)
                    fieldItems.Add(new oSurfaceFieldData());
                // Because of the break at the end of this loop body, only the first record is
                // handled and added. Any further stored rows for the same field are ignored, which
                // matches the Rows[0] reads below.
                foreach (oSurfaceFieldData itemField in fieldItems)
                {
                    // The keys are stamped onto the record even when it was loaded, so a blank
                    // placeholder still carries the field, surface and item it belongs to.
                    itemField.surfaceFieldID = field.recId;
                    itemField.surfaceId = surfaceItem.surfaceId;
                    itemField.surfaceItemId = surfaceItem.recId;

                    // The field's display label, named lbl plus the field name, is hidden while
                    // editing and shown otherwise, whatever the field type.
                    label = (Label)repeaterItem.FindControl("lbl" + field.surfaceFieldName);
                    if (editMode)
                    {
                        if (label != null)
                            label.AddCssClass("noShow");
                    }
                    else
                    {
                        if (label != null)
                            label.RemoveCssClass("noShow");
                    }
                    // Only active grid fields whose type id is outside the listed set get a
                    // control round-trip here. The field named ParentSurfaceItemId is also
                    // included, whatever its flags. All other fields are still added to
                    // surfaceData below, with their loaded values untouched.
                    if ((field.isGrid && field.isActive && field.surfaceFieldTypeId != 1 && field.surfaceFieldTypeId != 2 && field.surfaceFieldTypeId != 16 && field.surfaceFieldTypeId != 12 && field.surfaceFieldTypeId != 10 && field.surfaceFieldTypeId != 24 && field.surfaceFieldTypeId != 18 && field.surfaceFieldTypeId != 28 && field.surfaceFieldTypeId != 22 && field.surfaceFieldTypeId != 14 && field.surfaceFieldTypeId != 11 && field.surfaceFieldTypeId != 29 && field.surfaceFieldTypeId != 23 && field.surfaceFieldTypeId != 21 && field.surfaceFieldTypeId != 19 && field.surfaceFieldTypeId != 13 && field.surfaceFieldTypeId != 27) || field.surfaceFieldName == "ParentSurfaceItemId")
                    {
                        // In each case both the visible lbl label and the lblToSort label receive
                        // the same text.
                        Label labelToSort = (Label)repeaterItem.FindControl("lblToSort" + field.surfaceFieldName);
                        Label labelSort = (Label)repeaterItem.FindControl("lbl" + field.surfaceFieldName);
                        // Enum.ToObject does not check that the id is a defined member. An id with
                        // no matching case falls to default, and the record is added unchanged.
                        pNums.FieldType fieldType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId);
                        switch (fieldType)
                        {
                            case pNums.FieldType.Text:
                                TextBox txtBox = ((TextBox)(repeaterItem.FindControl(field.surfaceFieldName)));
                                // If this row has no matching control, the field is skipped, but
                                // its record is still added below.
                                if (txtBox == null)
                                    break;
                                string txtValue;
                                if (editMode)
                                {
                                    txtBox.RemoveCssClass("noShow");
                                    // Edit mode shows the stored text, or an empty box when the
                                    // field has no saved row yet. The labels get the HTML-encoded
                                    // form, so any markup in the value displays as text.
                                    txtValue = string.Empty;
                                    if (surfaceFieldDataItem.Rows.Count > 0)
                                        txtValue = surfaceFieldDataItem.Rows[0]["surfaceFieldValueChar"].ToString();
                                    txtBox.Text = txtValue;
                                    labelSort.Text = HttpUtility.HtmlEncode(txtValue);
                                    labelToSort.Text = HttpUtility.HtmlEncode(txtValue);
                                }
                                else
                                {
                                    txtBox.AddCssClass("noShow");
                                    // View mode takes whatever is in the box now, which after
                                    // editing is the user's input, and stores it on the record for
                                    // the caller.
                                    itemField.surfaceFieldValueChar = txtBox.Text;
                                    labelSort.Text = HttpUtility.HtmlEncode(itemField.surfaceFieldValueChar);
                                    labelToSort.Text = HttpUtility.HtmlEncode(itemField.surfaceFieldValueChar);
                                }
                                break;
                            // Decimal values are kept in surfaceFieldValueDecimal. A DBNull stored
                            // value prints as empty text, so the box starts blank.
                            case pNums.FieldType.NumberDecimal:
                                TextBox txtBoxDecimal = ((TextBox)(repeaterItem.FindControl(field.surfaceFieldName)));
                                if (txtBoxDecimal == null)
                                    break;
                                string txtValueDecimal;
                                if (editMode)
                                {
                                    txtBoxDecimal.RemoveCssClass("noShow");
                                    txtValueDecimal = string.Empty;
                                    if (surfaceFieldDataItem.Rows.Count > 0)
                                        txtValueDecimal = surfaceFieldDataItem.Rows[0]["surfaceFieldValueDecimal"].ToString();
                                    txtBoxDecimal.Text = txtValueDecimal;
                                    labelSort.Text = txtValueDecimal;
                                    labelToSort.Text = txtValueDecimal;
                                }
                                else
                                {
                                    txtBoxDecimal.AddCssClass("noShow");
                                    // TryParse leaves result at 0 when the text is not a number.
                                    // So "abc" or an empty box is saved as 0, and the labels show
                                    // 0 as formatted by utils.returnFormattedDecimal.
                                    decimal result = 0;
                                    decimal.TryParse(txtBoxDecimal.Text, out result);
                                    itemField.surfaceFieldValueDecimal = result;
                                    labelSort.Text = utils.returnFormattedDecimal(Convert.ToString(itemField.surfaceFieldValueDecimal), false);
                                    labelToSort.Text = utils.returnFormattedDecimal(Convert.ToString(itemField.surfaceFieldValueDecimal), false);
                                }
                                break;
                            // Whole numbers use the surfaceFieldValueNum column and follow the
                            // same pattern as the decimal case.
                            case pNums.FieldType.NumberInt:
                                TextBox txtBoxInt = ((TextBox)(repeaterItem.FindControl(field.surfaceFieldName)));
                                if (txtBoxInt == null)
                                    break;
                                string txtValueInt;
                                if (editMode)
                                {
                                    txtBoxInt.RemoveCssClass("noShow");
                                    txtValueInt = string.Empty;
                                    if (surfaceFieldDataItem.Rows.Count > 0)
                                        txtValueInt = surfaceFieldDataItem.Rows[0]["surfaceFieldValueNum"].ToString();
                                    txtBoxInt.Text = txtValueInt;
                                    labelSort.Text = txtValueInt;
                                    labelToSort.Text = txtValueInt;
                                }
                                else
                                {
                                    txtBoxInt.AddCssClass("noShow");
                                    int result = 0;
                                    // Text that fails int parsing, such as "12.5", stores 0. The
                                    // labels then show the stored number, not the raw text.
                                    int.TryParse(txtBoxInt.Text, out result);
                                    itemField.surfaceFieldValueNum = result;
                                    labelSort.Text = itemField.surfaceFieldValueNum.ToString();
                                    labelToSort.Text = itemField.surfaceFieldValueNum.ToString();
                                }
                                break;
                            // A lookup stores the chosen item's value as an id, while the labels
                            // show the item's text.
                            case pNums.FieldType.Lookup:
                                DropDownList ddlBox = ((DropDownList)(repeaterItem.FindControl(field.surfaceFieldName)));
                                if (ddlBox == null)
                                    break;
                                string ddlValue;
                                if (editMode)
                                {
                                    ddlBox.RemoveCssClass("noShow");
                                    ddlValue = string.Empty;
                                    if (surfaceFieldDataItem.Rows.Count > 0)
                                        ddlValue = surfaceFieldDataItem.Rows[0]["surfaceFieldLookupID"].ToString();
                                    // SelectedValue is only set when the stored id exists among
                                    // the list items, because assigning an unknown value to a
                                    // DropDownList can throw. Otherwise the current selection
                                    // stays.
                                    if (ddlBox.Items.FindByValue(ddlValue) != null)
                                        ddlBox.SelectedValue = ddlValue;
                                    labelSort.Text = HttpUtility.HtmlEncode(ddlBox.SelectedItem.Text);
                                    labelToSort.Text = HttpUtility.HtmlEncode(ddlBox.SelectedItem.Text);
                                }
                                else
                                {
                                    ddlBox.AddCssClass("noShow");
                                    int result = 0;
                                    // A non-numeric or empty selected value stores lookup id 0.
                                    // The labels show the item's text, HTML-encoded, not its id.
                                    int.TryParse(ddlBox.SelectedValue, out result);
                                    itemField.surfaceFieldLookupID = result;
                                    labelSort.Text = HttpUtility.HtmlEncode(ddlBox.SelectedItem.Text);
                                    labelToSort.Text = HttpUtility.HtmlEncode(ddlBox.SelectedItem.Text);
                                }
                                break;
                            // Dates are shown and edited as text in dd/MM/yyyy form.
                            case pNums.FieldType.Date:
                                TextBox dateBox = ((TextBox)(repeaterItem.FindControl(field.surfaceFieldName)));
                                if (dateBox == null)
                                    break;
                                string dateValue;
                                if (editMode)
                                {
                                    dateBox.RemoveCssClass("noShow");
                                    dateValue = string.Empty;
                                    // The IsNull check keeps an empty date away from
                                    // Convert.ToDateTime, so a field without a saved date shows an
                                    // empty box.
                                    if (surfaceFieldDataItem.Rows.Count > 0 && !surfaceFieldDataItem.Rows[0].IsNull("surfaceFieldValueDate"))
                                        dateValue = Convert.ToDateTime(surfaceFieldDataItem.Rows[0]["surfaceFieldValueDate"].ToString()).ToString("dd/MM/yyyy");
                                    dateBox.Text = dateValue;
                                    labelSort.Text = dateValue;
                                    labelToSort.Text = dateValue;
                                }
                                else
                                {
                                    dateBox.AddCssClass("noShow");
                                    // An empty box leaves the record's date as loaded and the
                                    // labels as they were. Only non-empty text is parsed by
                                    // utils.formatStringToDate and redisplayed in dd/MM/yyyy form.
                                    if (dateBox.Text != string.Empty)
                                    {
                                        itemField.surfaceFieldValueDate = utils.formatStringToDate(dateBox.Text);

                                        labelSort.Text = itemField.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                        labelToSort.Text = itemField.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                    }
                                }
                                break;
                            case pNums.FieldType.CheckBox:
                                if (repeaterItem.FindControl(field.surfaceFieldName) == null)
                                    break;
                                // The control may be a server CheckBox or an HtmlInputCheckBox,
                                // told apart by runtime type name. The second kind is toggled
                                // through its class attribute directly.
                                if (repeaterItem.FindControl(field.surfaceFieldName).GetType().Name == "CheckBox")
                                {
                                    CheckBox chkBox = ((CheckBox)(repeaterItem.FindControl(field.surfaceFieldName)));
                                    // The control named lblchk plus the field name is a second
                                    // checkbox used as the read-only display. Both checkboxes must
                                    // exist, or the field is skipped.
                                    CheckBox chkLabelBox = (CheckBox)repeaterItem.FindControl("lblchk" + field.surfaceFieldName);
                                    if (chkBox == null || chkLabelBox == null)
                                        break;
                                    // Outside edit mode the input checkbox is not rendered at all,
                                    // in addition to carrying noShow.
                                    chkBox.Visible = editMode;
                                    if (editMode)
                                    {
                                        chkLabelBox.AddCssClass("noShow");
                                        chkBox.RemoveCssClass("noShow");
                                        bool chkValue = false;
                                        // IsNull guards against DBNull, whose empty text would
                                        // make Convert.ToBoolean throw. A missing or null value
                                        // therefore counts as unchecked. The sort label gets Yes
                                        // or No rather than the raw bool.
                                        if (surfaceFieldDataItem.Rows.Count > 0 && !surfaceFieldDataItem.Rows[0].IsNull("surfaceFieldValueBool"))
                                            chkValue = Convert.ToBoolean(surfaceFieldDataItem.Rows[0]["surfaceFieldValueBool"].ToString());
                                        chkBox.Checked = chkValue;
                                        chkLabelBox.Checked = chkValue;
                                        if (chkValue)
                                            labelToSort.Text = "Yes";
                                        else
                                            labelToSort.Text = "No";
                                    }
                                    else
                                    {
                                        chkLabelBox.RemoveCssClass("noShow");
                                        chkBox.AddCssClass("noShow");
                                        // View mode saves the input's checked state and mirrors it
                                        // onto the display checkbox.
                                        itemField.surfaceFieldValueBool = chkBox.Checked;
                                        chkLabelBox.Checked = chkBox.Checked;
                                        if (itemField.surfaceFieldValueBool)
                                            labelToSort.Text = "Yes";
                                        else
                                            labelToSort.Text = "No";
                                    }
                                }
                                else if (repeaterItem.FindControl(field.surfaceFieldName).GetType().Name == "HtmlInputCheckBox")
                                {
                                    HtmlInputCheckBox chkBox = ((HtmlInputCheckBox)(repeaterItem.FindControl(field.surfaceFieldName)));
                                    HtmlInputCheckBox chkLabelBox = (HtmlInputCheckBox)repeaterItem.FindControl("lblchk" + field.surfaceFieldName);
                                    if (chkBox == null || chkLabelBox == null)
                                        break;
                                    chkBox.Visible = editMode;
                                    if (editMode)
                                    {
                                        // Attributes.Add sets the whole class attribute to noShow
                                        // and Remove deletes it. Any other class on these elements
                                        // is therefore replaced rather than kept.
                                        chkLabelBox.Attributes.Add("class", "noShow");
                                        chkBox.Attributes.Remove("class");
                                        bool chkValue = false;
                                        if (surfaceFieldDataItem.Rows.Count > 0 && !surfaceFieldDataItem.Rows[0].IsNull("surfaceFieldValueBool"))
                                            chkValue = Convert.ToBoolean(surfaceFieldDataItem.Rows[0]["surfaceFieldValueBool"].ToString());
                                        chkBox.Checked = chkValue;
                                        chkLabelBox.Checked = chkValue;
                                        if (chkValue)
                                            labelToSort.Text = "Yes";
                                        else
                                            labelToSort.Text = "No";
                                    }
                                    else
                                    {
                                        chkLabelBox.Attributes.Remove("class");
                                        chkBox.Attributes.Add("class", "noShow");
                                        itemField.surfaceFieldValueBool = chkBox.Checked;
                                        chkLabelBox.Checked = chkBox.Checked;
                                        if (itemField.surfaceFieldValueBool)
                                            labelToSort.Text = "Yes";
                                        else
                                            labelToSort.Text = "No";
                                    }
                                }
                                break;
                            // Lookup_Multi keeps several selections in one text value and one
                            // label.
                            case pNums.FieldType.Lookup_Multi:
                                //listbox
                                ListBox lstBox = ((ListBox)(repeaterItem.FindControl(field.surfaceFieldName)));
                                if (lstBox == null)
                                    break;

                                if (editMode)
                                {
                                    // The selection is rebuilt from the label text, not from
                                    // stored data. For example, a label of "Red; Blue" splits on
                                    // ';' into "Red" and " Blue", and after trimming selects the
                                    // items whose text is Red or Blue.
                                    string setValue = labelSort.Text;
                                    lstBox.ClearSelection();
                                    foreach (string val in setValue.Split(new char[] { ';' }))
                                    {
                                        foreach (ListItem listItem in lstBox.Items)
                                        {
                                            if (listItem.Text.Trim() == val.Trim())
                                                listItem.Selected=true;
                                        }
                                    }
                                    // The list box is shown and hidden with Visible rather than
                                    // the noShow class, so in view mode it is not rendered.
                                    lstBox.Visible = true;
                                }else
                                {
                                    lstBox.Visible = false;
                                    // Selected values are stored joined with "," and their
                                    // texts shown joined with "; ", which edit mode reads back.
                                    List<string> selectedValues = new List<string>();
                                    List<string> selectedTexts = new List<string>();
                                    foreach (ListItem li in lstBox.Items)
                                    {
                                        if (li.Selected)
                                        {
                                            selectedValues.Add(li.Value);
                                            selectedTexts.Add(li.Text.Trim());
                                        }
                                    }
                                    // For example, selecting items with values 3 and 7 and texts
                                    // Red and Blue stores "3,7" and sets the label to "Red; Blue".
                                    itemField.surfaceFieldValueChar = string.Join(",", selectedValues);
                                    labelSort.Text = string.Join("; ", selectedTexts);
                                    labelToSort.Text = labelSort.Text;
                                }
                                break;
                            // This field type uses an HTML text area, whose raw value is kept in
                            // surfaceFieldValueChar.
                            case pNums.FieldType.HTML_important:
                                HtmlTextArea txtImportantHTMLBox = ((HtmlTextArea)(repeaterItem.FindControl(field.surfaceFieldName)));
                                if (txtImportantHTMLBox != null)
                                {
                                    if (editMode)
                                    {
                                        // Removing the noShow substring shows the text area while
                                        // keeping its other classes. The null fallback covers an
                                        // element that has no class attribute.
                                        txtImportantHTMLBox.Attributes["class"] = (txtImportantHTMLBox.Attributes["class"] ?? string.Empty).Replace("noShow", "");
                                        string htmlValue = string.Empty;
                                        if (surfaceFieldDataItem.Rows.Count > 0)
                                            htmlValue = surfaceFieldDataItem.Rows[0]["surfaceFieldValueChar"].ToString();
                                        txtImportantHTMLBox.Value = htmlValue;
                                        labelSort.Text = HttpUtility.HtmlEncode(htmlValue);
                                        labelToSort.Text = HttpUtility.HtmlEncode(htmlValue);
                                    }
                                    else
                                    {
                                        // View mode sets the class to just noShow and reads the
                                        // area's raw value, which may hold markup. That value is
                                        // shown HTML-encoded in the labels.
                                        txtImportantHTMLBox.Attributes.Add("class", "noShow");
                                        itemField.surfaceFieldValueChar = txtImportantHTMLBox.Value;
                                        labelSort.Text = HttpUtility.HtmlEncode(itemField.surfaceFieldValueChar);
                                        labelToSort.Text = HttpUtility.HtmlEncode(itemField.surfaceFieldValueChar);
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    // The record is added whether or not a control was found or the field
                    // qualified, so the caller also gets stored values for fields not handled
                    // above.
                    surfaceData.Add(itemField);
                    // This break ends the inner loop after the first record of each field.
                    break;
                }
            }
        }
        catch (Exception ex)
        {

            // Any exception thrown above is logged with the method name and the session's user.
            // Records already added stay in surfaceData.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, base.Session["user"], true);
            // Passing false does not end the response, so the caller keeps running after this
            // method returns, and the redirect is sent when the response completes.
            Response.Redirect("/error", false);
        }
    }
}
