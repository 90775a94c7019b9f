/*
 * Switches one repeater row of a surface item between edit and display mode and gathers that row's
 * field data for the caller. SetRowMode loads the surface's field definitions and the item's
 * stored field values, then swaps which row links and header captions show. While one row is being
 * edited, it hides the action links of every other row. For each field it either fills the input
 * controls from the first stored value (edit mode) or reads the inputs back into a field-data
 * record and refreshes the display labels (display mode). At most one record per field is appended
 * to the caller's surfaceData list, and an exception in the body is logged and followed by a
 * redirect to the error page.
 */
#region using
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Reflection;
using framework_library;
using framework_business;
using System.Collections;
using System.Linq;
using System.Data;
#endregion

public partial class controls_surface_custom_ExaminationDocumentPack_view : framework_business.ISurfaceBase
{

    /// <summary>
    /// With editMode true, the row's inputs are filled from stored data. With false, the inputs are
    /// read into records. surfaceData is only appended to here, never cleared, so the caller owns
    /// its contents across calls.
    /// </summary>
    private void SetRowMode(RepeaterItem repeaterItem, oSurfaceItem surfaceItem, bool editMode, ref ArrayList surfaceData)
    {

        try
        {

            // These are the field definitions for the whole surface, not only this item; each one
            // drives one pass of the field loop further down.
            ArrayList fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceItem.surfaceId.ToString(), "sequence", "pal_", false);
            // These are the stored values for this one item, filtered on both surfaceId and
            // surfaceItemId. The criteria are passed as matching comma-joined name and value
            // lists, so surface 5 and item 42 give the value string 5,42.
            DataTable surfaceFieldDataTable = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", surfaceItem.surfaceId + ","+ surfaceItem.recId, "recId", "pal_", false);
            DataTable currentSurfaceFieldDataTable = new DataTable();

            // Clone copies only the column schema, so this table starts empty and can take one
            // field's rows at a time with the same columns as the source table.
            currentSurfaceFieldDataTable = surfaceFieldDataTable.Clone();

            Label lb = null;
            LinkButton lnkEdit = null;
            LinkButton lnkSaveRow = null;
            LinkButton lnkRemove = null;
            LinkButton lnkCancel = null;
            LinkButton lnkView = null;

            // Any of these links may be absent from the row template, so each use below is
            // null-checked.
            lnkEdit = (LinkButton)repeaterItem.FindControl("lnkEdit");
            lnkSaveRow = (LinkButton)repeaterItem.FindControl("lnkSaveRow");
            lnkRemove = (LinkButton)repeaterItem.FindControl("lnkRemove");
            lnkCancel = (LinkButton)repeaterItem.FindControl("lnkCancel");
            lnkView = (LinkButton)repeaterItem.FindControl("lnkView");

            // The header captions are looked up through the repeater's first child control. If the
            // header has no such cells, they stay null and the caption updates are skipped.
            HtmlTableCell thEdit = (HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thEdit");
            HtmlTableCell thDelete = (HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thDelete");

            // In edit mode this row shows only Save and Cancel, and the header captions follow.
            // Display mode restores Edit, Remove and View and hides Save and Cancel. Hiding is
            // done by toggling the noShow CSS class rather than Visible.
            if (editMode)
            {
                if (thEdit != null) thEdit.InnerText = "Save";
                if (thDelete != null) thDelete.InnerText = "Cancel";
                if (lb != null) lb.AddCssClass("noShow");
                if (lnkEdit != null) lnkEdit.AddCssClass("noShow");
                if (lnkSaveRow != null) lnkSaveRow.RemoveCssClass("noShow");
                if (lnkRemove != null) lnkRemove.AddCssClass("noShow");
                if (lnkCancel != null) lnkCancel.RemoveCssClass("noShow");
                if (lnkView != null) lnkView.AddCssClass("noShow");
            }
            else
            {
                if (thEdit != null) thEdit.InnerText = "Edit";
                if (thDelete != null) thDelete.InnerText = "Delete";
                if (lb != null) lb.RemoveCssClass("noShow");
                if (lnkEdit != null) lnkEdit.RemoveCssClass("noShow");
                if (lnkSaveRow != null) lnkSaveRow.AddCssClass("noShow");
                if (lnkRemove != null) lnkRemove.RemoveCssClass("noShow");
                if (lnkCancel != null) lnkCancel.AddCssClass("noShow");
                if (lnkView != null) lnkView.RemoveCssClass("noShow");
            }

            // Every other row in the same repeater loses its Edit, Remove and View links while
            // this row is in edit mode, and gets them back when it leaves. The parent is cast to
            // Repeater, so the method expects an item that belongs to a Repeater.
            foreach (RepeaterItem oRepeaterItem in ((Repeater)repeaterItem.Parent).Items)
            {
                if (oRepeaterItem != repeaterItem)
                {
                    LinkButton oLnkEdit = null;
                    LinkButton oLnkRemove = null;
                    LinkButton oLnkView = null;

                    oLnkEdit = (LinkButton)oRepeaterItem.FindControl("lnkEdit");

                    oLnkRemove = (LinkButton)oRepeaterItem.FindControl("lnkRemove");
                    oLnkView = (LinkButton)oRepeaterItem.FindControl("lnkView");

                    if (editMode)
                    {
                        if (oLnkEdit != null) oLnkEdit.AddCssClass("noShow");

                        if (oLnkRemove != null) oLnkRemove.AddCssClass("noShow");
                        if (oLnkView != null) oLnkView.AddCssClass("noShow");
                    }
                    else
                    {
                        if (oLnkEdit != null) oLnkEdit.RemoveCssClass("noShow");

                        if (oLnkRemove != null) oLnkRemove.RemoveCssClass("noShow");
                        if (oLnkView != null) oLnkView.RemoveCssClass("noShow");
                    }
                }
            }

            foreach (oSurfaceField field in fields)
            {
                // Clearing first keeps the previous field's rows from staying in the shared table.
                currentSurfaceFieldDataTable.Clear();

                var rows = from myRow in surfaceFieldDataTable.AsEnumerable()
                           where myRow.Field<Int32>("surfaceFieldId") == field.recId
                           select myRow;
                // The rows for this field are copied into the reused schema table. If the field
                // has no stored rows, the table stays empty, and an active grid field gets a new
                // record below.
                rows.CopyToDataTable(currentSurfaceFieldDataTable, LoadOption.OverwriteChanges);

                // The converted list mirrors the table, so the Rows[0] read in the switch below is
                // the same stored record as the first list item.
                List<oSurfaceFieldData> fieldItems = utils.ConvertDataTableToList(currentSurfaceFieldDataTable, typeof(oSurfaceFieldData)).Cast<oSurfaceFieldData>().ToList();
                // A field with no stored value gets a blank record only when it is an active grid
                // field. Any other field with no rows adds nothing to surfaceData.
                if (fieldItems.Count == 0 && field.isGrid && field.isActive)
                    fieldItems.Add(new oSurfaceFieldData());
                foreach (oSurfaceFieldData surfaceFieldData in fieldItems)
                {

                    // The keys are written onto every record, stored or new, so a blank record
                    // created above is tied to this field, surface and item.
                    surfaceFieldData.surfaceFieldID = field.recId;
                    surfaceFieldData.surfaceId = surfaceItem.surfaceId;
                    surfaceFieldData.surfaceItemId = surfaceItem.recId;

                    // lb is the same display label that is fetched again as lblField below. It is
                    // hidden while inputs are shown and shown again afterwards, for every field,
                    // whether or not the field enters the switch.
                    lb = (Label)repeaterItem.FindControl("lbl" + field.surfaceFieldName);

                    if (editMode)
                    {
                        if (lb != null) lb.AddCssClass("noShow");
                    }
                    else if (lb != null) lb.RemoveCssClass("noShow");

                    // Because && binds tighter than ||, a field named ParentSurfaceItemId enters
                    // the switch whatever its grid flag, active flag or type. Any other field must
                    // be an active grid field whose type id is not in the listed set.
                    if (field.isGrid && field.isActive && field.surfaceFieldTypeId != 1 && field.surfaceFieldTypeId != 2 && field.surfaceFieldTypeId != 16
                        && field.surfaceFieldTypeId != 12 && field.surfaceFieldTypeId != 10 && field.surfaceFieldTypeId != 24 && field.surfaceFieldTypeId != 18
                        && field.surfaceFieldTypeId != 28 && field.surfaceFieldTypeId != 22 && field.surfaceFieldTypeId != 14 && field.surfaceFieldTypeId != 11
                        && field.surfaceFieldTypeId != 29 && field.surfaceFieldTypeId != 23 && field.surfaceFieldTypeId != 21 && field.surfaceFieldTypeId != 19
                        && field.surfaceFieldTypeId != 13 && field.surfaceFieldTypeId != 27 || field.surfaceFieldName == "ParentSurfaceItemId")
                    {

                        Label lblToSort = (Label)repeaterItem.FindControl("lblToSort" + field.surfaceFieldName);
                        Label lblField = (Label)repeaterItem.FindControl("lbl" + field.surfaceFieldName);

                        // The numeric type id is turned into the enum. An id with no matching case
                        // passes through the switch untouched, and its record is only collected.
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                        {
                            case pNums.FieldType.TextShort:
                                TextBox txtField = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (txtField  != null)
                                {
                                    // Edit mode fills the box from the first stored row's
                                    // surfaceFieldValueChar, or an empty string when the field has
                                    // no row, and gives both labels the HTML-encoded copy.
                                    if (editMode)
                                    {
                                        txtField.RemoveCssClass("noShow");

                                        string chars = string.Empty;
                                        if (currentSurfaceFieldDataTable.Rows.Count > 0)
                                            chars = currentSurfaceFieldDataTable.Rows[0]["surfaceFieldValueChar"].ToString();
                                        txtField.Text = chars;
                                        lblField.Text = HttpUtility.HtmlEncode(chars);
                                        lblToSort.Text = HttpUtility.HtmlEncode(chars);
                                    }
                                    else
                                    {
                                        // Display mode goes the other way: the posted text becomes
                                        // the record's value, and its encoded form refreshes both
                                        // labels.
                                        txtField.AddCssClass("noShow");
                                        surfaceFieldData.surfaceFieldValueChar = txtField.Text;
                                        lblField.Text = HttpUtility.HtmlEncode(surfaceFieldData.surfaceFieldValueChar);
                                        lblToSort.Text = HttpUtility.HtmlEncode(surfaceFieldData.surfaceFieldValueChar);
                                    }
                                }
                                break;
                            case pNums.FieldType.TextLong:
                                HtmlTextArea txtTextArea = (HtmlTextArea)repeaterItem.FindControl(field.surfaceFieldName);
                                if (txtTextArea != null)
                                {
                                    if (editMode)
                                    {
                                        // The textarea is an HTML control, so its class attribute
                                        // is edited directly. Removing the substring noShow leaves
                                        // any other classes in place.
                                        if (txtTextArea.Attributes["class"] != null)
                                            txtTextArea.Attributes["class"] = txtTextArea.Attributes["class"].Replace("noShow", "");

                                        string chars = string.Empty;
                                        if (currentSurfaceFieldDataTable.Rows.Count > 0)
                                            chars = currentSurfaceFieldDataTable.Rows[0]["surfaceFieldValueChar"].ToString();
                                        txtTextArea.Value = chars;
                                        lblField.Text = HttpUtility.HtmlEncode(chars);
                                        lblToSort.Text = HttpUtility.HtmlEncode(chars);
                                    }
                                    else
                                    {
                                        // Attributes.Add sets the class attribute to noShow,
                                        // replacing whatever classes it held.
                                        txtTextArea.Attributes.Add("class", "noShow");
                                        surfaceFieldData.surfaceFieldValueChar = txtTextArea.Value;
                                        lblField.Text = HttpUtility.HtmlEncode(surfaceFieldData.surfaceFieldValueChar);
                                        lblToSort.Text = HttpUtility.HtmlEncode(surfaceFieldData.surfaceFieldValueChar);
                                    }
                                }
                                break;
                            case pNums.FieldType.Number:
                                TextBox txtInteger = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (txtInteger != null)
                                {
                                    if (editMode)
                                    {
                                        txtInteger.RemoveCssClass("noShow");

                                        string iValue = string.Empty;
                                        if (currentSurfaceFieldDataTable.Rows.Count > 0)
                                            iValue = currentSurfaceFieldDataTable.Rows[0]["surfaceFieldValueNum"].ToString();
                                        txtInteger.Text = iValue;
                                        lblField.Text = iValue;
                                        lblToSort.Text = iValue;
                                    }
                                    else
                                    {
                                        txtInteger.AddCssClass("noShow");
                                        // TryParse leaves iTemp at 0 on failure, so text such as
                                        // 12a or an empty box stores 0 and shows 0.
                                        int iTemp = 0; Int32.TryParse(txtInteger.Text, out iTemp);
                                        surfaceFieldData.surfaceFieldValueNum = iTemp;
                                        lblField.Text = surfaceFieldData.surfaceFieldValueNum.ToString();
                                        lblToSort.Text = surfaceFieldData.surfaceFieldValueNum.ToString();
                                    }
                                }
                                break;
                            case pNums.FieldType.Decimal:
                                TextBox txtDecimal = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (txtDecimal != null)
                                {
                                    if (editMode)
                                    {
                                        txtDecimal.RemoveCssClass("noShow");

                                        string dValue = string.Empty;
                                        if (currentSurfaceFieldDataTable.Rows.Count > 0)
                                            dValue = currentSurfaceFieldDataTable.Rows[0]["surfaceFieldValueDecimal"].ToString();
                                        txtDecimal.Text = dValue;
                                        lblField.Text = dValue;
                                        lblToSort.Text = dValue;
                                    }
                                    else
                                    {
                                        txtDecimal.AddCssClass("noShow");
                                        decimal dTemp = 0;
                                        // This uses the same fallback as the number case, so
                                        // unparseable text stores 0. The labels here go through
                                        // utils.returnFormattedDecimal, while edit mode shows the
                                        // raw stored string.
                                        decimal.TryParse(txtDecimal.Text, out dTemp);
                                        surfaceFieldData.surfaceFieldValueDecimal = dTemp;
                                        lblField.Text = utils.returnFormattedDecimal(Convert.ToString(surfaceFieldData.surfaceFieldValueDecimal), false);
                                        lblToSort.Text = utils.returnFormattedDecimal(Convert.ToString(surfaceFieldData.surfaceFieldValueDecimal), false);
                                    }
                                }
                                break;
                            case pNums.FieldType.LookupDropdown:
                                DropDownList drpField = (DropDownList)repeaterItem.FindControl(field.surfaceFieldName);
                                if (drpField != null)
                                {
                                    if (editMode)
                                    {
                                        drpField.RemoveCssClass("noShow");

                                        string lValue = string.Empty;
                                        if (currentSurfaceFieldDataTable.Rows.Count > 0)
                                            lValue = currentSurfaceFieldDataTable.Rows[0]["surfaceFieldLookupID"].ToString();
                                        // The stored lookup id is applied only if the list holds
                                        // an item with that value. Otherwise the dropdown keeps
                                        // its current selection, and the labels show that item's
                                        // text.
                                        if (drpField.Items.FindByValue(lValue) != null)
                                            drpField.SelectedValue = lValue;
                                        lblField.Text = HttpUtility.HtmlEncode(drpField.SelectedItem.Text);
                                        lblToSort.Text = HttpUtility.HtmlEncode(drpField.SelectedItem.Text);
                                    }
                                    else
                                    {
                                        drpField.AddCssClass("noShow");
                                        int lookupId = 0;
                                        // A non-numeric selected value, including an empty one,
                                        // stores lookup id 0.
                                        Int32.TryParse(drpField.SelectedValue, out lookupId);
                                        surfaceFieldData.surfaceFieldLookupID = lookupId;
                                        lblField.Text = HttpUtility.HtmlEncode(drpField.SelectedItem.Text);
                                        lblToSort.Text = HttpUtility.HtmlEncode(drpField.SelectedItem.Text);
                                    }
                                }
                                break;
                            case pNums.FieldType.Date:
                                TextBox txtDate = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (txtDate != null)
                                {
                                    if (editMode)
                                    {
                                        txtDate.RemoveCssClass("noShow");

                                        string _Date = string.Empty;
                                        // A missing row or a null stored date leaves the box
                                        // empty. Otherwise the stored value is converted and shown
                                        // in dd/MM/yyyy form in the box and both labels.
                                        if (currentSurfaceFieldDataTable.Rows.Count > 0 && !currentSurfaceFieldDataTable.Rows[0].IsNull("surfaceFieldValueDate"))
                                            _Date = Convert.ToDateTime(currentSurfaceFieldDataTable.Rows[0]["surfaceFieldValueDate"].ToString()).ToString("dd/MM/yyyy");
                                        txtDate.Text = _Date;
                                        lblField.Text = _Date;
                                        lblToSort.Text = _Date;
                                    }
                                    else
                                    {
                                        txtDate.AddCssClass("noShow");
                                        // An empty date box leaves the record's date and both
                                        // labels unchanged. Only non-empty text is parsed with
                                        // utils.formatStringToDate and written back to the labels
                                        // in dd/MM/yyyy form.
                                        if (txtDate.Text != string.Empty)
                                        {
                                            surfaceFieldData.surfaceFieldValueDate = utils.formatStringToDate(txtDate.Text);
                                            lblField.Text = surfaceFieldData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                            lblToSort.Text = surfaceFieldData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                        }
                                    }
                                }
                                break;
                            case pNums.FieldType.BooleanTrueFalse:
                             // The control is matched by its exact runtime type name, so only a
                             // CheckBox or an HtmlInputCheckBox is handled. A missing control or
                             // any other type skips this field's value handling.
                             if (repeaterItem.FindControl(field.surfaceFieldName) == null)
                                 break;
                             if (repeaterItem.FindControl(field.surfaceFieldName).GetType().Name == "CheckBox")
                                 {
                                     CheckBox chckBoxField = (CheckBox)repeaterItem.FindControl(field.surfaceFieldName);
                                     // The lblchk control is a second checkbox that mirrors the
                                     // value for display. Both checkboxes must exist or nothing is
                                     // set.
                                     CheckBox chckBoxFieldToSort = (CheckBox)repeaterItem.FindControl("lblchk" + field.surfaceFieldName);
                                     if (chckBoxField != null && chckBoxFieldToSort != null)
                                     {
                                         // Visible is toggled as well as the class, so outside
                                         // edit mode the input checkbox is not rendered at all and
                                         // the mirror carries the value.
                                         chckBoxField.Visible = editMode;

                                         if (editMode)
                                         {
                                             chckBoxFieldToSort.AddCssClass("noShow");
                                             chckBoxField.RemoveCssClass("noShow");
                                             // A missing row or a null stored flag counts as
                                             // false. For booleans only lblToSort gets text, Yes
                                             // or No, while lblField is left as it was.
                                             bool bValue = false;
                                             if (currentSurfaceFieldDataTable.Rows.Count > 0 && !currentSurfaceFieldDataTable.Rows[0].IsNull("surfaceFieldValueBool"))
                                                 bValue = Convert.ToBoolean(currentSurfaceFieldDataTable.Rows[0]["surfaceFieldValueBool"].ToString());
                                             chckBoxField.Checked = bValue;
                                             chckBoxFieldToSort.Checked = bValue;
                                             if (bValue)
                                             {
                                                 lblToSort.Text = "Yes";
                                             }
                                             else
                                             {
                                                 lblToSort.Text = "No";
                                             }
                                         }
                                         else
                                         {
                                             chckBoxFieldToSort.RemoveCssClass("noShow");
                                             chckBoxField.AddCssClass("noShow");
                                             // The posted Checked state becomes the record's flag
                                             // and is copied onto the mirror checkbox.
                                             surfaceFieldData.surfaceFieldValueBool = chckBoxField.Checked;
                                             chckBoxFieldToSort.Checked = chckBoxField.Checked;
                                             if (surfaceFieldData.surfaceFieldValueBool)
                                             {
                                                 lblToSort.Text = "Yes";
                                             }
                                             else
                                             {
                                                 lblToSort.Text = "No";
                                             }
                                         }
                                     }
                                 }
                                 else if (repeaterItem.FindControl(field.surfaceFieldName).GetType().Name == "HtmlInputCheckBox")
                                 {
                                     // The HTML checkbox is handled the same way, except that
                                     // classes go through Attributes: Add replaces the class value
                                     // with noShow, and Remove deletes the whole class attribute.
                                     HtmlInputCheckBox chckBoxField = (HtmlInputCheckBox)repeaterItem.FindControl(field.surfaceFieldName);
                                     HtmlInputCheckBox chckBoxFieldToSort = (HtmlInputCheckBox)repeaterItem.FindControl("lblchk" + field.surfaceFieldName);
                                     if (chckBoxField != null && chckBoxFieldToSort != null)
                                     {
                                         chckBoxField.Visible = editMode;

                                         if (editMode)
                                         {
                                             chckBoxFieldToSort.Attributes.Add("class", "noShow");
                                             chckBoxField.Attributes.Remove("class");
                                             bool bValue = false;
                                             if (currentSurfaceFieldDataTable.Rows.Count > 0 && !currentSurfaceFieldDataTable.Rows[0].IsNull("surfaceFieldValueBool"))
                                                 bValue = Convert.ToBoolean(currentSurfaceFieldDataTable.Rows[0]["surfaceFieldValueBool"].ToString());
                                             chckBoxField.Checked = bValue;
                                             chckBoxFieldToSort.Checked = bValue;
                                             if (bValue)
                                             {
                                                 lblToSort.Text = "Yes";
                                             }
                                             else
                                             {
                                                 lblToSort.Text = "No";
                                             }
                                         }
                                         else
                                         {
                                             chckBoxFieldToSort.Attributes.Remove("class");
                                             chckBoxField.Attributes.Add("class", "noShow");
                                             surfaceFieldData.surfaceFieldValueBool = chckBoxField.Checked;
                                             chckBoxFieldToSort.Checked = chckBoxField.Checked;
                                             if (surfaceFieldData.surfaceFieldValueBool)
                                             {
                                                 lblToSort.Text = "Yes";
                                             }
                                             else
                                             {
                                                 lblToSort.Text = "No";
                                             }
                                         }
                                     }
                                 }
                                break;
                            case pNums.FieldType.LookupMultiValueDropDown:
                                ListBox lbMultival = (ListBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (lbMultival != null)
                                {
                                    if (editMode)
                                    {
                                        // Edit mode rebuilds the selection from the label text,
                                        // not from stored data. The label's texts are split on
                                        // semicolons, and each trimmed piece selects every item
                                        // whose trimmed text equals it, so a label reading Red;
                                        // Blue selects the items shown as Red and Blue.
                                        string strLBVal = lblField.Text;

                                        // Clearing first ensures that only the items named in the
                                        // label end up selected.
                                        lbMultival.ClearSelection();

                                        foreach (string strVal in strLBVal.Split(';'))
                                        {
                                            foreach (ListItem item in lbMultival.Items)
                                            {
                                                if (item.Text.Trim() == strVal.Trim())
                                                    item.Selected = true;
                                            }
                                        }

                                        // This control is shown and hidden with Visible rather
                                        // than the noShow class.
                                        lbMultival.Visible = true;

                                    }
                                    else
                                    {
                                        lbMultival.Visible = false;
                                        // Selected values are stored joined with "," and their
                                        // texts shown joined with "; ", which edit mode reads back.
                                        List<string> selectedValues = new List<string>();
                                        List<string> selectedTexts = new List<string>();
                                        foreach (ListItem li in lbMultival.Items)
                                        {
                                            if (li.Selected)
                                            {
                                                selectedValues.Add(li.Value);
                                                selectedTexts.Add(li.Text.Trim());
                                            }
                                        }
                                        // For example, selected items with values 3 and 7 and
                                        // texts A and B store 3,7 and show A; B.
                                        surfaceFieldData.surfaceFieldValueChar = string.Join(",", selectedValues);
                                        lblField.Text = string.Join("; ", selectedTexts);
                                        lblToSort.Text = lblField.Text;
                                    }
                                }
                                break;
                        }

                    }

                    // The record is collected whether or not the field went through the switch, so
                    // a field that skips the switch still contributes its record with the keys set
                    // above.
                    surfaceData.Add(surfaceFieldData);

                    // Leaving the inner loop after the first record means at most one record per
                    // field is handled and added, which matches the Rows[0] reads in edit mode.
                    break;
                }
            }

        }
        catch (Exception e)
        {
            // Any exception from the body is passed to exception.HandleException along with the
            // current session user.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, e, Session["user"], true);
            // Passing false means the response is not ended here, so no ThreadAbortException is
            // raised and the method returns normally to its caller after setting the redirect.
            Response.Redirect("/error", false);
        }
    }
}
